/*
 * Runs a credits screen that holds several credit lists, with one list active at a time, inside a
 * clipped panel that scrolls upward on its own. Show hides every list and opens list 0. ButtonLeft
 * and ButtonRight cycle through the lists with wraparound, each going through ShowCreditList,
 * which also sets the current scroll limit and the localized title. Each frame Update advances the
 * scroll and loops it back to the start when it passes that limit. Hide plays the fade in reverse
 * and then deactivates the object.
 */
using UnityEngine;
using System.Collections;

using FENVIBEX.Common;

public class Credits : MonoBehaviour
{

	#region (Public) Data Members
	public UIPanel PanelClip;
	public float ScrollSpeed;
	
	#region Cache Variables
	public UIScrollView ScrollView;
	#endregion
	
	#region UI TWEENS
	public TweenAlpha TweenVisible;
	#endregion
	
	
	public float ScrollBegin;
	
	public UILabel CreditName;
	
	private int _curIndex;
	public MoM_CreditList[] CreditLists;
	
	#endregion

	#region (Private/Protected/Internal) Data Members
	/// <summary>
	/// Sentinel meaning that no list is active yet; it lies outside any valid index, so
	/// ShowCreditList knows not to deactivate a previous list.
	/// </summary>
	private const int kNoListShown = -99;

	private Transform _scrollTransform;
	private Vector3 _newScrollPos;
	
	private bool _isHiding;
	
	private float _scrollAmt;
	private Vector2 _clipOffset;
	private float _scrollEnd;
	#endregion
	
	#region Scene State Functions

	public void Show()
	{
		_curIndex = kNoListShown;
		for (int i = 0;i < CreditLists.Length;i++)
		{
			CreditLists[i].gameObject.SetActive(false);
		}
		
		AudioController.PlaySound(SoundID.UI_Button1);
		_isHiding = false;
		// Update reads this transform every frame, so Show must run before the object is active.
		_scrollTransform = PanelClip.transform;
		gameObject.SetActive(true);
		TweenVisible.PlayForward();
		ScrollView.ResetPosition();
		ShowCreditList(0);
	}
	
	public void ShowCreditList(int newCreditIndex)
	{
		if(_curIndex != kNoListShown)
		{
			CreditLists[_curIndex].gameObject.SetActive(false);
		}
		
		_curIndex = newCreditIndex;
		// An out-of-range request falls back to list 0; for example, index 5 with three lists
		// shows list 0.
		if(_curIndex < 0 || _curIndex> CreditLists.Length -1)
		{
			Debug.LogWarning("Requesting Credits outside of index! Displaying core credits.");
			_curIndex = 0;
		}
		
		CreditLists[_curIndex].gameObject.SetActive(true);
		// Each list supplies its own lower limit for the clip offset, which Update checks against.
		_scrollEnd = CreditLists[_curIndex].ScrollEnd;
		CreditName.text = Localization.Get(CreditLists[_curIndex].CreditNameKey);
		ScrollView.ResetPosition();
	}
	
	public void ButtonLeft()
	{
		AudioController.PlaySound(SoundID.UI_Button1);
		if(_curIndex > 0)
		{
			ShowCreditList(_curIndex -1);
		}
		else
		{
			// Wraps from the first list to the last; with three lists, index 0 goes to 2.
			ShowCreditList(CreditLists.Length-1);
		}
	}
	
	public void ButtonRight()
	{
		AudioController.PlaySound(SoundID.UI_Button1);
		if(_curIndex < CreditLists.Length-1)
		{
			ShowCreditList(_curIndex + 1);
		}
		else
		{
			ShowCreditList(0);
		}
	}
	
	public void Hide()
	{
		// Blocks repeated Hide calls from replaying the sound or starting a second coroutine; only
		// Show clears the flag.
		if(_isHiding)
		{
			return;
		}
		_isHiding = true;
		AudioController.PlaySound(SoundID.UI_Button1);
		StartCoroutine(CoroutineHide());
	}
	#endregion

	#region MonoBehaviour Implementation
	private void Update() 
	{
		// Auto-scroll pauses while the player drags, so the two movements do not fight.
		if(ScrollView.isDragging)
		{
			return;
		}
		
		// Unscaled time keeps the scroll moving even when the time scale is zero; for example, a
		// speed of 50 over a 0.02 s frame moves 1 unit.
		_scrollAmt = Time.unscaledDeltaTime * ScrollSpeed;
		
		_newScrollPos = _scrollTransform.localPosition;
		_newScrollPos.y += _scrollAmt;
		_scrollTransform.localPosition = _newScrollPos;
		
		_clipOffset = PanelClip.clipOffset;
		// The panel moves up by the same amount its clip offset moves down, so the visible window
		// stays in place on screen while the contents advance.
		_clipOffset.y -= _scrollAmt;
		PanelClip.clipOffset = _clipOffset;
		
		// When the offset falls below the list's end or rises above ScrollBegin, the view resets
		// to its start, looping the credits.
		if(PanelClip.clipOffset.y < _scrollEnd 
		   || PanelClip.clipOffset.y > ScrollBegin)
		{
			ScrollView.ResetPosition();
			return;
		}
	}
	#endregion
	
	
	#region (Private/Protected/Internal) Functions
	private IEnumerator CoroutineHide()
	{
		// Deactivating only after the reverse fade finishes lets the fade be seen, since
		// deactivation would end this coroutine.
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenVisible));
		gameObject.SetActive(false);
	}
	#endregion
}
