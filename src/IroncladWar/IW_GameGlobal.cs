using System;
using UnityEngine;
using Impeller;

namespace IroncladWar {
  /// <summary>
  /// State shared across the whole process. None of it is synchronised, so it should only be
  /// touched from the main thread.
  /// </summary>
  public static class IW_GameGlobal {
    // Configuration stuff
    public static IW_GameSettings Settings;
    /// <summary>
    /// Null until a profile is loaded.
    /// </summary>
    public static IW_Profile CurrentProfile;

    /// <summary>
    /// Logical resolution that all the layout constants above are given in.
    /// </summary>
    public static Index2 LogicalScreenSize = new Index2(1280, 768);

    // Sound
    public static AudioSource SoundEffectSource;
    /// <summary>
    /// Not set up here. Remains null until it is assigned.
    /// </summary>
    public static AudioSource MusicSource;
    public static IW_SoundController SoundController;

    // Music
    public static IW_MusicController MusicController = new IW_MusicController();
    /// <summary>
    /// Both are created when the type initialises, so they are never null, unlike the sound fields.
    /// </summary>
    public static IW_MusicPlayer MusicPlayer = new IW_MusicPlayer();
    public static IMusicHandle CurrentSong;

    // Background playback.
    public static TimeSpan BackgroundAnimationTime = TimeSpan.Zero;

    // Keyboard state
    public static bool IsControlKeyDown = false;
    public static bool IsAltKeyDown = false;
    /// <summary>
    /// Kept up to date by the input code and read elsewhere. They are not reset here.
    /// </summary>
    public static bool IsF10Down = false;

    // True when debugging settings should ignore validity (for quick test games)
    public static bool AllowInvalidDecks = false;

    // Kiosk mode.
    public static bool InKioskMode = false;

    // Lobby to join on startup.	
    public static Maybe<SteamLobby> LobbyToJoinOnStartup =  Maybe.Nothing;

    // Used to determine whether something in the install have coast money
    public static bool SomethingWasPurchased = false;

    // Used to indicate that a touch is over its time.
    public static bool ForceTouchUpEvent = false;

    // Used to lock the container to avoid diagonal scroll.
    public static bool BlockContainerScrolling = false;
  }
}
