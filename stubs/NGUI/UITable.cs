// Stand-in for NGUI's UITable: lays out its active children in rows of `columns`, each cell as big as its widget.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	// Children per row (0 = one row).
	public int columns;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// The children that take part in the layout, in hierarchy order.
	internal static List<Transform> GetLayoutChildren(Transform parent, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		return list;
	}

	// Size of a child for layout: its widget's (or its first child widget's) dimensions times its scale.
	internal static Vector2 GetSize(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w == null)
		{
			w = t.GetComponentInChildren<UIWidget>();
		}
		if (w == null)
		{
			return Vector2.zero;
		}
		Vector3 s = t.localScale;
		return new Vector2(w.width * s.x, w.height * s.y);
	}

	// Places the children: column widths and row heights are the largest cell in each; cells are centred.
	public void Reposition()
	{
		List<Transform> children = GetLayoutChildren(transform, hideInactive);
		int cols = columns > 0 ? columns : Mathf.Max(children.Count, 1);
		int rows = (children.Count + cols - 1) / cols;
		float[] widths = new float[cols];
		float[] heights = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < children.Count; i++)
		{
			Vector2 size = GetSize(children[i]);
			widths[i % cols] = Mathf.Max(widths[i % cols], size.x);
			heights[i / cols] = Mathf.Max(heights[i / cols], size.y);
		}
		for (int i = 0; i < children.Count; i++)
		{
			int col = i % cols;
			int row = i / cols;
			float x = padding.x;
			for (int c = 0; c < col; c++)
			{
				x += widths[c] + padding.x * 2f;
			}
			float y = padding.y;
			for (int r = 0; r < row; r++)
			{
				y += heights[r] + padding.y * 2f;
			}
			Vector3 pos = children[i].localPosition;
			pos.x = x + widths[col] * 0.5f;
			pos.y = -(y + heights[row] * 0.5f);
			children[i].localPosition = pos;
		}
	}
}
