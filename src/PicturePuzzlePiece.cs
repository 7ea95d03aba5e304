/*
 * Makes one picture tile draggable with NGUI input and reports its interactions through events. A
 * press raises ClickedPiece, dims the tile and sets up a drag plane facing the camera. Each drag
 * step raycasts the pointer onto that plane and moves the tile by the difference. Releasing with
 * the same touch raises LetGoPiece. Drag-over and drag-out raise HoverPiece with the tile under
 * the pointer, or with null. Position tweens set IsTweening, which blocks new presses until
 * DoneTweening clears it.
 */
using UnityEngine;

public class PicturePuzzlePiece : MonoBehaviour
{
    public delegate void ClickedDelegate(PicturePuzzlePiece piecePressed);
    public event ClickedDelegate ClickedPiece;

    public delegate void HoverPieceDelegate(PicturePuzzlePiece pieceHovered);
    public event HoverPieceDelegate HoverPiece;

    public delegate void LetGoPieceDelegate(PicturePuzzlePiece pieceLetGo);
    public event LetGoPieceDelegate LetGoPiece;

    private bool _isInteractable = false;
    [HideInInspector]
    public Vector3 RestPosition;
    [HideInInspector]
    public bool IsSwappablePiece;
    [HideInInspector]
    public int StartingPieceNum;
    
    [HideInInspector]
    public int Index;
    public MeshRenderer TileMesh;
    public TweenPosition TweenPos;
    public BoxCollider PuzzlePieceCollider;
    private UIWidget _puzzleWidget;
    [SerializeField]
    private bool _isTweening;

    public UIPanel panelRegion;
    /// <summary>
    /// Drag state: the plane dragged across, the accumulated target world position, the last
    /// raycast hit, the touch that started the drag, whether the first drag step has happened, and
    /// whether the tile is pressed.
    /// </summary>
    private Plane mPlane;
    private Vector3 mTargetPos;
    private Vector3 mLastPos;
    private Bounds mBounds;
    private int mTouchID;
    private bool mStarted;
    private bool mPressed;
    /// <summary>
    /// Zeroes the local z of each drag offset, so the tile moves only in its own x/y plane.
    /// </summary>
    private Vector3 scale = new Vector3(1, 1, 0);

    public bool IsTweening
    {
        get
        {
            return _isTweening;
        }
        set
        {
            _isTweening = value;
        }
    }

    private void Start()
    {
        _puzzleWidget = gameObject.GetComponent<UIWidget>();
    }

    /// <summary>
    /// Snaps the tile to its rest position, then starts a tween to that same position, so
    /// IsTweening stays set until DoneTweening.
    /// </summary>
    public void Initialize()
    {
        transform.localPosition = RestPosition;
        TweenToRestPosition();
        PuzzlePieceCollider = gameObject.GetComponent<BoxCollider>();
    }

    private void OnPress(bool pressed)
    {
        float timeScale = Time.timeScale;
        // Input is ignored while the time scale is above zero but below 0.01. A time scale of
        // exactly zero still accepts input.
        if (timeScale < 0.01f && timeScale != 0f) { return; }

        if (enabled && NGUITools.GetActive(gameObject))
        {

            if (pressed)
            {
                // A tile that is still tweening can't be picked up.
                if (IsTweening)
                {
                    return;
                }
                ClickedPiece(this);
                _puzzleWidget.alpha = 0.75f;
                // Only the first press records the touch, so further presses before release don't
                // restart the drag.
                if (!mPressed)
                {
                    mTouchID = UICamera.currentTouchID;
                    mPressed = true;
                    mStarted = false;
                    CancelMovement();
                    Transform trans = UICamera.currentCamera.transform;
                    // The plane faces back toward the camera, or follows the panel's rotation if
                    // one is set. It passes through the point the press hit, so the drag stays at
                    // that depth.
                    mPlane = new Plane((panelRegion != null ? panelRegion.cachedTransform.rotation : trans.rotation) * Vector3.back, UICamera.lastWorldPosition);
                }
            }
            else if (mPressed && mTouchID == UICamera.currentTouchID)
            {
                LetGoPiece(this);
                mPressed = false;
                _puzzleWidget.alpha = 1.0f;

            }
        }
    }

    protected void OnDragOver(GameObject obj)
    {
        // HoverPiece is raised when the tile is not tweening, or when it is swappable even while
        // tweening.
        if (!IsTweening || IsSwappablePiece)
        {
            HoverPiece(this);
        }
    }
    protected virtual void OnDragOut(GameObject obj)
    {
        // Reports only while the tile is still and swappable. It passes on the tile now under the
        // pointer, or null if the pointer is not over a tile.
        if (IsTweening || !IsSwappablePiece)
        {
            return;
        }

        PicturePuzzlePiece hoveringPiece = UICamera.hoveredObject.GetComponent<PicturePuzzlePiece>();
        if (hoveringPiece == null)
        {
            HoverPiece(null);
        }
        else
        {
            HoverPiece(hoveringPiece);
        }
    }
    private void OnDrag(Vector2 delta)
    {
        if (mPressed && mTouchID == UICamera.currentTouchID && enabled && NGUITools.GetActive(gameObject))
        {
            // Lets NGUI decide between a click and a drag by how far the pointer moved.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
            float dist = 0f;

            if (mPlane.Raycast(ray, out dist))
            {
                Vector3 currentPos = ray.GetPoint(dist);
                Vector3 offset = currentPos - mLastPos;
                mLastPos = currentPos;

                // On the first step after a press, mLastPos may be stale. The offset is forced to
                // zero and only the hit point is recorded.
                if (!mStarted)
                {
                    mStarted = true;
                    offset = Vector3.zero;
                }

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
    void Move(Vector3 worldDelta)
    {
        if (panelRegion != null)
        {
            // With a panel, the target position accumulates, then local x and y are rounded to
            // whole units and z is set to -10. For example, local (12.4, -7.6, 0) becomes (12, -8,
            // -10).
            mTargetPos += worldDelta;
            gameObject.transform.position = mTargetPos;
            Vector3 pos = gameObject.transform.localPosition;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            pos.z = -10;
            gameObject.transform.localPosition = pos;
        }
        else
        {
            gameObject.transform.position += worldDelta;
        }
    }

    void CancelMovement()
    {
        // Rounds local x and y and sets z to 0. It then syncs mTargetPos so that Move accumulates
        // from the current position.
        Vector3 pos = gameObject.transform.localPosition;
        pos.x = Mathf.RoundToInt(pos.x);
        pos.y = Mathf.RoundToInt(pos.y);
        pos.z = 0;
        pos.z = Mathf.RoundToInt(pos.z);
        gameObject.transform.localPosition = pos;
        mTargetPos = gameObject.transform.position;
    }
    private void TweenToPosition(Vector3 endPos)
    {
        // The tween starts from the current local position. IsTweening stays true until
        // DoneTweening is called.
        IsTweening = true;
        TweenPos.to = endPos;
        TweenPos.from = transform.localPosition;
        FENVIBEXTools.ResetPlayForward(TweenPos);
    }

    public void TweenToRestPosition()
    {
        TweenToPosition(RestPosition);
    }

    public void DoneTweening()
    {
        IsTweening = false;
    }

}
