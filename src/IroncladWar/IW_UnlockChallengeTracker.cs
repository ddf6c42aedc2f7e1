namespace IroncladWar
{
    using System.Collections.Generic;
    using Impeller;

    /// <summary>
    /// A class that can track one <see cref="IW_UnlockChallenge"/> during gameplay (or more
    /// generically, when tracking <see cref="IW_AchievementEvent"/>s in-game).
    /// </summary>
    public sealed class IW_UnlockChallengeTracker
    {
        /// <summary>
        /// The source challenge that this object is tracking/attempting to complete.
        /// Externally immutable.
        /// </summary>
        public readonly IW_UnlockChallengeType Challenge;

        /// <summary>
        /// All event checkers that must be true in order for the player to complete this
        /// challenge.
        /// </summary>
        private readonly List<AchievementEventChecker> requiredCheckers;

        private readonly System.Action<string> reportMessage;

        private readonly bool showCompletionMessage;

        private readonly bool indicateWinRequired;

        /// <summary>
        /// True if the player failed this challenge (as oppposed to simply not yet completing
        /// it).
        /// </summary>
        private bool failed;

        /// <summary>
        /// Has this challenge been completed?
        /// </summary>
        public bool Completed { get { return this.requiredCheckers.Count == 0 && !this.failed; } } 

        /// <summary>
        /// Events are checked for failure first, then against at most one required checker, so a
        /// single event removes at most one requirement.
        /// </summary>
        public void RecordAchievementEvent(IW_AchievementEvent achievementEvent, IW_PlayerMirror localPlayer)
        {
            // Once failed, a challenge stays failed; no later event can complete it.
            if (this.failed)
            {
                return;
            }

            // A failure event ends tracking before any required checker sees the same event.
            foreach (var failureChecker in this.Challenge.FailureEvents)
            {
                if (failureChecker(achievementEvent, localPlayer))
                {
                    this.failed = true;
                    return;
                }
            }

            for (int i = 0; i < this.requiredCheckers.Count; i++)
            {
                if (this.requiredCheckers[i](achievementEvent, localPlayer))
                {
                    // Removing inside the loop is fine only because the method returns right
                    // after, so no index is skipped.
                    this.requiredCheckers.RemoveAt(i);

                    // Success is reported only on the event that removes the last checker, so it
                    // fires at most once per tracker.
                    if (this.Completed)
                    {
                        this.ReportSuccess();
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Shows nothing when completion messages are off; otherwise the story message asks the
        /// player to still win the match, and the milestone message shows MilestoneText.
        /// </summary>
        private void ReportSuccess()
        {
            // Don't report anything if we've already reported things enough for this achievement.
            if (this.showCompletionMessage)
            {
                if (this.indicateWinRequired)
                {
                    this.reportMessage(string.Format(L._("STORY CHALLENGE: \"{0}\" is complete - now win the match for it to count!"), this.Challenge.Name));
                }
                else
                {
                    this.reportMessage(string.Format(L._("MILESTONE: {0}"), this.Challenge.MilestoneText));
                }
            }
        }
    }
}
