/*
 * Keeps a queue of falling-flap animations for a single displayed character, each flap taking 0.2
 * seconds to fall. Update advances every active flap by the elapsed time and drops finished flaps
 * from the front of the queue. SetCharacter only records the target character.
 */
using Impeller;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
namespace IroncladWar
{
    public sealed class IW_FlapDisplayWidget<TKey>
    {
        private sealed class FlapAnimation
        {
            public bool Finished { get; private set; }

            public float Progress { get; private set; }
            /// <summary>
            /// Progress grows by seconds divided by 0.2. Finished is set only on the first call
            /// after Progress has reached 1, so with 0.1-second steps Progress goes 0.5, then 1.0,
            /// and the flap finishes on the third call.
            /// </summary>
            public void Advance(float seconds)
            {
                if (this.Progress < 1.0f)
                {
                    this.Progress += seconds / IW_FlapDisplayWidget<TKey>.SecondsToFall;
                }
                else
                {
                    this.Finished = true;
                }
            }
        }

        private static readonly float SecondsBetweenFallingFlaps = 0.02f;
        private static readonly float SecondsToFall = 0.2f;
        private int currentIndex;
        private List<FlapAnimation> activeAnimations = new List<FlapAnimation>();
        private TKey targetCharacter;
        private float secondsUntilNextFlapCanFall;

        public IW_FlapDisplayWidget()
        {
        }
        public void Update(float seconds)
        {
            foreach (var animation in this.activeAnimations)
            {
                animation.Advance(seconds);          
            }

            // At most one animation, the first, is removed per call. A finished flap behind an
            // unfinished one therefore stays in the list until the ones ahead of it are removed.
            if (this.activeAnimations.Count > 0)
            {
                var first = this.activeAnimations[0];
                if (first.Finished)
                {
                    this.activeAnimations.RemoveAt(0);
                }
            }
        }

        public void SetCharacter(TKey character)
        {
            targetCharacter = character;
        }
    } 
}
