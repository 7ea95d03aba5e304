/*
 * Builds and animates the panel listing the party's starting items. Initialize resets the
 * collection manager, asks the scenario for starting items for the given investigators, sorts them
 * and creates one StartingItem under the grid for each. CoroutineShow needs that list, so
 * Initialize must run first. It then fades the panel in, reveals the items one by one and fades in
 * the clue token label before enabling Continue. CoroutineHide reverses the panel fade and
 * deactivates the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class SetupStartingItems : MonoBehaviour
	{
		public TweenAlpha		PanelAlpha;
		public TweenAlpha		ClueTokenAlpha;
		public StartingItem		StartingItemPrefab;
		public UIGrid			ItemsGrid;
		public UILabel			StartingClueTokens;
		public UIButton			ContinueButton;

		private List<ItemModel>			_items;
		private List<StartingItem>		_startingItems;


		public void Initialize(Scenario scenarioModel, List<InvestigatorModel> investigators)
		{
			if (scenarioModel == null) {
				DebugBehaviour.LogError("Cannot initialize null scenario");
				return;
			}

			// clear the deck
			MoMDBManager.CollectionManager.Reset();

			_items = scenarioModel.GenerateStartingItems(investigators);
			if (_items == null || _items.Count <= 0) {
				DebugBehaviour.LogError("No starting items for scenario: " + scenarioModel);
				return;
			}

			// Sorting puts items in order by type, then by localized name, with null entries last.
			_items.Sort(ComparisonStartingItems);

			_startingItems = new List<StartingItem>();
			// Continue stays disabled and the clue label stays invisible until CoroutineShow
			// finishes its reveal.
			ContinueButton.isEnabled = false;
			StartingClueTokens.alpha = 0;

			foreach ( ItemModel item in _items ) {
				StartingItem startingItem = Instantiate( StartingItemPrefab );
				_startingItems.Add(startingItem);
				// Reparenting through transform.parent keeps the world scale, so the local scale
				// is reset to one afterwards.
				startingItem.transform.parent = ItemsGrid.transform;
				startingItem.transform.localScale = Vector3.one;
				startingItem.Initialize(item);
			}

			// The grid is laid out once, after every child has been added.
			ItemsGrid.Reposition();

		}

		public IEnumerator CoroutineShow() 
		{
			// update the "Starting Clue Tokens" text
			if ( GameData.Scenario != null ) {
				LocalizedTextNGUI locText = StartingClueTokens.GetComponent<LocalizedTextNGUI>();
				if (locText != null)
					locText.UpdateLocalization(new LocalizationPacket("SETUP_STARTING_CLUETOKEN"), GameData.Scenario.StartingClueTokens );
				else
					StartingClueTokens.text = string.Format(Localization.Get("SETUP_STARTING_CLUETOKEN"), GameData.Scenario.StartingClueTokens);
			}

			if ( _startingItems == null ) {
				DebugBehaviour.LogError("No starting items");
				yield break;
			}

			this.gameObject.SetActive(true);

			PanelAlpha.PlayForward();
			// With four items, Continue is enabled about 0.8 + 4 × 0.15 + 0.75 = 2.15 seconds
			// after this fade starts.
			yield return new WaitForSeconds(0.8f);

			if ( _startingItems.Count != 0 ) {
				foreach (StartingItem item in _startingItems ) {
					AudioController.PlaySound(SoundID.UI_PaperSlideIn);
					item.ShowItem();
					yield return new WaitForSeconds(0.15f);
				}
			} else {
				Debug.Log ("Item List is EMPTY");
			}

			ClueTokenAlpha.PlayForward();
			yield return new WaitForSeconds(0.75f);
			AudioController.PlaySound(SoundID.UI_PaperSlideOut);
			ContinueButton.isEnabled = true;
		}


		public IEnumerator CoroutineHide()
		{
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(PanelAlpha));
			this.gameObject.SetActive(false);
		}


		private int	ComparisonStartingItems ( ItemModel itemA, ItemModel itemB )
		{
			// A null item compares greater than a non-null one, so nulls sink to the end.
			if ( itemA == null )
				return ( itemB == null ) ? 0 : 1;
			else if ( itemB == null )
				return ( itemA == null ) ? 0 : -1;

			if ( itemA.Type != itemB.Type ) {
				// Types are ordered by the enum's CompareTo, which compares their underlying
				// values.
				return itemA.Type.CompareTo(itemB.Type);
			} else if ( itemA.Name == null ) {
				return ( itemB.Name == null ) ? 0 : 1;
			}

			if ( itemB.Name == null )
				return ( itemA.Name == null ) ? 0 : -1;

			// Items of the same type are ordered by culture-sensitive comparison of their
			// localized names, not their keys.
			return string.Compare(Localization.Get(itemA.Name.Key), Localization.Get(itemB.Name.Key));
		}

	} 
} // namespace FENVIBEX.MoM
