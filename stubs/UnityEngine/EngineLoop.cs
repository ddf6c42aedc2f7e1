// Stand-in for the Unity engine: the frame loop, the behaviour lifecycle, coroutines, placeholders and cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<string> reported = new HashSet<string>();
		const int PlaceholderDepth = 3;

		/// <summary>Raised each frame after Update and the coroutines, with the frame's unscaled time.</summary>
		public static event Action<float> FrameUpdate;
		/// <summary>Raised by Reset before the world is cleared.</summary>
		public static event Action Resetting;

		/// <summary>One frame.</summary>
		public static void Tick(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			var running = coroutines.ToArray();
			ForEachBehaviour(b => !b.started, b => { b.started = true; Call(b, "Start"); });
			ForEachBehaviour(b => b.started, b => Call(b, "Update"));
			foreach (var c in running)
				if (!c.done) Step(c);
			coroutines.RemoveAll(c => c.done);
			try { FrameUpdate?.Invoke(deltaTime); } catch (Exception e) { Report(e); }
			ForEachBehaviour(b => b.started, b => Call(b, "LateUpdate"));
			DestroyPending();
			Input.EndFrame();
		}

		/// <summary>The scene's root objects (prefab placeholders are not in the scene), in creation order.</summary>
		public static GameObject[] RootObjects()
		{
			return objects.Where(o => !o.destroyed && !o.asset && o.transform.parent == null).ToArray();
		}

		/// <summary>Destroys every object and clears all state.</summary>
		public static void Reset()
		{
			Resetting?.Invoke();
			foreach (var o in objects)
			{
				o.destroyed = true;
				foreach (var c in o.components) c.destroyed = true;
			}
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			reported.Clear();
			Resources.cache.Clear();
			Camera.mainCamera = null;
			TouchScreenKeyboard.Current = null;
			Time.Reset();
			Input.Reset();
		}

		static void ForEachBehaviour(Func<Behaviour, bool> when, Action<Behaviour> act)
		{
			// Objects made during the pass join it (their Start runs in the same frame).
			for (int i = 0; i < objects.Count; i++)
			{
				var o = objects[i];
				if (o.destroyed || !o.activeInHierarchy) continue;
				for (int j = 0; j < o.components.Count; j++)
					if (o.components[j] is MonoBehaviour b && b.onEnabled && !b.destroyed && when(b)) act(b);
			}
		}

		/// <summary>Brings Awake, OnEnable and OnDisable up to date for the object's subtree (or the object alone).</summary>
		internal static void Refresh(GameObject go, bool subtree = true)
		{
			foreach (var c in go.components.ToArray())
			{
				if (!(c is Behaviour b) || b.destroyed) continue;
				if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
				bool on = go.activeInHierarchy && b.enabled && !b.destroyed;
				if (on != b.onEnabled) { b.onEnabled = on; Call(b, on ? "OnEnable" : "OnDisable"); }
			}
			if (subtree)
				foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
		}

		static void DestroyPending()
		{
			while (toDestroy.Count > 0)
			{
				var batch = toDestroy.ToArray();
				toDestroy.Clear();
				// A Transform given to Destroy is skipped here without any message. Unity logs an
				// error and keeps the transform.
				foreach (var o in batch)
				{
					if (o.destroyed) continue;
					if (o is GameObject go) { go.transform.Attach(null); DestroyTree(go); }
					else if (o is Component c && !(c is Transform)) { DestroyComponent(c); c.go.components.Remove(c); }
					else if (!(o is Component)) o.destroyed = true;
				}
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.components.ToArray()) DestroyComponent(c);
			foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
				if (b.awoken) Call(b, "OnDestroy");
			}
			c.destroyed = true;
		}

		/// <summary>Calls a lifecycle method (public or private, most derived first) if the type has one.</summary>
		static void Call(Behaviour b, string name)
		{
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out var m))
			{
				for (var t = key.Item1; m == null && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null) return;
			if (m.ReturnType == typeof(IEnumerator)) { Run(() => StartCoroutine((MonoBehaviour)b, (IEnumerator)m.Invoke(b, null))); return; }
			Run(() => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null));
		}

		static void Run(Action act) { try { act(); } catch (Exception e) { Report(e); } }

		/// <summary>As in the engine, an exception in a script is written to the console and the frame goes on (each distinct one once).</summary>
		static void Report(Exception e)
		{
			if (reported.Add(e.GetType() + e.Message + e.TargetSite)) Debug.LogError(e);
		}

		// Coroutines: run to the first yield at once, then advance once a frame after Update (from the next frame on).
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			// If the owner is inactive, the routine is dropped without running and without any
			// log. Unity instead logs an error that the coroutine could not be started.
			Step(c);
			if (!c.done) coroutines.Add(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			if (Time.time < c.resumeAt || (c.waitFor != null && !c.waitFor.done)) return;
			c.waitFor = null;
			while (c.stack.Count > 0)
			{
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); c.done = true; return; }
				if (!more) { c.stack.Pop(); continue; }
				switch (top.Current)
				{
					case WaitForSeconds w: c.resumeAt = Time.time + w.seconds; return;
					case Coroutine other: c.waitFor = other; return;
					case IEnumerator nested: c.stack.Push(nested); continue;
					default: return;
				}
			}
			c.done = true;
		}

		// Placeholders: a component added to a placeholder gets blank children for its null object fields.
		internal static void Fill(Component c, int depth)
		{
			if (depth >= PlaceholderDepth) return;
			foreach (var f in Serialized(c.GetType()))
			{
				var t = f.FieldType;
				if (f.GetValue(c) != null) continue;
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				{
					var child = GameObject.CreatePlaceholder(f.Name);
					child.placeholderDepth = depth + 1;
					child.transform.Attach(c.transform);
					f.SetValue(c, t == typeof(GameObject) ? child : (object)child.GetComponent(t));
				}
				else if (t.IsArray && IsObjectType(t.GetElementType()))
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && IsObjectType(t.GetGenericArguments()[0]))
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		static bool IsObjectType(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

		/// <summary>The fields the engine would store: public or [SerializeField], not [NonSerialized], readonly, static or delegates.</summary>
		static FieldInfo[] Serialized(Type type)
		{
			if (serialized.TryGetValue(type, out var fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						list.Add(f);
			return serialized[type] = list.ToArray();
		}

		// Cloning: the hierarchy with its components; serialized fields copied, references inside the clone remapped.
		internal static Object Clone(Object original, Transform parent)
		{
			var root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				var copy = (Object)original.MemberwiseCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(root, map);
			clone.name = root.name + "(Clone)";
			// Only objects, arrays and List values are remapped or rebuilt. Any other field value
			// is assigned as it is, so a clone shares a class instance or a dictionary in a public
			// field with its original. Unity's Instantiate gives serializable classes fresh copies
			// and leaves types it cannot serialize, such as dictionaries, at their initial value.
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					foreach (var f in Serialized(from.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
			clone.transform.Attach(parent);
			Refresh(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { layer = src.layer, placeholderDepth = src.placeholderDepth };
			go.SetActiveQuiet(src.activeSelf);
			map[src] = go;
			var t = go.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
				CloneTree(child.gameObject, map).transform.Attach(t);
			return go;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var to) ? to : o;
			if (value is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList l && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in l) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			unscaledDeltaTime = dt;
			// Nothing caps the step here. Unity clamps deltaTime to Time.maximumDeltaTime, so one
			// long frame there advances scaled time by less than it does here.
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
		internal static void Reset() { deltaTime = unscaledDeltaTime = time = 0; timeScale = 1f; }
	}

	public static class Input
	{
		static bool down, up, pending, nextDown, nextUp;
		static Vector3 nextPosition;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only the left button, index 0, is tracked, so any other index reads false here. Unity
		/// reports the right and middle buttons as well.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		/// <summary>Set by the host: the mouse for the next frame (press and release last that frame only).</summary>
		public static void SetMouse(Vector3 position, bool down, bool up)
		{
			pending = true;
			nextPosition = position;
			nextDown = down;
			nextUp = up;
		}

		internal static void BeginFrame()
		{
			if (!pending) return;
			pending = false;
			mousePosition = nextPosition;
			down = nextDown;
			up = nextUp;
		}
		internal static void MovePointer(Vector3 delta) { mousePosition += delta; }
		internal static void EndFrame() { down = up = false; }
		internal static void Reset() { pending = down = up = false; mousePosition = Vector3.zero; }
	}
}
