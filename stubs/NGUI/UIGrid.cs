// Stand-in for NGUI's layout parts: UIGrid and UITable (lay out their active children), UIScrollView, UIWrapContent, UIAnchor.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }
	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;

	void Start() { Reposition(); }

	// Places the active children in cells, row by row (or column by column), from the grid's origin.
	public void Reposition()
	{
		List<Transform> items = NGUITools.ActiveChildren(transform);
		if (sorting == Sorting.Alphabetic) items.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int x = 0, y = 0;
		foreach (Transform t in items)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (maxPerLine > 0 && ++x >= maxPerLine) { x = 0; y++; }
			else if (maxPerLine <= 0) x++;
		}
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding;

	void Start() { Reposition(); }

	// Places the active children in rows of `columns` (all in one row when 0), each cell as wide and high
	// as the largest widget bounds of its column and row, plus the padding on each side.
	public void Reposition()
	{
		List<Transform> items = NGUITools.ActiveChildren(transform);
		int cols = columns > 0 ? columns : Mathf.Max(1, items.Count);
		Bounds[] b = new Bounds[items.Count];
		float[] colW = new float[cols], rowH = new float[(items.Count + cols - 1) / cols];
		for (int i = 0; i < items.Count; i++)
		{
			b[i] = NGUITools.WidgetBounds(items[i], items[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], b[i].size.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], b[i].size.y);
		}
		float x = 0, y = 0;
		for (int i = 0; i < items.Count; i++)
		{
			int c = i % cols;
			items[i].localPosition = new Vector3(x + padding.x - b[i].min.x, -(y + padding.y) - b[i].max.y, items[i].localPosition.z);
			x += colW[c] + 2 * padding.x;
			if (c == cols - 1) { x = 0; y += rowH[i / cols] + 2 * padding.y; }
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();
	public OnDragNotification onDragStarted;
	public Vector3 currentMomentum;
	Vector3 start;
	bool started;

	// The content's extent: the widgets under the scroll view, in its own space.
	public Bounds bounds { get { return NGUITools.WidgetBounds(transform, transform); } }

	public void ResetPosition() { SetDragAmount(0f, 0f, false); }

	// Scrolls the content across so that the given share (0..1) of what overflows the panel's width lies
	// before the view; the panel's clip offset follows so the visible area stays in place.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (!started) { start = transform.localPosition; started = true; }
		UIPanel panel = GetComponent<UIPanel>();
		float over = panel != null ? Mathf.Max(0f, bounds.size.x - panel.width) : 0f;
		transform.localPosition = start + new Vector3(-x * over, 0f, 0f);
		if (panel != null) panel.clipOffset = new Vector2(x * over, 0f);
	}

	// Brings the scroll bars in line with the content position: there are no scroll bars here.
	public void UpdatePosition() { }

	// Applies the drag of the touch in progress: none without a touch.
	public void Drag() { }
}

public class UIWrapContent : MonoBehaviour
{
}

// Anchoring needs the screen side and camera that the scene set and no caller sets; it keeps only its flag.
public class UIAnchor : MonoBehaviour
{
	public bool runOnlyOnce = true;
}
