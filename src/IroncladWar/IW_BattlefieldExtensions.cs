using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar {
	public static class IW_BattlefieldExtensions {
		public static IEnumerable<IW_BattlefieldSquare> GetSquaresAheadOfMarcher(this IBattlefieldQueries battlefieldState, IW_Entity marcher) {
			var marcherTeam = marcher.MarcherAspect.Team;
			var possibleMarcherLocation = battlefieldState.GetPositionOfEntity(marcher);
			if(possibleMarcherLocation.HasValue) {
				var marcherLocation = possibleMarcherLocation.Value;
				// The marcher's lane is every square sharing its J coordinate.
				var squaresInLane = battlefieldState.Squares.Where(pair => pair.Location.J == marcherLocation.J);
				if(marcherTeam == TeamChoice.LeftTeam) {
					// The left team advances toward higher I, so squares are listed nearest-first
					// in increasing I; the right team mirrors this.
					squaresInLane = squaresInLane.Where(pair => pair.Location.I > marcherLocation.I).OrderBy(x => x.Location.I);
				} else {
					squaresInLane = squaresInLane.Where(pair => pair.Location.I < marcherLocation.I).OrderByDescending(x => x.Location.I);
				}
				return squaresInLane.Select(x => x.Square);
			} else {
				// If the marcher has no position, the Verify.Expect check runs and an empty
				// sequence is returned.
				Verify.Expect(false, "AI requested information about a marcher not on the battlefield");
				return Enumerable.Empty<IW_BattlefieldSquare>();
			}
		}
		
		public static IEnumerable<IW_BattlefieldSquareAndLocation> GetSquaresInArbitraryRangeOfMarcher(this IW_IBattlefieldMiniQueries battlefieldState, IW_Entity marcher, IEnumerable<Index2> offsets) {
			var possibleMarcherLocation = battlefieldState.GetPositionOfEntity(marcher);
			if(possibleMarcherLocation.HasValue) {
				foreach(Index2 offset in offsets) {
					Index2 teamAdjustedOffset = offset;
					if(marcher.MarcherAspect.Team == TeamChoice.RightTeam) {
						// Offsets are written for the left team; for the right team (1,0) becomes
						// (-1,0).
						teamAdjustedOffset.I = -teamAdjustedOffset.I;
					}
					var squareLocation = possibleMarcherLocation.Value + teamAdjustedOffset;
					var possibleSquare = battlefieldState.GetSquare(squareLocation);
					// Offsets that land off the board give no square and are skipped.
					if(possibleSquare.HasValue) {
						yield return new IW_BattlefieldSquareAndLocation(squareLocation, possibleSquare.Value);
					}
				}
			}
		}
		
		public static IEnumerable<IW_MarcherAndLocation> GetMarchersInArbitraryRangeOfMarcher(this IBattlefieldQueries battlefieldState, IW_Entity marcher, IEnumerable<Index2> offsets) {
			foreach(var squareAndLocation in battlefieldState.GetSquaresInArbitraryRangeOfMarcher(marcher, offsets)) {
				// Empty squares are skipped, so only occupied squares in range are yielded.
				if(squareAndLocation.Square.Item.HasValue) {
					yield return new IW_MarcherAndLocation(squareAndLocation.Location, squareAndLocation.Square.Item.Value);
				}
			}
		}

		public static IW_MarcherAndLocation[] GetOtherFriendlyMarchers(this IW_IBattlefieldMiniQueries battlefield, IW_Entity marcher) {
			// The object casts force a reference comparison that excludes the marcher itself;
			// every other marcher that is not its enemy is included.
			return battlefield.Things.Where(x => (object)x.Marcher != (object)marcher && !x.Marcher.IsEnemyOf(marcher)).ToArray();
		}
	}
}
