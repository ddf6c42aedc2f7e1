/*
 * Names an animation variant; the default struct, with a null name, is the Default variant.
 * Equality, hashing, ordering and the operators all compare Name, which reads a null name as
 * "Default".
 */
using System;
using System.Collections.Generic;

namespace Impeller
{
    public struct AnimationVariant : IComparable<AnimationVariant>, IEquatable<AnimationVariant>
    {
        public static readonly AnimationVariant Default = new AnimationVariant();
        readonly string name;

        public AnimationVariant(string name) {
            this.name = name;
        }

        /// <summary>
        /// Never null, so new AnimationVariant("Default") compares equal to Default.
        /// </summary>
        public string Name { get { return name ?? "Default"; } }

        public override string ToString()
        {
            return string.Format("Variant: {0}", name ?? "Default");
        }

        #region IEquatable Members

        public override bool Equals(object obj)
        {
            // Any boxed AnimationVariant with the same Name matches; other types never do.
            return obj is AnimationVariant && ((AnimationVariant)obj).Name == Name;
        }

        public bool Equals(AnimationVariant other)
        {
            return other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Name is never null here, so this is string.CompareTo, a culture-sensitive comparison
        /// that sets the key order of AnimationSelector's SortedList.
        /// </summary>
        public int CompareTo(AnimationVariant other)
        {
            return Name == null ? (other.Name == null ? 0 : -1) : Name.CompareTo(other.Name);
        }

        #endregion

        #region Equality operators

        public static bool operator ==(AnimationVariant first, AnimationVariant second)
        {
            return first.Name == second.Name;
        }

        public static bool operator !=(AnimationVariant first, AnimationVariant second)
        {
            return first.Name != second.Name;
        }

        #endregion

        class AnimationVariantEqualityComparer : IEqualityComparer<AnimationVariant>
        {
            #region IEqualityComparer[AnimationVariant] Members

            public bool Equals(AnimationVariant b1, AnimationVariant b2)
            {
                return b1.Name == b2.Name;
            }

            public int GetHashCode(AnimationVariant b1)
            {
                return b1.Name.GetHashCode();
            }

            #endregion
        }

        static AnimationVariantEqualityComparer comparer;
    }
}
