/*
 * A draggable tower-puzzle piece driven by NGUI press and drag callbacks. Pressing a selectable
 * piece raises ClickedPiece, dims its widget and anchors a drag plane at the touch point. Each
 * drag raycasts the touch onto that plane and moves the piece by the difference from the last
 * point. Release by the same touch raises LetGoPiece and restores full alpha. TweenToRestPosition
 * animates the piece back to RestPosition, which TowerPuzzleZone.SetUpPiece assigns.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class TowerPuzzlePiece : MonoBehaviour
	{
		public delegate void ClickedDelegate( TowerPuzzlePiece piecePressed );
		public event ClickedDelegate ClickedPiece;
		public delegate void LetGoPieceDelegate( TowerPuzzlePiece pieceLetGo );
		public event LetGoPieceDelegate LetGoPiece;

		[HideInInspector]
		public Vector3 RestPosition;
		[HideInInspector]
		public TowerPuzzleZone CurZone;
		[HideInInspector]
		public bool IsSelectable;
		
		public int TowerPieceNum;
		public MeshRenderer TileMesh;
		public TweenPosition TweenPos;
		public BoxCollider PuzzlePieceCollider;
		UIWidget _puzzleWidget;
		
		public UIPanel panelRegion;
		private Plane mPlane;
		private Vector3 mTargetPos;
		private Vector3 mLastPos;
		private Bounds mBounds;
		private int mTouchID;
		private bool mStarted = false;
		private bool mPressed = false;
		/// <summary>
		/// Drag offsets are multiplied by this in the piece's local space, which zeroes local z so
		/// the piece moves only within its own plane.
		/// </summary>
		private Vector3 scale = new Vector3( 1f, 1f, 0f );

		void Start()
		{
			_puzzleWidget = this.gameObject.GetComponent<UIWidget>();
		}

		public void Initialize()
		{
			TweenToRestPosition();
		}

		//Callback invoked when the pieces are pressed
		void OnPress( bool pressed )
		{
			float timeScale = Time.timeScale;
			// Ignores input while time is slowed to almost nothing but not stopped: a time scale
			// of 0.005 returns here, while 0 passes.
			if( timeScale < 0.01f && timeScale != 0f )
				return;
			if( enabled && NGUITools.GetActive( gameObject ) )
			{
				if( pressed )
				{
					// A press on a piece that is not selectable does nothing: no event, no dimming
					// and no drag.
					if( !IsSelectable )
					{
						return;
					}
					ClickedPiece( this );
					_puzzleWidget.alpha = .75f;
					
					// Only the first press starts a drag. The touch id is stored so that another
					// touch cannot drag or release the piece.
					if( !mPressed )
					{
						mTouchID = UICamera.currentTouchID;
						mPressed = true;
						mStarted = false;
						CancelMovement();
						
						Transform trans = UICamera.currentCamera.transform;
						// The drag plane faces along the panel's rotation when panelRegion is set,
						// or else the camera's, and passes through the last touched world point.
						mPlane = new Plane(((panelRegion != null) ? panelRegion.cachedTransform.rotation : trans.rotation) * Vector3.back, UICamera.lastWorldPosition );
					}
				}
				else if( mPressed && mTouchID == UICamera.currentTouchID )
				{
					// Release counts only for the same touch that started the drag.
					LetGoPiece( this );
					_puzzleWidget.alpha = 1f;
					mPressed = false;
				}
			}
		}
		
		void OnDrag (Vector2 delta) 
		{
			if( mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive( gameObject ) )
			{
				UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
				Ray ray = UICamera.currentCamera.ScreenPointToRay( UICamera.currentTouch.pos );
				float dist = 0f;
				
				if(mPlane.Raycast(ray, out dist))
				{
					Vector3 currentPos = ray.GetPoint(dist);
					Vector3 offset = currentPos - mLastPos;
					mLastPos = currentPos;
					
					// On the first drag event the stored last position is stale, so the offset is
					// zeroed and only the reference point is updated.
					if( !mStarted )
					{
						mStarted = true;
						offset = Vector3.zero;
					}
					
					if( offset.x != 0f || offset.y != 0f )
					{
						offset = gameObject.transform.InverseTransformDirection(offset);
						offset.Scale( scale );
						offset = gameObject.transform.TransformDirection(offset);
					}
					
					Move(offset);
				}
			}
		}
		
		void Move( Vector3 worldDelta )
		{
			if( panelRegion != null )
			{
				// With a panel, moves accumulate in mTargetPos, and the local x and y are then
				// rounded, for example (12.6, -3.4) becomes (13, -3) with z set to -20.
				mTargetPos += worldDelta;
				gameObject.transform.position = mTargetPos;
				
				Vector3 pos = gameObject.transform.localPosition;
				pos.x = Mathf.Round(pos.x);
				pos.y = Mathf.Round(pos.y);
				pos.z = -20;
				gameObject.transform.localPosition = pos;
			}
			else
			{
				gameObject.transform.position += worldDelta;
			}
		}
		
		void CancelMovement()
		{
			Vector3 pos = gameObject.transform.localPosition;
			// Snaps the piece to whole local coordinates on z = 0, then syncs mTargetPos so later
			// Move calls add to the snapped position.
			pos.x = Mathf.RoundToInt(pos.x);
			pos.y = Mathf.RoundToInt(pos.y);
			pos.z = 0;
			pos.z = Mathf.RoundToInt(pos.z);
			gameObject.transform.localPosition = pos;
			mTargetPos = gameObject.transform.position;
		}

		//Sees the pieces to their rest location
		private void TweenToPosition( Vector3 endPos )
		{
			// Starts from the current local position, so a piece dropped mid-drag animates from
			// where it was let go.
			TweenPos.to = endPos;
			TweenPos.from = transform.localPosition;
			FENVIBEXTools.ResetPlayForward( TweenPos );
		}

		public void TweenToRestPosition()
		{
			TweenToPosition( RestPosition );
		}
	}
}
