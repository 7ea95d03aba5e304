/*
 * Controls a map tile's visibility and placement. Awake disables the renderer, so tiles start
 * hidden. Reveal enables the renderer and fades the alpha in, Hide fades it out, and CoroutineMove
 * fades out, moves the tile, then fades back in. The alpha tween is created on the first Reveal or
 * Hide, so CoroutineMove fades only after one of those has run. Subclasses hook Initialize for
 * setup and OnReveal for reveal notifications.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.Common
{
	public class MapTile : MonoBehaviour
	{
		protected string _name;
		protected Renderer _renderer;
		protected TweenAlpha _tweenAlpha;

		private void Awake()
		{
			Initialize();
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public bool IsVisible
		{
			get
			{
				// Parses as (active and renderer present) ? renderer.enabled : false, so an
				// inactive tile, or one without a renderer, reports not visible.
				return gameObject.activeInHierarchy && _renderer != null ? _renderer.enabled : false;
			}
		}

		public Bounds TileBounds
		{
			get
			{
				return _renderer != null ? _renderer.bounds : new Bounds();
			}
		}

		public virtual void Reveal(bool notify, bool tween)
		{
			if(_renderer == null)
			{
				return;
			}

			if(_tweenAlpha == null)
			{
				InitializeTween();
			}

			if(_tweenAlpha != null)
			{
				// Force the tween to run regardless
				if(tween)
				{
					FENVIBEXTools.ResetPlayForward(_tweenAlpha);
				}
				else
				{
					// Without a tween the alpha snaps straight to the end value, which is 1 after
					// InitializeTween.
					_tweenAlpha.value = _tweenAlpha.to;
				}
			}
			_renderer.enabled = true;

			if(notify)
			{
				OnReveal();
			}
		}

		/// <summary>
		/// Only the alpha changes here; unlike Initialize, this leaves the renderer's enabled state
		/// as it is.
		/// </summary>
		public virtual void Hide(bool tween)
		{
			if(_renderer == null)
			{
				return;
			}

			if(_tweenAlpha == null)
			{
				InitializeTween();
			}

			if(_tweenAlpha != null)
			{
				// Force the tween to run regardless
				if(tween)
				{
					FENVIBEXTools.ResetPlayReverse(_tweenAlpha);
				}
				else
				{
					_tweenAlpha.value = _tweenAlpha.from;
				}
			}
		}

		public IEnumerator CoroutineMove(Vector3 worldPos, Quaternion worldRot, bool tween)
		{
			if(tween && _tweenAlpha != null)
			{
				_tweenAlpha.tweenFactor = 1.0f;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenAlpha));
			}

			transform.position = worldPos;
			transform.rotation = worldRot;

			if(tween && _tweenAlpha != null)
			{
				_tweenAlpha.tweenFactor = 0.0f;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(_tweenAlpha));
			}
		}


		protected virtual void OnReveal()
		{

		}

		protected virtual void Initialize()
		{
			_renderer = GetComponent<Renderer>();
			if(_renderer != null)
			{
				_renderer.enabled = false;
			}
		}

		private void InitializeTween()
		{
			if(_tweenAlpha == null)
			{
				_tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
				_tweenAlpha.from = 0.0f;
				_tweenAlpha.to = 1.0f;
				_tweenAlpha.duration = 0.5f;
			}
		}
	}
}
