/*
 * Builds the lists of legal targets a card can choose from: rows, columns, board squares or units.
 * Most enumerators share one shape: they start from the battlefield's marcher-and-location pairs
 * or its squares, narrow them with the Where helpers, move to neighbouring squares with the Select
 * helpers, and wrap the result with an As helper. Most results are snapshotted with ToArray when
 * built. The enumerators that follow up an earlier choice read the last prior target, which must
 * be a unit. A few also read the current guide from the global guide widget and narrow their
 * choices while those guide steps are active.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IroncladWar
{
    /// <summary>
    /// All members are static. The enumerators all take the same four inputs, the same ones the
    /// lambdas returned as TargetEnumerationDelegate take, so any of them can serve as a card's
    /// target source.
    /// </summary>
    public static class IW_TargetEnumerators
    {
        /// <summary>
        /// This is a lazy iterator, so the mission's lane flags are read when the caller
        /// enumerates, not when the method is called. With both outer lanes disabled it yields rows
        /// 1 and 2 only.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> AllRows(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            // This is an exclusive bound, so rows 0 to 3 are produced: row 0 is the top lane and
            // row 3 the bottom lane.
            const int maxRow = 3 + 1;
            for (int idx = 0; idx < maxRow; ++idx)
            {
                if (idx == 0 && battlefield.Mission.DisableTopLane)
                {
                    continue;
                }
                if (idx == 3 && battlefield.Mission.DisableBottomLane)
                {
                    continue;
                }
                yield return new IW_BattlefieldTargetRow(idx);
            }
        }

        /// <summary>
        /// Matches by team rather than by owner, so units of any player on the same team count.
        /// Distinct collapses units that share a column: two riflemen at column 4 give a single
        /// column-4 target.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> ColumnsWithInfantryOrEquippableIronclads(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .Where(x => x.Marcher.MarcherAspect.Team == player.Team && x.Marcher.IsInfantryOrEquippableIronclad())
                .Select(x => x.Location.I)
                .Distinct()
                .AsBattlefieldTargetColumns();
        }

        /// <summary>
        /// Starts from the player's spawn-area squares, keeps those that are empty and not blocked
        /// by a trap for this card's suit, and keeps only each square's row index J.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> DeployableRows(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            IEnumerable<IW_IBattlefieldTarget> possibleTargets = player.SpawnArea.Squares
                .WhereIsEmptySquare(battlefield)
                .WhereMarcherCouldTheoreticallyMoveTo(battlefield, cardType)
                .Select(loc => loc.J)
                .AsBattlefieldTargetRows();
            // The guide check runs once, at call time, and filters rows that are already built.
            // The cast cannot fail because AsBattlefieldTargetRows only creates row targets.
            switch (IW_Creator.Instance().GuideWidget.CurrentGuide)
            {
                case IroncladWar_GuideWidget.GuideName.Guide10SelectPrototype:
                case IroncladWar_GuideWidget.GuideName.Guide11SelectDeployLine:
                    // If row 2 is full or blocked, these guide steps get an empty list rather than
                    // falling back to other rows.
                    return possibleTargets.Where(r => ((IW_BattlefieldTargetRow)r).J == 2);

                // The four stacked labels, the blank line included, all share the row 1 filter
                // below.
                case IroncladWar_GuideWidget.GuideName.Guide81SelectScout:
                case IroncladWar_GuideWidget.GuideName.Guide82SelectDeployLine:
                
                case IroncladWar_GuideWidget.GuideName.Guide90SelectInexpRiflemen:
                case IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine:
                    return possibleTargets.Where(r => ((IW_BattlefieldTargetRow)r).J == 1);

                default:
                    return possibleTargets;
            }
        }

        /// <summary>
        /// Deployment anywhere on the board: every square that is empty and that a marcher of this
        /// card type could enter given its trap.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> DeployableSquares(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Squares
                .Select(squareAndLocation => squareAndLocation.Location)
                .WhereIsEmptySquare(battlefield)
                .WhereMarcherCouldTheoreticallyMoveTo(battlefield, cardType)
                .AsBattlefieldTargetSquares();
        }

        public static IEnumerable<IW_IBattlefieldTarget> DeployableSquaresInFirstThreeColumns(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            bool isLeftPlayer = player.SpawnArea.X == 0;
            int columnMin = isLeftPlayer ? 0 : 6;
            int columnMax = isLeftPlayer ? 2 : 8;
            return DeployableSquares(cardType, battlefield, player, priorTargets)
                .OfType<IW_BattlefieldTargetSquare>()
                .Where(x => x.Location.I >= columnMin && x.Location.I <= columnMax)
                .ToArray();
        }

        /// <summary>
        /// Stricter than DeployableSquares: any trap at all excludes the square, not just one that
        /// blocks this card's suit.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> DeployableSquaresForGliderMercenary(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Squares
                .Select(squareAndLocation => squareAndLocation.Location)
                .WhereIsEmptySquare(battlefield)
                .WhereMarcherCouldTheoreticallyMoveTo(battlefield, cardType)
                .WhereIsSquareWithoutTrap(battlefield)
                .AsBattlefieldTargetSquares();
        }

        /// <summary>
        /// Only squares holding a Porch trap qualify; a square with no trap maps to false through
        /// Or. The suit-based trap check is not applied, so emptiness is the only other condition.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> DeployablePorchSquaresForGunslinger(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Squares
                .Where(squareAndLocation => squareAndLocation.Square.TrapState.Apply(trap => trap.Type == IW_TrapTypes.Porch).Or(false))
                .Select(squareAndLocation => squareAndLocation.Location)
                .WhereIsEmptySquare(battlefield)
                .AsBattlefieldTargetSquares();
        }

        /// <summary>
        /// Takes the square one step opposite each allied ironclad's facing. Positions whose
        /// GetSquare has no value are dropped by the emptiness filter, because Or(false) counts
        /// them as not empty.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> DeployableSquaresBehindFriendlyIronclads(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIronclad()
                .SelectSquaresBehindMarchers()
                .WhereIsEmptySquare(battlefield)
                .WhereMarcherCouldTheoreticallyMoveTo(battlefield, cardType)
                .AsBattlefieldTargetSquares();
        }

        /// <summary>
        /// Uses ownership by player ID, not team membership, so an ally's pioneers are not offered.
        /// Pioneers standing in the enemy spawn area are excluded.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> OwnedAssaultPioneerThatCanDeployBarricade(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsOwnedBy(player)
                .Select(marcherAndLocation => marcherAndLocation.Marcher)
                .Where(marcher => marcher.MarcherAspect.MarcherStats == IW_CardTypes.AssaultPioneer)
                .Where(marcher => !battlefield.IsMarcherInEnemySpawnArea(marcher))
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Allied by team, ironclad suit, and a marcher definition that allows equipment.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyIroncladsThatCanEquipParts(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIronclad()
                .WhereCanEquipParts()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Same as FriendlyIroncladsThatCanEquipParts, minus any ironclad standing in the enemy
        /// spawn area.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyIroncladsThatCanEquipPartsAndIsNotInEnemySpawnArea(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIronclad()
                .WhereCanEquipParts()
                .Where(marcherAndLocation => !battlefield.IsMarcherInEnemySpawnArea(marcherAndLocation.Marcher))
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Team comparison, so allied players' units are included as well as the player's own.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyUnits(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Any unit whose team differs from the player's.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> EnemyUnits(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsEnemyOf(player)
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Two separate conditions must both pass: the card definition must not forbid maneuvers,
        /// and the unit must not currently be immobile.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyUnitsThatCanManeuver(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .Where(x => !x.Marcher.MarcherAspect.MarcherStats.Marcher.PreventManeuver)
                .WhereIsAllyOf(player)
                .WhereCanMove()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Every ironclad on the player's team, with no further state checks.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyIronclads(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIronclad()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// An ironclad counts as injured only while its current health is below its effective
        /// maximum; one at full health is left out.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyIroncladsInjured(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIroncladInjured()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Allied ironclads that are not currently immobile.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyIroncladsThatCanMove(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsIronclad()
                .WhereCanMove()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Every infantry unit on the player's team.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> FriendlyInfantry(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            return battlefield.Things
                .WhereIsAllyOf(player)
                .WhereIsInfantry()
                .AsBattlefieldTargetEntities();
        }

        /// <summary>
        /// Being an iterator, the prior-target checks below run only when enumeration starts, not
        /// at call time. A unit that is no longer on the board yields nothing.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> LanesAdjacentToPriorUnit(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            // Count enumerates the whole prior-target sequence; Last then takes the most recent
            // choice, which must be a unit target.
            Verify.Require(priorTargets.Count() > 0, "at least one prior target required");

            IW_Entity targetUnit = Verify.RequireType<IW_BattlefieldTargetEntity>(priorTargets.Last()).Entity;
            Maybe<Index2> unitLocation = battlefield.GetPositionOfEntity(targetUnit);
            if (!unitLocation.HasValue)
            {
                yield break;
            }

            // Offers the rows directly above and below the unit; a unit in row 0 gets only row 1,
            // because row -1 fails the grid check.
            foreach (Direction direction in DirectionExtensions.VerticalDirections)
            {
                Index2 adjacentLocation = unitLocation.Value + direction.ToIndex2();
                if (adjacentLocation.J == 0 && battlefield.Mission.DisableTopLane)
                {
                    continue;
                }
                if (adjacentLocation.J == 3 && battlefield.Mission.DisableBottomLane)
                {
                    continue;
                }
                
                if (battlefield.IsGridLocationValid(adjacentLocation))
                {
                    // During these two guide steps only the bottom row 3 may be offered, so a unit
                    // in row 1 gets no targets there.
                    if (IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide14SelectManenverTarget ||
                        IW_Creator.Instance().GuideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine)
                    {
                        if (adjacentLocation.J == 3)
                        {
                            yield return new IW_BattlefieldTargetRow(adjacentLocation.J);
                        }
                    }
                    else
                    {
                        yield return new IW_BattlefieldTargetRow(adjacentLocation.J);
                    }
                }
            }
        }

        /// <summary>
        /// Not an iterator, so the prior-target checks and the location lookup run immediately and
        /// the result is a fixed array.
        /// </summary>
        public static IEnumerable<IW_IBattlefieldTarget> SquaresThatCanBeJetpackedToByPriorUnit(IW_CardType cardType, IW_IBattlefieldMiniQueries battlefield, IW_IPlayerQueries player, IEnumerable<IW_IBattlefieldTarget> priorTargets)
        {
            Verify.Require(priorTargets.Count() > 0, "at least one prior target required");

            IW_Entity targetUnit = Verify.RequireType<IW_BattlefieldTargetEntity>(priorTargets.Last()).Entity;
            Maybe<Index2> unitLocation = battlefield.GetPositionOfEntity(targetUnit);

            if (unitLocation.HasValue)
            {
                // The jump direction comes from the unit's team facing, so both sides jump toward
                // their own front.
                Direction facing = targetUnit.MarcherAspect.Team.Facing();

                // For a facing step d from location p, the candidates are p+d, p+2d, p+3d and
                // p+4d. Off-grid ones are dropped first, then those the battlefield rejects as a
                // move without pushing, then occupied ones.
                return Enumerable.Range(1, 4)
                    .Select(x => unitLocation.Value + facing.ToIndex2() * x)
                    .WhereIsValidSquare(battlefield)
                    .WhereMarcherCouldActuallyMoveTo(battlefield, targetUnit, unitLocation.Value, false)
                    .WhereIsEmptySquare(battlefield)
                    .AsBattlefieldTargetSquares();
            }
            else
            {
                return Enumerable.Empty<IW_IBattlefieldTarget>();
            }
        }

        /* Parameterized target enumerators */

        public static TargetEnumerationDelegate DeployableSquaresInFrontOfOwnedUnitsWithSpecificMarcherType(IW_CardType marcherType)
        {
            // The returned lambda captures marcherType. For each of the player's own units of that
            // type it takes the square ahead along the team facing, then keeps it only if it is
            // empty and its trap does not block the deploying card.
            return (cardType, battlefield, player, priorTargets) =>
            {
                return battlefield.Things
                    .WhereIsOwnedBy(player)
                    .Where(marcherAndLocation => marcherAndLocation.Marcher.MarcherAspect.MarcherStats == marcherType)
                    .SelectSquaresInFrontOfMarchers()
                    .WhereIsEmptySquare(battlefield)
                    .WhereMarcherCouldTheoreticallyMoveTo(battlefield, cardType)
                    .AsBattlefieldTargetSquares();
            };
        }   
        
        public static TargetEnumerationDelegate OwnedUnitsWithSpecificMarcherType(IW_CardType marcherType)
        {
            // Returns a lambda that closes over marcherType and offers the player's own units, by
            // owner ID, whose stats are that card type.
            return (cardType, battlefield, player, priorTargets) =>
            {
                return battlefield.Things
                    .WhereIsOwnedBy(player)
                    .Select(marcherAndLocation => marcherAndLocation.Marcher)
                    .Where(marcher => marcher.MarcherAspect.MarcherStats == marcherType)
                    .AsBattlefieldTargetEntities();
            };
        }

        /* Complex Where queries */

        public static IEnumerable<IW_MarcherAndLocation> WhereIsOwnedBy(this IEnumerable<IW_MarcherAndLocation> things, IW_IPlayerQueries player)
        {
            // Ownership compares player IDs, while WhereIsAllyOf below compares teams; the two
            // differ when several players share a team.
            return things.Where(x => x.Marcher.OwnerPlayerID == player.PlayerID);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereIsAllyOf(this IEnumerable<IW_MarcherAndLocation> things, IW_IPlayerQueries player)
        {
            // Membership by team equality. WhereIsEnemyOf is its exact complement.
            return things.Where(x => x.Marcher.MarcherAspect.Team == player.Team);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereIsEnemyOf(this IEnumerable<IW_MarcherAndLocation> things, IW_IPlayerQueries player)
        {
            return things.Where(x => x.Marcher.MarcherAspect.Team != player.Team);
        }

        public static IEnumerable<IW_MarcherAndLocation> WhereIsIronclad(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // The suit is read from the marcher's stats card, so the unit's card type decides
            // this, not its current state.
            return things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereIsIroncladInjured(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // Combines the ironclad suit test with health below the effective maximum.
            return things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad && x.Marcher.MarcherAspect.CurrentHealth < x.Marcher.MarcherAspect.EffectiveMaxHealth);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereIsInfantry(this IEnumerable<IW_MarcherAndLocation> things)
        {
            return things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereCanMove(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // Reads the unit's current Immobile flag.
            return things.Where(x => !x.Marcher.MarcherAspect.Immobile);
        }
        
        public static IEnumerable<IW_MarcherAndLocation> WhereCanEquipParts(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // Reads AllowsEquipment from the marcher definition on the unit's stats card.
            return things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Marcher.AllowsEquipment);
        }

        public static IEnumerable<IW_MarcherAndLocation> WhereCanEquipOtherParts(this IEnumerable<IW_MarcherAndLocation> things, IW_CardType parts2Equip)
        {
            // Keeps units that allow equipment and whose slot for this part does not already hold
            // the same card type. The cast wraps the card type in a Maybe so it can be compared
            // with the equipped part.
            return things.Where(x => x.Marcher.MarcherAspect.MarcherStats.Marcher.AllowsEquipment 
                            && x.Marcher.GetCardTypeOfEquippedPart( parts2Equip.Equipment.Slot) != (Maybe<IW_CardType>)parts2Equip);
        }

        public static IEnumerable<Index2> WhereIsEmptySquare(this IEnumerable<Index2> locations, IW_IBattlefieldMiniQueries battlefield)
        {
            // A location with no square maps to false, so it is dropped. A square passes only
            // while its Item has no value.
            return locations.Where(loc => battlefield.GetSquare(loc).Apply(square => !square.Item.HasValue).Or(false));
        }

        public static IEnumerable<Index2> WhereIsSquareWithoutTrap(this IEnumerable<Index2> locations, IW_IBattlefieldMiniQueries battlefield)
        {
            // Passes squares with no trap state at all, whatever the trap type.
            return locations.Where(loc => battlefield.GetSquare(loc).Apply(square => !square.TrapState.HasValue).Or(false));
        }
        
        public static IEnumerable<Index2> WhereIsValidSquare(this IEnumerable<Index2> locations, IW_IBattlefieldMiniQueries battlefield)
        {
            // Grid bounds only; this says nothing about whether the square is occupied.
            return locations.Where(loc => battlefield.IsGridLocationValid(loc));
        }

        /// <summary>
        /// A lazy iterator: locations with no square are skipped, and squares with no trap always
        /// pass. An ironclad is blocked by traps that block bots, infantry by traps that block
        /// infantry, and a WarehouseSentry by any trap, even one with both flags off.
        /// </summary>
        public static IEnumerable<Index2> WhereMarcherCouldTheoreticallyMoveTo(this IEnumerable<Index2> locations, IW_IBattlefieldMiniQueries battlefield, IW_CardType marcherType)
        {
            foreach (Index2 location in locations)
            {
                Maybe<IW_BattlefieldSquare> possibleSquare = battlefield.GetSquare(location);
                if (possibleSquare.HasValue)
                {
                    IW_BattlefieldSquare square = possibleSquare.Value;
                    if (square.TrapState.HasValue)
                    {
                        if (square.TrapState.Value.Type.BlocksBots && marcherType.Suit == CardSuit.Ironclad)
                        {
                            continue;
                        }
                        if ((square.TrapState.Value.Type.BlocksInfantry && marcherType.Suit == CardSuit.Infantry) || 
                            marcherType == IW_CardTypes.WarehouseSentry)
                        {
                            continue;
                        }
                    }
                    yield return location;
                }
            }
        }

        /// <summary>
        /// Turns each absolute location into an offset from the unit's current square for
        /// IsMarcherMoveValid; moving from (2,1) to (4,1) tests the offset (2,0).
        /// </summary>
        public static IEnumerable<Index2> WhereMarcherCouldActuallyMoveTo(this IEnumerable<Index2> locations, IW_IBattlefieldMiniQueries battlefield,
            IW_Entity marcherToMove, Index2 currentLocation, bool allowPushing)
        {
            foreach (Index2 location in locations)
            {
                if (!battlefield.IsMarcherMoveValid(marcherToMove, location - currentLocation, allowPushing))
                {
                    continue;
                }
                yield return location;
            }
        }

        public static IEnumerable<Index2> SelectSquaresBehindMarchers(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // Adds the unit vector of the reversed team facing to each unit's location. The result
            // can lie off the board, so callers filter it.
            return things
                .Select(marcherAndLocation => marcherAndLocation.Location + marcherAndLocation.Marcher.MarcherAspect.Team.Facing().Opposite().ToIndex2());
        }

        public static IEnumerable<Index2> SelectSquaresInFrontOfMarchers(this IEnumerable<IW_MarcherAndLocation> things)
        {
            // Adds the team facing's unit vector to each location; as with the squares behind,
            // off-board results are left for the callers' filters.
            return things
                .Select(marcherAndLocation => marcherAndLocation.Location + marcherAndLocation.Marcher.MarcherAspect.Team.Facing().ToIndex2());
        }

        public static IEnumerable<IW_IBattlefieldTarget> AsBattlefieldTargetRows(this IEnumerable<int> values)
        {
            // ToArray snapshots the targets when this is called, so later board changes do not
            // alter the returned list.
            return values
                .Select(y => new IW_BattlefieldTargetRow(y))
                .Select(x => x)
                .ToArray();
        }

        public static IEnumerable<IW_IBattlefieldTarget> AsBattlefieldTargetColumns(this IEnumerable<int> values)
        {
            // Each column index becomes one column target in a fixed array; duplicates are kept
            // unless the caller removes them.
            return values
                .Select(x => new IW_BattlefieldTargetColumn(x))
                .Select(x => x)
                .ToArray();
        }

        public static IEnumerable<IW_IBattlefieldTarget> AsBattlefieldTargetSquares(this IEnumerable<Index2> values)
        {
            // Each location becomes one square target, captured in an array when called.
            return values
                .Select(loc => new IW_BattlefieldTargetSquare(loc))
                .Select(x => x)
                .ToArray();
        }

        public static IEnumerable<IW_IBattlefieldTarget> AsBattlefieldTargetEntities(this IEnumerable<IW_Entity> values)
        {
            // This overload wraps bare entities, as produced after selecting the marcher from each
            // pair.
            return values
                .Select(entity => new IW_BattlefieldTargetEntity(entity))
                .Select(x => x)
                .ToArray();
        }

        public static IEnumerable<IW_IBattlefieldTarget> AsBattlefieldTargetEntities(this IEnumerable<IW_MarcherAndLocation> values)
        {
            // This overload drops the location and wraps only the marcher, so the targets identify
            // units rather than squares.
            return values
                .Select(marcherAndLocation => new IW_BattlefieldTargetEntity(marcherAndLocation.Marcher))
                .Select(x => x)
                .ToArray();
        }
    }
}
