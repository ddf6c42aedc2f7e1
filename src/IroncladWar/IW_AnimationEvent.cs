/*
 * Battlefield event asking for an animation on a target entity, with a readable description for
 * the debugger.
 */
namespace IroncladWar {
  public sealed class IW_AnimationEvent : IW_BattlefieldEvent {
    public IW_Entity Target;
    public Animation Animation;

    public override string DebuggerDescription {
      get {
        return string.Format("animation {0}", Animation);
      }
    }
  }
}
