using System;

namespace Impeller
{
    /// <summary>
    /// A collection of standard interpolation functions.
    /// </summary>
    public static class InterpFuncs
    {
        /// <summary>
        /// Straight interpolation
        /// </summary>
        public static readonly InterpFunc Linear = t => t;

        /// <summary>
        /// Cosine interpolation.  Yields a nice ease in - ease out curve.
        /// </summary>
        public static readonly InterpFunc EaseInOut = t => .5 - Math.Cos(t*Math.PI)/2;
    }
}
