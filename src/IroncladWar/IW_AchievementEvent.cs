/*
 * Plain data record for one achievement-relevant game event, with optional participants and team.
 */
using Impeller;

namespace IroncladWar {
  public class IW_AchievementEvent {
    public AchievementEventType Type;
    public Maybe<IW_Entity> Source;
    public Maybe<IW_Entity> Target;
    public Maybe<TeamChoice> Team;
  }
}
