/*
 * Defines achievement archetypes and the static table that configures them. Each
 * IW_AchievementType carries a name, a stat target and two predicate delegates, one over game
 * events and one over the player profile. Both predicates return false by default, so an
 * achievement whose checkers are never replaced can never be met. Load sets Rtfm's name, category
 * and profile check, then registers it with IW_Archetypes under its ID, so Load must run before
 * Rtfm is looked up there.
 */
using Impeller;

namespace IroncladWar {
  public sealed class IW_AchievementType : IW_IArchetype {
    public string Name;
    public string StatName = "STAT_INVALID";
    public int StatValueRequired = 1;

    public AchievementCategory Category;

    public AchievementEventChecker EventChecker = (e, lp) => {
      return false;
    };

    public AchievementProfileChecker ProfileChecker = (p) => {
      return false;
    };

    public IW_ContentID ContentID { get; set; }
    public void Completed() { }

    public void CalculateDerivedValues() { }

    public void Validate() { }

    public override string ToString() {
      return "Achievement: " + Name;
    }
  }


  public static class IW_AchievementTypes {
    /// <summary>
    /// Values are the flavor keys passed to IW_Archetypes.RegisterFlavor; Invalid comes first, so
    /// default(ID) never names a real achievement.
    /// </summary>
    public enum ID {
      Invalid,
      TrampleInfantry,
      CreateANewDeck,
      Rtfm,
      CreateASecondDeck,
      Beastmaster,
      LikeABoss,
      FezLaunchParty,
      MrPlow,
      CreateASecondProfile,
      MicTest,
      ReadStory,
      ClickNewsLink
    }

    private static readonly IW_AchievementType TrampleInfantry = new IW_AchievementType();
    private static readonly IW_AchievementType CreateANewDeck = new IW_AchievementType();
    public static readonly IW_AchievementType Rtfm = new IW_AchievementType();
    private static readonly IW_AchievementType CreateASecondDeck = new IW_AchievementType();
    private static readonly IW_AchievementType Beastmaster = new IW_AchievementType();
    private static readonly IW_AchievementType LikeABoss = new IW_AchievementType();
    private static readonly IW_AchievementType FezLaunchParty = new IW_AchievementType();
    private static readonly IW_AchievementType MrPlow = new IW_AchievementType();
    private static readonly IW_AchievementType CreateASecondProfile = new IW_AchievementType();
    private static readonly IW_AchievementType MicTest = new IW_AchievementType();
    private static readonly IW_AchievementType ReadStory = new IW_AchievementType();
    private static readonly IW_AchievementType ClickNewsLink = new IW_AchievementType();

    public static void Load() {
      Rtfm.Name = "RTFM";
      Rtfm.Category = AchievementCategory.Achievement;
      // Rtfm depends on profile state alone: it is met once the player has dismissed the
      // instruction card.
      Rtfm.ProfileChecker = (p) => {
        return p.InstructionCardDismissed;
      };

      IW_Archetypes.RegisterFlavor(Archetype.Achievement, ID.Rtfm, Rtfm);
    }
  }
}
