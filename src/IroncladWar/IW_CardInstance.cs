/*
 * A protobuf-serializable card instance: a card type plus an integer handle and two display flags.
 * It exposes these through explicitly implemented IW_ICardInstance members that forward to the
 * fields or to the card type. Identity rests on the handle.
 */
using System;
using Impeller;
using ProtoBuf;
using UnityEngine;

namespace IroncladWar {
    [System.Diagnostics.DebuggerDisplay("{Type.Name}")]
    [ProtoContract]
    public class IW_CardInstance : IW_ICardInstance, IEquatable<IW_CardInstance>
    {
        [ProtoMember(1)] public IW_CardType Type;
        [ProtoMember(2)] public int CardHandle;
        [ProtoMember(3)] public bool IsEphemeral;
        [ProtoMember(4)] public bool SwappedStorySprite;

        /// <summary>
        /// Leaves every field at its default: a null Type and a handle of 0.
        /// </summary>
        public IW_CardInstance()
        {
        }

        public IW_CardInstance(IW_CardType type, int handle, bool isEphemeral, bool swappedStorySprite)
        {
            this.Type = type;
            this.CardHandle = handle;
            this.IsEphemeral = isEphemeral;
            this.SwappedStorySprite = swappedStorySprite;
        }

        Maybe<LegendaryIdentity> IW_ICardInstance.LegendaryIdentity
        {
            get
            {
                // Only Infantry and Ironclad cards can have a legendary identity, read from the
                // type's Marcher; every other suit yields Nothing.
                if(Type.Suit == CardSuit.Infantry || Type.Suit == CardSuit.Ironclad)
                {
                    return Type.Marcher.Legendary;
                }

                return Maybe.Nothing;
            }
        }

        bool IW_ICardInstance.IsEphemeral
        {
            get { return IsEphemeral; }
        }

        bool IW_ICardInstance.SwappedStorySprite
        {
            get { return SwappedStorySprite; }
        }

        IW_CardType IW_ICardInstance.CardType
        {
            get { return Type; }
        }

        int IW_ICardInstance.CardHandle
        {
            get { return CardHandle; }
        }

        Maybe<int> IW_ICardInstance.Cost
        {
            get { return Type.Cost; }
        }

        Maybe<IW_CardType> IW_ICardInstance.ChainedCard
        {
            get { return Type.ChainedCard; }
        }

        /// <summary>
        /// Exposes the numeric ID inside the type's content ID, not the content ID object itself.
        /// </summary>
        int IW_ICardInstance.ContentID
        {
            get { return Type.ContentID.ID; }
        }

        void IW_ICardInstance.GetScene(TeamChoice team)
        {
            // Always asks for the Full size, passing this instance's ephemeral and swapped-sprite
            // flags so the scene matches the instance rather than the bare type.
            Type.GetScene(CardSize.Full, team, true, IsEphemeral, SwappedStorySprite, null);
        }

        /// <summary>
        /// Identity is the handle alone, so two instances with the same handle are equal whatever
        /// their type; a null argument is never equal.
        /// </summary>
        public bool Equals(IW_CardInstance other)
        {
            return !ReferenceEquals(other, null) && CardHandle == other.CardHandle;
        }

        public override bool Equals(object obj)
        {
            // The `is` test rejects null and other types before the typed Equals runs.
            return obj is IW_CardInstance && Equals((IW_CardInstance)obj);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + this.Type.GetHashCode();
            // Combines both as (17 * 23 + typeHash) * 23 + handleHash, so a null Type throws here.
            return hash * 23 + this.CardHandle.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal; otherwise calls Equals on left.
        /// </summary>
        public static bool operator ==(IW_CardInstance left, IW_CardInstance right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(IW_CardInstance left, IW_CardInstance right)
        {
            return !(left == right);
        }
    }
}
