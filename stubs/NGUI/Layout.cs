// Stand-in for NGUI's layout and scrolling (UIGrid, UITable, UIScrollView, UIDragScrollView, UIDragObject, UICenterOnChild; the library cannot be had here): grids and tables place their children; scroll views keep positions only.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;

	/// <summary>Set to have the grid reposition on its next Update.</summary>
	public bool repositionNow = false;

	/// <summary>The children the grid lays out, in sibling order.</summary>
	public List<Transform> GetChildList()
	{
		return ChildList(transform, hideInactive);
	}

	/// <summary>The children a grid or table lays out, in sibling order.</summary>
	internal static List<Transform> ChildList(Transform t, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	/// <summary>Makes the transform a child of the grid and repositions.</summary>
	public void AddChild(Transform t)
	{
		if (t == null) return;
		t.SetParent(transform);
		Reposition();
	}

	/// <summary>Takes the child out of the grid and closes the gap.</summary>
	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.SetParent(null);
		Reposition();
		return true;
	}

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	/// <summary>Places child i at column/row (i mod maxPerLine, i div maxPerLine), one cell apart, rows going down.</summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public class UITable : MonoBehaviour
{
	public enum Direction { Down }

	/// <summary>Children per row; 0 puts every child on one row.</summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	/// <summary>Set to have the table reposition on its next Update.</summary>
	public bool repositionNow = false;

	public List<Transform> GetChildList()
	{
		return UIGrid.ChildList(transform, hideInactive);
	}

	void Start() { Reposition(); }

	void LateUpdate()
	{
		if (repositionNow) { repositionNow = false; Reposition(); }
	}

	/// <summary>Lays the children out in rows and columns sized by their widgets' bounds, with padding around each cell.</summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		List<Transform> children = GetChildList();
		int count = children.Count;
		if (count == 0) return;

		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];

		for (int i = 0; i < count; ++i)
		{
			bounds[i] = NGUIBounds.RelativeWidgetBounds(children[i]);
			int c = i % cols, r = i / cols;
			colWidth[c] = Mathf.Max(colWidth[c], bounds[i].size.x);
			rowHeight[r] = Mathf.Max(rowHeight[r], bounds[i].size.y);
		}

		float yOffset = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float xOffset = 0f;
			for (int c = 0; c < cols; ++c)
			{
				int i = r * cols + c;
				if (i >= count) break;
				Bounds b = bounds[i];
				Transform t = children[i];
				Vector3 pos = t.localPosition;
				pos.x = xOffset + padding.x - b.min.x;
				if (direction == Direction.Down) pos.y = -yOffset - padding.y - b.max.y;
				else pos.y = yOffset + padding.y - b.min.y;
				t.localPosition = pos;
				xOffset += colWidth[c] + padding.x * 2f;
			}
			yOffset += rowHeight[r] + padding.y * 2f;
		}
	}
}

/// <summary>Bounds of the widgets under a transform, in that transform's space.</summary>
public static class NGUIBounds
{
	public static Bounds RelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>(false);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in widgets)
		{
			if (w == null || !w.enabled) continue;
			Vector2 po = w.pivotOffset;
			float x0 = -po.x * w.width, y0 = -po.y * w.height;
			float x1 = x0 + w.width, y1 = y0 + w.height;
			Vector3[] corners = { new Vector3(x0, y0, 0f), new Vector3(x1, y1, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y0, 0f) };
			foreach (Vector3 corner in corners)
			{
				Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any) { min = p; max = p; any = true; }
				else { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
			}
		}
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (any) b.SetMinMax(min, max);
		return b;
	}
}

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }
	public Movement movement = Movement.Horizontal;

	/// <summary>Set by the host while a drag is in progress.</summary>
	[NonSerialized] public bool isDragging;

	Vector3 mStartPosition;
	bool mStartKnown;

	void Awake() { mStartPosition = transform.localPosition; mStartKnown = true; }
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	/// <summary>Returns the view to where it started, clearing the panel's clip offset.</summary>
	public void ResetPosition()
	{
		if (mStartKnown) transform.localPosition = mStartPosition;
		UIPanel p = panel;
		if (p != null) p.clipOffset = Vector2.zero;
	}

	/// <summary>A scroll wheel movement: the view does not move for it.</summary>
	public void Scroll(float delta, bool force) { }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 co = p.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			p.clipOffset = co;
		}
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	protected void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled && !pressed) scrollView.isDragging = false;
	}

	/// <summary>Drags the scroll view along its movement axis.</summary>
	void OnDrag(Vector2 delta)
	{
		if (scrollView == null || !enabled) return;
		scrollView.isDragging = true;
		Vector3 move = new Vector3(delta.x, delta.y, 0f);
		if (scrollView.movement == UIScrollView.Movement.Horizontal) move.y = 0f;
		else if (scrollView.movement == UIScrollView.Movement.Vertical) move.x = 0f;
		scrollView.MoveRelative(move);
	}
}

public class UIDragObject : MonoBehaviour
{
	public enum DragEffect { None, MomentumAndSpring }

	public Transform target;
	public Vector3 scale = Vector3.one;

	void OnDrag(Vector2 delta)
	{
		if (!enabled || target == null) return;
		target.localPosition += new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public OnCenterCallback onCenter;

	/// <summary>Moves the scroll view so the target sits at its centre, and reports it.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform panelTrans = sv != null ? sv.transform : transform.parent;
		if (panelTrans != null)
		{
			Vector3 local = panelTrans.InverseTransformPoint(target.position);
			Vector3 offset = Vector3.zero;
			UIPanel p = panelTrans.GetComponent<UIPanel>();
			if (p != null) offset = new Vector3(p.clipOffset.x, p.clipOffset.y, 0f);
			Vector3 move = offset - local;
			if (sv != null)
			{
				if (sv.movement == UIScrollView.Movement.Horizontal) move.y = 0f;
				else if (sv.movement == UIScrollView.Movement.Vertical) move.x = 0f;
				move.z = 0f;
				sv.MoveRelative(move);
			}
		}
		if (onCenter != null) onCenter(target.gameObject);
	}
}
