// Stand-in for NGUI's controls and layout (EventDelegate, UIButton, UIToggle, UIProgressBar, UIGrid, UITable, UIScrollView, SpringPanel, UIEventListener) and for NGUI's input, which NGUIInput takes the place of.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback mCallback;
	public EventDelegate(Callback call) { mCallback = call; }
	public void Execute() => mCallback?.Invoke();
	public static void Execute(List<EventDelegate> list) { foreach (var d in list.ToArray()) d.Execute(); }
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var found = list.Find(d => d.mCallback == callback);
		if (found != null) return found;
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}
	public static EventDelegate Set(List<EventDelegate> list, Callback callback) { list.Clear(); return Add(list, callback); }
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer { }

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	// A disabled button takes no input at all (NGUI turns its collider off).
	[SerializeField] bool mEnabled = true;
	public virtual bool isEnabled { get => mEnabled; set => mEnabled = value; }
}

public class UIToggle : UIWidgetContainer
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] bool mValue;
	// Toggles of one group (not 0) in the same parent are a radio group: one stays on.
	public int group;
	public bool value
	{
		get => mValue;
		set { if (mValue == value) return; mValue = value; EventDelegate.Execute(onChange); }
	}
}

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] float mValue;
	public float value { get => mValue; set => mValue = Mathf.Clamp01(value); }
}

public class UIGrid : UIWidgetContainer
{
	public float cellWidth = 200f, cellHeight = 200f;
	public int maxPerLine;
	// Active children, in order, fill rows of maxPerLine cells (one row when 0) from the top left.
	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in ActiveChildren(transform))
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
			i++;
		}
	}
	internal static List<Transform> ActiveChildren(Transform parent)
	{
		var list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
			if (parent.GetChild(i).gameObject.activeSelf) list.Add(parent.GetChild(i));
		return list;
	}
}

public class UITable : UIWidgetContainer
{
	public Vector2 padding;
	// Active children, in order, stack downwards, each as tall as its widget, padding around each.
	public void Reposition()
	{
		float y = 0f;
		foreach (Transform t in UIGrid.ActiveChildren(transform))
		{
			var w = t.GetComponent<UIWidget>();
			float h = w != null ? w.height * t.localScale.y : 0f;
			t.localPosition = new Vector3(padding.x, y - padding.y, t.localPosition.z);
			y -= h + 2f * padding.y;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
}

// The spring that eases a scrolled panel into place; src only removes it.
public class SpringPanel : MonoBehaviour { }

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public VoidDelegate onClick, onDoubleClick, onDragStart, onDragEnd;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;
	public static UIEventListener Get(GameObject go)
	{
		var listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

// What NGUI's touch input does for a tap or a drag on an object; the start program calls it.
public static class NGUIInput
{
	public static bool Tap(GameObject go)
	{
		if (!go.activeInHierarchy) return false;
		// A part with no handler of its own (a label, a sprite) passes the touch to the one it lies on.
		while (go.transform.parent != null && Find<UIEventListener>(go) == null && Find<UIButton>(go) == null && Find<UIToggle>(go) == null) go = go.transform.parent.gameObject;
		var button = Find<UIButton>(go);
		if (button != null && !button.isEnabled) return false;
		// A disabled collider takes no touch.
		var collider = Find<Collider>(go);
		if (collider != null && !collider.enabled) return false;
		var listener = Find<UIEventListener>(go);
		var toggle = Find<UIToggle>(go);
		if (listener == null && button == null && toggle == null) return false;
		// The toggle (the prefab's own component) takes the click before listeners added later.
		if (toggle != null && (toggle.group == 0 || !toggle.value))
		{
			toggle.value = !toggle.value;
			if (toggle.group != 0)
				foreach (var other in go.transform.parent.GetComponentsInChildren<UIToggle>(true))
					if (other != toggle && other.group == toggle.group) other.value = false;
		}
		listener?.onPress?.Invoke(go, true);
		listener?.onPress?.Invoke(go, false);
		listener?.onClick?.Invoke(go);
		if (button != null) EventDelegate.Execute(button.onClick);
		return true;
	}

	public static bool Drag(GameObject go, Vector2 delta)
	{
		var listener = go.activeInHierarchy ? Find<UIEventListener>(go) : null;
		if (listener == null) return false;
		listener.onDragStart?.Invoke(go);
		// The pointer moves with the drag.
		Input.MovePointer(new Vector3(delta.x, delta.y, 0f));
		listener.onDrag?.Invoke(go, delta);
		listener.onDragEnd?.Invoke(go);
		return true;
	}

	// Looks without adding: a placeholder's GetComponent would add the component.
	static T Find<T>(GameObject go) where T : Component
	{
		var all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}
}
