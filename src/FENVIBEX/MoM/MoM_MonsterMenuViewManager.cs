/*
 * Keeps one mini view per monster node in a drawer built on the shared menu manager. Views are
 * added by monster and found for removal by comparing each view's model with the monster.
 * Selecting a mini view records it and shows the selected view, whose test buttons act on that
 * view's monster while the menu is not locked. Hiding clears the selection and slides the drawer
 * back, then fades the main menu and signals visibility once the fade ends, or at once when the
 * fade cannot run.
 */
using UnityEngine;
using System.Collections;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Monster list drawer. Unlike items, a clicked monster stays selected and opens the selected
	/// view, whose buttons run the monster's attack, evade and horror tests. Opening it closes the
	/// item menu.
	/// </summary>
	public class MoM_MonsterMenuViewManager : MoM_MenuViewManager<MoM_NodeMonster>
	{
		public TweenAlpha MonsterMainMenuView;

		[SerializeField]
		private MoM_MonsterSelectedView _selectedView;

		/// <summary>
		/// Each call adds a new view, so calling this twice for one monster gives two views, and
		/// each RemoveMonsterView call removes one of them.
		/// </summary>
		public void CreateMonsterView(MoM_NodeMonster monster)
		{
			MoM_MonsterMiniView view = CreateNewView<MoM_MonsterMiniView>();
			view.Model = monster;
		}

		public void RemoveMonsterView(MoM_NodeMonster monster)
		{
			if (monster == null)
			{
				return;
			}

			// Matches by the model reference, so a view is found only through the same monster
			// object it was created with.
			MoM_MonsterMiniView view = FindView(delegate(MiniViewBase curView)
			{
				MoM_MonsterMiniView monsterView = curView as MoM_MonsterMiniView;
				return monsterView != null && monsterView.Model == monster;
			}) as MoM_MonsterMiniView;

			if (view != null)
			{
				RemoveView(view);
			}
			else
			{
				Debug.LogWarningFormat("Unable to find view with source {0}", monster);
			}
		}

		#region Button Handlers
		public void OnAttackClicked()
		{
			// Each test button acts only with a monster selected and IsLocked false; the click
			// sound plays only when the test runs.
			MoM_NodeMonster monster = SelectedMonster;
			if (monster != null && !IsLocked)
			{
				AudioController.PlaySound(SoundID.UI_Button1);
				monster.AttackTest();
			}
		}

		public void OnEvadeClicked()
		{
			MoM_NodeMonster monster = SelectedMonster;
			if (monster != null && !IsLocked)
			{
				AudioController.PlaySound(SoundID.UI_Button1);
				monster.EvadeTest();
			}
		}

		public void OnHorrorClicked()
		{
			MoM_NodeMonster monster = SelectedMonster;
			if (monster != null && !IsLocked)
			{
				AudioController.PlaySound(SoundID.UI_Button1);
				monster.HorrorTest();
			}
		}
		#endregion

		#region Implemented Methods
		protected override void ImplShow()
		{
			base.ImplShow();
			if (MonsterMainMenuView != null)
			{
				MonsterMainMenuView.PlayForward();
			}
			if (MoM_ItemMenuViewManager.IsVisible)
			{
				MoM_ItemMenuViewManager.Hide();
			}
		}

		protected override void ImplHide()
		{
			// The selection is cleared first, so the selected view is hidden before the drawer
			// slides out.
			UnselectSelection();
			AudioController.PlaySound(SoundID.UI_UISlideOut);
			if (_tweenListDrawer != null)
			{
				FENVIBEXTools.ResetPlayReverse(_tweenListDrawer);
			}
			// The fade needs an active object; otherwise the manager is turned off and visibility
			// is signalled at once.
			if (MonsterMainMenuView != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(CoroutineHideMenu(MonsterMainMenuView));
			}
			else
			{
				gameObject.SetActive(false);
				SignalVisibilityChanged(false);
			}
		}

		/// <summary>
		/// Clicking the selected monster again clears the selection. The selected monster becomes
		/// the most recent one, which the monster's test FSMs act on.
		/// </summary>
		protected override void SelectMiniView(MiniViewBase miniView, bool tween = true)
		{
			// A null view is treated like a second click on the selected one: the selection is
			// cleared.
			if (miniView == null || miniView == _selectedMiniView)
			{
				UnselectSelection();
				return;
			}

			AudioController.PlaySound(SoundID.UI_Button2);
			_selectedMiniView = miniView;

			MoM_MonsterMiniView monsterView = miniView as MoM_MonsterMiniView;
			if (monsterView != null)
			{
				// Only a monster view updates MostRecentMonster; any other kind of view leaves the
				// previous monster set.
				MoM_MonsterManager.MostRecentMonster = monsterView.Model;
			}
			if (_selectedView != null)
			{
				_selectedView.gameObject.SetActive(true);
			}
		}

		protected override void UnselectSelection()
		{
			_selectedMiniView = null;
			if (_selectedView != null)
			{
				_selectedView.gameObject.SetActive(false);
			}
		}
		#endregion

		private MoM_NodeMonster SelectedMonster
		{
			get
			{
				// Null when nothing is selected or when the selected view is not a monster view;
				// the test handlers depend on this null.
				MoM_MonsterMiniView monsterView = _selectedMiniView as MoM_MonsterMiniView;
				return monsterView != null ? monsterView.Model : null;
			}
		}

		private IEnumerator CoroutineHideMenu(TweenAlpha menuTween)
		{
			// Visibility is signalled only after the fade has finished, and on this path it is the
			// main menu view's object that is turned off.
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(menuTween));
			menuTween.gameObject.SetActive(false);
			SignalVisibilityChanged(false);
		}
	}
}
