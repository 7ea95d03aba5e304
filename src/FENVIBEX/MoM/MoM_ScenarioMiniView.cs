/*
 * Single tile in the quick-select grid that shows one scenario. LoadView stores the scenario and
 * shows the lock image and CrackedColor tint when the scenario is an unpurchased IAP or
 * unavailable. It sets the tile image and shows one detail chosen by the sort filter: title,
 * difficulty pips or time estimate. Clicking raises Selected with this tile, and the assigned
 * image is unloaded when the tile is destroyed.
 */
using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_ScenarioMiniView : MonoBehaviour
	{
		public event MoM_QuickSelectView.ScenarioMiniviewSelected Selected;

		public GameObject LockedImage;
		public UITexture ScenarioImage;
		public UILabel LabelScenarioTitle;
		public UILabel LabelTimeLength;
		public UISprite[] SpritesDifficulty;
		public UITable TableDifficulty;

        public Color CrackedColor;
		
		private Texture _scenarioImage;
		
		private Scenario _model;
		
		public Scenario Model { get { return _model; } }
		
		/// <summary>
		/// The sound plays only when something is subscribed to Selected.
		/// </summary>
		public void OnClicked ()
		{
			if (Selected != null)
			{
				Selected (this);
				
				AudioController.PlaySound (SoundID.UI_Button2);
			}
		}
		
		private void OnDestroy ()
		{
			if (_scenarioImage != null)
			{
				Resources.UnloadAsset(_scenarioImage);
			}
		}
		
		public void LoadView (MoM_QuickSelectView.SortFilter filter, Scenario model)
		{	
			_model = model;
			
			LabelScenarioTitle.gameObject.SetActive(false);
			LabelTimeLength.gameObject.SetActive(false);
			TableDifficulty.gameObject.SetActive(false);

			bool scenarioIsIap = _model.IsIAP;
			string scenarioSKU = _model.GetSKU();
			bool scenarioIsPurchased = PersistantGameObject.Instance.IAPManager.HasPurchased(scenarioSKU); 
			// && binds tighter than ||, so the tile is locked for an IAP scenario not yet
			// purchased, or for any scenario that is not available.
			LockedImage.SetActive(scenarioIsIap && !scenarioIsPurchased || !model.IsAvailable());
            ScenarioImage.color = scenarioIsIap && !scenarioIsPurchased || !model.IsAvailable() ? CrackedColor : Color.white;

			_scenarioImage = model.Image.Asset;
			ScenarioImage.mainTexture = _scenarioImage;
			
			switch (filter)
			{
				case MoM_QuickSelectView.SortFilter.Release:
				case MoM_QuickSelectView.SortFilter.Alphabetical:
				{
					LabelScenarioTitle.text = Localization.Get (_model.Name.Key);
					LabelScenarioTitle.gameObject.SetActive (true);
					break;
				}
				case MoM_QuickSelectView.SortFilter.DifficultyHighFirst:
				case MoM_QuickSelectView.SortFilter.DifficultyLowFirst:
				{
					// Shows DifficultyLevel pips out of five; level 3 turns on sprites 0 to 2 and
					// hides 3 and 4. SpritesDifficulty needs at least five entries.
					for (int i = 0; i < 5; i++)
					{
						if (_model.DifficultyLevel > i)
						{
							SpritesDifficulty[i].gameObject.SetActive(true);
						}
						else
						{
							SpritesDifficulty[i].gameObject.SetActive(false);
						}
					}
					TableDifficulty.gameObject.SetActive(true);
					// Asks the table to lay the pips out again, since some were just hidden.
					TableDifficulty.repositionNow = true;
					break;
				}
				case MoM_QuickSelectView.SortFilter.TimeHighFirst:
				case MoM_QuickSelectView.SortFilter.TimeLowFirst:
				{
					LabelTimeLength.text = Localization.Format ("UI_TIME_ESTIMATE", _model.MinDuration, _model.MaxDuration);
					LabelTimeLength.gameObject.SetActive (true);
					break;
				}
			}
		}
	}
}
