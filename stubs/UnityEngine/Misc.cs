// Stand-in for the Unity engine: assets, rendering, audio, camera, keyboard and platform helpers (nothing is drawn or heard).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>From PERSISTENT_DATA_PATH, or a folder under the user's home; made if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ironcladwar");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	/// <summary>
	/// The size is fixed at 1280 by 720 here, whereas Unity reports the size of the current screen
	/// or window.
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		/// <summary>A blank placeholder named after the path's last part; prefabs are placeholder objects kept out of the scene.</summary>
		public static T Load<T>(string path) where T : Object
		{
			bool prefab = typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T));
			var key = (path, prefab ? typeof(GameObject) : typeof(T));
			// Any path yields an asset, cached per path and kind, so Load never gives null here.
			// Unity gives null when no asset exists at the path.
			if (!cache.TryGetValue(key, out var asset) || !asset)
			{
				var name = path.Substring(path.LastIndexOf('/') + 1);
				if (prefab)
				{
					var go = GameObject.CreatePlaceholder(name);
					go.asset = true;
					asset = go;
				}
				else
				{
					asset = (Object)Activator.CreateInstance(typeof(T), true);
					asset.name = name;
				}
				cache[key] = asset;
			}
			return prefab && typeof(T) != typeof(GameObject) ? (T)(Object)((GameObject)asset).GetComponent(typeof(T)) : (T)asset;
		}
	}

	public sealed class Camera : Behaviour
	{
		internal static Camera mainCamera;

		/// <summary>A placeholder camera, made on first use.</summary>
		public static Camera main
		{
			get
			{
				if (!mainCamera) mainCamera = GameObject.CreatePlaceholder("Main Camera").AddComponent<Camera>();
				return mainCamera;
			}
		}
		/// <summary>Screen and world coordinates coincide here.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class Animator : Behaviour
	{
		/// <summary>The state last played (a blank animator has no states of its own).</summary>
		[field: SerializeField] public string state { get; private set; }
		/// <summary>
		/// Always false here, whereas Unity reports whether the controller has that state on the
		/// layer.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return false; }
		public void Play(string stateName) { state = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
	}

	public class Renderer : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public string sortingLayerName { get; set; } = "Default";
		[field: SerializeField] public int sortingOrder { get; set; }
		[SerializeField] Material _material;
		public Material material { get { return _material ?? (_material = new Material { name = name }); } set { _material = value; } }
		/// <summary>Zero size at the object's position.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		[field: SerializeField] public Sprite sprite { get; set; }
		[field: SerializeField] public Color color { get; set; } = Color.white;
		/// <summary>The sprite's bounds placed at the object and scaled with it.</summary>
		public override Bounds bounds
		{
			get
			{
				if (!sprite) return base.bounds;
				var s = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(s, sprite.bounds.center), Vector3.Scale(s, sprite.bounds.size));
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Bounds bounds { get; set; }
		public Vector2 pivot { get; set; }
		public Rect rect { get; set; }
		public Rect textureRect { get; set; }
		public Texture2D texture { get; set; } = new Texture2D(0, 0);
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		Texture2D() : this(0, 0) { }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
			return block;
		}
		public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Does nothing here, whereas Unity uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) { return colors.TryGetValue(name, out var c) ? c : Color.clear; }
	}

	public sealed class AudioClip : Object { }

	/// <summary>Keeps its settings and play state; there is no sound device.</summary>
	public sealed class AudioSource : Behaviour
	{
		[SerializeField] float _volume = 1f;
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; time = 0f; }
		public void Pause() { isPlaying = false; }
		/// <summary>
		/// Does nothing here, whereas Unity plays the clip once at the given volume scale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Collider : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
	}
	public class BoxCollider : Collider { }

	public enum TouchScreenKeyboardType { Default }

	/// <summary>The on-screen keyboard: the host reaches the open one through Current and sets its text and done.</summary>
	public sealed class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Current { get; internal set; }
		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			return Current = new TouchScreenKeyboard { text = text ?? "" };
		}
	}
}
