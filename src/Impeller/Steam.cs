using ProtoBuf;

namespace Impeller
{
    /// <summary>
    /// A player's id. The game runs offline, so the only human player is the local one.
    /// </summary>
    public struct SteamID
    {
        /// <summary>
        /// No player; computer players carry this id.
        /// </summary>
        public static readonly SteamID Invalid;

        /// <summary>
        /// The local player. Fixed, since it also names the folder of the saved profile.
        /// </summary>
        public static SteamID CurrentPlayer { get { return new SteamID(1); } }

        private readonly ulong id;

        public SteamID(ulong id)
        {
            this.id = id;
        }

        public ulong ID { get { return id; } }

        public static bool operator ==(SteamID a, SteamID b) { return a.id == b.id; }
        public static bool operator !=(SteamID a, SteamID b) { return a.id != b.id; }
        public override bool Equals(object obj) { return obj is SteamID && this == (SteamID)obj; }
        public override int GetHashCode() { return id.GetHashCode(); }
    }

    [ProtoContract]
    public class SteamIDSurrogate
    {
        [ProtoMember(1)] public ulong ID;

        public static implicit operator SteamID(SteamIDSurrogate sur)
        {
            return new SteamID(sur.ID);
        }

        public static implicit operator SteamIDSurrogate(SteamID id)
        {
            return new SteamIDSurrogate { ID = id.ID };
        }
    }

    /// <summary>
    /// A lobby, known by the id it was created under.
    /// </summary>
    public struct SteamLobby
    {
        public readonly SteamID ID;

        public SteamLobby(SteamID id)
        {
            ID = id;
        }
    }

    public enum P2PSessionError
    {
    }
}
