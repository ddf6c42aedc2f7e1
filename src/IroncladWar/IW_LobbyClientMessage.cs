/*
 * Defines the messages a lobby client receives as one protobuf-net hierarchy. Each concrete
 * message is a nested sealed subclass registered on the abstract base, so a serialized base
 * reference records which subtype it holds and deserializes back to that subtype. Battle messages
 * travel through the same lobby stream, wrapped in NestedBattleClientMessage. ToString gives a
 * short type label, unwrapping the nested case.
 */
using System;
using ProtoBuf;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// The ProtoInclude numbers 100–108 identify each subtype on the wire, so changing or reusing
	/// one would make existing encoded messages decode as the wrong type.
	/// </summary>
	[ProtoContract]
	[ProtoInclude (100, typeof (WelcomeToLobby))]
	[ProtoInclude (101, typeof (AddOrDescribePlayer))]
	[ProtoInclude (102, typeof (RemovePlayer))]
	[ProtoInclude (103, typeof (DescribeGame))]
	[ProtoInclude (104, typeof (StartGame))]
	[ProtoInclude (105, typeof (ReceiveChatMessage))]
	[ProtoInclude (106, typeof (DescribeWhyMissionCannotStart))]
	[ProtoInclude (107, typeof (NestedBattleClientMessage))]
	[ProtoInclude (108, typeof (KeepAlive))]
	public abstract class IW_LobbyClientMessage
	{
		protected IW_LobbyClientMessage ()
		{
		}

		/// <summary>
		/// A wrapped battle message prints as the wrapper's name followed by the inner message's
		/// type name in angle brackets. This needs BattleClientMessage to be set, because its
		/// GetType is called.
		/// </summary>
		public override string ToString ()
		{
			if (this is NestedBattleClientMessage) {
				return string.Format (
					"{0}<{1}>",
					GetType ().Name,
					((NestedBattleClientMessage)this).BattleClientMessage.GetType ().Name
				);
			} else {
				return GetType ().Name;
			}
		}

		[ProtoContract]
		public sealed class WelcomeToLobby : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public Int32 YourPlayerID;

			[ProtoMember (2)]
			public Boolean YouAreHost;

			public WelcomeToLobby ()
			{
			}
		}

		[ProtoContract]
		public sealed class AddOrDescribePlayer : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public Int32 PlayerID;

			[ProtoMember (2)]
			public IW_LobbyPlayerInfo PlayerInfo;

			public AddOrDescribePlayer ()
			{
			}
		}

		[ProtoContract]
		public sealed class RemovePlayer : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public Int32 PlayerID;

			public RemovePlayer ()
			{
			}
		}

		[ProtoContract]
		public sealed class DescribeGame : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public IW_LobbyGameInfo GameInfo;

			public DescribeGame ()
			{
			}
		}

		[ProtoContract]
		public sealed class StartGame : IW_LobbyClientMessage
		{
			/// <summary>
			/// The wire field numbers here start at 3, and they are what identifies each field on
			/// the wire.
			/// </summary>
			[ProtoMember (3)]
			public IW_FixedGameInformation FixedGameInformation;

			[ProtoMember (4)]
			public Int32 YourPlayerID;

			[ProtoMember (5)]
			public IW_Deck YourDeck;

			public StartGame ()
			{
			}
		}

		[ProtoContract]
		public sealed class ReceiveChatMessage : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public Maybe<SteamID> Sender;

			[ProtoMember (2)]
			public String Message;

			[ProtoMember (3)]
			public ChatTarget Target;

			public ReceiveChatMessage ()
			{
			}
		}

		[ProtoContract]
		public sealed class DescribeWhyMissionCannotStart : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public ReasonWhyMissionCannotStart Problem;

			public DescribeWhyMissionCannotStart ()
			{
			}
		}

		[ProtoContract]
		public sealed class NestedBattleClientMessage : IW_LobbyClientMessage
		{
			[ProtoMember (1)]
			public IW_BattleClientMessage BattleClientMessage;

			public NestedBattleClientMessage ()
			{
			}
		}

		/// <summary>
		/// KeepAlive has no members, so on the wire it is only its subtype tag 108 with an empty
		/// body.
		/// </summary>
		[ProtoContract]
		public sealed class KeepAlive : IW_LobbyClientMessage
		{
			public KeepAlive ()
			{
			}
		}
	}
}
