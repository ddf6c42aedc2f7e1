// Stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object exists) { return !Dead(exists); }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		internal object MemberwiseCopy() { return MemberwiseClone(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>Takes effect at the end of the frame, as in the engine.</summary>
		public static void Destroy(Object obj) { if (obj) EngineLoop.toDestroy.Add(obj); }
		/// <summary>
		/// Does nothing in this stub. In Unity, this keeps the object alive when a new scene is
		/// loaded.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }
		public static T Instantiate<T>(T original) where T : Object { return (T)EngineLoop.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineLoop.Clone(original, parent); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		internal int placeholderDepth = -1;
		bool _active = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { go = this });
			EngineLoop.objects.Add(this);
		}

		/// <summary>A blank stand-in for a prefab or scene object: lookups of missing components and children add them.</summary>
		public static GameObject CreatePlaceholder(string name) { return new GameObject(name) { placeholderDepth = 0 }; }
		public bool placeholder { get { return placeholderDepth >= 0; } }

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && !asset && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			EngineLoop.Refresh(this);
		}

		internal void SetActiveQuiet(bool value) { _active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (placeholder) EngineLoop.Fill(c, placeholderDepth);
			EngineLoop.Refresh(this, false);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			if (!placeholder || !typeof(Component).IsAssignableFrom(type)) return null;
			// An abstract type stands for the first concrete kind of it in its library.
			if (type.IsAbstract) type = type.Assembly.GetTypes().Where(t => type.IsAssignableFrom(t) && !t.IsAbstract).OrderBy(t => t.Name).FirstOrDefault();
			return type == null ? null : AddComponent(type);
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		/// <summary>
		/// Collect skips an inactive object here, so this returns an empty array for it. Unity
		/// returns the components of an inactive object too.
		/// </summary>
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, true, false); return l.ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive, false, true);
			return l.Count > 0 ? l[0] : placeholder ? GetComponent<T>() : default(T);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(l, includeInactive, false, false); return l.ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.components)
					if (c is T found && !c.destroyed) return found;
			return placeholder ? GetComponent<T>() : default(T);
		}

		void Collect<T>(List<T> list, bool includeInactive, bool selfOnly, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components)
				if (c is T found && !c.destroyed) { list.Add(found); if (firstOnly) return; }
			if (selfOnly) return;
			foreach (var child in transform.children)
			{
				child.gameObject.Collect(list, includeInactive, false, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}

		/// <summary>The first active object of that name in the scene.</summary>
		public static GameObject Find(string name)
		{
			// The whole name is compared in this stub, so a name holding '/' matches nothing
			// unless an object is named exactly that. Unity reads a name with '/' as a path
			// through the hierarchy.
			foreach (var o in EngineLoop.objects)
				if (o.name == name && o.activeInHierarchy) return o;
			return null;
		}
	}

	public abstract class Component : Object
	{
		internal GameObject go;

		public override string name { get { return go.name; } set { go.name = value; } }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
	}

	public abstract class Behaviour : Component
	{
		[SerializeField] bool _enabled = true;
		internal bool awoken, onEnabled, started;

		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; if (go != null) EngineLoop.Refresh(go, false); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
	}

	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal float resumeAt;
		internal Coroutine waitFor;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
