/*
 * Defines each message a lobby client sends to the lobby server as a protobuf-net subclass of one
 * abstract base, so a single base-typed value can carry any of them. IW_LobbyMode builds these
 * messages and passes them to the proxy's Send. ToString gives a short name for each message.
 */
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    /// <summary>
    /// Each ProtoInclude number tags one subtype on the wire, so the numbers must stay unique and
    /// unchanged. No listed subtype uses 109.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(101, typeof(ChooseDeck))]
    [ProtoInclude(102, typeof(ChooseMission))]
    [ProtoInclude(103, typeof(RequestStartGame))]
    [ProtoInclude(104, typeof(MoveToTeam))]
    [ProtoInclude(105, typeof(SetBusiness))]
    [ProtoInclude(106, typeof(ChooseGameMode))]
    [ProtoInclude(107, typeof(SendChatMessage))]
    [ProtoInclude(108, typeof(DescribeMissionsBeaten))]
    [ProtoInclude(110, typeof(NestedBattleServerMessage))]
    [ProtoInclude(111, typeof(RequestWelcome))]
    [ProtoInclude(112, typeof(ChooseSecondDeck))]
    public abstract class IW_LobbyServerMessage
    {
        /// <summary>
        /// Protected, so only subclasses such as the nested message types can call it.
        /// </summary>
        protected IW_LobbyServerMessage()
        {
        }

        [ProtoContract]
        public sealed class ChooseDeck : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public Maybe<IW_Deck> Deck;
        }

        [ProtoContract]
        public sealed class ChooseMission : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public IW_MissionType Mission;
        }

        /// <summary>
        /// Has no fields; the type alone is the request.
        /// </summary>
        [ProtoContract]
        public sealed class RequestStartGame : IW_LobbyServerMessage
        {
        }

        [ProtoContract]
        public sealed class MoveToTeam : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public Maybe<TeamChoice> Team;
        }

        [ProtoContract]
        public sealed class SetBusiness : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public PlayerBusyStatus BusyStatus;
        }

        [ProtoContract]
        public sealed class ChooseGameMode : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public GameMode GameMode;
        }

        [ProtoContract]
        public sealed class SendChatMessage : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public string Message;

            [ProtoMember(2)]
            public ChatTarget Target;
        }

        [ProtoContract]
        public sealed class DescribeMissionsBeaten : IW_LobbyServerMessage
        {
            /// <summary>
            /// Both arrays start empty rather than null.
            /// </summary>
            [ProtoMember(1)]
            public IW_MissionType[] MissionsBeaten = new IW_MissionType[0];

            [ProtoMember(2)]
            public IW_StoryType[] StoriesSeen = new IW_StoryType[0];
        }

        [ProtoContract]
        public sealed class NestedBattleServerMessage : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public IW_BattleServerMessage BattleServerMessage;

            [ProtoMember(2)]
            public long NetworkKeyForBattle;
        }

        [ProtoContract]
        public sealed class RequestWelcome : IW_LobbyServerMessage
        {
        }

        public override string ToString()
        {
            // A nested battle message also shows its inner type, for example
            // NestedBattleServerMessage<SomeBattleMessage>; any other message shows only its own
            // type name.
            if (this is NestedBattleServerMessage)
            {
                var battleMessage = (this as NestedBattleServerMessage).BattleServerMessage;
                return string.Format("{0}<{1}>", GetType().Name, battleMessage.GetType().Name);
            }
            else
            {
                return GetType().Name;
            }
        }

        [ProtoContract]
        public sealed class ChooseSecondDeck : IW_LobbyServerMessage
        {
            [ProtoMember(1)]
            public Maybe<IW_Deck> Deck;
        }
    }
}
