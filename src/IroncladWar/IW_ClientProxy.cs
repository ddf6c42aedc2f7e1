/*
 * Stands for one connected client, identified by SteamID, and sends messages through the delegate
 * it was built with; battle messages are wrapped in a nested lobby message first.
 */
using Impeller;
using System;

namespace IroncladWar
{
	public sealed class IW_ClientProxy : IEquatable<IW_ClientProxy>
	{
		public readonly SteamID SteamID;
		private readonly Action<IW_LobbyClientMessage> send;

		public IW_ClientProxy(SteamID steamID, Action<IW_LobbyClientMessage> send)
		{
			this.SteamID = steamID;
			this.send = send;
		}

		public void Send(IW_LobbyClientMessage message)	{ send(message); }
		public void Send(IW_BattleClientMessage message)
		{
			Send(new IW_LobbyClientMessage.NestedBattleClientMessage() { BattleClientMessage = message });
		}

		/// <summary>
		/// Two proxies are equal when their SteamIDs match, whatever their send delegates are; the
		/// hash code uses SteamID.ID.
		/// </summary>
		public bool Equals(IW_ClientProxy other) { return !object.ReferenceEquals(other, null) && this.SteamID.Equals(other.SteamID); }
		public override bool Equals(object obj)
		{
			var cp = obj as IW_ClientProxy;
			return object.ReferenceEquals(cp, null) ? false : Equals(cp);
		}
		public override int GetHashCode() { return this.SteamID.ID.GetHashCode(); }
	}
} // end namespace IroncladWar
