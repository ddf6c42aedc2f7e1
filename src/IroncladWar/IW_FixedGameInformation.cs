/*
 * Protobuf record of settings fixed for one match: mission, per-player data keyed by int, mode,
 * victory goal, match and network keys, and an optional story.
 */
using System.Collections.Generic;
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public sealed class IW_FixedGameInformation
    {
        /// <summary>
        /// Protobuf identifies fields on the wire by these member numbers, so changing one breaks
        /// reading data written under the old number.
        /// </summary>
        [ProtoMember (1)] public IW_MissionType Mission;
        [ProtoMember (3)] public Dictionary <int, IW_FixedPlayerInformation> PlayerInformation = new Dictionary <int, IW_FixedPlayerInformation> ();

        [ProtoMember (4)] public GameMode GameMode;

        [ProtoMember (6)] public int CalculatedVictoryPointGoal;

        [ProtoMember (7)] public long MatchID;
        [ProtoMember (8)] public long NetworkKeyForBattle;
        [ProtoMember (9)] public Maybe<IW_StoryType> StoryToShowBeforeMission;
    }
}
