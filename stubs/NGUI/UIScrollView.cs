// Stand-in for NGUI's UIScrollView: moves its panel's content by drags and scrolls, resets it, recentres it.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;
	// UI units the content moves per unit of scroll.
	public float scrollWheelFactor = 100f;

	bool mPressed;
	bool mDragging;
	bool mHasStart;
	Vector3 mStartPosition;
	Vector2 mStartClipOffset;
	Vector2 mScroll;

	// True between the first drag after a press and the release.
	public bool isDragging { get { return mPressed && mDragging; } }

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	void Start()
	{
		RememberStart();
	}

	void RememberStart()
	{
		if (mHasStart)
		{
			return;
		}
		mHasStart = true;
		mStartPosition = transform.localPosition;
		UIPanel p = panel;
		mStartClipOffset = p != null ? p.clipOffset : Vector2.zero;
	}

	// Puts the content back where it was when the scroll view started.
	public void ResetPosition()
	{
		RememberStart();
		mScroll = Vector2.zero;
		transform.localPosition = mStartPosition;
		UIPanel p = panel;
		if (p != null)
		{
			p.clipOffset = mStartClipOffset;
		}
	}

	// Moves the content by the offset (the panel moves, its clip region the other way).
	public void MoveRelative(Vector3 offset)
	{
		RememberStart();
		transform.localPosition += offset;
		UIPanel p = panel;
		if (p != null)
		{
			Vector2 clip = p.clipOffset;
			clip.x -= offset.x;
			clip.y -= offset.y;
			p.clipOffset = clip;
		}
	}

	Vector3 Constrain(Vector2 delta)
	{
		if (movement == Movement.Horizontal)
		{
			return new Vector3(delta.x, 0f, 0f);
		}
		if (movement == Movement.Vertical)
		{
			return new Vector3(0f, delta.y, 0f);
		}
		return new Vector3(delta.x, delta.y, 0f);
	}

	public void Press(bool pressed)
	{
		mPressed = pressed;
		mDragging = false;
		if (!pressed)
		{
			UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
			if (center != null && center.enabled)
			{
				center.Recenter();
			}
		}
	}

	public void Drag(Vector2 delta)
	{
		if (!mPressed)
		{
			return;
		}
		mDragging = true;
		MoveRelative(Constrain(delta));
	}

	// Scrolls by delta * scrollWheelFactor (wheel up shows earlier content): at once, or eased over the next frames.
	public void Scroll(float delta, bool immediate)
	{
		Vector2 amount = movement == Movement.Horizontal ? new Vector2(delta * scrollWheelFactor, 0f) : new Vector2(0f, -delta * scrollWheelFactor);
		if (immediate)
		{
			MoveRelative(Constrain(amount));
		}
		else
		{
			mScroll += amount;
		}
	}

	void LateUpdate()
	{
		if (mScroll == Vector2.zero)
		{
			return;
		}
		Vector2 left = new Vector2(NGUIMath.SpringLerp(mScroll.x, 0f, 8f, Time.unscaledDeltaTime), NGUIMath.SpringLerp(mScroll.y, 0f, 8f, Time.unscaledDeltaTime));
		if (left.magnitude < 0.01f)
		{
			left = Vector2.zero;
		}
		MoveRelative(Constrain(mScroll - left));
		mScroll = left;
	}
}
