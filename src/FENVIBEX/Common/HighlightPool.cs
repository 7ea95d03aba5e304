/*
 * Pools the highlight objects placed over nodes. HighlightNode takes one at once, or from a
 * coroutine after a delay with an optional fade-in; ClearHighlight and ClearHighlights put them
 * back. Two lists hold the state: _free holds inactive highlights ready to reuse, and _inUse holds
 * the ones being shown. Take moves a highlight into _inUse, instantiating the prefab when _free is
 * empty, and Return moves it back. The static entry points skip the pool work whenever there is no
 * instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace FENVIBEX.Common
{
	/// <summary>
	/// Keeps the node highlights: a highlight is taken from the pool when a node is highlighted and
	/// goes back when cleared. Without an instance nothing is highlighted.
	/// </summary>
	public class HighlightPool : SingletonBehaviour<HighlightPool>
	{
		private const float kFadeTime = 0.25f;
		private const float kScale = 1.1f;

		[SerializeField]
		private GameViewHighlight _highlightPrefab;

		private List<GameViewHighlight> _free = new List<GameViewHighlight>();
		private List<GameViewHighlight> _inUse = new List<GameViewHighlight>();

		/// <summary>
		/// onCreated gets the highlight, placed on the node, once the delay has passed.
		/// </summary>
		public static void HighlightNode(Node node, float delay, bool tween, Action<GameViewHighlight> onCreated)
		{
			HighlightPool pool = s_instance as HighlightPool;
			if (pool == null || node == null)
			{
				return;
			}

			// Only with no delay and no tween does onCreated run before HighlightNode returns.
			// Otherwise it runs later, from the coroutine.
			if (delay <= 0f && !tween)
			{
				GameViewHighlight highlight = pool.Take(node);
				if (onCreated != null)
				{
					onCreated(highlight);
				}
			}
			else
			{
				pool.StartCoroutine(pool.CoroutineHighlight(node, delay, tween, onCreated));
			}
		}

		public static void ClearHighlight(GameViewHighlight highlight, Action onCleared)
		{
			HighlightPool pool = s_instance as HighlightPool;
			if (pool != null && highlight != null)
			{
				pool.Return(highlight);
			}
			// onCleared runs even when there is no pool or no highlight.
			if (onCleared != null)
			{
				onCleared();
			}
		}

		public static void ClearHighlights()
		{
			HighlightPool pool = s_instance as HighlightPool;
			if (pool == null)
			{
				return;
			}
			// Stops pending delayed highlights so none appear after the clear.
			pool.StopAllCoroutines();
			// Goes backwards because Return removes entries from _inUse.
			for (int i = pool._inUse.Count - 1; i >= 0; i--)
			{
				pool.Return(pool._inUse[i]);
			}
		}

		private GameViewHighlight Take(Node node)
		{
			GameViewHighlight highlight = null;
			// Skips pooled highlights that were destroyed meanwhile, since a destroyed object
			// compares equal to null.
			while (_free.Count > 0 && highlight == null)
			{
				highlight = _free[_free.Count - 1];
				_free.RemoveAt(_free.Count - 1);
			}

			if (highlight == null)
			{
				// The prefab is deactivated before it is copied, so every copy starts inactive
				// until it is placed.
				_highlightPrefab.gameObject.SetActive(false);
				highlight = Instantiate(_highlightPrefab);
				highlight.name = "Highlight";
				highlight.transform.SetParent(transform);
			}

			highlight.transform.position = node.transform.position;
			highlight.transform.rotation = node.transform.rotation;
			// A node with world scale (2, 2, 2) gets a highlight with local scale (2.2, 2.2, 2.2).
			highlight.transform.localScale = node.transform.lossyScale * kScale;
			highlight.gameObject.SetActive(true);
			_inUse.Add(highlight);
			return highlight;
		}

		private void Return(GameViewHighlight highlight)
		{
			_inUse.Remove(highlight);
			if (highlight == null)
			{
				return;
			}
			highlight.gameObject.SetActive(false);
			if (!_free.Contains(highlight))
			{
				_free.Add(highlight);
			}
		}

		private IEnumerator CoroutineHighlight(Node node, float delay, bool tween, Action<GameViewHighlight> onCreated)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			if (node == null)
			{
				yield break;
			}

			GameViewHighlight highlight = Take(node);
			if (onCreated != null)
			{
				onCreated(highlight);
			}

			if (tween)
			{
				// The fade stops early if the highlight is cleared (deactivated) or destroyed
				// partway through.
				for (float t = 0f; t < kFadeTime && highlight != null && highlight.gameObject.activeSelf; t += Time.deltaTime)
				{
					highlight.Alpha = t / kFadeTime;
					yield return null;
				}
				if (highlight != null)
				{
					highlight.Alpha = 1f;
				}
			}
		}
	}
}
