// Stand-in for NGUI's UIPanel: a clipping area with its own alpha and clip offset.
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	public Vector2 clipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
