/*
 * A draggable, rotatable pipe tile on an NGUI board: presses, drags and releases on the tile
 * become ClickedPiece, HoverPiece and LetGoPiece events for a listener, while the tile follows the
 * pointer across a plane fixed at press time. Position and rotation changes are animated with
 * TweenPos and TweenRot, and IsTweening stays true from the start of each animation until
 * DoneTweening is called, blocking new presses meanwhile. SetRotation records the new Orientation
 * at once and rebuilds ValidConnections from PieceType and Orientation, and GetPieceData exports
 * those two values. The events are raised without null checks, so handlers must be attached before
 * any input reaches the tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PipePuzzlePiece : MonoBehaviour
    {
        public event ClickedDelegate ClickedPiece;
        public event LetGoPieceDelegate LetGoPiece;
        public event HoverPieceDelegate HoverPiece;

        /// <summary>
        /// Set to true by TweenToPosition and by animated SetRotation calls, and cleared only by
        /// DoneTweening; while true, presses are ignored and OnDragOut reports nothing.
        /// </summary>
        public bool IsTweening
        {
            get { return _isTweening; }
            set { _isTweening = value; }
        }

        private bool _isInteractable;

        /// <summary>
        /// Local position the tile is snapped to in Initialize and tweened back to by
        /// TweenToRestPosition.
        /// </summary>
        [HideInInspector]
        public Vector3 RestPosition;
        /// <summary>
        /// Swappable tiles report hovers from OnDragOver even while tweening, and only swappable
        /// tiles report from OnDragOut.
        /// </summary>
        [HideInInspector]
        public bool IsSwappablePiece;

        public int Index;

        public UISprite TileSprite;
        public TweenPosition TweenPos;
        public TweenRotation TweenRot;

        public BoxCollider PuzzlePieceCollider;
        public PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type PieceType;
        public PipePuzzleManager.PuzzlePipeData.PipeOrientation Orientation;

        UIWidget _puzzleWidget;
        private bool _isTweening;

        /// <summary>
        /// Four open-side flags rebuilt by UpdateDirections; entries 0 and 2 are opposite sides, as
        /// are 1 and 3, since a straight tile opens exactly one of those pairs. Each rebuild
        /// assigns a new list rather than editing the old one.
        /// </summary>
        public List<bool> ValidConnections;
        [HideInInspector]
        public bool HasBeenVisited;

        public UIPanel panelRegion;

        #region Drag Logic stuff

        /// <summary>
        /// Drag plane built in OnPress; every drag ray is cast onto it.
        /// </summary>
        Plane mPlane;
        /// <summary>
        /// World position accumulated by Move when panelRegion is set; CancelMovement resyncs it
        /// with the tile on each new press.
        /// </summary>
        Vector3 mTargetPos;
        /// <summary>
        /// Last plane hit point; it still holds the previous drag's end point until the first
        /// OnDrag of a new drag replaces it.
        /// </summary>
        Vector3 mLastPos;
        Bounds mBounds;
        /// <summary>
        /// Touch that began the press; only that touch can drag or release the tile.
        /// </summary>
        int mTouchID;
        /// <summary>
        /// False until the first OnDrag after a press, so that event's offset can be discarded.
        /// </summary>
        bool mStarted;
        bool mPressed = false;

        /// <summary>
        /// Zeroes the local z of a drag offset, e.g. (3, 2, 1) becomes (3, 2, 0), keeping motion in
        /// the tile's own plane.
        /// </summary>
        readonly Vector3 scale = new Vector3(1f, 1f, 0f);
        #endregion

        void Start()
        {
            // Caches the widget whose alpha OnPress dims on press and restores on release.
            _puzzleWidget = gameObject.GetComponent<UIWidget>();
        }

        public void HighlightPiece(Color color)
        {
            TileSprite.color = color;
        }

        public void ClearHighlight()
        {
            TileSprite.color = Color.white;
        }

        /// <summary>
        /// Snaps to RestPosition first, so the tween runs from and to the same point; it still sets
        /// IsTweening, which blocks presses until DoneTweening. The collider is looked up here,
        /// replacing any value assigned in the inspector.
        /// </summary>
        public void Initialize()
        {
            transform.localPosition = RestPosition;
            TweenToRestPosition();
            PuzzlePieceCollider = gameObject.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Returns a new snapshot of type and orientation; later rotations do not change it.
        /// </summary>
        public PipePuzzleManager.PuzzlePipeData.PipeTileData GetPieceData()
        {
            return new PipePuzzleManager.PuzzlePipeData.PipeTileData
            {
                PieceOrientation = Orientation,
                PieceType = PieceType
            };
        }

        void OnPress(bool pressed)
        {
            // Presses are dropped when time runs at a tiny nonzero scale: 0.005 is ignored, while
            // 0 (fully paused) and 0.01 go through.
            float timeScale = Time.timeScale;
            if (timeScale < 0.01f && timeScale != 0f) return;

            if (!enabled || !NGUITools.GetActive(gameObject))
            {
                return;
            }

            if (pressed)
            {
                // A press during a tween is dropped entirely: no event, no dimming, and mPressed
                // stays false, so the matching release is ignored too.
                if (IsTweening)
                {
                    return;
                }
                // The listener hears about the press before the drag state is set up.
                ClickedPiece(this);
                _puzzleWidget.alpha = 0.75f;
                // Keeps a second press from re-seeding the drag plane and touch id while one is
                // held.
                if (!mPressed)
                {
                    mTouchID = UICamera.currentTouchID;
                    mPressed = true;
                    mStarted = false;
                    // Rounds the tile's local position and resets mTargetPos so Move accumulates
                    // from where the tile actually is.
                    CancelMovement();

                    Transform trans = UICamera.currentCamera.transform;
                    // Rotating Vector3.back by the panel's rotation, or else the camera's, gives a
                    // normal facing the viewer; the plane passes through the world point where the
                    // press hit.
                    mPlane = new Plane((panelRegion != null ? panelRegion.cachedTransform.rotation : trans.rotation) * Vector3.back, UICamera.lastWorldPosition);
                }
            }
            else if (mPressed && mTouchID == UICamera.currentTouchID)
            {
                // The release is handled even if a tween started during the press.
                LetGoPiece(this);
                _puzzleWidget.alpha = 1f;
                mPressed = false;
            }
        }

        protected void OnDragOver(GameObject obj)
        {
            // Reports this tile as the hover target; a swappable tile reports even mid-tween.
            if (!IsTweening || IsSwappablePiece)
            {
                HoverPiece(this);
            }
           
        }

        /// <summary>
        /// Unlike OnDragOver, this reports the object now under the pointer, not this tile.
        /// </summary>
        protected virtual void OnDragOut(GameObject obj)
        {
            if (IsTweening || !IsSwappablePiece)
            {
                return;
            }

            // When the drag leaves onto something that is not a tile, or onto nothing, HoverPiece
            // receives null to clear the hover target.
            var hoveredPuzzlePiece = UICamera.hoveredObject != null ? UICamera.hoveredObject.GetComponent<PipePuzzlePiece>() : null;
            if (hoveredPuzzlePiece == null)
            {
                HoverPiece(null);
            }
            else
            {
                HoverPiece(hoveredPuzzlePiece);
            }
           
        }
        void OnDrag(Vector2 delta)
        {
            if (mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive(gameObject))
            {
                // Lets NGUI judge from how far the touch moved whether the press still counts as a
                // click.
                UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

                Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
                float dist = 0f;
                // If the ray misses the plane, for example when parallel to it, this drag event
                // moves nothing.
                if (mPlane.Raycast(ray, out dist))
				{
                    Vector3 currentPos = ray.GetPoint(dist);
                    Vector3 offset = currentPos - mLastPos;
                    mLastPos = currentPos;
                    // The first offset would span from the previous drag's end point: a last end
                    // of (5, 0, 0) and a new hit of (1, 1, 0) would jump the tile by (-4, 1, 0),
                    // so it is zeroed.
                    if (!mStarted)
                    {
                        mStarted = true;
                        offset = Vector3.zero;
                    }
                    // Offsets are projected into the tile's local XY plane by converting to local
                    // space, scaling z away and converting back.
                    if (offset.x != 0f || offset.y != 0f)
                    {
                        offset = gameObject.transform.InverseTransformDirection(offset);
                        offset.Scale(scale);
                        offset = gameObject.transform.TransformDirection(offset);
                    }
                    Move(offset);
                }
            }
        }

        /// <summary>
        /// With panelRegion set, the unrounded world target is kept in mTargetPos while the shown
        /// local position is rounded to whole units, so rounding never accumulates across frames;
        /// local z is forced to -10 while dragging. Without a panel the delta is applied directly
        /// with no rounding.
        /// </summary>
        void Move(Vector3 worldDelta)
        {
            if (panelRegion != null)
            {
                mTargetPos += worldDelta;
                gameObject.transform.position = mTargetPos;

                Vector3 pos = gameObject.transform.localPosition;
                pos.x = Mathf.Round(pos.x);
                pos.y = Mathf.Round(pos.y);
                pos.z = -10f;

                gameObject.transform.localPosition = pos;

            }
            else
            {
                gameObject.transform.position += worldDelta;
            }
        }

        /// <summary>
        /// Rounds local x and y to whole units, sets local z to 0, then copies the resulting world
        /// position into mTargetPos.
        /// </summary>
        void CancelMovement()
        {
            Vector3 pos = gameObject.transform.localPosition;
            pos.x = Mathf.RoundToInt(pos.x);
            pos.y = Mathf.RoundToInt(pos.y);
            pos.z = 0f;
            pos.z = Mathf.RoundToInt(pos.z);
            gameObject.transform.localPosition = pos;
            mTargetPos = gameObject.transform.position;
        }

        /// <summary>
        /// Starts from the current local position, so the tween begins wherever the tile sits, e.g.
        /// where a drag left it; IsTweening stays true until DoneTweening.
        /// </summary>
        private void TweenToPosition(Vector3 endPos)
        {
            IsTweening = true;
            TweenPos.to = endPos;
            TweenPos.from = transform.localPosition;
            FENVIBEXTools.ResetPlayForward(TweenPos);
        }

        public void TweenToRestPosition()
        {
            TweenToPosition(RestPosition);
        }

        /// <summary>
        /// The only place IsTweening is cleared, so whatever ends the position and rotation tweens
        /// must call it.
        /// </summary>
        public void DoneTweening()
        {
            IsTweening = false;
        }

        public void SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation orientation, bool skipAnim = false)
        {
            // Orientations map to z angles 0, -90 (same as 270), 180 and 90. Where two equal
            // angles exist, the one nearer the current angle is chosen so the tween turns a
            // quarter: from Orientation_90 (read back as 270) to Orientation_0 it tweens 270 to
            // 360, not 270 to 0. This relies on Orientation still holding the old value here.
            Vector3 endingRotation;
            switch (orientation)
            {
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0:
                    if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270)
                    {
                        endingRotation = new Vector3(0,0,0);
                    }
                    else
                    {
                        endingRotation = new Vector3(0, 0, 360);
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90:
                    if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        endingRotation = new Vector3(0, 0, 270);
                    }
                    else
                    {
                        endingRotation = new Vector3(0, 0, -90);
                    }
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180:
                    endingRotation = new Vector3(0, 0, 180);
                    break;
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270:
                    endingRotation = new Vector3(0, 0, 90);
                    break;
                default:
                    endingRotation = new Vector3(0,0,0);
                    break;
            }
            // Animated rotations start from the sprite's current angles and set IsTweening;
            // skipped ones jump straight to the end angle and leave IsTweening alone.
            if (!skipAnim)
            {
                IsTweening = true;
                TweenRot.from = TileSprite.transform.localEulerAngles;
                TweenRot.to = endingRotation;
                FENVIBEXTools.ResetPlayForward(TweenRot);
            }
            else
            {
                TileSprite.transform.localEulerAngles = endingRotation;
            }
            // Orientation and ValidConnections change at once, before any rotation tween finishes,
            // so connection checks see the new state immediately.
            Orientation = orientation;
            UpdateDirections();
        }

        /// <summary>
        /// Straight tiles open sides 0 and 2 at Orientation_0 or 180, else 1 and 3. L tiles open 0
        /// and 1 at Orientation_0, and each quarter step shifts the pair by one: 1-2, 2-3, then
        /// 3-0. T tiles close side 3 at Orientation_0, then 0, 1 and 2 for the later steps. Any
        /// orientation not matched earlier is handled as Orientation_270, and an unknown PieceType
        /// leaves the list unchanged.
        /// </summary>
        void UpdateDirections()
        {
            switch (PieceType)
            {
                //Update Four Directions
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Cross_Piece:
                    ValidConnections = new List<bool> { true, true, true, true };
                    break;
                //Update Two Directions
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Straight_Piece:
                    if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0 || Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        ValidConnections = new List<bool> { true, false, true, false };
                    }
                    else
                    {
                        ValidConnections = new List<bool> { false, true, false, true};
                    }
                    break;
                //Update Two Directions
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.LShape_Piece:
                    if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0)
                    {
                        ValidConnections = new List<bool> { true, true, false, false };
                    } else if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90)
                    {
                        ValidConnections = new List<bool> { false, true, true, false };
                    }
                    else if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        ValidConnections = new List<bool> { false, false, true, true };
                    }
                    else
                    {
                        ValidConnections = new List<bool> { true, false, false, true };
                    }
                    break;
                //Update Three Directions
                case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.TShape_Piece:
                    if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0)
                    {
                        ValidConnections = new List<bool> { true, true, true, false };
                    }
                    else if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90)
                    {
                        ValidConnections = new List<bool> { false, true, true, true };
                    }
                    else if (Orientation == PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180)
                    {
                        ValidConnections = new List<bool> { true, false, true, true };
                    }
                    else
                    {
                        ValidConnections = new List<bool> { true, true, false, true };
                    }
                    break;
                default:
                    break;
            }
        }

        public delegate void ClickedDelegate(PipePuzzlePiece piecePressed);

        public delegate void HoverPieceDelegate(PipePuzzlePiece pieceHovered);

        public delegate void LetGoPieceDelegate(PipePuzzlePiece pieceLetGo);
    }
}
