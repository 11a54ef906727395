// Stands in for NGUI.
using UnityEngine;

/// <summary>
/// A rectangle of the UI: keeps its colour, alpha, depth, size and pivot. Drawing does nothing.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public delegate void OnRenderCallback(Material mat);

	/// <summary>
	/// Ties one edge of the widget to a target: to the point <see cref="relative"/> of the way
	/// across the target's rectangle (0 its left or bottom edge, 1 its right or top), plus
	/// <see cref="absolute"/> pixels. An edge with no target is free.
	/// </summary>
	public struct AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative)
		{
			target = null;
			this.relative = relative;
			absolute = 0;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	/// <summary>
	/// Called with the draw call's material when the widget is drawn; nothing is drawn here.
	/// </summary>
	public OnRenderCallback onRender;

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	UIDrawCall mDrawCall;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	/// <summary>
	/// Where the pivot sits in the rectangle: (0, 0) bottom left to (1, 1) top right.
	/// </summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	/// <summary>
	/// The rectangle's left, bottom, right and top edges in the widget's own space.
	/// </summary>
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	/// <summary>
	/// Bottom left, top left, top right and bottom right corners in the widget's own space.
	/// </summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector4 d = drawingDimensions;
			return new Vector3[]
			{
				new Vector3(d.x, d.y, 0f),
				new Vector3(d.x, d.w, 0f),
				new Vector3(d.z, d.w, 0f),
				new Vector3(d.z, d.y, 0f),
			};
		}
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}

	/// <summary>
	/// The draw call holding the widget while it is shown, with a material of its own.
	/// </summary>
	public UIDrawCall drawCall
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy) return null;
			if (mDrawCall == null) mDrawCall = new UIDrawCall(mainTexture);
			return mDrawCall;
		}
	}

	/// <summary>
	/// Bottom left, top left, top right and bottom right corners in the world.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; ++i) corners[i] = transform.TransformPoint(corners[i]);
			return corners;
		}
	}

	/// <summary>
	/// The panel that holds the widget: the nearest one at or above it.
	/// </summary>
	public UIPanel panel
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null) return p;
			}
			return null;
		}
	}

	void Update()
	{
		if (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null)
			UpdateAnchors();
	}

	/// <summary>
	/// Puts the anchored edges where their targets say now.
	/// </summary>
	public void ResetAndUpdateAnchors() { UpdateAnchors(); }

	void UpdateAnchors()
	{
		Transform parent = transform.parent;
		Vector3 pos = transform.localPosition;
		Vector3 scale = transform.localScale;
		if (scale.x == 0f || scale.y == 0f) return;
		Vector4 d = drawingDimensions;
		float left = pos.x + d.x * scale.x;
		float bottom = pos.y + d.y * scale.y;
		float right = pos.x + d.z * scale.x;
		float top = pos.y + d.w * scale.y;
		if (leftAnchor.target != null) left = AnchorEdge(leftAnchor, parent, true);
		if (rightAnchor.target != null) right = AnchorEdge(rightAnchor, parent, true);
		if (bottomAnchor.target != null) bottom = AnchorEdge(bottomAnchor, parent, false);
		if (topAnchor.target != null) top = AnchorEdge(topAnchor, parent, false);

		Vector2 offset = pivotOffset;
		mWidth = Mathf.RoundToInt((right - left) / scale.x);
		mHeight = Mathf.RoundToInt((top - bottom) / scale.y);
		pos.x = Mathf.Lerp(left, right, offset.x);
		pos.y = Mathf.Lerp(bottom, top, offset.y);
		transform.localPosition = pos;
	}

	/// <summary>
	/// Where an anchored edge falls, in the space of the widget's parent. A target with no widget
	/// or panel is a point.
	/// </summary>
	static float AnchorEdge(AnchorPoint anchor, Transform parent, bool horizontal)
	{
		Transform t = anchor.target;
		UIWidget w = t.GetComponent<UIWidget>();
		UIPanel p = w == null ? t.GetComponent<UIPanel>() : null;
		Vector3 min = t.position;
		Vector3 max = min;
		if (w != null || p != null)
		{
			Vector3[] corners = w != null ? w.worldCorners : p.worldCorners;
			min = corners[0];
			max = corners[2];
		}
		if (parent != null)
		{
			min = parent.InverseTransformPoint(min);
			max = parent.InverseTransformPoint(max);
		}
		float lo = horizontal ? min.x : min.y;
		float hi = horizontal ? max.x : max.y;
		return Mathf.Lerp(lo, hi, anchor.relative) + anchor.absolute;
	}

	/// <summary>
	/// Fits the object's box collider to the widget.
	/// </summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector4 d = drawingDimensions;
		box.center = new Vector3((d.x + d.z) * 0.5f, (d.y + d.w) * 0.5f, box.center.z);
		box.size = new Vector3(d.z - d.x, d.w - d.y, box.size.z);
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>
	/// Puts the widget on whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}
}
