/*
 * Runs a generic side menu, one instance per T. The statics find that instance and call the
 * virtual ImplShow and ImplHide. These track _isVisible, play the drawer tween forward or in
 * reverse, and raise VisibilityChanged. Subclasses add mini views with CreateNewView, which copies
 * the prefab into the grid and subscribes to its click, and take them out with RemoveView. A click
 * goes through OnMiniViewClicked to SelectMiniView, which here only stores the selection.
 * Overrides of ImplShow must still set _isVisible, because Show leaves that to ImplShow.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENVIBEX.Common
{
	/// <summary>
	/// A side menu listing one mini view per T; one instance per T, reached through the statics.
	/// Clicking a mini view selects it.
	/// </summary>
	public class MenuViewManager<T> : SingletonBehaviour<MenuViewManager<T>>
	{
		public delegate void VisibilityChangedDelegate(bool isVisible);
		public event VisibilityChangedDelegate VisibilityChanged;

		[SerializeField]
		protected UITweener _tweenListDrawer;

		[SerializeField]
		protected UIGrid _grid;

		[SerializeField]
		protected GameObject _miniViewPrefab;

		protected MiniViewBase _selectedMiniView;

		private List<MiniViewBase> _miniViews = new List<MiniViewBase>();
		private bool _isVisible;

		#region Static Interface
		public static bool IsVisible
		{
			get
			{
				MenuViewManager<T> mgr = s_instance as MenuViewManager<T>;
				return mgr != null && mgr._isVisible;
			}
		}

		public static bool IsItemSelected
		{
			get
			{
				MenuViewManager<T> mgr = s_instance as MenuViewManager<T>;
				return mgr != null && mgr._selectedMiniView != null;
			}
		}

		public static void Show()
		{
			MenuViewManager<T> mgr = s_instance as MenuViewManager<T>;
			if (mgr != null && !mgr._isVisible)
			{
				mgr.ImplShow();
			}
		}

		public static void Hide()
		{
			MenuViewManager<T> mgr = s_instance as MenuViewManager<T>;
			if (mgr != null && mgr._isVisible)
			{
				// Cleared before ImplHide, so IsVisible is already false while the drawer fades
				// out, and a Show during the fade is allowed.
				mgr._isVisible = false;
				mgr.ImplHide();
			}
		}

		public static void ToggleVisibility()
		{
			if (IsVisible)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
		#endregion

		#region Protected Methods
		protected void SignalVisibilityChanged(bool isVisible)
		{
			if (VisibilityChanged != null)
			{
				VisibilityChanged(isVisible);
			}
		}

		/// <summary>
		/// Copies the mini view prefab into the list.
		/// </summary>
		protected V CreateNewView<V>() where V : MiniViewBase
		{
			// The template stays hidden; only its copies are listed.
			_miniViewPrefab.SetActive(false);
			// NGUITools.AddChild instantiates the prefab under the grid object.
			GameObject viewObj = NGUITools.AddChild(_grid.gameObject, _miniViewPrefab);
			viewObj.SetActive(true);

			V view = viewObj.GetComponent<V>();
			view.ViewClicked += OnMiniViewClicked;
			_miniViews.Add(view);
			_grid.Reposition();
			return view;
		}

		protected MiniViewBase FindView(Predicate<MiniViewBase> match)
		{
			return _miniViews.Find(match);
		}

		protected void RemoveView(MiniViewBase view)
		{
			if (view == null || !_miniViews.Contains(view))
			{
				return;
			}
			// Clears the selection first so it never points at a destroyed view.
			if (_selectedMiniView == view)
			{
				UnselectSelection();
			}

			view.ViewClicked -= OnMiniViewClicked;
			_miniViews.Remove(view);
			// Deactivated right away because Destroy takes effect only later in the frame.
			view.gameObject.SetActive(false);
			Destroy(view.gameObject);
			_grid.Reposition();
		}

		protected virtual void OnMiniViewClicked(MiniViewBase miniView)
		{
			SelectMiniView(miniView);
		}
		#endregion

		#region Virtual Methods
		protected virtual void ImplShow()
		{
			_isVisible = true;
			// A hide still fading out must not switch the menu off after this show.
			if (gameObject.activeInHierarchy)
			{
				StopAllCoroutines();
			}
			gameObject.SetActive(true);
			if (_tweenListDrawer != null)
			{
				FENVIBEXTools.ResetPlayForward(_tweenListDrawer);
			}
			SignalVisibilityChanged(true);
		}

		protected virtual void ImplHide()
		{
			UnselectSelection();
			// Coroutines cannot start on an inactive object, so an inactive menu is switched off
			// without the fade.
			if (_tweenListDrawer != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(CoroutineHide());
			}
			else
			{
				gameObject.SetActive(false);
				SignalVisibilityChanged(false);
			}
		}

		protected virtual void SelectMiniView(MiniViewBase miniView, bool tween = true)
		{
			_selectedMiniView = miniView;
		}

		protected virtual void UnselectSelection()
		{
			_selectedMiniView = null;
		}
		#endregion

		private IEnumerator CoroutineHide()
		{
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenListDrawer));
			// Listeners hear about the hide only after the reverse tween has finished.
			gameObject.SetActive(false);
			SignalVisibilityChanged(false);
		}
	}
}
