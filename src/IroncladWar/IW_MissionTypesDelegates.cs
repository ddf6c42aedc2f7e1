/*
 * Static delegate implementations for mission event hooks: mission start and end, react-phase
 * start, client turn-phase advance and background-effect timing. Battlefield handlers read
 * squares, players and the turn number through IW_IBattlefieldCardCommands. They then act
 * directly, by playing animations or deploying traps and marchers, or they queue IW_CustomEvent
 * closures and IW_AttackEvent hits at staggered timing values. Most artillery patterns follow one
 * scheme: a marker event at a base time plus TimeBetweenArtilleryHits per target, and a hit
 * TimeBeforeArtilleryHits after that. Random choices go through battlefield.RandomGenerator or
 * pop.Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// The classes of mission events take delegates as constructor arguments, which define
	/// the actual functionality of the event. Often the methods that implement these delegates
	/// are found in the mission classes. This class contains the full list of delegates that
	/// events take as an argument, and the methods that implement them. Exiting methods on mission types
	/// were moved here since they were missing the "Mission" within their names.
	/// </summary>
    public static class IW_MissionTypesDelegates
    {
        /// <summary>
        /// Plays the UnitAttacks animation on every heavy-wreckage prop at mission start. Squares
        /// without an item are filtered out before Item.Value is read.
        /// </summary>
        public static void ThirdTutorial_CampaignSettings_OnMissionStart(IW_IBattlefieldCardCommands battlefield)
        {
            var heavyWreckages = from square in battlefield.Squares
                         where square.Square.Item.HasValue &&
                             square.Square.Item.Value.MarcherAspect.MarcherStats == IW_CardTypes.PropHeavyWreckage
                         select square;

            // The LINQ query is deferred, so the squares are scanned only when ForEach enumerates
            // it here.
            heavyWreckages.ForEach(square => battlefield.PlayAnimation(square.Square.Item.Value, Animation.UnitAttacks));
        }

        /// <summary>
        /// Returns a random value bounded by 10 on the first call and a value between 3 and 17 on
        /// every later call.
        /// </summary>
        public static float SwampVA_GetNextBackgroundEffect(IW_Population pop, IW_IBattlefieldVisualEffects battlefieldVisuals, bool firstCall)
        {
            if (firstCall)
            {
                return pop.Random.NextFloat(10);
            }
            else
            {
                return pop.Random.NextFloat(3, 17);
            }
        }

        /// <summary>
        /// Plays the factory fort explosion only when winningTeam holds LeftTeam; Nothing or the
        /// other team plays nothing. The animation is given default(Index2) rather than a square
        /// taken from the battlefield.
        /// </summary>
        public static void HoustonTX_CampaignSettings_OnMissionEnd(IW_IBattlefieldCardCommands battlefield, Maybe<TeamChoice> winningTeam)
        {
            // Factory fort explosion.
            if (winningTeam.ValueEquals(TeamChoice.LeftTeam))
            {
                battlefield.PlayAnimation(default(Index2), Animation.FactoryFortExplode);
            }
        }

        /// <summary>
        /// Runs on a seven-turn cycle. Turns 1, 8, 15 and so on preview the airship, the turn right
        /// after each preview (2, 9, 16 and so on) bombards, and every other turn does nothing.
        /// </summary>
        public static void SanFranciscoCA_CampaignSettings_OnReactPhaseStart(IW_IBattlefieldCardCommands battlefield)
        {
            if ((battlefield.TurnNumber - 1) % 7 == 0)
            {
                // Airship preview.
                battlefield.PlayAnimation(Index2.Zero, Animation.AirshipPreview);
            }
            else if ((battlefield.TurnNumber - 2) % 7 == 0)
            {
                // Airship attack.
                List<Index2> targetSquares = new List<Index2>();

                // The starting targets are the locations of every LeftTeam unit on the field.
                foreach (var square in battlefield.Squares)
                {
                    if (square.Square.Item.HasValue && square.Square.Item.Value.MarcherAspect.Team == TeamChoice.LeftTeam)
                    {
                        targetSquares.Add(square.Location);
                    }
                }

                // Shuffling before pruning makes the kept units a random subset. RemoveAt(0) then
                // drops entries from the front until the count equals AirshipBombardmentHitCount.
                battlefield.RandomGenerator.Shuffle(targetSquares);

                // Prune down to the target count.
                while (targetSquares.Count > IW_GameConstants.AirshipBombardmentHitCount)
                {
                    targetSquares.RemoveAt(0);
                }

                // Add more random squares.
                while (targetSquares.Count < IW_GameConstants.AirshipBombardmentHitCount)
                {
                    Index2 testSquare = new Index2(battlefield.RandomGenerator.NextInt(9), battlefield.RandomGenerator.NextInt(4));

                    Maybe<IW_BattlefieldSquare> square = battlefield.GetSquare(testSquare);

                    if (!targetSquares.Contains(testSquare) && square.HasValue &&
                        !square.Value.Item.HasValue)
                    {
                        // This square is empty and not already a target.
                        targetSquares.Add(testSquare);
                    }
                }

                targetSquares.Sort((first, second) => -first.I.CompareTo(second.I));

                // Copy the targets for the lambda closure to copy.
                List<Index2> sortedTargetList = targetSquares;

                // The bombardment animation is queued at timing value 1 with the whole sorted
                // list, ahead of the per-target markers.
                battlefield.QueueBattlefieldEvent(1, new IW_CustomEvent("airship attack",
                    () =>
                    {
                        battlefield.PlayAirshipBombardmentAnimation(sortedTargetList);
                    }));

                battlefield.QueueBattlefieldEvent(6, new IW_CustomEvent("deploy end of react phase", Utility.NullAction));

                for (int i = 0; i < sortedTargetList.Count; i++)
                {
                    // Each target is copied into a per-iteration local so every closure captures
                    // its own target. Capturing i directly would leave every closure reading the
                    // final loop value.
                    Index2 lambdaSafeTarget = sortedTargetList[i];

                    // Target i gets its marker at 1 + TimeBetweenArtilleryHits × i and its
                    // 2-damage hit TimeBeforeArtilleryHits later. For example, with TimeBetween
                    // 0.5 and TimeBefore 1, target 2 is marked at 2 and hit at 3.
                    battlefield.QueueBattlefieldEvent(
                        1 + IW_GameConstants.TimeBetweenArtilleryHits * i,
                        new IW_CustomEvent("add marker",
                            () =>
                            {
                                battlefield.PlayAnimation(lambdaSafeTarget, Animation.ArtilleryMarker);
                            }));

                    battlefield.QueueBattlefieldEvent(
                        1 + IW_GameConstants.TimeBetweenArtilleryHits * i + IW_GameConstants.TimeBeforeArtilleryHits,
                        new IW_AttackEvent
                        {
                            Target = lambdaSafeTarget,
                            Damage = 2,
                            HitAnimation = Animation.UnitHitByArtillery
                        });
                }
            }
        }

        /// <summary>
        /// Only React phases are handled. On turns 3, 18 and 31 a localized line is picked into
        /// boardCommand, and on every other turn it stays Nothing.
        /// </summary>
        public static void SanFranciscoCA_CampaignSettings_OnClientTurnPhaseAdvance(BattlefieldWidget battlefieldWidget, IW_IBattlefieldMiniQueries battlefield, IW_Population pop, System.Tuple<BattlefieldTurnPhase, int> phaseAndTurn)
        {
            if (phaseAndTurn.Item1 != BattlefieldTurnPhase.React)
            {
                return;
            }

            #pragma warning disable 162
            Maybe<string> boardCommand = Maybe.Nothing;
            #pragma warning restore 162

            if (phaseAndTurn.Item2 == 3)
            {
                boardCommand = L._("Keep them away while we fix this mess!", null);
            }
            else if (phaseAndTurn.Item2 == 18)
            {
                boardCommand = L._("We're getting there. Keep it up!", null);
            }
            else if (phaseAndTurn.Item2 == 31)
            {
                boardCommand = L._("Nearly there!", null);
            }

            if (boardCommand.HasValue)
            {
            }
        }

        /// <summary>
        /// Plays the airship retreat animation only when the match result holds LeftTeam.
        /// </summary>
        public static void SanFranciscoCA_CampaignSettings_OnMissionEnd(IW_IBattlefieldCardCommands battlefield, Maybe<TeamChoice> matchResult)
        {
            if (matchResult.HasValue && matchResult.Value == TeamChoice.LeftTeam)
            {
                battlefield.PlayAnimation(default(Index2), Animation.AirshipRetreat);
            }
        }

        /// <summary>
        /// The first call returns a value bounded by 10. Later calls first draw choice from
        /// NextInt(4), which advances pop.Random, and then return a value between 10 and 40.
        /// </summary>
        public static float SeattleWA_GetNextBackgroundEffect(IW_Population pop, IW_IBattlefieldVisualEffects battlefieldVisuals, bool firstCall)
        {
            if (firstCall)
            {
                return pop.Random.NextFloat(10);
            }

            int choice = pop.Random.NextInt(4);

            switch (choice)
            {
                case 0:
                    // No special effect.
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
            }

            if (IW_GameGlobal.Settings.EnableScreenFlash)
            {
            }

            return pop.Random.NextFloat(10, 40);
        }

        /// <summary>
        /// Schedules the defeat sequence on pop. A bloom change comes at 0.9583, every unit and
        /// trap is cleared at 1, the bloom reverses at 1.5 and BlustFadeDirection changes at 9.
        /// </summary>
        public static void SeattleWA_DmitryDefeatEffects(BattlefieldWidget playerUI, IW_IBattlefieldMiniQueries battlefield, IW_Population pop)
        {
            pop.ScheduleEvent(1f, () =>
            {
                // Destroy all creatures in the battlefield.
                foreach (var army in battlefield.Things)
                {
                    // Every thing on the field plays the generic death animation through
                    // IW_Animations.Play, using the player UI.
                    IW_Animations.Play(battlefield, pop, Animation.UnitDiesGenerically, army.Location, army.Marcher, playerUI);
                }

                // Despawn all traps in the battlefield.
                Utility.ForEach(battlefield.Squares, bsal =>
                {
                    // The trap animation is ended before Item is cleared, so each square is left
                    // without both its item and its running trap animation.
                    bsal.Square.TrapAnimationManager.SetEnd();
                    bsal.Square.Item = Maybe.Nothing;
                });
            });

            pop.ScheduleEvent(0.9583f, () =>
            {
                // Set shortly before the destruction at 1; this positive value is replaced by -1
                // at 1.5.
                playerUI.BloomFadeDirection = 200000f;
            });

            pop.ScheduleEvent(1.5f, () =>
            {
                playerUI.BloomFadeDirection = -1f;
            });

            pop.ScheduleEvent(9, () =>
            {
                playerUI.BlustFadeDirection = 0.2f;
            });
        }

        /// <summary>
        /// Each react phase queues one "seattle special" event at a random time between 0.5 and 1.
        /// When it runs, it may drop a money crate or, if no crate spawns, shell one row.
        /// </summary>
        public static void SeattleWA_SkirmishSettings_OnReactPhaseStart(IW_IBattlefieldCardCommands battlefield)
        {
            battlefield.QueueBattlefieldEvent(battlefield.RandomGenerator.NextFloat(0.5f, 1f), new IW_CustomEvent("seattle special",
                () =>
                {
                    bool crowdControlSpawned = false;

                    if (battlefield.RandomGenerator.Chance(0.3))
                    {
                        // Get a random empty grid square to drop the crate in.
                        List<Index2> emptyList = new List<Index2>();

                        for (int i = 3; i <= 5; ++i)
                        {
                            for (int j = 0; j <= 3; ++j)
                            {
                                Index2 testIndex = new Index2(i, j);

                                if (battlefield.IsGridLocationEmpty(testIndex) && battlefield.IsTrapDeployLocationValid(testIndex))
                                {
                                    emptyList.Add(new Index2(i, j));
                                }
                            }
                        }

                        // If the 30% roll succeeds but no candidate is free, no crate spawns and
                        // the artillery roll below still gets its chance.
                        if (emptyList.Count > 0)
                        {
                            Index2 square = battlefield.RandomGenerator.Choice(emptyList);

                            // Spawn a random Crowd Control square if we found an empty space.
                            battlefield.DeployTrap(square, IW_TrapTypes.MoneyCrate, 0, Maybe.Nothing);

                            crowdControlSpawned = true;
                        }
                    }

                    // Artillery fires only when no crate spawned, and then only on its own 30%
                    // roll. After a failed crate roll that comes to 0.7 × 0.3 = 0.21 overall.
                    if (!crowdControlSpawned && battlefield.RandomGenerator.Chance(0.3))
                    {
                        // Pick one row to target.
                        int row = battlefield.RandomGenerator.NextInt(3, 6);

                        for (int col = 0; col < IW_GameConstants.GridSquareCount.J; col++)
                        {
                            Index2 artilleryTarget = new Index2(row, col);

                            // Column col is marked at TimeBetweenArtilleryHits × col and hit for 2
                            // damage TimeBeforeArtilleryHits later. artilleryTarget is declared
                            // inside the loop body, so each closure keeps its own column.
                            battlefield.QueueBattlefieldEvent(
                                IW_GameConstants.TimeBetweenArtilleryHits * col,
                                new IW_CustomEvent("add marker",
                                    () =>
                                    {
                                        battlefield.PlayAnimation(artilleryTarget, Animation.ArtilleryMarker);
                                    }));

                            battlefield.QueueBattlefieldEvent(
                                IW_GameConstants.TimeBetweenArtilleryHits * col + IW_GameConstants.TimeBeforeArtilleryHits,
                                new IW_AttackEvent
                                {
                                    Target = artilleryTarget,
                                    Damage = 2,
                                    HitAnimation = Animation.UnitHitByArtillery
                                });
                        }
                    }
                }));
        }

        /// <summary>
        /// On every react phase, each PrototypeChassis standing at I == 5 gets a VeteranRiflemen
        /// deployed for the opponent at (7, J) in its own column. A chassis that stays at I == 5
        /// therefore triggers another spawn each phase.
        /// </summary>
        public static void NewGamePlus_FirstTutorial_CampaignSettings_OnReactPhaseStart(IW_IBattlefieldCardCommands battlefield)
        {
            foreach (IW_BattlefieldSquareAndLocation square in battlefield.Squares)
            {
                if (square.Square.Item.HasValue &&
                    square.Square.Item.Value.MarcherAspect.MarcherStats == IW_CardTypes.PrototypeChassis)
                {
                    if (square.Location.I == 5)
                    {
                        // First() throws InvalidOperationException if no player's Team matches the
                        // mission's OpponentTeam.
                        IW_IPlayerQueries opponent = battlefield.Players.Values.Where(player => player.Team == battlefield.Mission.OpponentTeam).First();
                        IW_Entity marcher = battlefield.CreateMarcher(IW_CardTypes.VeteranRiflemen, opponent, false);
                        Index2 target = new Index2(7, square.Location.J);
                        battlefield.DeployMarcher(target, marcher, false, true, false);
                        marcher.MarcherAspect.Control = StopOrGo.Stop;
                    }
                }
            }
        }

        /// <summary>
        /// Only on turn 1, five fixed squares are shelled for 4 damage each, in array order.
        /// </summary>
        public static void DLC2_Mission3_CampaignSettings_OnReactPhaseStart(IW_IBattlefieldCardCommands battlefield)
        {
            if (battlefield.TurnNumber == 1)
            {
                Index2[] strikeSquares =
                {
                    new Index2(7, 1),
                    new Index2(6, 3),
                    new Index2(4, 0),
                    new Index2(2, 2),
                    new Index2(0, 0)
                };

                for (int i = 0; i < strikeSquares.Length; ++i)
                {
                    Index2 artilleryTarget = strikeSquares[i];

                    // Strike i is marked at 1.5 + TimeBetweenArtilleryHits × i and hit
                    // TimeBeforeArtilleryHits later. The 1.5 offset delays the whole pattern after
                    // the phase starts.
                    battlefield.QueueBattlefieldEvent(
                        1.5f + IW_GameConstants.TimeBetweenArtilleryHits * i,
                        new IW_CustomEvent("add marker",
                            () =>
                            {
                                battlefield.PlayAnimation(artilleryTarget, Animation.ArtilleryMarker);
                            }));

                    battlefield.QueueBattlefieldEvent(1.5f + IW_GameConstants.TimeBetweenArtilleryHits * i + IW_GameConstants.TimeBeforeArtilleryHits, new IW_AttackEvent
                    {
                        Target = artilleryTarget,
                        Damage = 4,
                        HitAnimation = Animation.UnitHitByArtillery
                    });
                }
            }
        }

        /// <summary>
        /// Runs only in stage 0, on a four-turn cycle. Turns where TurnNumber % 4 == 2 (2, 6, 10
        /// and so on) place four numbered artillery markers, and every other turn fires whichever
        /// markers are on the field.
        /// </summary>
        public static void DLC2_Mission4_CampaignSettings_OnReactPhaseStart(IW_IBattlefieldCardCommands battlefield)
        {
            if (battlefield.CurrentStage == 0)
            {
                if (battlefield.TurnNumber % 4 == 2)
                {
                    // Create new markers for the coming three turns.
                    for (int i = 0; i < 4; i++)
                    {
                        Index2 strikeLocation = new Index2(-1, -1);

                        while (!battlefield.IsTrapDeployLocationValid(strikeLocation))
                        {
                            strikeLocation = new Index2(battlefield.RandomGenerator.NextInt(0, 2) + (3 - i) * 2, battlefield.RandomGenerator.NextInt(0, 4));
                        }

                        // strikeOrder is stored as the trap's state, which links each marker to
                        // the fire event with the same order.
                        int strikeOrder = i;

                        battlefield.QueueBattlefieldEvent(0.5f + IW_GameConstants.TimeBetweenArtilleryHits * i,
                            new IW_CustomEvent("create artillery marker",
                                () =>
                                {
                                    battlefield.DeployTrap(strikeLocation, IW_TrapTypes.ArtilleryMarker, strikeOrder, Maybe.Nothing);
                                }));
                    }
                }
                else
                {
                    // Fire off each row.
                    for (int i = 0; i < 4; i++)
                    {
                        // The copy keeps each closure on its own order. Fire event i is queued at
                        // 0.5 + TimeBetweenArtilleryHits × i, matching the staggering used when
                        // the markers were placed.
                        int strikeOrder = i;

                        battlefield.QueueBattlefieldEvent(0.5f + IW_GameConstants.TimeBetweenArtilleryHits * strikeOrder,
                            new IW_CustomEvent("fire artillery",
                                () =>
                                {
                                    foreach (var square in battlefield.Squares)
                                    {
                                        // Each marker whose State equals this event's order is
                                        // removed, and its square receives a 2-damage attack
                                        // queued without a timing value.
                                        if (square.Square.TrapState.HasValue && square.Square.TrapState.Value.Type == IW_TrapTypes.ArtilleryMarker && square.Square.TrapState.Value.State == strikeOrder)
                                        {
                                            battlefield.RemoveTrap(square.Location);

                                            battlefield.QueueBattlefieldEvent(new IW_AttackEvent
                                            {
                                                Target = square.Location,
                                                Damage = 2,
                                                HitAnimation = Animation.UnitHitByArtillery
                                            });
                                        }
                                    }
                                }));
                    }
                }
            }
        }
    }
}
