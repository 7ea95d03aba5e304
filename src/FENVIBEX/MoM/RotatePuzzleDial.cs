/*
 * Drives one rotating dial of the rotate puzzle. It draws the dial's symbol sprites from a symbol
 * order and a skin, turns the dial texture to one of six 60-degree orientations, and reports
 * presses. RotatePuzzleManager copies SymbolOrder, Orientation and Index in, then calls
 * Initialize, which snaps the texture to the stored orientation without animation. Later turns go
 * through SetRotation, which tweens and marks the dial busy until the tweener calls DoneTweening.
 * Presses raise ClickedPiece so the manager can highlight the dial, and presses during a tween are
 * ignored.
 */
using UnityEngine;
using FENVIBEX.Common;
using FENVIBEX.MoM;

namespace FENVIBEX.MoM
{
    public class RotatePuzzleDial : MonoBehaviour
    {
        /// <summary>
        /// Delegate containing the dial that was pressed
        /// </summary>
        public delegate void ClickedDelegate(RotatePuzzleDial piecePressed);

        /// <summary>
        /// Raised on each accepted press and invoked without a null check, so a subscriber must be
        /// attached before the dial can be pressed.
        /// </summary>
        public event ClickedDelegate ClickedPiece;

        private bool _isInteractable = false;
        /// <summary>
        /// Position of this dial in the saved layout; the manager uses it to write the dial's
        /// orientation back after a move.
        /// </summary>
        public int Index = 0;
        public UISprite[] Symbols;
        [HideInInspector]
        public int[] SymbolOrder;
        public Texture AltSkinTexture;

        public UITexture DialTexture;
        public TweenPosition TweenPos;
        public TweenRotation TweenRot;
        public RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation Orientation;

        private bool _isTweening = false;
        /// <summary>
        /// Set from the start of a rotation or position tween until DoneTweening; OnPress and the
        /// manager's rotate call both refuse to act while it is set.
        /// </summary>
        public bool IsTweening { get { return _isTweening; } set { _isTweening = value; } }

        [SerializeField]
        private bool isCenterDial;
		private RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin _puzzleSkin;

        public UIPanel panelRegion;

        private Vector3 mTargetPos;
        private Vector3 mLastPos;
        private Bounds mBounds;
        private int mTouchID;
        private bool mPressed = false;

        public void HighlightPiece(Color color)
        {
            DialTexture.color = color;
        }

        public void ClearHighlight()
        {
            DialTexture.color = Color.white;
        }

        /// <summary>
        /// Sets the Piece Up
        /// </summary>
        public void Initialize(RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin puzzleSkin)
        {
			_puzzleSkin = puzzleSkin;

            // Snaps the texture to the stored orientation with no tween, no sound and no change to
            // IsTweening.
            SetRotation(Orientation, true);

            var prefixName = string.Empty;
            for(int i = 0; i < Symbols.Length; i++)
            {
				// The Metal skin also swaps the dial texture to AltSkinTexture; the assignment
				// repeats on each pass with the same effect.
				if(_puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Stone)
					prefixName = "Rotate_Stone_";
				else if(_puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Metal)
				{
					prefixName = "Rotate_Metal_";
					DialTexture.mainTexture = AltSkinTexture;
				}

                // A hidden entry on the center dial shows the Center sprite; on other dials the
                // name is built from -1 like any other number.
                if (isCenterDial && SymbolOrder[i] == -1)
                {
                    Symbols[i].spriteName = prefixName + "Center";
                }
                else
                {
                    Symbols[i].spriteName = prefixName + SymbolOrder[i].ToString();
                }

                // Hidden entries get the larger 52 by 98 size, and visible symbols get 38 by 72.
                if (SymbolOrder[i] == -1)
                {
                    Symbols[i].SetDimensions(52, 98);
                }
                else
                {
                    Symbols[i].SetDimensions(38, 72);
                }
            }
        }

        /// <summary>
        /// Returns the data of this Puzzle Piece. Used for saving this piece's data.
        /// </summary>
        public RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation GetPieceData()
        {
            return Orientation;
        }

        private void OnPress(bool pressed)
        {
            var timeScale = Time.timeScale;
            // Presses are dropped while time is slowed below 0.01, but they are still accepted
            // when time is fully paused at 0.
            if (timeScale < 0.01f && timeScale != 0f) return;
            if (enabled && NGUITools.GetActive(gameObject))
            {
                if (pressed)
                {
                    // Don't allow the player to interact with the dial while it's tweening and hasn't finished tweening
                    if (IsTweening)
                    {
                        return;
                    }

                    ClickedPiece(this);
                    // Only the first touch is recorded, so a release counts only when it comes
                    // from that same touch.
                    if (!mPressed)
                    {
                        mTouchID = UICamera.currentTouchID;
                        mPressed = true;
                    }
                }
                else if (mPressed && mTouchID == UICamera.currentTouchID)
                {
                    mPressed = false;
                }
            }
        }

        private void TweenToPosition(Vector3 endPos)
        {
            IsTweening = true;

            TweenPos.to = endPos;
            TweenPos.from = transform.localPosition;

            // Starts from the current local position and keeps the dial busy until DoneTweening.
            FENVIBEXTools.ResetPlayForward(TweenPos);
        }

        // Used by the Tweener to notify the Piece that it has finished traveling to a position, and return it's state to be interactble.
        public void DoneTweening()
        {
            IsTweening = false;
        }

        public void SetRotation(RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation orientation, bool skipAnim = false)
        {
            Vector3 endingRotation;

            // Each orientation maps to a z angle of 360 minus its degrees, so clockwise steps
            // lower the angle.
            switch (orientation)
            {
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_0:
                    // Targets 0 and 60 check the previous Orientation to choose between equivalent
                    // angles, so the tween covers one step. From Orientation_300 (angle 60) it
                    // goes 60 to 0, but from Orientation_60 (angle 300) it goes 300 to 360 instead
                    // of sweeping back the long way.
                    if (Orientation == RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_300)
                    {
                        endingRotation = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        endingRotation = new Vector3(0, 0, 360);
                    }

                    break;
                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_60:
                    // Going counterclockwise from Orientation_120 (angle 240), the target is 300.
                    // Otherwise it is -60, so a clockwise step from Orientation_0 tweens 0 to -60.
                    if (Orientation == RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_120)
                    {
                        endingRotation = new Vector3(0, 0, 300);
                    }
                    else
                    {
                        endingRotation = new Vector3(0, 0, -60);
                    }
                    break;

                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_120:
                    endingRotation = new Vector3(0, 0, 240);
                    break;

                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_180:
                    endingRotation = new Vector3(0, 0, 180);
                    break;

                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_240:
                    endingRotation = new Vector3(0, 0, 120);
                    break;

                case RotatePuzzleManager.RotatePuzzleData.RotateDialOrientation.Orientation_300:
                    endingRotation = new Vector3(0, 0, 60);
                    break;

                default:
                    // Shouldn't get here, but just in case..
                    endingRotation = new Vector3(0, 0, 0);
                    break;
            }

            if (!skipAnim)
            {
                IsTweening = true;
                // The tween starts from the texture's current angle, not from the angle of the
                // previous orientation.
                TweenRot.from = DialTexture.transform.localEulerAngles;
                TweenRot.to = endingRotation;
                FENVIBEXTools.ResetPlayForward(TweenRot);
				if(_puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Stone)
					AudioController.PlaySound(SoundID.Puzzles_StoneRotate);
				else if(_puzzleSkin == RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin.Metal)
					AudioController.PlaySound(SoundID.Puzzles_MetalRotate);
            }
            else
            {
                DialTexture.transform.localEulerAngles = endingRotation;
            }

            // Updated last because the cases above compare against the previous orientation.
            Orientation = orientation;
        }
    }
}
