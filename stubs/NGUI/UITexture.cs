// Stand-in for NGUI's UITexture: a widget drawing a texture, keeping the texture and its UV rectangle.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
