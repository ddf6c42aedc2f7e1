using System;
using System.Collections.Generic;
using ProtoBuf;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// Makes a single client connect directly to a server, without any
	/// network or serialization overhead.
	/// </summary>
	public sealed class IW_OfflineServerProxy : IW_IServerProxy
	{
		Maybe<IW_IServerChannel> server;
		IW_ClientProxy theOnlyClientProxy;
		List<IW_LobbyServerMessage> messagesForServer = new List<IW_LobbyServerMessage>();
		Queue<IW_LobbyClientMessage> messagesSentToClient = new Queue<IW_LobbyClientMessage>();
		Queue<IW_LobbyClientMessage> messagesReceivedByClient = new Queue<IW_LobbyClientMessage>();
		Maybe<SteamLobby> otherLobbyToJoin = Maybe.Nothing;

		public IW_OfflineServerProxy(IW_IServerChannel server)
		{
			this.server = Maybe.Just(server);
			// Server replies are queued here and then handed to the client in Update.
			theOnlyClientProxy = new IW_ClientProxy(SteamID.CurrentPlayer, m => messagesSentToClient.Enqueue(m));
			server.Entered(theOnlyClientProxy);
		}
	
		#region IW_IServerProxy implementation
		public bool IsRecordingVoice { get; set; }
		
		public IEnumerable<SteamID> Members {
			get { return new[] { SteamID.CurrentPlayer }; }
		}

		public bool IsConnected()
		{
			// We're never really connected to anything, but the client server
			// will never have an opportunity to connect or disconnect.
			return false;
		}
		
		public SteamID GetLobbyHost()
		{
			return SteamID.CurrentPlayer;
		}
		
		public Maybe<P2PSessionError> GetP2PSessionError()
		{
			// We're offline.
			return Maybe.Nothing;
		}
		
		public SendVoiceTo GetPlayerVoiceStatus(SteamID player)
		{
			// They're muted now, OK?
			return SendVoiceTo.Nobody;
		}

		public void Update(double seconds, IW_IClientChannel client, IW_PartyState partyState)
		{
			while (messagesSentToClient.Count > 0) {
				// Each message is cloned so the client never shares an object with the server, as
				// it would not over a real network.
				var message = ImpellerSerializationContext.Clone(messagesSentToClient.Dequeue());
				partyState.SniffMessage(message);
				messagesReceivedByClient.Enqueue(message);
			}

			if (!server.HasValue) {
				// Once the server is gone, whether through Leave or termination, the client is
				// told the host left on every Update.
				client.HostLeft();
			}

			if (otherLobbyToJoin.HasValue) {
				var steamLobby = otherLobbyToJoin.Value;
				otherLobbyToJoin = Maybe.Nothing;
				// Well, actually, we should just jump straight to trying
				// to connect to the server, but since no one's going to
				// be using the offline server proxy to join an online
				// lobby, it doesn't matter.
				client.LocalPlayerWantsToJoinLobby(steamLobby);
			}
			
			if (server.HasValue) {
				var server = this.server.Value;
				// Client messages are delivered before the server's update, so it sees them in the
				// same tick.
				foreach (var message in messagesForServer) {
					server.Receive(theOnlyClientProxy, message);
				}
				if (server.Update((float)seconds) == ChannelOperation.Terminate) {
					// Stop calling Update() on the (destroyed) server.
					this.server = Maybe.Nothing;
				}
				
				// Messages sent while the server is gone stay in the list, because the Clear only
				// runs when a server is present.
				messagesForServer.Clear();
			}
		}

		public bool HandleNextMessage(Action<IW_LobbyClientMessage> handleMessage)
		{
			if (messagesReceivedByClient.Count > 0) {
				var message = messagesReceivedByClient.Dequeue();
				handleMessage(message);
				return true;
			}
			return false;
		}
		
		public void Send(IW_LobbyServerMessage message)
		{
			// copy the message since for real networking the message will be transmitted
			messagesForServer.Add(ImpellerSerializationContext.Clone(message));
		}

		public void Leave()
		{
			// For the sake of symmetry with a hypothetical OnlineServerProxy,
			// where it makes a lot of sense for network code to react to a request
			// to leave without waiting until users of the interface notice,
			// the server is the one responsible for being honest about whether
			// it's still connected.
			server = Maybe.Nothing;
		}

		void Callback_GameLobbyJoinRequested (SteamID steamIDLobby, SteamID steamIDFriendJoining)
		{
			this.otherLobbyToJoin = new SteamLobby(steamIDLobby);
		}
		
		public Maybe<SteamLobby> GetSteamLobby()
		{
			// We're never acting as a server for anyone else, because it's not a server at all.
			return Maybe.Nothing;
		}
		#endregion
	}
}
