/*
 * Loads the game's sound files once through Global.Platform.LoadSound and exposes each handle as a
 * static readonly field, grouped in nested static classes that mirror the folders under Sounds/.
 * Each nested class is a separate type with its own initializer, so its sounds load no later than
 * the first read of one of its fields, and reading a parent's fields never loads a child's sounds.
 * Global.Platform must already return a usable platform when any of these classes initializes.
 * Groups of numbered variants also publish an All array that gathers their handles.
 */
#region

using Impeller;

#endregion

/// <summary>
/// With no static constructor, the runtime may initialize this class before first use, but its
/// fields still load top to bottom; if one LoadSound call throws, initialization fails with
/// TypeInitializationException and every later read of any of these six fields throws again.
/// </summary>
public static class Sounds {
  /// <summary>
  /// The path string goes to LoadSound unchanged, so renaming or moving a .wav means editing the
  /// matching literal here; the compiler cannot check it.
  /// </summary>
  public static readonly ISoundHandle ArtilleryMark    = Global.Platform.LoadSound(path: "Sounds/ArtilleryMark.wav");
  public static readonly ISoundHandle DmitryFlyBy      = Global.Platform.LoadSound(path: "Sounds/DmitryFlyBy.wav");
  public static readonly ISoundHandle InfantryHealed   = Global.Platform.LoadSound(path: "Sounds/InfantryHealed.wav");
  public static readonly ISoundHandle StartGame        = Global.Platform.LoadSound(path: "Sounds/StartGame.wav");
  public static readonly ISoundHandle MarcherGo        = Global.Platform.LoadSound(path: "Sounds/MarcherGo.wav");
  public static readonly ISoundHandle MarcherStop      = Global.Platform.LoadSound(path: "Sounds/MarcherStop.wav");

  /// <summary>
  /// Attack holds 32 direct handles; reading any one of them loads all 32 together, while nested
  /// groups such as Cannon and Musket wait for reads of their own fields.
  /// </summary>
  public static class Attack {
    public static readonly ISoundHandle AntiMaterialRifle  = Global.Platform.LoadSound(path: "Sounds/Attack/AntiMaterialRifle.wav");
    public static readonly ISoundHandle ArrowBarrage       = Global.Platform.LoadSound(path: "Sounds/Attack/ArrowBarrage.wav");
    public static readonly ISoundHandle Artillery          = Global.Platform.LoadSound(path: "Sounds/Attack/Artillery.wav");
    public static readonly ISoundHandle AssaultPioneer     = Global.Platform.LoadSound(path: "Sounds/Attack/AssaultPioneer.wav");
    public static readonly ISoundHandle AssaultSaber       = Global.Platform.LoadSound(path: "Sounds/Attack/AssaultSaber.wav");
    public static readonly ISoundHandle Dragon             = Global.Platform.LoadSound(path: "Sounds/Attack/Dragon.wav");
    public static readonly ISoundHandle Drill              = Global.Platform.LoadSound(path: "Sounds/Attack/Drill.wav");
    public static readonly ISoundHandle EagleWarrior       = Global.Platform.LoadSound(path: "Sounds/Attack/EagleWarrior.wav");
    public static readonly ISoundHandle Emancipator        = Global.Platform.LoadSound(path: "Sounds/Attack/Emancipator.wav");
    public static readonly ISoundHandle Epee               = Global.Platform.LoadSound(path: "Sounds/Attack/Epee.wav");
    public static readonly ISoundHandle FieldMedic         = Global.Platform.LoadSound(path: "Sounds/Attack/FieldMedic.wav");
    public static readonly ISoundHandle FlameJets          = Global.Platform.LoadSound(path: "Sounds/Attack/FlameJets.wav");
    public static readonly ISoundHandle FlugelHorn         = Global.Platform.LoadSound(path: "Sounds/Attack/FlugelHorn.wav");
    public static readonly ISoundHandle FoxAmbusher        = Global.Platform.LoadSound(path: "Sounds/Attack/FoxAmbusher.wav");
    public static readonly ISoundHandle GatlingGun         = Global.Platform.LoadSound(path: "Sounds/Attack/GatlingGun.wav");
    public static readonly ISoundHandle GrapeshotCannon    = Global.Platform.LoadSound(path: "Sounds/Attack/GrapeshotCannon.wav");
    public static readonly ISoundHandle Grenadier          = Global.Platform.LoadSound(path: "Sounds/Attack/Grenadier.wav");
    public static readonly ISoundHandle InfernoCannon      = Global.Platform.LoadSound(path: "Sounds/Attack/InfernoCannon.wav");
    public static readonly ISoundHandle Lumberjack         = Global.Platform.LoadSound(path: "Sounds/Attack/Lumberjack.wav");
    public static readonly ISoundHandle MaxsTrumpet        = Global.Platform.LoadSound(path: "Sounds/Attack/MaxsTrumpet.wav");
    public static readonly ISoundHandle Mitrailleuse       = Global.Platform.LoadSound(path: "Sounds/Attack/Mitrailleuse.wav");
    public static readonly ISoundHandle OfficersSaber      = Global.Platform.LoadSound(path: "Sounds/Attack/OfficersSaber.wav");
    public static readonly ISoundHandle Sharpshooter       = Global.Platform.LoadSound(path: "Sounds/Attack/Sharpshooter.wav");
    public static readonly ISoundHandle ShotgunMercenary   = Global.Platform.LoadSound(path: "Sounds/Attack/ShotgunMercenary.wav");
    public static readonly ISoundHandle SousLieutenant     = Global.Platform.LoadSound(path: "Sounds/Attack/SousLieutenant.wav");
    public static readonly ISoundHandle Spear              = Global.Platform.LoadSound(path: "Sounds/Attack/Spear.wav");
    public static readonly ISoundHandle Tomahawk           = Global.Platform.LoadSound(path: "Sounds/Attack/Tomahawk.wav");
    public static readonly ISoundHandle Trumpet            = Global.Platform.LoadSound(path: "Sounds/Attack/Trumpet.wav");
    public static readonly ISoundHandle Voltigeur          = Global.Platform.LoadSound(path: "Sounds/Attack/Voltigeur.wav");
    /// <summary>
    /// A field name may appear only once per class, so a second WoodChipper here would not compile,
    /// while the same name inside another nested class is allowed.
    /// </summary>
    public static readonly ISoundHandle WarehouseSentryRocket = Global.Platform.LoadSound(path: "Sounds/Attack/WarehouseSentryRocket.wav");
    public static readonly ISoundHandle WoodChipper           = Global.Platform.LoadSound(path: "Sounds/Attack/WoodChipper.wav");
    public static readonly ISoundHandle Wrench          = Global.Platform.LoadSound(path: "Sounds/Attack/Wrench.wav");

    /// <summary>
    /// Attack.Cannon, Hit.Cannon and Reload.Cannon are distinct types sharing a short name, each
    /// loading its own file, so callers must qualify which one they mean.
    /// </summary>
    public static class Cannon {
        public static readonly ISoundHandle v01     = Global.Platform.LoadSound(path: "Sounds/Attack/Cannon/v01.wav");
        /// <summary>
        /// Initializers run in textual order, so All must stay below v01: moved above it, the array
        /// would be built while v01 is still null and would hold a null entry.
        /// </summary>
        public static readonly ISoundHandle[] All   = new[] { v01 };
    }

    /// <summary>
    /// Musket's initializer loads only Improved; Carbine and Rifled are separate nested types that
    /// load on their own first use.
    /// </summary>
    public static class Musket {
      public static readonly ISoundHandle Improved     = Global.Platform.LoadSound(path: "Sounds/Attack/Musket/Improved.wav");
      /// <summary>
      /// This All lists only Improved, not the Carbine or Rifled handles, which keep All arrays of
      /// their own.
      /// </summary>
      public static readonly ISoundHandle[]     All      = new[] { Improved };

      public static class Carbine {
        public static readonly ISoundHandle v01         = Global.Platform.LoadSound(path: "Sounds/Attack/Musket/Carbine/v01.wav");
        public static readonly ISoundHandle[]     All     = new[] { v01 };
        }

      /// <summary>
      /// Carbine and Rifled each load a v01 from their own subfolder under Musket; the shared field
      /// name v01 never clashes because each sits in its own type.
      /// </summary>
      public static class Rifled {
        public static readonly ISoundHandle v01         = Global.Platform.LoadSound(path: "Sounds/Attack/Musket/Rifled/v01.wav");
        public static readonly ISoundHandle[]     All     = new[] { v01 };
        }
      }

    /// <summary>
    /// Revolver and Rocket follow the single-variant pattern: one numbered handle and an All array
    /// of length 1 holding it.
    /// </summary>
    public static class Revolver {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Attack/Revolver/v01.wav");
      public static readonly ISoundHandle[]     All         = new[] { v01 };
      }

    public static class Rocket {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Attack/Rocket/v01.wav");
      public static readonly ISoundHandle[]     All         = new[] { v01 };
      }

    /// <summary>
    /// Sabre declares no fields, only the Officer group, so a read of Sabre.Officer.v01 loads the
    /// two officer variants and nothing else.
    /// </summary>
    public static class Sabre {
      public static class Officer {
        public static readonly ISoundHandle v01         = Global.Platform.LoadSound(path: "Sounds/Attack/Sabre/Officer/v01.wav");
        public static readonly ISoundHandle v02         = Global.Platform.LoadSound(path: "Sounds/Attack/Sabre/Officer/v02.wav");
        /// <summary>
        /// Of all the All arrays here, only this one has two entries, in written order: index 0 is
        /// v01 and index 1 is v02.
        /// </summary>
        public static readonly ISoundHandle[]     All     = new[] { v01, v02 };
        }
      }
    }

  /// <summary>
  /// Death loads its two direct handles together; Infantry, Squish and Ironclad below it are
  /// separate types that load independently.
  /// </summary>
  public static class Death {
    public static readonly ISoundHandle Disintegrate    = Global.Platform.LoadSound(path: "Sounds/Death/Disintegrate.wav");
    public static readonly ISoundHandle WarehouseSentry = Global.Platform.LoadSound(path: "Sounds/Death/WarehouseSentry.wav");
    public static class Infantry {
      public static readonly ISoundHandle DmitryJetpack = Global.Platform.LoadSound(path: "Sounds/Death/Infantry/DmitryJetpack.wav");
      public static readonly ISoundHandle Scout         = Global.Platform.LoadSound(path: "Sounds/Death/Infantry/Scout.wav");
      /// <summary>
      /// Squish names its single variant after the file number, v02, and All holds just that
      /// handle; BulletHitArmor, BulletHitIronclad, Fire, Drop, Lift and PaperShuffle do the same
      /// with v02, v04 or v03.
      /// </summary>
      public static class Squish {
        public static readonly ISoundHandle v02     = Global.Platform.LoadSound(path: "Sounds/Death/Infantry/Squish/v02.wav");
        public static readonly ISoundHandle[] All   = new[] { v02 };
        }
      }

    /// <summary>
    /// Death.Ironclad has no All array; its one handle is read directly as Auxiliary.
    /// </summary>
    public static class Ironclad {
        public static readonly ISoundHandle Auxiliary   = Global.Platform.LoadSound(path: "Sounds/Death/Ironclad/Auxiliary.wav");
      }
    }

  /// <summary>
  /// Deploy's 21 direct handles load together on first use; the nested Ironclad group is a separate
  /// type.
  /// </summary>
  public static class Deploy {
    public static readonly ISoundHandle APGained               = Global.Platform.LoadSound(path: "Sounds/Deploy/APGained.wav");
    public static readonly ISoundHandle AssaultPioneerBarricade= Global.Platform.LoadSound(path: "Sounds/Deploy/AssaultPioneerBarricade.wav");
    public static readonly ISoundHandle ConcealedChassis       = Global.Platform.LoadSound(path: "Sounds/Deploy/ConcealedChassis.wav");
    public static readonly ISoundHandle DefensivePosture       = Global.Platform.LoadSound(path: "Sounds/Deploy/DefensivePosture.wav");
    public static readonly ISoundHandle EntrenchedShell        = Global.Platform.LoadSound(path: "Sounds/Deploy/EntrenchedShell.wav");
    public static readonly ISoundHandle EscapePlan             = Global.Platform.LoadSound(path: "Sounds/Deploy/EscapePlan.wav");
    public static readonly ISoundHandle FiringLine             = Global.Platform.LoadSound(path: "Sounds/Deploy/FiringLine.wav");
    /// <summary>
    /// Deploy.FoxAmbusher and Attack.FoxAmbusher are different fields loading different files, told
    /// apart only by their enclosing class.
    /// </summary>
    public static readonly ISoundHandle FoxAmbusher            = Global.Platform.LoadSound(path: "Sounds/Deploy/FoxAmbusher.wav");
    public static readonly ISoundHandle GeneratorShell         = Global.Platform.LoadSound(path: "Sounds/Deploy/GeneratorShell.wav");
    public static readonly ISoundHandle GlideLand              = Global.Platform.LoadSound(path: "Sounds/Deploy/GlideLand.wav");
    public static readonly ISoundHandle Gunslinger             = Global.Platform.LoadSound(path: "Sounds/Deploy/Gunslinger.wav");
    public static readonly ISoundHandle LoadAtWill             = Global.Platform.LoadSound(path: "Sounds/Deploy/LoadAtWill.wav");
    public static readonly ISoundHandle MercenaryAmbush        = Global.Platform.LoadSound(path: "Sounds/Deploy/MercenaryAmbush.wav");
    public static readonly ISoundHandle QuickReload            = Global.Platform.LoadSound(path: "Sounds/Deploy/QuickReload.wav");
    public static readonly ISoundHandle Repair                 = Global.Platform.LoadSound(path: "Sounds/Deploy/Repair.wav");
    public static readonly ISoundHandle Retreat                = Global.Platform.LoadSound(path: "Sounds/Deploy/Retreat.wav");
    public static readonly ISoundHandle RocketAutomaton        = Global.Platform.LoadSound(path: "Sounds/Deploy/RocketAutomaton.wav");
    public static readonly ISoundHandle SwiftAssault           = Global.Platform.LoadSound(path: "Sounds/Deploy/SwiftAssault.wav");
    public static readonly ISoundHandle TacticalAdvantage      = Global.Platform.LoadSound(path: "Sounds/Deploy/TacticalAdvantage.wav");
    public static readonly ISoundHandle VictoryShell           = Global.Platform.LoadSound(path: "Sounds/Deploy/VictoryShell.wav");
    public static readonly ISoundHandle VinVitae               = Global.Platform.LoadSound(path: "Sounds/Deploy/VinVitae.wav");

    /// <summary>
    /// Deploy.Ironclad keeps the variant pattern, unlike Death.Ironclad and Walk.Ironclad, which
    /// hold one named handle and no All array.
    /// </summary>
    public static class Ironclad {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Deploy/Ironclad/v01.wav");
      public static readonly ISoundHandle[]     All         = new[] { v01 };
      }
    }

  /// <summary>
  /// Equip and Fidget each hold one handle, so each initializer makes a single LoadSound call.
  /// </summary>
  public static class Equip {
    public static readonly ISoundHandle Generic       = Global.Platform.LoadSound(path: "Sounds/Equip/Generic.wav");
    }

  public static class Fidget {
    public static readonly ISoundHandle WarehouseSentryLaugh    = Global.Platform.LoadSound(path: "Sounds/Fidget/WarehouseSentryLaugh.wav");
    }

  /// <summary>
  /// Hit loads its six direct handles together; the per-kind groups nested below, from Arrow to
  /// Wreckage, load only when first read.
  /// </summary>
  public static class Hit {
    public static readonly ISoundHandle BulletHitInfantry     = Global.Platform.LoadSound(path: "Sounds/Hit/BulletHitInfantry.wav");
    public static readonly ISoundHandle BulletHitInfantryLarge= Global.Platform.LoadSound(path: "Sounds/Hit/BulletHitInfantryLarge.wav");
    public static readonly ISoundHandle DmitryShield          = Global.Platform.LoadSound(path: "Sounds/Hit/DmitryShield.wav");
    public static readonly ISoundHandle EagleWarriorArmored   = Global.Platform.LoadSound(path: "Sounds/Hit/EagleWarriorArmored.wav");
    public static readonly ISoundHandle SwordHitsIronclad     = Global.Platform.LoadSound(path: "Sounds/Hit/SwordHitsIronclad.wav");
    public static readonly ISoundHandle WarehouseSentry       = Global.Platform.LoadSound(path: "Sounds/Hit/WarehouseSentry.wav");

    public static class Arrow {
      public static readonly ISoundHandle Ground        = Global.Platform.LoadSound(path: "Sounds/Hit/Arrow/Ground.wav");
      public static readonly ISoundHandle Infantry      = Global.Platform.LoadSound(path: "Sounds/Hit/Arrow/Infantry.wav");
      public static readonly ISoundHandle Ironclad      = Global.Platform.LoadSound(path: "Sounds/Hit/Arrow/Ironclad.wav");
      }

    public static class BulletHitArmor {
      /// <summary>
      /// volume: 0.5f is passed to LoadSound for this handle only; handles loaded without the
      /// argument get whatever default LoadSound declares.
      /// </summary>
      public static readonly ISoundHandle v02           = Global.Platform.LoadSound(path: "Sounds/Hit/BulletHitArmor/v02.wav", volume: 0.5f);
      public static readonly ISoundHandle[]     All       = new[] { v02 };
      }

    public static class BulletHitIronclad {
      public static readonly ISoundHandle v04           = Global.Platform.LoadSound(path: "Sounds/Hit/BulletHitIronclad/v04.wav");
      public static readonly ISoundHandle[]     All       = new[] { v04 };
    }

    public static class Cannon {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Hit/Cannon/v01.wav");
      public static readonly ISoundHandle[]     All       = new[] { v01 };
      }

    public static class Fire {
      public static readonly ISoundHandle v03           = Global.Platform.LoadSound(path: "Sounds/Hit/Fire/v03.wav");
      public static readonly ISoundHandle[]     All       = new[] { v03 };
      }

    /// <summary>
    /// Hit.Rocket and Attack.Rocket are separate types, each loading its own v01 from its own
    /// folder.
    /// </summary>
    public static class Rocket {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Hit/Rocket/v01.wav");
      public static readonly ISoundHandle[]     All       = new[] { v01 };
      }

    public static class Wreckage {
      public static readonly ISoundHandle v01           = Global.Platform.LoadSound(path: "Sounds/Hit/Wreckage/v01.wav");
      public static readonly ISoundHandle[]     All       = new[] { v01 };
      }
    }

  /// <summary>
  /// All four mortar handles load together the first time any one of them is read.
  /// </summary>
  public static class Mortar {
    public static readonly ISoundHandle Capture             = Global.Platform.LoadSound(path: "Sounds/Mortar/Capture.wav");
    public static readonly ISoundHandle Fire                = Global.Platform.LoadSound(path: "Sounds/Mortar/Fire.wav");
    public static readonly ISoundHandle Reload              = Global.Platform.LoadSound(path: "Sounds/Mortar/Reload.wav");
    public static readonly ISoundHandle Uncapture           = Global.Platform.LoadSound(path: "Sounds/Mortar/Uncapture.wav");
    }

  /// <summary>
  /// Reload declares no fields, only the nested Cannon group, which holds the sole reload sound.
  /// </summary>
  public static class Reload {
    public static class Cannon {
      public static readonly ISoundHandle v01       = Global.Platform.LoadSound(path: "Sounds/Reload/Cannon/v01.wav");
      public static readonly ISoundHandle[] All     = new[] { v01 };
      }
    }

  /// <summary>
  /// The ShieldGenerator On and Off handles and the flag capture sound load together, so one
  /// failing path breaks all three.
  /// </summary>
  public static class Trap {
    public static readonly ISoundHandle FlagCaptureFriendly = Global.Platform.LoadSound(path: "Sounds/Trap/FlagCaptureFriendly.wav");
    public static readonly ISoundHandle ShieldGeneratorOff  = Global.Platform.LoadSound(path: "Sounds/Trap/ShieldGeneratorOff.wav");
    public static readonly ISoundHandle ShieldGeneratorOn   = Global.Platform.LoadSound(path: "Sounds/Trap/ShieldGeneratorOn.wav");
    }

  /// <summary>
  /// UI loads only MapIconLands itself; Card, Click and PaperShuffle are nested types, and Drop and
  /// Lift are nested again inside Card, so each level loads independently.
  /// </summary>
  public static class UI {
    public static readonly ISoundHandle MapIconLands = Global.Platform.LoadSound(path: "Sounds/UI/MapIconLands.wav");

    public static class Card {
      public static readonly ISoundHandle Unlock = Global.Platform.LoadSound(path: "Sounds/UI/Card/Unlock.wav");

      /// <summary>
      /// Drop and Lift each load their own v03 file, so Card.Drop.All and Card.Lift.All are
      /// separate one-element arrays.
      /// </summary>
      public static class Drop {
        public static readonly ISoundHandle v03 = Global.Platform.LoadSound(path: "Sounds/UI/Card/Drop/v03.wav");
        public static readonly ISoundHandle[] All = new[] { v03 };
      }

      public static class Lift {
        public static readonly ISoundHandle v03 = Global.Platform.LoadSound(path: "Sounds/UI/Card/Lift/v03.wav");
        public static readonly ISoundHandle[] All = new[] { v03 };
      }
    }

    /// <summary>
    /// The click variant is named Click2 instead of a v number, yet All still wraps it in a
    /// one-element array like the other groups.
    /// </summary>
    public static class Click {
      public static readonly ISoundHandle Click2 = Global.Platform.LoadSound(path: "Sounds/UI/Click/Click2.wav");
      public static readonly ISoundHandle[] All = new[] { Click2 };
    }

    public static class PaperShuffle {
      public static readonly ISoundHandle v03 = Global.Platform.LoadSound(path: "Sounds/UI/PaperShuffle/v03.wav");
      /// <summary>
      /// readonly pins only the array reference: elements of any All array can still be reassigned,
      /// and since the array is shared, such a write reaches every reader.
      /// </summary>
      public static readonly ISoundHandle[] All = new[] { v03 };
    }
  }

  public static class Victory {
    public static readonly ISoundHandle Coin  = Global.Platform.LoadSound(path: "Sounds/Victory/Coin.wav");
    public static readonly ISoundHandle Large = Global.Platform.LoadSound(path: "Sounds/Victory/Large.wav");
  }

  /// <summary>
  /// FixinToGo is itself the array, with the load written inline and no separate single-handle
  /// field; its one entry sits at index 0 and its file lies one folder deeper, under Scout.
  /// </summary>
  public static class VoiceOver {
    public static readonly ISoundHandle[] FixinToGo = { Global.Platform.LoadSound(path: "Sounds/VoiceOver/Scout/FixinToGo.wav") };
  }

  /// <summary>
  /// Walk passes explicit volumes: the three jetpack sounds load at 0.6f, the infantry and ironclad
  /// steps at 0.4f, while the Maneuver sounds pass none.
  /// </summary>
  public static class Walk {
    public static readonly ISoundHandle Jetpack  = Global.Platform.LoadSound(path: "Sounds/Walk/Jetpack.wav", volume: 0.6f);
    public static readonly ISoundHandle Jetpack3 = Global.Platform.LoadSound(path: "Sounds/Walk/Jetpack3.wav", volume: 0.6f);
    public static readonly ISoundHandle Jetpack4 = Global.Platform.LoadSound(path: "Sounds/Walk/Jetpack4.wav", volume: 0.6f);

    public static class Infantry {
      public static readonly ISoundHandle Light = Global.Platform.LoadSound(path: "Sounds/Walk/Infantry/Light.wav", volume: 0.4f);
    }

    public static class Ironclad {
      /// <summary>
      /// Walk.Ironclad.Auxiliary and Death.Ironclad.Auxiliary share a short name but load different
      /// files, this one at volume 0.4f and that one with no volume passed.
      /// </summary>
      public static readonly ISoundHandle Auxiliary = Global.Platform.LoadSound(path: "Sounds/Walk/Ironclad/Auxiliary.wav", volume: 0.4f);
    }

    public static class Maneuver {
      public static readonly ISoundHandle Infantry = Global.Platform.LoadSound(path: "Sounds/Walk/Maneuver/Infantry.wav");
      public static readonly ISoundHandle WarehouseSentry = Global.Platform.LoadSound(path: "Sounds/Walk/Maneuver/WarehouseSentry.wav");
    }
  }
}
