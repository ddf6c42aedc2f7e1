using System;
using System.Diagnostics;
using ProtoBuf;

namespace Impeller
{
    /// <summary>
    /// A union of two types. Functions similarly to a tagged union type.
    /// </summary>
    /// <typeparam name="A">The first type in this union.</typeparam>
    /// <typeparam name="B">The second type in this union.</typeparam>
    public struct Union2<A, B>
    {
        readonly A item1;
        readonly B item2;
        /// <summary>
        /// Tag 0 means item1 holds the value and tag 1 means item2 does; the unused field keeps its
        /// default.
        /// </summary>
        readonly int tag;

        public Union2(A item) { item1 = item; item2 = default(B); tag = 0; }
        public Union2(B item) { item1 = default(A); item2 = item; tag = 1; }

        /// <summary>
        /// Switch on the value of this union. This is the only
        /// way to access the actual value; accessors are intentionally not provided here.
        /// </summary>
        /// <param name="f">Executed when this union is in fact a value of typeof(A).</param>
        /// <param name="g">Executed when this union is in fact a value of typeof(B).</param>
        public void Match(Action<A> f, Action<B> g)
        {
            switch(tag)
            {
            case 0: f(item1); break;
            case 1: g(item2); break;
            // Only a value not built by either constructor, such as default(Union2), has another
            // tag... default has tag 0, so this is reached only through an unexpected tag value.
            default: throw new Exception("Unrecognized tag value: " + tag);
            }
        }

        /// <summary>
        /// Exposes the tag and both fields together so the surrogate can copy them without Match.
        /// </summary>
        public Tuple<int, A, B> GetpublicRepresentation()
        {
            return Tuple.Create(tag, item1, item2);
        }
    }

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [ProtoContract]
    public class Union2Surrogate<A, B>
    {
        [ProtoMember(1)]
        public int Tag;

        [ProtoMember(2)]
        public A Item1;

        [ProtoMember(3)]
        public B Item2;

        public Union2Surrogate() { }

        public static implicit operator Union2<A, B>(Union2Surrogate<A, B> value)
        {
            switch(value.Tag)
            {
            case 0: return new Union2<A, B>(value.Item1);
            case 1: return new Union2<A, B>(value.Item2);
            // A tag other than 0 or 1 read from serialized data reaches Verify.Fail; the default
            // union returned after it has tag 0.
            default: Verify.Fail("invalid union tag"); return default(Union2<A, B>);
            }
        }

        public static implicit operator Union2Surrogate<A, B>(Union2<A, B> value)
        {
            var t = value.GetpublicRepresentation();
            // Both items are copied, including the unused one, so the unused field is serialized
            // as its default.
            return new Union2Surrogate<A, B>
            {
                Tag = t.Item1,
                Item1 = t.Item2,
                Item2 = t.Item3,
            };
        }
    }
}
