// Stand-in for NGUI's UIGrid: lays out its active children on fixed-size cells, `maxPerLine` to a line.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Cells per line (0 = one line).
	public int maxPerLine;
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

	// Puts the transform under this grid (keeping its local values) and lays the grid out again.
	public void AddChild(Transform trans)
	{
		if (trans == null)
		{
			return;
		}
		Vector3 pos = trans.localPosition;
		Quaternion rot = trans.localRotation;
		Vector3 scale = trans.localScale;
		trans.parent = transform;
		trans.localPosition = pos;
		trans.localRotation = rot;
		trans.localScale = scale;
		Reposition();
	}

	// Cell i goes to (x, -y) * cell size, filling lines from left to right.
	public void Reposition()
	{
		List<Transform> children = UITable.GetLayoutChildren(transform, hideInactive);
		for (int i = 0; i < children.Count; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			Vector3 pos = children[i].localPosition;
			pos.x = cellWidth * x;
			pos.y = -cellHeight * y;
			children[i].localPosition = pos;
		}
	}
}
