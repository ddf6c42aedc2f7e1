/*
 * Detects the host OS and runtime once, in the static constructor, and exposes the results as
 * read-only fields. Non-Windows hosts are probed by running `uname`, and any failure falls back to
 * a default instead of throwing. GetDesktopSaveDataPathFor uses the OSX and Windows flags to pick
 * and create a per-game save folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using UnityEngine;

namespace Impeller
{
	// Does cross-platform platform checks.
	public static class PlatformInfo
	{
		// Should also work on early versions of OSX, which have a PlatformID of 4.
		public static readonly bool RunningOnWindows = !(4 == (int)Environment.OSVersion.Platform || 128 == (int)Environment.OSVersion.Platform);

		/// <summary>
		/// Only assigned in the static constructor. It relies on RunningOnWindows already being
		/// set, which holds because static field initializers run before the static constructor
		/// body.
		/// </summary>
		public static readonly bool RunningOnOSX;
        public static readonly bool RunningOnMono;

        private static readonly string DefaultLanguageFile = "lang.default";

        static PlatformInfo()
        {
            try {
                if(RunningOnWindows) {
                    RunningOnOSX = false;
                }
                else {
                    // Runs plain `uname`, which prints the kernel name, for example "Darwin" on
                    // macOS. Its output is lower-cased before the check.
                    var localProcess = Process.Start(new ProcessStartInfo("uname") {
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        UseShellExecute = false
                    });
                    localProcess.WaitForExit();
                    RunningOnOSX = localProcess.StandardOutput.ReadToEnd().ToLowerInvariant().Contains("darwin");
                }
            }
            catch(Exception) {
                RunningOnOSX = false;
            }

            // The Mono runtime defines a type named Mono.Runtime, so finding it by name identifies
            // Mono.
            RunningOnMono = Type.GetType("Mono.Runtime") != null;

			if (RunningOnWindows) {
				// On windows.
                VerboseOSInfo = Environment.OSVersion.VersionString;
            }
            else {
                // Not on windows.
                try {
                    // With `-s -r -m`, `uname` prints the kernel name, release and machine type on
                    // one line. The raw output, trailing newline included, is stored as is.
                    var uname = Process.Start(new ProcessStartInfo() {
                        FileName = "uname",
                        Arguments = "-s -r -m",
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                    });
                    uname.WaitForExit();
                    VerboseOSInfo = uname.StandardOutput.ReadToEnd();
                }
                catch(Exception) {
                    VerboseOSInfo = "Unknown, non-Windows OS";
                }
            }
            // The file name is relative, so it is looked up in the current working directory. Only
            // IOException is caught here. The whole file text becomes the language, with no
            // trimming.
            try {
                if(File.Exists(DefaultLanguageFile)) {
                    DefaultLanguage = Maybe.Just(File.ReadAllText(DefaultLanguageFile));
                }
                else {
                    DefaultLanguage = Maybe.Nothing;
                }
            }
            catch(IOException) {
                DefaultLanguage = Maybe.Nothing;
            }
            UnityEngine.Debug.Log("PlatformInfo static constructor complete");
        }

        public static readonly Maybe<string> DefaultLanguage;
        
        public static readonly string VerboseOSInfo;

        // This path exists on Windows, Mac, and Linux.
		public static string GetDesktopSaveDataPathFor(string gameName)
		{
            string saveDataPath;
            // For example, a game name of "Ironclad War" gives Documents/Library/Application
            // Support/Ironclad War on OSX and Documents/My Games/Ironclad War on Windows. Other
            // systems get Documents/.ironcladwar.
            if(RunningOnOSX) {
                saveDataPath = UnityUtilities.CombinePaths(
                        UnityUtilities.CombinePaths(
                                UnityUtilities.CombinePaths(
                                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                        "Library"),
                                "Application Support"),
                        gameName);
            }
			else if(RunningOnWindows)
			{
				saveDataPath = UnityUtilities.CombinePaths(
                                UnityUtilities.CombinePaths(
                                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                        "My Games"),
                                gameName);
			}
			else {
				// There's no defined sense of where we save stuff out.
				saveDataPath = UnityUtilities.CombinePaths(
                                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                    "." + gameName.ToLowerInvariant().Replace(" ", string.Empty));
			}
			
			// CreateDirectory also creates missing parent folders and does nothing if the folder
			// already exists. This means every call returns a path that exists.
			Directory.CreateDirectory(saveDataPath);
			return saveDataPath;
		}
	}
}
