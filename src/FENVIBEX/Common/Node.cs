using System.Collections;
using UnityEngine;

namespace FENVIBEX.Common
{
    /// <summary>
    /// Node: placable object for use in table map
    /// </summary>
    public class Node : MonoBehaviour
    {
		#region Member Variables

		/// <summary>
		/// Storage for a tween alpha, used for revealing node
		/// </summary>
		private TweenAlpha _tweenAlpha;
		
		/// <summary>
		/// Additional sprite renderers, which may be children but still need toggling
		/// </summary>
		private SpriteRenderer[] _additionalRenderers;
		
		/// <summary>
		/// gameobject which represents a highlight of this node
		/// </summary>
		[HideInInspector]
		public GameViewHighlight Highlight;
		
		/// <summary>
		/// renderer component.
		/// </summary>
		[HideInInspector]
		public SpriteRenderer _renderer;
		
		/// <summary>
		/// collider component.
		/// </summary>
		protected Collider _collider;

		/// <summary>
		/// visible bool
		/// </summary>
		protected bool _isVisible;

		/// <summary>
		/// revealed bool
		/// </summary>
		protected bool _hasBeenRevealed;
		
		/// <summary>
		/// initialized bool
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// fsm component
		/// </summary>
		protected PlayMakerFSM _fsm;

		/// <summary>
		/// focal point on press
		/// </summary>
		private Vector3 _focalPointOnPress;
		
		/// <summary>
		/// original sorting order
		/// </summary>
		private int _originalSortingOrder;

        #endregion

        #region Properties

        /// <summary>
        /// Getter for node's name
        /// </summary>
        public string Name
        {
            get { return gameObject.name; }
        }

        /// <summary>
        /// Getter for is visible
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
        }

        /// <summary>
        /// Getter for revealed runtime image
        /// </summary>
        public Sprite NodeSprite
        {
            get
            {
                // May be read before Awake has run, so component lookup is done here on demand.
                if (_initialized == false)
                {
                    Initialize();
                }
                // Null when the object has no SpriteRenderer.
                return (_renderer != null) ? _renderer.sprite : null;
            }
        }

        /// <summary>
        /// check to see if the token has ever been revealed
        /// </summary>
        /// <value>The state of the node control.</value>
        public bool HasBeenRevealed
        {
            get { return _hasBeenRevealed; }
            set { _hasBeenRevealed = value; }
        }

        /// <summary>
        /// original sorting order
        /// </summary>
        public int OriginalSortingOrder
        {
            get { return _originalSortingOrder; }
        }

        /// <summary>
        /// Getter/Setter for sorting layer name
        /// </summary>
        public string SortingLayerName
        {
            // Before Initialize has run, _renderer is unset, so the getters return null or 0 and
            // the setters do nothing.
            get { return (_renderer != null) ? _renderer.sortingLayerName : null; }
            set { if (_renderer != null) _renderer.sortingLayerName = value; }
        }

        /// <summary>
        /// Getter/Setter for sorting order
        /// </summary>
        public int SortingOrder
        {
            get { return (_renderer != null) ? _renderer.sortingOrder : 0; }
            set { if (_renderer != null) _renderer.sortingOrder = value; }
        }

        #endregion

        #region Functions (public)

        /// <summary>
        /// Public interface for Revealing nodes
        /// </summary>
        public void Reveal(bool notify)
        {
            Reveal(notify, true);
        }

        /// <summary>
        /// With tween false, the node snaps straight to its visible end state instead of fading in.
        /// </summary>
        public void Reveal(bool notify, bool tween)
        {
            // initialize the token if necessary
            if (_initialized == false)
            {
                Initialize();
            }

            // set state variables
            _hasBeenRevealed = true;
            // Must be set before the tween or OnTweenFinished runs, because that callback reads
            // _isVisible to decide whether the renderers stay enabled.
            _isVisible = true;

            // enable the sprite renderer
            if (_renderer != null)
            {
                _renderer.enabled = true;
            }

            // bring in via tween manager or force finished
            if (_tweenAlpha != null && tween == true)
            {
                FENVIBEXTools.ResetPlayForward(_tweenAlpha);
            }
            else
            {
                // With no tween, the finished state is applied at once, so renderer alpha jumps to
                // 1.
                OnTweenFinished();
            }

            // revit collider
            if (_collider != null)
            {
                _collider.enabled = true;
            }

            // notify extended classes
            if (notify == true)
            {
                // OnReveal runs only after renderer, tween and collider are set, so overrides see
                // a fully revealed node.
                OnReveal();
            }
        }

        /// <summary>
        /// Hide this instance with tweening
        /// </summary>
        public void Hide()
        {
            Hide(true);
        }
		
		/// <summary>
		/// Hide the specified tween.
		/// </summary>
		/// <param name='tween'>
		/// Tween.
		/// </param>
		public void Hide(bool tween)
		{
			// set state variables
			_isVisible = false;

			// hide via tween manager or force it
            if (_tweenAlpha != null && tween == true)
            {
                // The renderers are switched off only when this reverse fade finishes and
                // OnTweenFinished sees _isVisible as false.
                FENVIBEXTools.ResetPlayReverse(_tweenAlpha);
            }
            else
            {
				OnTweenFinished();
			}

			// disable the colliders
			if (_collider != null)
			{
				_collider.enabled = false;
			}

            // revert/destroy highlight object
            if (Highlight != null)
            {
				// The reference is cleared after the highlight goes back to the pool, so a second
				// Hide does not clear it again.
				HighlightPool.ClearHighlight(Highlight, null);
				Highlight = null;
			}
		}
		
		/// <summary>
		/// Click this instance.
		/// </summary>
		public void Click()
		{
			// call the node renderer's click function
			OnNodeClicked();
		}
		
		/// <summary>
		/// Move this node to the pos, might be tweened coroutine
		/// </summary>
		/// <param name='worldPos'>
		/// target world position
		/// </param>
		/// <param name='tween'>
		/// coroutine or set position
		/// </param>
		public void MoveTo(Vector3 worldPos, bool tween)
		{
			// Each call starts a separate coroutine; an earlier move still running is not stopped.
			StartCoroutine(CoroutineMove(worldPos, tween));
		}

		#endregion
		
		#region Functions (protected, abstract)

		/// <summary>
		/// inheritable calls to ensure each control has an fsm serializer
		/// </summary>
		protected virtual bool IsFsmSerialized { get { return true; } }

		/// <summary>
		/// callback function for node clicked
		/// </summary>
		protected virtual void OnNodeClicked() {}
		
		/// <summary>
		/// callback function for when this token is revealed
		/// </summary>
		protected virtual void OnReveal() {}

		#endregion
		
		#region Functions (protected)
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected virtual void Awake()
		{
            // initialize component references
            Initialize();

            // add missing components
            _tweenAlpha = NGUITools.AddMissingComponent<TweenAlpha>(gameObject);
            // Fade runs from transparent to opaque over half a second. Reverse playback fades out
            // along the same curve.
            _tweenAlpha.from = 0f;
            _tweenAlpha.to = 1f;
            _tweenAlpha.duration = 0.5f;
            // On each finish, renderer state is brought in line with _isVisible, for both forward
            // and reverse plays.
            _tweenAlpha.AddOnFinished(new EventDelegate.Callback(OnTweenFinished));

            // The true argument includes inactive children. The result also holds the node's own
            // SpriteRenderer.
            _additionalRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        protected virtual void Start()
        {
			// make sure the sprite renderer is off by default
			if (_renderer != null)
			{
				// Start runs after Awake, so a Reveal made between the two is undone here.
				_renderer.enabled = false;
			}

			// make sure the collider starts off disabled
			if (_collider != null)
			{
				_collider.enabled = false;
			}

			// some nodes might want to not be fsm serialized, they had better know what they are doing
			if (IsFsmSerialized == true)
			{
				// AddMissingComponent adds the serializer only if one is not already present.
				NGUITools.AddMissingComponent<FsmSerializer>(gameObject);
			}
		}
		
		/// <summary>
		/// assigns started components, assets, etc
		/// </summary>
		protected virtual void Initialize() 
		{
            // return if already initialized
            if (_initialized == true)
            {
                // Awake, Reveal and NodeSprite can all call this, so repeat calls must do nothing.
                return;
            }

			_renderer = GetComponent<SpriteRenderer>();
			_collider = GetComponent<Collider>();
			if (_collider != null)
			{
                // if we have a box collider, then always keep it 0.01f depth
                BoxCollider bc = (_collider as BoxCollider);
                if (bc != null)
                {
                    Vector3 size = bc.size;
                    // Only the depth is changed; width and height of the box collider are kept as
                    // authored.
                    size.z = 0.01f;
                    bc.size = size;
                }
			}
			_fsm = GetComponent<PlayMakerFSM>();
			
			if (_renderer != null)
			{
				// Taken once, before anything sets SortingOrder, so it holds the authored value to
				// restore later.
				_originalSortingOrder = _renderer.sortingOrder;
			}

            // initialized
            _initialized = true;
        }

        /// <summary>
        /// Does nothing if runtimeSprite is null or has no path. Works before Initialize by looking
        /// up the renderer directly.
        /// </summary>
        protected void InitializeImage(RuntimeSprite runtimeSprite)
        {
            if (runtimeSprite != null && runtimeSprite.HasPath == true)
            {
                // check the renderer
                if (_renderer != null)
                {
                    _renderer.sprite = runtimeSprite.Asset;
                }
                else
                {
                    SpriteRenderer renderer = GetComponent<SpriteRenderer>();
                    if (renderer != null)
                    {
                        renderer.sprite = runtimeSprite.Asset;
                    }
                }
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Coroutines the move.
        /// </summary>
        /// <returns>
        /// The move.
        /// </returns>
        /// <param name='worldPos'>
        /// World position.
        /// </param>
        /// <param name='tween'>
        /// Should tween.
        /// </param>
        private IEnumerator CoroutineMove(Vector3 worldPos, bool tween)
		{
			// tween out if tweening
			if (tween == true && _tweenAlpha != null)
			{
				// Forced to fully visible so the fade-out starts from opaque, whatever the current
				// alpha.
				_tweenAlpha.tweenFactor = 1.0f;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(_tweenAlpha));
			}

            // The jump happens while the node is faded out, so the move is not seen.
            transform.position = worldPos;

			// tween the node back in
			if (tween == true && _tweenAlpha != null)
			{
				// Forced to transparent so the fade-in starts from zero.
				_tweenAlpha.tweenFactor = 0.0f;
				yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(_tweenAlpha));
			}
		}
		
		#endregion

		#region Callbacks

		/// <summary>
		/// Callback function for tweening being done
		/// </summary>
		private void OnTweenFinished()
		{
            // hide the renderers if invisible after the tween finishes
            if (_renderer != null)
            {
                // Alpha snaps to exactly 1 or 0 so later tweens and checks start from a known
                // value.
                _renderer.enabled = _isVisible;
				Color c = _renderer.color;
				c.a = (_isVisible == true) ? 1.0f : 0.0f;
				_renderer.color = c;
			}
			
			if (_additionalRenderers != null)
			{
				for (int i = 0; i < _additionalRenderers.Length; ++i)
				{
					// Children destroyed since Awake leave null entries, which are skipped.
					if (_additionalRenderers[i] != null)
					{
						_additionalRenderers[i].enabled = _isVisible;
					}
				}
			}
        }

        #endregion
    }
}
