/*
 * Protobuf record of one player's fixed match data: team, host flag, artificial-player flag and
 * Steam ID.
 */
namespace IroncladWar
{
    using Impeller;
    using ProtoBuf;

    [ProtoContract]
    public sealed class IW_FixedPlayerInformation
    {
        [ProtoMember (2)] public TeamChoice Team;
        [ProtoMember (3)] public bool IsHost;
        [ProtoMember (4)] public bool IsArtificialPlayer;
		[ProtoMember (5)] public ulong SteamID;
	}
}
