// Stand-in for NGUI's TweenAlpha: tweens the alpha of the object's widget or panel, sprite renderer, renderer material, or a child widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mValue = 1f;

	/// <summary>
	/// Looks up the target component on every access, where NGUI caches the component on first use.
	/// </summary>
	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				return rect.alpha;
			}
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				return sr.color.a;
			}
			Renderer ren = GetComponent<Renderer>();
			if (ren != null)
			{
				return ren.material.color.a;
			}
			rect = GetComponentInChildren<UIRect>();
			return rect != null ? rect.alpha : mValue;
		}
		set
		{
			mValue = value;
			UIRect rect = GetComponent<UIRect>();
			if (rect != null)
			{
				rect.alpha = value;
				return;
			}
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				Color c = sr.color;
				c.a = value;
				sr.color = c;
				return;
			}
			Renderer ren = GetComponent<Renderer>();
			if (ren != null)
			{
				Material mat = ren.material;
				Color c = mat.color;
				c.a = value;
				mat.color = c;
				return;
			}
			rect = GetComponentInChildren<UIRect>();
			if (rect != null)
			{
				rect.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public override void SetStartToCurrentValue()
	{
		from = value;
	}
}
