/*
 * Serializable description of the lobby's chosen mission and game mode, received in DescribeGame
 * messages as protobuf tags 1 and 3; the parameterless constructor picks the first tutorial in
 * campaign mode.
 */
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public sealed class IW_LobbyGameInfo
    {
        public IW_LobbyGameInfo()
        {
            Mission = IW_MissionTypes.FirstTutorial;
            GameMode = IroncladWar.GameMode.Campaign;
        }

        public IW_LobbyGameInfo(IW_MissionType mission, GameMode gameMode)
        {
            Mission = mission;
            GameMode = gameMode;
        }

        [ProtoMember(1)]
        public IW_MissionType Mission { get; private set; }

        [ProtoMember(3)]
        public GameMode GameMode { get; private set; }
    }
}
