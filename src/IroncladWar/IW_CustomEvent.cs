
namespace IroncladWar
{
  /// <summary>
  /// Not really a "game event". 
  /// Triggers other events in lock-step with on-screen animations.
  /// This is because <see cref="IW_Battlefield" /> and <see cref="IW_BattlefieldEvent" /> are lazy and there is no other way to document that something has occured.
  /// </summary>
  public sealed class IW_CustomEvent : IW_BattlefieldEvent
  {
    public readonly System.Action Action;

    public readonly string Description;

    /// <summary>
    /// The action is stored, not run; it is kept so it can be invoked when the event is reached in
    /// step with the animation.
    /// </summary>
    public IW_CustomEvent(string description, System.Action action)
    {
      Description = description;
      Action = action;
    }

    public override string DebuggerDescription
    {
      get
      {
        return Description;
      }
    }
  }
}
