/*
 * Central timing and placement constants for marcher deploy and effect animations; the durations
 * are in seconds. DeployDurations maps each DeployAnimation to how long that entry animation runs,
 * and zero marks entries with no timed animation.
 */
using Impeller;
using System.Collections.Generic;

namespace IroncladWar {
  public static class IW_AnimConstants {
    // Deploy durations must be less than the home/enemy deploy delays in IW_SymmetricPlacer
    // EXCEPT for jetpack animation
    public static readonly Dictionary<DeployAnimation, float> DeployDurations =
      new Dictionary<DeployAnimation, float> {
      { DeployAnimation.None, 0.0f },
      { DeployAnimation.Decloak, 0.8f},
      { DeployAnimation.WalkInFromOffscreen, WalkOffscreenTime},
      { DeployAnimation.WalkInFromOffscreenMinus20, WalkOffscreenTime},
      { DeployAnimation.WalkInFromOffscreenMinus10, WalkOffscreenTime},
      { DeployAnimation.WalkInFromOffscreenPlus20, WalkOffscreenTime},
      { DeployAnimation.ManeuverInFromOffscreen, WalkOffscreenTime},
      { DeployAnimation.WalkInSingleSquare, 0.75f},
      { DeployAnimation.PopUp, 0.25f},
      { DeployAnimation.TrapDoorMilitia, 0.0f},
      { DeployAnimation.SpawnedInSquare, 2f},
      { DeployAnimation.Jetpack, 1.275f},
      { DeployAnimation.GliderMilitia, DeployGlideTime},
      { DeployAnimation.ConfederateAssassin, 0.0f},
      { DeployAnimation.Jaegerwalker, 0.75f},
    };

    public const float DeployJetpackTime = 0.5f;
    public const float JetpackLandCoundDelay = 0.4f;
    public const float DeployGlideTime = 1.275f;
    /// <summary>
    /// These values are const, so DeployDurations can read them even though the dictionary is
    /// initialized above them. Changing them to static readonly would make the dictionary read 0
    /// for the walk-in and glide entries.
    /// </summary>
    public const float WalkOffscreenTime = 1.1f;
    public const float MetalFragmentSprayEmitterHeight = 50;
    public const float AirshipDelay = 1;
    public const float AirshipDuration = 5;
    public const float RepeatedMuzzleFlashDelay = 0.125f;

    public static readonly float JetpackFixedMoveDuration = 1;

    // Airships
    public static readonly Index2 AirshipLayerLocation = new Index2(0, 2);
  }
}
