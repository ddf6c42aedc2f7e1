// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIRoot, UIAnchor): they hold what they are given and draw nothing.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
	// Re-anchors in NGUI; there are no anchors here, so it keeps the rect where it is.
	public void Update() { }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public int width = 100, height = 100, depth;
	public Pivot rawPivot = Pivot.Center;
	public Color color = Color.white;
	[SerializeField] Texture mTexture;
	public override float alpha { get => color.a; set => color.a = value; }
	public virtual Texture mainTexture { get => mTexture; set => mTexture = value; }
	// Sizes round to even numbers, as NGUI keeps pixel-perfect widgets.
	public virtual void MakePixelPerfect() { width += width & 1; height += height & 1; }
	// Bounds in the widget's own space: its size, placed around its pivot.
	public Bounds CalculateBounds()
	{
		int p = (int)rawPivot;
		var center = new Vector3((1 - p % 3) * width / 2f, (p / 3 - 1) * height / 2f, 0f);
		return new Bounds(center, new Vector3(width, height, 0f));
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16, spacingX;
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }
	public Flip flip;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	// Takes the size of the shown part of the texture.
	public override void MakePixelPerfect()
	{
		if (mainTexture == null) return;
		width = Mathf.RoundToInt(mainTexture.width * uvRect.width);
		height = Mathf.RoundToInt(mainTexture.height * uvRect.height);
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public Vector2 clipOffset;
	// Unclipped: the panel's view is the screen.
	public float width => NGUITools.screenSize.x;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	// No container or camera to anchor to here: the object keeps its place.
	public void Update() { }
	public Vector3 MyUpdate() => transform.position;
}

public static class NGUITools
{
	public static Vector2 screenSize => new Vector2(Screen.width, Screen.height);
}
