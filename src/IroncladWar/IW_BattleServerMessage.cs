/*
 * Defines the protobuf-net message types of a battle exchange as sealed subclasses of one abstract
 * base. Each subclass is registered on the base with a ProtoInclude tag, so a reader can
 * deserialize as the base type, receive the concrete message and branch on its runtime type.
 */
using Impeller;
using ProtoBuf;
using UnityEngine;

namespace IroncladWar
{
    /// <summary>
    /// The ProtoInclude numbers are each subtype's identity on the wire; renumbering or reusing one
    /// makes peers built with different numbers decode the wrong message.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(102, typeof(IW_BattleServerMessage.PlayCard))]
    [ProtoInclude(103, typeof(IW_BattleServerMessage.StartOrStopMarcher))]
    [ProtoInclude(104, typeof(IW_BattleServerMessage.RequestPauseOrResume))]
    [ProtoInclude(107, typeof(IW_BattleServerMessage.RequestPingLocation))]
    [ProtoInclude(108, typeof(IW_BattleServerMessage.SkipMissionIntro))]
    [ProtoInclude(109, typeof(IW_BattleServerMessage.Left))]
    [ProtoInclude(110, typeof(IW_BattleServerMessage.SelectDeck))]
    [ProtoInclude(111, typeof(IW_BattleServerMessage.RecycleCard))]
    public abstract class IW_BattleServerMessage
    {
        [ProtoContract]
        public sealed class PlayCard : IW_BattleServerMessage
        {
            [ProtoMember(1)] public int CardHandle;

            /// <summary>
            /// Starts as an empty array rather than null, so code iterating targets needs no null
            /// check when none were set.
            /// </summary>
            [ProtoMember(2)] public IW_PackedBattlefieldTarget[] Targets = new IW_PackedBattlefieldTarget[0];
        }

        [ProtoContract]
        public sealed class StartOrStopMarcher : IW_BattleServerMessage
        {
            [ProtoMember(1)] public long          RemoteID;
            [ProtoMember(2)] public StopOrGo      Control;
        }

        [ProtoContract]
        public sealed class RequestPauseOrResume : IW_BattleServerMessage
        {
            [ProtoMember(1)] public bool          Paused;
        }

        [ProtoContract]
        public sealed class RequestPingLocation : IW_BattleServerMessage
        {            
            [ProtoMember(1)] public Index2        Location;
        }

        /// <summary>
        /// Has no members; receiving this type is itself the whole message.
        /// </summary>
        [ProtoContract]
        public sealed class SkipMissionIntro : IW_BattleServerMessage
        {
        }

        [ProtoContract]
        public sealed class Left : IW_BattleServerMessage
        {
        }

        [ProtoContract]
        public sealed class SelectDeck : IW_BattleServerMessage
        {
            [ProtoMember(1)] public bool      FirstDeckSelected;
        }

        [ProtoContract]
        public sealed class RecycleCard : IW_BattleServerMessage
        {
            [ProtoMember(1)] public int           Points;
        }
    }
}
