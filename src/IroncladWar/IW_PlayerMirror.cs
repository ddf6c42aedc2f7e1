/*
 * Answers player queries from fixed information given at construction and varying information
 * passed in later through DescribeStatus. Until that first call, action points and hand size read
 * 0 and the per-turn rate is Nothing. Spawn area, flags and teammates are looked up through the
 * battlefield mirror.
 */
using System;
using System.Linq;
using Impeller;

namespace IroncladWar
{
	public sealed class IW_PlayerMirror : IW_IPlayerQueries
	{
		private readonly IW_BattlefieldMirror battlefield;
		private readonly int networkID;
		private readonly IW_FixedPlayerInformation fixedInformation;
		private Maybe<IW_VaryingPlayerInformation> varyingInformation;

		public IW_PlayerMirror (IW_BattlefieldMirror battlefield, int networkID, IW_FixedPlayerInformation playerInformation)
		{
			this.battlefield = battlefield;
			this.networkID = networkID;
			this.fixedInformation = playerInformation;
			this.varyingInformation = Maybe.Nothing;
		}

		public int PlayerID { get { return this.networkID; } }
		public TeamChoice Team { get { return this.fixedInformation.Team; } }
		public bool IsHuman { get { return !this.fixedInformation.IsArtificialPlayer; } }
		public IW_SpawnArea SpawnArea {
			// Takes the spawn area for this player's team from the mission settings of the current
			// game mode.
			get { return this.battlefield.Mission.GetSettings (this.battlefield.FixedGameInformation.GameMode).TeamSpawnAreas[this.Team]; }
		}

		public int AvailableActionPoints { get { return this.varyingInformation.Apply (playerInfo => playerInfo.ActionPoints).Or (0); } }
		public Maybe<float> NumberOfActionPointsPerTurn { get { return this.varyingInformation.Apply (playerInfo => playerInfo.ActionPointRate); } }
		public int HandSize { get { return this.varyingInformation.Apply(playerInfo => playerInfo.HandSize).Or(0); } }
		// Only the hand size reaches a mirror, never the cards themselves.
		public ReadOnlyList<IW_CardInstance> GetCardsInHand() { return new ReadOnlyList<IW_CardInstance>(new IW_CardInstance[0]); }
		/// <summary>
		/// Counts flag traps whose current team is this player's team.
		/// </summary>
		public int NumberOfControlPointsControlled {
			get {
				return this.battlefield.Traps
					.Where (x => x.Trap.State.Value.Type == IW_TrapTypes.Flag).Where (x =>
						x.Trap.State.Value.Team.ValueEquals (Team)).Count ();
			}
		}
		public bool HasTeammate{
			get{
				// The count includes every listed player on the team, so a value above one means
				// another player shares it.
				var count=this.battlefield.Players.Values.Where(x=>x.Team==this.Team).Count();
				return count>1;
			}
		}
		public bool IsHost { get { return this.fixedInformation.IsHost; } }
		public bool IsArtificialPlayer { get { return this.fixedInformation.IsArtificialPlayer; } }
		public SteamID SteamID { get { return new SteamID (this.fixedInformation.SteamID); } }

		public void DescribeStatus(IW_VaryingPlayerInformation playerInformation)
		{
			// Replaces the whole varying snapshot, which then feeds every Maybe-based property.
			this.varyingInformation = playerInformation;
		}
	}
}
