/*
 * Turns NGUI touch input into camera movement through CameraController. Start makes this object
 * NGUI's fall-through target, so touches no other collider handles arrive here. Press resets drag
 * and momentum state. Drag moves the camera and builds momentum. Scroll and two-finger pinches add
 * to a scroll amount. Update then spends momentum and scroll over the following frames. Input is
 * ignored while InputEnabled is false or no map tile is revealed. Drag is also ignored during a
 * pinch, a message or the puzzle view.
 */
using UnityEngine;
using FENVIBEX.Common;

public class UIDraggableCameraNew : MonoBehaviour
{
	private bool mPressed = false;
	private bool mPinching = false;
	private Vector2 mMomentum = Vector2.zero;
	public Vector2 scale = Vector2.one;
	public float scrollWheelFactor = 0f;
	public UIDragObject.DragEffect dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
	public bool smoothDragStart = true;
	public bool InputEnabled;

	public float momentumAmount = 35f;
	public Vector2 currentMomentum
	{
		get { return mMomentum; }
		set { mMomentum = value; }
	}
    private Bounds mBounds;
    private float mScroll = 0f;
    private UIRoot mRoot;
    private bool mDragStarted = false;

    private float mScrollMomentum = 0.0f;

	void Start ()
    {
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        UICamera.fallThrough = gameObject;
	}

    public bool ConstrainToPoint(bool immediate)
    {
        return CameraController.ConstrainToBounds(immediate);
    }

	public void Press (bool isPressed)
	{
        if (!InputEnabled)
        {
            return;
        }

        if (FENVIBEX.MoM.MoM_MapTileManager.GetRevealedTileCount() <= 0)
        {
            return;
        }

		if (isPressed)
		{
			// Clearing this on every press means the first Drag after each press is swallowed when
			// smoothDragStart is set.
			mDragStarted = false;
		}
		mPressed = isPressed;

		if (isPressed)
		{
			// Remove all momentum on press
			mMomentum = Vector2.zero;
            mScroll = 0f;

			// The camera spring stays off while the finger is down; Update keeps it off as long as
			// the press continues without a pinch.
			CameraController.SetSpringEnable(false);
		}
	}

	public void Drag (Vector2 delta)
	{
		if (mPinching || !InputEnabled)
        {
            return;
        }

        if (FENVIBEX.MoM.MoM_MapTileManager.GetRevealedTileCount() <= 0)
        {
            return;
        }

        if (FENVIBEX.MoM.MoM_Globals.IsShowingMessage)
        {
            return;
        }

        if (FENVIBEX.MoM.PuzzleViewController.IsVisible)
        {
            return;
        }

		// This first call only sets the flag and moves nothing.
		if (smoothDragStart && !mDragStarted)
		{
			mDragStarted = true;
			return;
		}

		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

		if (mRoot != null)
		{
			// Scales screen-pixel deltas by UIRoot's pixel size adjustment so drag distance
			// matches UI units.
			delta *= mRoot.pixelSizeAdjustment;
		}

		// The negated scale moves the camera against the finger. For example, delta (10,0) with
		// scale (1,1) gives offset (-10,0).
		Vector2 offset = Vector2.Scale(delta, -scale);

		CameraController.Drag(offset);
		// Momentum grows by 0.67 × 0.01 × momentumAmount of each offset. With the default 35 that
		// is about 0.2345, so an offset of (-10,0) from rest gives momentum (-2.345,0).
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

		if (dragEffect != UIDragObject.DragEffect.MomentumAndSpring)
		{
			// For drag effects other than MomentumAndSpring, the camera is constrained right away.
			// If that reports a correction, all momentum is dropped.
			if (ConstrainToPoint(true))
			{
				mMomentum = Vector2.zero;
				mScroll = 0f;
			}
		}


	}
    public void Scroll(float delta)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            // Reversing scroll direction discards the scroll already built up.
            if (Mathf.Sign(mScroll) != Mathf.Sign(delta))
            {
                mScroll = 0f;
            }

            // scrollWheelFactor defaults to 0, which makes scrolling do nothing until it is set.
            mScroll += delta * scrollWheelFactor;
        }
    }

	void Update ()
	{
		float delta = RealTime.deltaTime;

		if (InputEnabled)
		{
			mPinching = ProcessPinch();

            // mScroll feeds the momentum every frame while it springs toward zero, so a single
            // scroll input adds to mScrollMomentum over several frames.
            mScrollMomentum += mScroll;
            mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);

            if (Mathf.Abs(mScrollMomentum) > 0.01f)
            {
                // Scrolls by a spring-lerped share of the momentum. The momentum itself decays
                // later in the frame, not here.
                CameraController.Scroll(NGUIMath.SpringLerp(mScrollMomentum, 0f, 20f, delta));
            }
            else
            {
                mScrollMomentum = 0f;
            }
		
			if (mPressed && !mPinching)
			{
				CameraController.SetSpringEnable(false);
			}
			else if (mMomentum.magnitude > 0.01f)
			{
				// Returning here skips the unconditional dampening below, so momentum is only
				// dampened once per frame; scroll momentum still decays as it does below.
				CameraController.Drag(NGUIMath.SpringDampen(ref mMomentum, 9f, delta));
				mScrollMomentum = NGUIMath.SpringLerp(mScrollMomentum, 0f, 20f, delta);
				return;
			}
		}
        else
        {
            // With input off, pending scroll is dropped, but existing momentum still decays below.
            mScroll = 0f;
        }

		// The dampened step is discarded here, so momentum decays without moving the camera.
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
        mScrollMomentum = NGUIMath.SpringLerp(mScrollMomentum, 0f, 20f, delta);
	}

	bool ProcessPinch()
	{
		int count = UICamera.activeTouches.Count;
		// Only exactly two active touches count; otherwise Drag is not blocked.
		if (count != 2)
        {
            return false;
        }

		// Get the two active fingers that we need
		var t0 = UICamera.GetTouch(0);
		var t1 = UICamera.GetTouch(1);

		if (t0 == null || t1 == null)
        {
            return false;
        }

		// A pinch step is counted only when the two fingers move in opposite directions on both
		// axes.
		if (Mathf.Sign(t0.delta.x) != Mathf.Sign(t1.delta.x) && Mathf.Sign(t0.delta.y) != Mathf.Sign(t1.delta.y))
		{
			// Each finger's previous position is its current position minus its delta.
			float previousDistance = (t1.pos - t1.delta - (t0.pos - t0.delta)).magnitude;
			float currentDistance = (t1.pos - t0.pos).magnitude;

			// Spreading fingers give a positive factor. For example, a previous distance of 100
			// and a current distance of 120 gives 20, so Scroll receives 0.02 before
			// scrollWheelFactor is applied.
			float factor = (currentDistance - previousDistance);
			Scroll(factor * 0.001f);
			return true;
		}
		// Any two valid touches still count as pinching, so Drag is ignored even when no scroll
		// step was taken.
		return true;
	}
}
