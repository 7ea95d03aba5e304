/*
 * Builds the investigator picker and the party seats. SetUpInvestigatorPages rebuilds everything:
 * it removes any earlier grid, spawns a new grid from the prefab, fills pages of up to eight
 * selection slots, empties every party seat and subscribes to every slot's Selected event. Tapping
 * a selection slot seats that investigator in the first free seat and dims the slot, or, if the
 * investigator is already seated, frees that seat. Tapping a seat also frees it. Page moves go
 * through UICenterOnChild, whose onCenter callback keeps _currentIndex, the page indicator and the
 * arrow buttons in step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class InvestigatorSelectionManager : MonoBehaviour
	{
		public delegate void SelectedInvestigatorDelegate(InvestigatorSelectionSlot myInvestigator);
		public delegate void SelectedPartyDelegate(InvestigatorPartySlot myInvestigator);

		public InvestigatorPartySlot[] PartyInvestigators;
		public TweenPosition InvestigatorTweenPos;
		public TweenPosition PartyTweenPos;
		public TweenAlpha PanelTweenAlpha;
		public UIButton ButtonBack;
		public UIButton ButtonNext;
		public PageIndicator InvPageIndicator;
		public InvestigatorSelectionSlot InvSelectionSlotPrefab;
		public UITable InvestigatorPagePrefab;


		/// <summary>
		/// Counts occupied seats. Next is enabled at 2 or more when seating, and disabled at 1 or
		/// fewer when a seat is freed.
		/// </summary>
		private int _curNumSelected;
		private List<InvestigatorSelectionSlot> _selectionInvestigators;
		private List<UITable> _investigatorPages;
		private IEnumerable<InvestigatorModel> _availableInvestigators;

		[Header("ScrollView Members")]
		public UIButton ButtonLeft;
		public UIButton ButtonRight;
		public GameObject InvestigatorGridPrefab;
		public UIScrollView InvestigatorScrollView;
		private UICenterOnChild _investigatorCenter;
		private UIGrid _pageGrid;

		/// <summary>
		/// Holds the pages in creation order, so a page's index here is its page number for the
		/// indicator and for PageNext and PagePrev.
		/// </summary>
		public List<GameObject> ScrollViewChildren;
		private int _currentIndex;

		private void ResetInvestigatorPages()
		{
			// Unsubscribes before destroying. DestroyImmediate removes the old grid, with its
			// pages and slots, before the new grid is built in the same call.
			if (_pageGrid != null) {
				_investigatorCenter.onCenter -= OnCenter;
				DestroyImmediate(_pageGrid.gameObject);
				_pageGrid = null;
			}

			_currentIndex = 0;
			ScrollViewChildren = new List<GameObject>();
			_selectionInvestigators = new List<InvestigatorSelectionSlot>();
			// The investigator list is queried again on every rebuild.
			_availableInvestigators = MoMDBManager.DB.GetAvailableInvestigators();
			_investigatorPages = new List<UITable>();
		}

		public void SetUpInvestigatorPages()
		{
			ResetInvestigatorPages();

			GameObject gridObject = NGUITools.AddChild(InvestigatorScrollView.gameObject, InvestigatorGridPrefab);
			UIGrid grid = gridObject.GetComponent<UIGrid>();
			UICenterOnChild center = gridObject.GetComponent<UICenterOnChild>();

			// If the prefab lacks a UIGrid or a UICenterOnChild, the method returns right after
			// the reset, leaving empty lists and no grid.
			if (grid == null) {
				return;
			}
			if (center == null) {
				return;
			}

			_pageGrid = grid;
			_investigatorCenter = center;
			// Removing the handler before adding it keeps exactly one subscription.
			_investigatorCenter.onCenter -= OnCenter;
			_investigatorCenter.onCenter += OnCenter;


			// Page UITable object
			UITable listPage = null;
			bool createNewPage = false;

			// The count is checked before it is incremented, so the flag is set while placing the
			// eighth slot and the ninth slot opens a new page. For example, 17 investigators give
			// pages of 8, 8 and 1.
			int slotsOnPage = 0;
			// Loop through investigators that should be shown
			foreach (InvestigatorModel investigator in _availableInvestigators) {
				// Create a new page if necessary
				if (listPage == null || createNewPage) {
					// Reposition the list page if it was the empty one at the end
					if (listPage != null) {
						// A page that has just filled is laid out before the next page is started.
						listPage.Reposition();
					}
					// Instantiate the new page
					UITable newPage = Instantiate(InvestigatorPagePrefab);
					_investigatorPages.Add(newPage);
					_pageGrid.AddChild(newPage.transform);
					ScrollViewChildren.Add(newPage.gameObject);
					newPage.transform.localScale = Vector3.one;
					// Store this new page in local
					listPage = newPage;
					// Reset the local variables for creating new pages
					createNewPage = false;
					slotsOnPage = 0;
				}
				// Check if we should create a new page or not
				if (slotsOnPage >= 7)
					createNewPage = true;
				// Increment the local variable to track if we should create a new page
				slotsOnPage++;
				// Create a new investigator button on the page.
				InvestigatorSelectionSlot selectionSlot = SetupInvestigator(investigator);
				_selectionInvestigators.Add(selectionSlot);
				// Reparenting is done directly, so the scale is reset to one to keep the slot at
				// its designed size.
				selectionSlot.transform.parent = listPage.transform;
				selectionSlot.transform.localScale = Vector3.one;
			}

			InvestigatorScrollView.ResetPosition();
			// Only the last page is laid out here. The earlier pages were laid out as each one
			// filled.
			listPage.Reposition();
			_pageGrid.Reposition();

			// The indicator gets one entry per page.
			InvPageIndicator.Initialize(ScrollViewChildren.Count);


			// Empties every party seat on rebuild, and the selected count with them.
			_curNumSelected = 0;
			foreach (InvestigatorPartySlot partySlot in PartyInvestigators) {
				partySlot.Unload();
				RegisterPartySlot(partySlot);
			}

			foreach (InvestigatorSelectionSlot selectionSlot in _selectionInvestigators) {
				RegisterSelectionSlot(selectionSlot);
			}
		}

		private InvestigatorSelectionSlot SetupInvestigator(InvestigatorModel investigator)
		{
			InvestigatorSelectionSlot selectionSlot = Instantiate(InvSelectionSlotPrefab);
			selectionSlot.Initialize(investigator);
			return selectionSlot;
		}

		public IEnumerator CoroutineShow()
		{
			transform.GetComponent<UIPanel>().alpha = 1;

			// Next reflects the current seat count, so returning to this panel restores the state
			// it was left in.
			if (_curNumSelected >= 2) {
				ButtonNext.isEnabled = true;
			} else {
				ButtonNext.isEnabled = false;
			}

			gameObject.SetActive(true);

			// The flag lives on the indicator, so its table layout and the first-page highlight
			// happen only on the first show.
			if (!InvPageIndicator.isRepositioned) {
				InvPageIndicator.IndicatorTable.Reposition();

				InvPageIndicator.UpdatePageHighlight(0);
				InvPageIndicator.isRepositioned = true;
			}

			StartCoroutine(FENVIBEXTools.CoroutinePlayForward(InvestigatorTweenPos));

			// The slide sound plays 0.4 seconds in, and Back becomes usable only after a total of
			// 1.0 second, once the slide-in has settled.
			yield return new WaitForSeconds(0.4f);

			AudioController.PlaySound(SoundID.UI_UISlideIn);

			yield return new WaitForSeconds(0.6f);
			ButtonBack.isEnabled = true;
		}

		public IEnumerator CoroutineHide()
		{
			// Both buttons are disabled first so they cannot be tapped during the slide-out.
			ButtonBack.isEnabled = false;
			ButtonNext.isEnabled = false;

			StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(InvestigatorTweenPos));

			AudioController.PlaySound(SoundID.UI_UISlideOut);

			// Deactivation waits a fixed 1.6 seconds instead of waiting for the tween itself.
			yield return new WaitForSeconds(1.6f);

			gameObject.SetActive(false);
		}

		public IEnumerator CoroutineProceedToItems()
		{
			ButtonBack.isEnabled = false;
			ButtonNext.isEnabled = false;

			AudioController.PlaySound(SoundID.UI_UISlideOut);

			PanelTweenAlpha.PlayForward();
			// The panel fades while the slide plays in reverse, and deactivation waits for the
			// slide to end.
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(InvestigatorTweenPos));

			gameObject.SetActive(false);
		}

		private void OnDestroy()
		{
			foreach (InvestigatorPartySlot partySlot in PartyInvestigators) {
				UnregisterPartySlot(partySlot);
			}

			foreach (InvestigatorSelectionSlot selectionSlot in _selectionInvestigators) {
				UnregisterSelectionSlot(selectionSlot);
			}

			_investigatorCenter.onCenter -= OnCenter;
		}

		public void PageNext()
		{
			// _currentIndex changes only when OnCenter fires after CenterOn finishes centering,
			// not here.
			if (_currentIndex < ScrollViewChildren.Count - 1) {
				_investigatorCenter.CenterOn(ScrollViewChildren[_currentIndex + 1].transform);

				AudioController.PlaySound(SoundID.UI_Button1);
			}
		}

		public void PagePrev()
		{
			if (_currentIndex > 0) {
				_investigatorCenter.CenterOn(ScrollViewChildren[_currentIndex - 1].transform);

				AudioController.PlaySound(SoundID.UI_Button1);
			}
		}

		public void OnCenter(GameObject centeredPage)
		{
			_currentIndex = ScrollViewChildren.IndexOf(centeredPage);
			InvPageIndicator.UpdatePageHighlight(_currentIndex);
			// The arrows are hidden on the first and last pages, so a single page hides both.
			ButtonLeft.gameObject.SetActive(_currentIndex != 0);
			ButtonRight.gameObject.SetActive(_currentIndex != ScrollViewChildren.Count - 1);
		}


		private void OnPartySlotSelected(InvestigatorPartySlot partyInvestigator)
		{
			if (partyInvestigator == null) {
				return;
			}

			AudioController.PlaySound(SoundID.UI_SoftButton);

			// Unload restores the slot's colours and button, and the count drops by one for each
			// freed seat.
			partyInvestigator.Unload();
			_curNumSelected--;

			if (_curNumSelected <= 1) {
				ButtonNext.isEnabled = false;
			}
		}

		private void OnSelectionSlotSelected(InvestigatorSelectionSlot newInvestigator)
		{
			if (newInvestigator == null) {
				return;
			}

			// Tapping an investigator who is already seated behaves like tapping that seat, which
			// takes the investigator back out.
			InvestigatorPartySlot slot = GetPartySlot(newInvestigator.Model);

			if (slot != null) {
				OnPartySlotSelected(slot);
				return;
			}

			AudioController.PlaySound(SoundID.UI_Button2);

			// Seats are scanned in array order. With seats 0 and 2 filled, seat 1 takes the new
			// investigator.
			for (int i = 0; i < PartyInvestigators.Length; i++) {
				if (!PartyInvestigators[i].isSelected) {
					// The count goes up only when a free seat takes the investigator; with every
					// seat full the tap adds no one.
					_curNumSelected++;

					if (_curNumSelected >= 2) {
						ButtonNext.isEnabled = true;
					} else {
						ButtonNext.isEnabled = false;
					}

					PartyInvestigators[i].Load(newInvestigator);
					// The chosen slot is dimmed to 0.3 grey, and Unload later sets it back to
					// white.
					newInvestigator.InvestigatorPortrait.color = new Color(0.3f, 0.3f, 0.3f);
					newInvestigator.InvestigatorFrame.color = new Color(0.3f, 0.3f, 0.3f);
					return;
				}
			}
		}

		/// <summary>
		/// Matches a seat by comparing its slot's Model with ==, skipping null seats and empty
		/// seats.
		/// </summary>
		private InvestigatorPartySlot GetPartySlot(InvestigatorModel model)
		{
			if (PartyInvestigators == null) {
				return null;
			}

			for (int i = 0; i < PartyInvestigators.Length; i++) {
				if (PartyInvestigators[i] != null
					&& PartyInvestigators[i].myInvestigator != null
					&& PartyInvestigators[i].myInvestigator.Model == model) {
					return PartyInvestigators[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Unsubscribing before subscribing means a repeated SetUpInvestigatorPages leaves one
		/// handler on each seat.
		/// </summary>
		private void RegisterPartySlot(InvestigatorPartySlot slot)
		{
			if (slot != null) {
				UnregisterPartySlot(slot);
				slot.Selected += OnPartySlotSelected;
			}
		}

		private void RegisterSelectionSlot(InvestigatorSelectionSlot slot)
		{
			if (slot != null) {
				UnregisterSelectionSlot(slot);
				slot.Selected += OnSelectionSlotSelected;
			}
		}

		private void UnregisterPartySlot(InvestigatorPartySlot slot)
		{
			if (slot != null) {
				slot.Selected -= OnPartySlotSelected;
			}
		}

		private void UnregisterSelectionSlot(InvestigatorSelectionSlot slot)
		{
			if (slot != null) {
				slot.Selected -= OnSelectionSlotSelected;
			}
		}
	}
}
