/*
 * Holds the player's runtime options and stores them as key/value text in config.txt under the
 * platform's external save path. Load reads each key and falls back to a fixed default when the
 * key is absent or fails to parse, then saves immediately. Save first pushes the three volumes to
 * the platform and the music player, then writes every field through ToIni. VolumeOn switches all
 * three volumes between preset levels and saves through the shared IW_GameGlobal.Settings
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Impeller;

namespace IroncladWar
{
	/// <summary>
	/// Records settings that are accesed at runtime.
	/// </summary>
	public class IW_GameSettings
	{
	  public string Language;
		public float SoundVolume;
		public float MusicVolume;
		public float VoiceVolume;
	  public bool EnableReporting;
	  public bool ForceOffline;
	  public bool EnableFBOs;
	  public bool EnableCameraShake;
	  public bool EnableScreenFlash;
	  public bool UseAdvancedShader;

    /// <summary>
    /// The getter reads only SoundVolume, so with sound at 0 and music above 0 it reports off. The
    /// setter needs IW_GameGlobal.SoundController and IW_GameGlobal.Settings to be assigned, and it
    /// saves that shared instance rather than this one.
    /// </summary>
    public bool VolumeOn
    {
      set {
        if(value) {
          SoundVolume = 1.0f;
          MusicVolume = IW_GameConstants.DefaultMusicVolume;
          VoiceVolume = 0.5f;
        } else {
          SoundVolume = 0.0f;
          MusicVolume = 0.0f;
          VoiceVolume = 0.0f;
        }
        IW_GameGlobal.SoundController.Volumn = MusicVolume;
        IW_GameGlobal.Settings.Save();
      }
	    get { return SoundVolume > 0 ? true : false; }
    }


    public static string Filename {
      get {
      	string external_save = Global.Platform.ExternalSavePath;
        return UnityUtilities.CombinePaths(new string[] { external_save, "config.txt" });
       }
    }

    public void ApplyVolume() {
      Global.Platform.SoundVolume = SoundVolume;
      IW_GameGlobal.MusicPlayer.MasterVolume = MusicVolume;
      Global.Platform.VoiceVolume = VoiceVolume;
    }

		/// <summary>
		/// Because &amp;&amp; stops at the first false test, user32 is queried only on Windows. The
		/// result is true when no mouse is reported (metric 19 returns 0) and at least one touch
		/// point is (metric 95 above 0).
		/// </summary>
		public static bool GetDefaultTouchModeSetting() {
			return PlatformInfo.RunningOnWindows && GetSystemMetrics(SM_MOUSEPRESENT) == 0 && GetSystemMetrics(SM_MAXIMUMTOUCHES) > 0;
		}

		// Used in the touch mode detection logic.
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		static extern Int32 GetSystemMetrics(Int32 nIndex); 
		static int SM_MOUSEPRESENT = 19; 
		static int SM_MAXIMUMTOUCHES = 95; 

	  public static IW_GameSettings Load()
		{
		  IW_Ini config = IW_Ini.ReadFromFile(Filename);
		  
			IW_GameSettings settings = new IW_GameSettings {
				Language = config.Get("Language").Or("en"),
        SoundVolume = config.GetParsed<float>(float.TryParse, "SoundVolume").Or(1.0f),
        MusicVolume = config.GetParsed<float>(float.TryParse, "MusicVolume").Or(IW_GameConstants.DefaultMusicVolume),
        VoiceVolume = config.GetParsed<float>(float.TryParse, "VoiceVolume").Or(0.5f),
        EnableReporting = config.GetParsed<bool>(bool.TryParse, "EnableReporting").Or(true),
        ForceOffline = config.GetParsed<bool>(bool.TryParse, "ForceOffline").Or(false),
        EnableFBOs = config.GetParsed<bool>(bool.TryParse, "EnableFBOs").Or(true),
        EnableCameraShake = config.GetParsed<bool>(bool.TryParse, "EnableCameraShake").Or(true),
				EnableScreenFlash = config.GetParsed<bool>(bool.TryParse, "EnableScreenFlash").Or(true),
        UseAdvancedShader = config.GetParsed<bool>(bool.TryParse, "UseAdvancedShader").Or(true)
			};
			
			// Rewrites the file with every key, so entries that were missing or unparsable are
			// stored with the defaults chosen above. Saving also applies the volumes.
			settings.Save();
			
			return settings;
		}

		private IW_Ini ToIni()
		{
			return new IW_Ini(new Dictionary<string, string> {
				{"Language", Language},
        {"SoundVolume", SoundVolume.ToString()},
        {"MusicVolume", MusicVolume.ToString()},
        {"VoiceVolume", VoiceVolume.ToString()},
        {"EnableReporting", EnableReporting.ToString()},
			  {"ForceOffline", ForceOffline.ToString()},
        {"EnableFBOs", EnableFBOs.ToString()},
        {"EnableCameraShake", EnableCameraShake.ToString()},
        {"EnableScreenFlash", EnableScreenFlash.ToString()},
        {"UseAdvancedShader", UseAdvancedShader.ToString()}
			});
		}

		public void Save()
		{
      ApplyVolume();
			ToIni().WriteToFile(Filename);
		}
    
		public string SaveToString() {
			return ToIni().WriteToString();
		}
	}
}
