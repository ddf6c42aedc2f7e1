/*
 * Drives the game from text commands read on standard input. Main starts a world and passes each
 * non-blank line to Game.Run until input ends or "quit" is read. Run splits off a verb, sends
 * input through NGUIInput, Input or the open TouchScreenKeyboard, then runs one or more fixed
 * frames so the input takes effect before the next command. Active walks the hierarchy depth
 * first, Shown adds #k to repeated paths, and both show and the object lookup use these paths, so
 * a path that show prints can be given straight to tap or drag.
 */
namespace Host
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text;
	using IroncladWar;
	using UnityEngine;

	/// <summary>The engine's part: the scene's root objects, the frame loop at a fixed step, and typed commands as a person's input.</summary>
	public static class Game
	{
		/// <summary>
		/// Seconds become frames at this step: "wait 0.05" gives 0.05 / (1/30) = 1.5, which
		/// Math.Round turns into 2 frames.
		/// </summary>
		public const float Step = 1f / 30f;

		/// <summary>A fresh world with the scene's two root objects (placeholders, as the scene's objects are not written).</summary>
		public static void Start()
		{
			EngineLoop.Reset();
			GameObject.CreatePlaceholder("Main").AddComponent<IW_UnityBehavior>();
			GameObject.CreatePlaceholder("UI Root").AddComponent<IW_Creator>();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) EngineLoop.Tick(Step);
		}

		/// <summary>Runs one command and returns what it prints (empty when nothing).</summary>
		public static string Run(string command)
		{
			var line = command.Trim();
			int space = line.IndexOf(' ');
			// The verb runs up to the first space and the rest is trimmed, so "tap   Main/Button"
			// gives verb "tap" and argument "Main/Button".
			string verb = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			try
			{
				switch (verb)
				{
					case "wait":
						// The invariant culture makes "0.5" parse the same whatever the machine's
						// locale.
						if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) return "wait needs seconds";
						Frames((int)Math.Round(seconds / Step));
						return "";
					case "tap":
					{
						var go = FindActive(rest);
						if (go == null) return "no active object named " + rest;
						var done = NGUIInput.Tap(go);
						Frames(1);
						return done ? "" : rest + " cannot be tapped";
					}
					case "drag":
					{
						var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length < 3 || !float.TryParse(parts[^2], NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
							|| !float.TryParse(parts[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out var dy))
							return "drag needs NAME DX DY";
						// Only the last two tokens are the offsets, so a name may contain spaces:
						// "drag Deck Card 10 -5" looks for "Deck Card".
						var name = string.Join(" ", parts.Take(parts.Length - 2));
						var go = FindActive(name);
						if (go == null) return "no active object named " + name;
						var done = NGUIInput.Drag(go, new Vector2(dx, dy));
						Frames(1);
						return done ? "" : name + " cannot be dragged";
					}
					case "touch":
					{
						var parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
						if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
							|| !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
							return "touch needs X Y";
						// The press and the release fall on separate frames, so each frame sees
						// one change of button state.
						Input.SetMouse(new Vector3(x, y, 0), true, false);
						Frames(1);
						Input.SetMouse(new Vector3(x, y, 0), false, true);
						Frames(1);
						return "";
					}
					case "type":
					{
						var keyboard = TouchScreenKeyboard.Current;
						// A keyboard whose done flag is already set counts as closed.
						if (keyboard == null || keyboard.done) return "no keyboard is open";
						keyboard.text = rest;
						keyboard.done = true;
						Frames(1);
						return "";
					}
					case "show":
					{
						var shown = Show();
						Frames(1);
						return shown;
					}
					default:
						return "unknown command: " + verb;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				return "error: " + e.Message;
			}
		}

		/// <summary>Each active object with a label's text or that can be tapped, by its path.</summary>
		static string Show()
		{
			var text = new StringBuilder();
			foreach (var (go, path) in Shown())
			{
				var label = go.GetComponents<UILabel>().FirstOrDefault(l => l.enabled && !string.IsNullOrEmpty(l.text));
				bool tappable = Tappable(go);
				if (label == null && !tappable) continue;
				text.Append(path);
				if (tappable) text.Append(" [tap]");
				// Newlines are escaped so each object stays on one output line.
				if (label != null) text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
				text.AppendLine();
			}
			return text.ToString().TrimEnd();
		}

		static bool Tappable(GameObject go)
		{
			return go.GetComponents<UIEventListener>().Length + go.GetComponents<UIButton>().Length + go.GetComponents<UIToggle>().Length > 0;
		}

		/// <summary>The active object of that name or path suffix ("Parent/Child"), as show names it, depth first; one that can be tapped comes first.</summary>
		static GameObject FindActive(string name)
		{
			var matches = Shown().Where(p => p.path == name || p.path.EndsWith("/" + name)).Select(p => p.go).ToList();
			// Among objects that match the name, a tappable one is preferred, and ties go to the
			// first in depth-first order.
			return matches.FirstOrDefault(Tappable) ?? matches.FirstOrDefault();
		}

		/// <summary>The active objects by path; the k-th object of one path is named PATH#k.</summary>
		static IEnumerable<(GameObject go, string path)> Shown()
		{
			var seen = new Dictionary<string, int>();
			foreach (var (go, path) in Active())
			{
				// Only active objects are counted, so three active "Main/Icon" objects are named
				// Main/Icon, Main/Icon#2 and Main/Icon#3.
				seen[path] = seen.TryGetValue(path, out var count) ? count + 1 : 1;
				yield return (go, seen[path] > 1 ? path + "#" + seen[path] : path);
			}
		}

		static IEnumerable<(GameObject go, string path)> Active()
		{
			var stack = new Stack<(Transform, string)>();
			// Roots and children are pushed in reverse so they pop in hierarchy order. An inactive
			// object is skipped together with its whole subtree.
			foreach (var root in EngineLoop.RootObjects().Reverse()) stack.Push((root.transform, root.name));
			while (stack.Count > 0)
			{
				var (t, path) = stack.Pop();
				if (!t.gameObject.activeInHierarchy) continue;
				yield return (t.gameObject, path);
				for (int i = t.childCount - 1; i >= 0; i--) stack.Push((t.GetChild(i), path + "/" + t.GetChild(i).name));
			}
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			Game.Start();
			string line;
			// The loop stops at end of input or at a line that is "quit" once trimmed.
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length == 0) continue;
				var output = Game.Run(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			return 0;
		}
	}
}
