/*
 * Sortable grid of scenario mini views from which the player picks a scenario for the selection
 * controller. InitializeScenarios builds one mini view per available scenario, once, and
 * subscribes to each view's Selected event. DisplayScenarios orders the scenario list by a
 * SortFilter, loads each scenario into the view at the same index and passes the new order to
 * ScenarioSelectionController. Show and Hide fade the panel with TweenAlpha while the controller's
 * InputBlocker is on. Picking a view loads its scenario on the controller and hides the panel.
 */
using System.Collections;
using System.Collections.Generic;

using FENVIBEX.Common;

using UnityEngine;

using System;

namespace FENVIBEX.MoM
{
	public class MoM_QuickSelectView : MonoBehaviour
	{
		public ScenarioSelectionController ScenarioController;
		
		public UILabel LabelCurFilter;
		public UIPopupList FilterPopupList;
		public GameObject ScenarioViewPrefab;
		public UIScrollView ScrollView;
		public TweenAlpha TweenVisible;
		public UITable ScenarioTable;
		
		/// <summary>
		/// DisplayScenarios matches views to _scenarios by index, so this list must not hold more
		/// entries than _scenarios.
		/// </summary>
		private List<MoM_ScenarioMiniView> _scenarioViews;
		private List<Scenario> _scenarios;
		
		/// <summary>
		/// Guards InitializeScenarios so views are instantiated and events subscribed only on the
		/// first call.
		/// </summary>
		private bool initialized = false;
		
		public SortFilter CurSort { get { return _curFilter; } }
		private SortFilter _curFilter;
		
		public delegate void ScenarioMiniviewSelected (MoM_ScenarioMiniView miniview);
		
		public void InitializeScenarios ()
		{
			if (initialized)
			{
				return;
			}
			
			initialized = true;
			_curFilter = SortFilter.Release;
			
			// This database order is what the Release filter shows; DisplayScenarios fetches it
			// again for that filter instead of sorting.
			_scenarios = new List<Scenario>(MoMDBManager.DB.GetAvailableScenarios(false));
            
            _scenarioViews = new List<MoM_ScenarioMiniView>();
            for (int i = 0; i < _scenarios.Count; i++)
            {
                GameObject viewObject = NGUITools.AddChild(ScenarioTable.gameObject, ScenarioViewPrefab);
                MoM_ScenarioMiniView view = viewObject.GetComponent<MoM_ScenarioMiniView>();
                if (view != null)
                {
                    _scenarioViews.Add(view);
                    _scenarioViews[i].Selected += MiniviewSelected;
                }
            }
		}
		
		public enum SortFilter
		{
			Release,
			Alphabetical,
			DifficultyHighFirst,
			DifficultyLowFirst,
			TimeHighFirst,
			TimeLowFirst
		}
		

		
		public void Show ()
		{
			gameObject.SetActive (true);
			StartCoroutine (CoroutineShow ());
		}
		
		private IEnumerator CoroutineShow ()
		{
			// Input stays blocked for the whole fade so no view can be clicked mid-transition.
			ScenarioController.InputBlocker.SetActive (true);
			
			AudioController.PlaySound (SoundID.UI_PaperSlideIn);
			
			DisplayScenarios (_curFilter);
			// The scroll reset is deferred to end of frame so it runs after this frame's changes
			// from DisplayScenarios.
			StartCoroutine (CoroutineResetScrollView ());
			
			yield return StartCoroutine (FENVIBEXTools.CoroutinePlayForward (TweenVisible));
			
			ScenarioController.InputBlocker.SetActive (false);
		}
		
		public void Hide ()
		{
			StartCoroutine (CoroutineHide ());
		}
		
		private IEnumerator CoroutineHide ()
		{
			ScenarioController.InputBlocker.SetActive (true);
			
			AudioController.PlaySound (SoundID.UI_PaperSlideOut);
			
			yield return StartCoroutine (FENVIBEXTools.CoroutinePlayReverse (TweenVisible));
			
			gameObject.SetActive (false);
			ScenarioController.InputBlocker.SetActive (false);
		}
		
		/// <summary>
		/// Handler for every view's Selected event; it starts CoroutineHide directly, with the same
		/// blocking, sound and fade as Hide.
		/// </summary>
		public void MiniviewSelected (MoM_ScenarioMiniView miniview)
		{
			ScenarioController.LoadScenario (miniview.Model);
			
			StartCoroutine (CoroutineHide ());
		}
		
		private IEnumerator CoroutineResetScrollView ()
		{
			yield return new WaitForEndOfFrame ();
			
			ScrollView.ResetPosition ();
		}
		
		public void PlaySound ()
		{
			AudioController.PlaySound (SoundID.UI_Button2);
		}
		
		public void FilterChange ()
		{
			// The popup value is a localization key; an unrecognised key leaves _curFilter
			// unchanged but still redisplays the list and relabels with that key.
			string popupVal = FilterPopupList.value;
			
			switch (popupVal)
			{
				case "UI_SORT_RELEASE":
				{
					_curFilter = SortFilter.Release;
					break;
				}
				case "UI_SORT_ALPHABETICAL":
				{
					_curFilter = SortFilter.Alphabetical;
					break;
				}
				case "UI_SORT_DIFFICULTY_LOW":
				{
					_curFilter = SortFilter.DifficultyLowFirst;
					break;
				}
				case "UI_SORT_DIFFICULTY_HIGH":
				{
					_curFilter = SortFilter.DifficultyHighFirst;
					break;
				}
				case "UI_SORT_LENGTH_LOW":
				{
					_curFilter = SortFilter.TimeLowFirst;
					break;
				}
				case "UI_SORT_LENGTH_HIGH":
				{
					_curFilter = SortFilter.TimeHighFirst;
					break;
				}
				default:
					break;
			}
			
			DisplayScenarios (_curFilter);

			LabelCurFilter.text = Localization.Get(popupVal);

			StartCoroutine (CoroutineResetScrollView ());
		}
		
		/// <summary>
		/// Release fetches the database order again; every other filter sorts the current list in
		/// place, and ties fall back to string.Compare on localized names. Example for
		/// TimeLowFirst, which compares MinDuration, then MaxDuration, then name: (30,60) comes
		/// before (30,90), which comes before (45,60).
		/// </summary>
		public void DisplayScenarios (SortFilter filter)
		{
			if (!initialized)
			{
				InitializeScenarios ();
			}
			
			switch (filter)
			{
				case SortFilter.Release:
				{
					_scenarios = new List<Scenario> (MoMDBManager.DB.GetAvailableScenarios(false));
					break;
				}
				
				case SortFilter.Alphabetical:
				{
					// Orders by the localized title, so the order can change with the active
					// language.
					_scenarios.Sort (
						(Scenario lhs, Scenario rhs) => 
						{
							return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
						}
					);
					break;
				}
				case SortFilter.DifficultyHighFirst:
				{
					// A higher DifficultyLevel returns -1 and so sorts first; levels 3, 5, 1
					// become 5, 3, 1.
					_scenarios.Sort (
						(Scenario lhs, Scenario rhs) => 
						{
							if (lhs.DifficultyLevel < rhs.DifficultyLevel)
							{
								return 1;
							}
							else if (lhs.DifficultyLevel > rhs.DifficultyLevel)
							{
								return -1;
							}
							
							return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
						}
					);
					break;
				}
				case SortFilter.DifficultyLowFirst:
				{
					_scenarios.Sort (
						(Scenario lhs, Scenario rhs) => 
						{
							if (lhs.DifficultyLevel < rhs.DifficultyLevel)
							{
								return -1;
							}
							else if (lhs.DifficultyLevel > rhs.DifficultyLevel)
							{
								return 1;
							}
							
							return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
						}	
					);
					break;
				}
				case SortFilter.TimeHighFirst:
				{
					_scenarios.Sort (
						(Scenario lhs, Scenario rhs) => 
						{
							if (lhs.MinDuration < rhs.MinDuration)
							{
								return 1;
							}
							else if (lhs.MinDuration > rhs.MinDuration)
							{
								return -1;
							}
							else if (lhs.MaxDuration < rhs.MaxDuration)
							{
								return 1;
							}
							else if (lhs.MaxDuration > rhs.MaxDuration)
							{
								return -1;
							}
							
							return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
						}	
					);
					break;
				}
				case SortFilter.TimeLowFirst:
				{
					_scenarios.Sort (
						(Scenario lhs, Scenario rhs) => 
						{
							if (lhs.MinDuration < rhs.MinDuration)
							{
								return -1;
							}
							else if (lhs.MinDuration > rhs.MinDuration)
							{
								return 1;
							}
							else if (lhs.MaxDuration < rhs.MaxDuration)
							{
								return -1;
							}
							else if (lhs.MaxDuration > rhs.MaxDuration)
							{
								return 1;
							}
							
							return string.Compare(Localization.Get(lhs.Name.Key), Localization.Get(rhs.Name.Key));
						}	
					);
					break;
				}
			}
			
			// View i shows _scenarios[i]; the filter also decides which detail the view shows.
			for (int i = 0; i < _scenarioViews.Count; i++)
			{
				_scenarioViews[i].LoadView(filter, _scenarios[i]);
			}
			
			// Hands over this same list object, so the controller's paging follows this sort order
			// afterwards.
			ScenarioController.UpdateScenarioOrder(_scenarios);
		}
	}
}
