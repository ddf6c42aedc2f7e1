/*
 * Serializable per-player lobby record received in AddOrDescribePlayer. It holds the deck status,
 * busy status, team, host and artificial-player flags and the beaten missions, with the Steam id
 * stored as a raw ulong behind the SteamUser property. Equality compares these fields by value.
 */
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public sealed class IW_LobbyPlayerInfo
    {
        [ProtoMember(2)]
        public PlayerDeckStatus DeckStatus;

        [ProtoMember(3)]
        public Maybe<TeamChoice> Team;

        [ProtoMember(4)]
        public PlayerBusyStatus BusyStatus;

        [ProtoMember(5)]
        public bool IsArtificialPlayer;

        [ProtoMember(6)]
        public bool IsHost;

        /// <summary>
        /// Starts as an empty array, so an instance with no beaten missions holds an empty array
        /// rather than null.
        /// </summary>
        [ProtoMember(7)]
        public IW_MissionType[] MissionsBeaten = new IW_MissionType[0];

        /// <summary>
        /// Tag 8 carries the numeric Steam id. SteamUser converts it to and from SteamID on each
        /// access.
        /// </summary>
        [ProtoMember(8)]
        private ulong steamUserValue;

        [ProtoMember(9)]
        public bool MissionBeatenReceived;

        public IW_LobbyPlayerInfo()
        {
        }

        public SteamID SteamUser
        {
            get { return new SteamID(steamUserValue); }
            set { steamUserValue = value.ID; }
        }

        public override bool Equals(object obj)
        {
            // ArrayContentsEqual compares the beaten missions element by element; every other
            // field uses its own Equals.
            var that = (obj as IW_LobbyPlayerInfo);
            return
                that != null &&
                this.DeckStatus.Equals(that.DeckStatus) &&
                this.Team.Equals(that.Team) &&
                this.BusyStatus.Equals(that.BusyStatus) &&
                this.IsArtificialPlayer.Equals(that.IsArtificialPlayer) &&
                this.IsHost.Equals(that.IsHost) &&
                this.MissionsBeaten.ArrayContentsEqual(that.MissionsBeaten) &&
                this.steamUserValue.Equals(that.steamUserValue);
        }

        public override int GetHashCode()
        {
            // Combines the field hashes by multiplying by 23 and adding, starting from 17.
            var result = 17;
            result = result * 23 + this.DeckStatus.GetHashCode();
            result = result * 23 + this.Team.GetHashCode();
            result = result * 23 + this.BusyStatus.GetHashCode();
            result = result * 23 + this.IsArtificialPlayer.GetHashCode();
            result = result * 23 + this.IsHost.GetHashCode();
            result = result * 23 + this.MissionsBeaten.GetHashCode();
            result = result * 23 + this.steamUserValue.GetHashCode();
            return result;
        }
    }
}
