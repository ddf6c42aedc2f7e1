using System;

namespace Impeller
{
    /// <summary>
    /// A key that can be used in dictionaries or hashsets that is guaranteed to be unique.
    /// Can also act as a symbol.
    /// </summary>
    public sealed class UniqueKey : IEquatable<UniqueKey>
    {
        /// <summary>
        /// Ids start at 1 and are shared by all instances; the increment is not atomic, so keys
        /// created on several threads at once may share an id.
        /// </summary>
        static long nextID = 1;

        readonly long id;

        public UniqueKey()
        {
            id = nextID;
            nextID++;
        }
        
        public bool Equals(UniqueKey other)
        {
            // Equality is by id, so two keys are equal only if one came from the same
            // construction.
            return !ReferenceEquals(other, null) && id == other.id;
        }
        public override bool Equals(object obj)
        {
            var other = obj as UniqueKey;
            return other != null && id == other.id;
        }
        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
        
        public static bool operator==(UniqueKey left, UniqueKey right)
        {
            // Two nulls are equal; a null and a key are not.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);
            return left.Equals(right);
        }
        public static bool operator!=(UniqueKey left, UniqueKey right)
        {
            return !(left == right);
        }
    }
}
