namespace IroncladWar
{
    using Impeller;

    /// <summary>
    /// Data for one unlock challenge; a tracker copies RequiredEvents into its own list and reads
    /// FailureEvents directly.
    /// </summary>
    public sealed class IW_UnlockChallengeType : IW_IArchetype
    {
        /// <summary>
        /// The name of this player achievement (e.g. "Graduated").
        /// </summary>
        public string Name;

        /// <summary>
        /// The descriptive text that should appear if a milestone challenge is completed.
        /// </summary>
        public string MilestoneText;

        /// <summary>
        /// All events that must happen to complete this unlock challenge. To complete this
        /// challenge, all events must happen in one game (and possibly additional events may
        /// occur).
        /// </summary>
        public AchievementEventChecker[] RequiredEvents = new AchievementEventChecker[0];

        /// <summary>
        /// All events that, should they occur, prevent a player from completing this
        /// achievement.
        /// </summary>
        public AchievementEventChecker[] FailureEvents = new AchievementEventChecker[0];

        /// <summary>
        /// An optional test used on the player's deck when checking this challenge (e.g.
        /// ensuring all cards in a promo challenge are special).
        /// </summary>
        public Maybe<DeckChecker> DeckChecker = Maybe.Nothing;


        public IW_ContentID ContentID
        {
            get;
            set;
        }

        /// <summary>
        /// Both members are empty; this type derives and checks nothing.
        /// </summary>
        public void CalculateDerivedValues()
        {
        }

        public void Validate()
        {
        }
    }
}
