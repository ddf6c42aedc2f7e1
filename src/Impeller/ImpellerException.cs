using System;

namespace Impeller
{
    /// <summary>
    /// Thrown when something bad happens in the game engine.
    /// </summary>
    [Serializable]
    public class ImpellerException : Exception
    {
        /// <summary>
        /// Create a new ImpellerException with no message
        /// </summary>
        public ImpellerException()
        {
        }

        /// <summary>
        /// Create a new ImpellerException with the given message
        /// </summary>
        public ImpellerException(string message) : base(message)
        {
        }
    }
}
