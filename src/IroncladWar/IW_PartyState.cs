/*
 * Holds a client's view of a lobby party: the known players keyed by ID, a chat message list read
 * newest-first, the last voice target, and a flag raised when a StartGame message arrives.
 * SniffMessage is the entry point for incoming lobby messages. It hands each message to the
 * handlers through SwitchOnType, one call per message class, and the handlers update the player
 * table or the start flag. The server proxy is fixed at construction and exposed read-only.
 */
using Impeller;
using System.Collections.Generic;

namespace IroncladWar
{
    public sealed class IW_PartyState
    {
        const int MaxMessageCount = 500;
        const int MessageRemoveCount = 100;
        SendVoiceTo sendVoiceTo;

        public SendVoiceTo LastVoiceTarget;

        public bool HostIsTryingToStartTheGame;

        public IW_IServerProxy ServerProxy { get; private set; }

        readonly List<Message> messages = new List<Message>();
        /// <summary>
        /// A SortedList keeps the players ordered by player ID.
        /// </summary>
        readonly SortedList<int, IW_LobbyPlayerInfo> players = new SortedList<int, IW_LobbyPlayerInfo>();

        public IW_PartyState(IW_IServerProxy serverProxy)
        {
            ServerProxy = serverProxy;
        }

        public struct Message
        {
            /// <summary>
            /// LastID is static, so it is shared by every Message. IDs therefore rise in
            /// construction order across the whole process: the first message gets 0, the next 1,
            /// and so on.
            /// </summary>
            static int LastID;
            public readonly int ID;

            public Message(Maybe<string> player, string text, ChatTarget target)
            {
                ID = LastID++;
                Player = player;
                Text = text;
                Target = target;
            }

            public readonly Maybe<string> Player;
            public readonly string Text;
            public readonly ChatTarget Target;
        }

        /// <summary>
        /// Yields newest first; only messages with an ID greater than the id argument are
        /// returned.
        /// </summary>
        public IEnumerable<Message> GetMessagesSince(int id)
        {
            // The loop walks from the end of the list and stops at the first ID at or below the
            // argument. This depends on messages being kept in ascending ID order. For example,
            // with IDs 3, 4 and 5 stored and an argument of 3, it yields 5 and then 4.
            for (int i = messages.Count - 1; i >= 0; --i) {
                if (messages[i].ID <= id) {
                    yield break;
                }
                yield return messages[i];
            }
        }

        public void SniffMessage(IW_LobbyClientMessage message)
        {
            message.SwitchOnType<IW_LobbyClientMessage.AddOrDescribePlayer>(Handle_AddOrDescribePlayer);
            message.SwitchOnType<IW_LobbyClientMessage.RemovePlayer>(Handle_RemovePlayer);
            message.SwitchOnType<IW_LobbyClientMessage.ReceiveChatMessage>(Handle_ReceiveChatMessage);
            message.SwitchOnType<IW_LobbyClientMessage.StartGame>(Handle_StartGame);
        }

        void Handle_AddOrDescribePlayer(IW_LobbyClientMessage.AddOrDescribePlayer message)
        {
            // Indexer assignment adds a new player or replaces the existing entry. A repeated
            // description of the same player ID therefore overwrites the earlier info.
            players[message.PlayerID] = message.PlayerInfo;
        }

        void Handle_RemovePlayer(IW_LobbyClientMessage.RemovePlayer message)
        {
            // SortedList.Remove returns false and changes nothing when the ID is not present, so
            // removing an unknown player is harmless.
            players.Remove(message.PlayerID);
        }

        void Handle_ReceiveChatMessage(IW_LobbyClientMessage.ReceiveChatMessage message)
        {
        }

        void Handle_StartGame(IW_LobbyClientMessage.StartGame message)
        {
            // The flag is only ever set here and never cleared, so it stays true for the rest of
            // this object's life.
            HostIsTryingToStartTheGame = true;
        }
    }
}
