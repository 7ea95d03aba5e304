// Stand-in for NGUI's UIWidget: colour, alpha, depth and dimensions kept as values; resizes its box collider.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public bool autoResizeBoxCollider;

	int mWidth = 100;
	int mHeight = 100;

	public override float alpha
	{
		get { return color.a; }
		set
		{
			Color c = color;
			c.a = Mathf.Clamp01(value);
			color = c;
		}
	}

	public int width
	{
		get { return mWidth; }
	}

	public int height
	{
		get { return mHeight; }
	}

	public void SetDimensions(int w, int h)
	{
		mWidth = Mathf.Max(w, 2);
		mHeight = Mathf.Max(h, 2);
		if (autoResizeBoxCollider)
		{
			ResizeCollider();
		}
	}

	// Makes the box collider on this object cover the widget's rectangle.
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.center = Vector3.zero;
			box.size = new Vector3(mWidth, mHeight, box.size.z);
		}
	}
}
