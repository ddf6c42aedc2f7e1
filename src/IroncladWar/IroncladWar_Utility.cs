/*
 * Defines an enum flag test and the protobuf-net contracts for per-entity, per-game and per-player
 * state that changes during a match. The game-state constructor seeds one empty player entry for
 * each player key of the fixed game information and starts both teams at zero victory and shootout
 * points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using IroncladWar;

namespace IroncladWar
{
    public static class IW_UtilityExtensions
    {

        /// <summary>
        /// Checks to see if the given flag is a part of this enum value.
        /// </summary>
        public static bool HasFlag( this System.Enum value, System.Enum flag )
        {
            // Both values go through Convert.ToInt32, and the test is true only when every bit of
            // flag is set in value: 6 & 4 == 4 is true, 6 & 1 == 1 is false, and a zero flag is
            // always true. Enum values outside the int range make Convert.ToInt32 throw
            // OverflowException.
            return ( Convert.ToInt32( value ) & Convert.ToInt32( flag ) ) == Convert.ToInt32( flag );
        }
    }

    /// <summary>
    /// ProtoMember numbers are wire tags, not source order; changing or reusing one stops data
    /// written earlier from reading back into the same fields.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public sealed class IW_VaryingEntityInformation
    {

        [ProtoBuf.ProtoMember(1)]
        public int Health;

        // Dealing with generics.
        [ProtoBuf.ProtoMember(4)]
        public Dictionary<EquipmentSlot, IW_EquipmentState> Equipment = new Dictionary<EquipmentSlot, IW_EquipmentState>( );

        [ProtoBuf.ProtoMember(2)]
        public StopOrGo Control;

        [ProtoBuf.ProtoMember(3)]
        public Impeller.Index2 Position;

        [ProtoBuf.ProtoMember(6)]
        public bool ControlLocked;

        [ProtoBuf.ProtoMember(5)]
        public HashSet<IW_AuraInstance> ActiveAuras = new HashSet<IW_AuraInstance>( );

        [ProtoBuf.ProtoMember(7)]
        public int Fuel;
    }

    [ProtoBuf.ProtoContract]
    public sealed class IW_VaryingGameInformation
    {

        [ProtoBuf.ProtoMember(1)]
        public Dictionary<int, IW_VaryingPlayerInformation> PlayerInformation = new Dictionary<int, IW_VaryingPlayerInformation>( );

        [ProtoBuf.ProtoMember(2)]
        public Boolean Paused = false;

        [ProtoBuf.ProtoMember(4)]
        public Dictionary<TeamChoice, int> TeamVictoryPoints = new Dictionary<TeamChoice, int>( );

        [ProtoBuf.ProtoMember(5)]
        public IW_PendingDeployPreview[] PendingDeployPreviews = new IW_PendingDeployPreview[0];

        [ProtoBuf.ProtoMember(6)]
        public Dictionary<TeamChoice, int> TeamShootoutPoints = new Dictionary<TeamChoice, int>( );


        /// <summary>
        /// protobuf-net, with no SkipConstructor on the contract, creates instances through this
        /// constructor and then fills the tagged members.
        /// </summary>
        public IW_VaryingGameInformation( )
        {

        }

        public IW_VaryingGameInformation( IW_FixedGameInformation fixedGameInformation )
        {
            PlayerInformation = new Dictionary<int, IW_VaryingPlayerInformation>( );
            TeamVictoryPoints = new Dictionary<TeamChoice, int>( );
            PendingDeployPreviews = new IW_PendingDeployPreview[0];
            TeamShootoutPoints = new Dictionary<TeamChoice, int>( );

            {
                PlayerInformation = new Dictionary<int, IW_VaryingPlayerInformation>( );
                // Only the keys are copied; each player starts with default rate, action points
                // and hand size.
                foreach (KeyValuePair<int, IW_FixedPlayerInformation> kvp in fixedGameInformation.PlayerInformation)
                {
                    PlayerInformation[kvp.Key] = new IW_VaryingPlayerInformation( );
                }
            }


            // Both teams get explicit zero entries so that lookups by TeamChoice find a key from
            // the start.
            TeamVictoryPoints[TeamChoice.LeftTeam] = 0;
            TeamVictoryPoints[TeamChoice.RightTeam] = 0;

            TeamShootoutPoints[TeamChoice.LeftTeam] = 0;
            TeamShootoutPoints[TeamChoice.RightTeam] = 0;
        }
    }

    [ProtoBuf.ProtoContract]
    public sealed class IW_VaryingPlayerInformation
    {

        [ProtoBuf.ProtoMember(1)]
        public Single ActionPointRate;

        [ProtoBuf.ProtoMember(2)]
        public int ActionPoints;

        [ProtoBuf.ProtoMember(3)]
        public int HandSize;
    }
}
