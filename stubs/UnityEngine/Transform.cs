// Stand-in for the Unity engine: the transform hierarchy (local values stored, world values through the parents).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException in this
		/// stub, where Unity throws a UnityException ("Transform child out of bounds").
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Attach(p);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			EngineLoop.Refresh(gameObject);
		}

		internal void Attach(Transform p)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
		}

		/// <summary>A direct child by name, or a path "a/b"; on a placeholder a missing child is made.</summary>
		public Transform Find(string n)
		{
			var t = this;
			foreach (var part in n.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children)
					if (c.name == part) { next = c; break; }
				if (next == null && t.gameObject.placeholder)
				{
					var child = GameObject.CreatePlaceholder(part);
					child.placeholderDepth = t.gameObject.placeholderDepth + 1;
					next = child.transform;
					next.Attach(t);
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string n) { return Find(n); }

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			var dir = target.position - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
	}
}
