/*
 * Chooses and plays the flag animations shown when a trap changes owner. ComputeOwner turns a
 * trap's optional state into an owner value. The two Build methods look up an animator state name
 * for the back or front layer and hand it to the trap flag. Any lookup that finds no entry logs an
 * error and plays nothing.
 */
using Impeller;
using System.Collections.Generic;
using UnityEngine;

namespace IroncladWar
{
    public static class IW_FlagAnimation
    {
        /// <summary>
        /// Used as a dictionary key. A struct without its own Equals compares its field values, so
        /// a freshly built transition with the same two owners finds the entry stored in the table.
        /// </summary>
        private struct FlagTransition
        {
            public readonly TrapOwner PreviousOwner;
            public readonly TrapOwner NextOwner;

            public FlagTransition(TrapOwner previousOwner, TrapOwner nextOwner)
            {
                this.PreviousOwner = previousOwner;
                this.NextOwner = nextOwner;
            }
        }

        /// <summary>
        /// The back-layer capture animation depends only on the new owner; None has no entry.
        /// </summary>
        private static readonly Dictionary<TrapOwner, string> FlagTransitionBacks =
            new Dictionary<TrapOwner, string>()
            {
                { TrapOwner.North, "UnionFlag_CaptureBack" },
                { TrapOwner.South, "ConfederateFlag_CaptureBack" },
                { TrapOwner.Dmitry, "DmitryFlag_CaptureBack" },
                { TrapOwner.France, "FrenchFlag_CaptureBack" },
                { TrapOwner.Germany, "GermanFlag_CaptureBack" }
            };

        /// <summary>
        /// Only the listed pairs have a front animation. For example, None to North plays
        /// UnionFlag_CaptureNeutral, while South to Dmitry, or any change to None, has no entry.
        /// </summary>
        private static readonly Dictionary<FlagTransition, string> FlagTransitionFronts =
            new Dictionary<FlagTransition, string>()
            {
                { new FlagTransition(TrapOwner.None, TrapOwner.North), "UnionFlag_CaptureNeutral" },
                { new FlagTransition(TrapOwner.None, TrapOwner.South), "ConfederateFlag_CaptureNeutral" },
                { new FlagTransition(TrapOwner.None, TrapOwner.Dmitry), "DmitryFlag_CaptureNeutral" },
                { new FlagTransition(TrapOwner.None, TrapOwner.France), "FrenchFlag_CaptureNeutral" },
                { new FlagTransition(TrapOwner.None, TrapOwner.Germany), "GermanFlag_CaptureNeutral" },

                { new FlagTransition(TrapOwner.South, TrapOwner.North), "UnionFlag_CaptureConfederate" },
                { new FlagTransition(TrapOwner.Dmitry, TrapOwner.North), "UnionFlag_CaptureDmitry" },

                { new FlagTransition(TrapOwner.North, TrapOwner.South), "ConfederateFlag_CaptureUnion" },
                { new FlagTransition(TrapOwner.North, TrapOwner.Dmitry), "DmitryFlag_CaptureUnion" },

                { new FlagTransition(TrapOwner.Germany, TrapOwner.France), "FrenchFlag_CaptureGerman" },
                { new FlagTransition(TrapOwner.France,TrapOwner.Germany), "GermanFlag_CaptureFrench" }
            };

        /// <summary>
        /// Idle back and front states per owner, keyed the same way as the capture backs; None has
        /// no entry in either table.
        /// </summary>
        private static readonly Dictionary<TrapOwner, string> FlagIdleBacks =
            new Dictionary<TrapOwner, string>()
            {
                { TrapOwner.North, "UnionFlag_IdleBack" },
                { TrapOwner.South, "ConfederateFlag_IdleBack" },
                { TrapOwner.Dmitry, "DmitryFlag_IdleBack" },
                { TrapOwner.France, "FrenchFlag_IdleBack" },
                { TrapOwner.Germany, "GermanFlag_IdleBack" }
            };

        private static readonly Dictionary<TrapOwner, string> FlagIdleFronts =
            new Dictionary<TrapOwner, string>()
            {
                { TrapOwner.North, "UnionFlag_IdleFront" },
                { TrapOwner.South, "ConfederateFlag_IdleFront" },
                { TrapOwner.Dmitry, "DmitryFlag_IdleFront" },
                { TrapOwner.France, "FrenchFlag_IdleFront" },
                { TrapOwner.Germany, "GermanFlag_IdleFront" }
            };

        /// <summary>
        /// No trap state or no team gives None, RightTeam gives South, and any other team gives
        /// North. This method therefore never produces Dmitry, France or Germany.
        /// </summary>
        public static TrapOwner ComputeOwner(Maybe<IW_TrapState> trapState)
        {
            if (!trapState.HasValue || !trapState.Value.Team.HasValue)
            {
                return TrapOwner.None;
            }
            if (trapState.Value.Team.Value == TeamChoice.RightTeam)
            {
                return TrapOwner.South;
            }
            else
            {
                return TrapOwner.North;
            }
        }

        /// <summary>
        /// An owner missing from the table, such as None, logs an error and returns before anything
        /// is played.
        /// </summary>
        public static void BuildTransitionBack(TrapOwner newOwner, IroncladWar_TrapFlag trapFlag)
        {
            string stateName = string.Empty;

            if (!FlagTransitionBacks.TryGetValue(newOwner, out stateName))
            {
                Debug.LogError("stateName Œ¥’“µΩ");
                return;
            }

            trapFlag.PlayAnimator(IroncladWar_TrapFlag.AnimatorType.Back, stateName);
        }

        /// <summary>
        /// The lookup needs the exact previous-and-new owner pair. A pair that is not listed logs
        /// an error and returns without playing the front animation.
        /// </summary>
        public static void BuildTransitionFront(
            TrapOwner oldOwner, TrapOwner newOwner, IroncladWar_TrapFlag trapFlag)
        {
            string stateName = string.Empty;
            FlagTransition transtion = new FlagTransition(oldOwner, newOwner);

            if (!FlagTransitionFronts.TryGetValue(new FlagTransition(oldOwner, newOwner), out stateName))
            {
                Debug.LogError("stateName Œ¥’“µΩ");
                return;
            }

            trapFlag.PlayAnimator(IroncladWar_TrapFlag.AnimatorType.Front, stateName);
        }
    } 
}
