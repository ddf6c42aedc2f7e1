using System;

namespace Impeller
{
    // A simple data structure for identifying a pushpin. Each handle gets its own unique id, and handles
    // compare equal only when their ids match.
    public sealed class PushpinHandle : IEquatable<PushpinHandle>
    {
        public PushpinHandle()
        {
            // IDs are unique only under single-threaded construction; the increment is not atomic.
            id = nextID;
            nextID++;
        }

        private readonly long id;
        
        // Interlock, if this is in a volatile context (which it isn't!)
        private static long nextID = 1;

        public bool Equals(PushpinHandle other)
        {
            // A null other compares unequal.
            return !ReferenceEquals(other, null) && this.id == other.id;
        }

        public override bool Equals(object obj)
        {
            var handle = obj as PushpinHandle;
            return !ReferenceEquals(handle, null) && this.id == handle.id;
        }

        public override int GetHashCode()
        {
            return this.id.GetHashCode();
        }

        public static bool operator ==(PushpinHandle left, PushpinHandle right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(PushpinHandle left, PushpinHandle right)
        {
            return !(left == right);
        }
    }
}
