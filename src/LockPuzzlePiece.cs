/*
 * A draggable piece of a sliding lock puzzle, driven by UICamera press and drag callbacks. OnPress
 * records which touch holds the piece, and the drag handlers act only for that same touch while
 * the piece is interactable. A drag raises Selected when it starts and Deselected when it ends.
 * OnDrag moves the piece along one axis and clamps its world position between the limits that
 * SetDragLimits takes from two sockets. TweenToSocket animates the piece onto a socket and blocks
 * dragging until the tween finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class LockPuzzlePiece : MonoBehaviour
{
    [HideInInspector]
    public float MinDragPos;

    [HideInInspector]
    public float MaxDragPos;

    [HideInInspector]
    public DragDirection Direction;

    [HideInInspector]
    public int PieceNum;

    public event DeselectedDelegate Deselected;

    public event SelectedDelegate Selected;

    public int PieceLength
    {
        get
        {
            return _pieceLength;
        }
        set
        {
            _pieceLength = value;
        }
    }

    public int PiecePosX
    {
        get
        {
            return _piecePosX;
        }
        set
        {
            _piecePosX = value;
        }
    }

    public int PiecePosY
    {
        get
        {
            return _piecePosY;
        }
        set
        {
            _piecePosY = value;
        }
    }

    public bool IsGoalPiece
    {
        get
        {
            return _isGoalPiece;
        }
        set
        {
            _isGoalPiece = value;
        }
    }

    /// <summary>
    /// Remembers the touch that pressed the piece so drag events from any other touch are ignored;
    /// a release clears it.
    /// </summary>
    public void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            mTouch = UICamera.currentTouch;
            mPressed = true;
        }
        else
        {
            mPressed = false;
            mTouch = null;
        }
    }

    public void OnDragStart()
    {

        if (!enabled || (mTouch != UICamera.currentTouch) || !_isInteractable)
        {
            return;
        }

        if (!mDragging)
        {
            mDragging = true;
            // Only local z is reset to 0 when a drag begins; x and y keep their values.
            var localPos = mTrans.localPosition;
            localPos.z = 0;
            mTrans.localPosition = localPos;

            if (Selected != null)
            {
                Selected(this);
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (!mDragging || !enabled || mTouch != UICamera.currentTouch || !_isInteractable)
        {
            return;
        }

        // Zeroing the off-axis component keeps motion on one axis, so a delta of (5, 3) on a
        // horizontal piece becomes (5, 0).
        if (Direction == DragDirection.Horizontal)
        {
            delta.y = 0;
        }
        else if (Direction == DragDirection.Vertical)
        {
            delta.x = 0;
        }

        // The delta is added in local space, but the clamp below compares world coordinates,
        // because the limits come from socket world positions. With limits 1 and 4, a world x of
        // 4.3 is set back to 4.
        mTrans.localPosition += ((Vector3) delta);
        var pos = mTrans.position;

        if (Direction == DragDirection.Horizontal)
        {
            if (mTrans.position.x < MinDragPos)
            {
                pos.x = MinDragPos;
            }
            else if (mTrans.position.x > MaxDragPos)
            {
                pos.x = MaxDragPos;
            }

            mTrans.position = pos;
        }
        else if (Direction == DragDirection.Vertical)
        {
            if (mTrans.position.y < MinDragPos)
            {
                pos.y = MinDragPos;
            }
            else if (mTrans.position.y > MaxDragPos)
            {
                pos.y = MaxDragPos;
            }
            
            mTrans.position = pos;
        }
    }

    /// <summary>
    /// Deselected fires only if a drag was actually in progress, so a press and release without
    /// dragging raises no event.
    /// </summary>
    public void OnDragEnd()
    {
        if (!enabled || mTouch != UICamera.currentTouch || !_isInteractable)
        {
            return;
        }

        if (mDragging)
        {
            mDragging = false;

            if (Deselected != null)
            {
                Deselected(this);
            }
        }
    }

    /// <summary>
    /// The drag handlers dereference mTrans, so they rely on Start having run first.
    /// </summary>
    public void Start()
    {
        mTrans = transform;
    }

    public void Initialize()
    {
        // Horizontal pieces are rotated 90 degrees about z and their sprite is flipped vertically;
        // vertical pieces are left unchanged.
        if (Direction == DragDirection.Horizontal)
        {
            PuzzleSprite.flip = UIBasicSprite.Flip.Vertically;
            transform.localEulerAngles = new Vector3(0, 0, 90);
        }
    }

    public void TweenToSocket(LockPuzzleSocket socket)
    {
        StartCoroutine(CoroutineTweenToSocket(socket));
    }

    /// <summary>
    /// The limits are read on the drag axis only. OnDrag checks the lower limit before the upper
    /// one.
    /// </summary>
    public void SetDragLimits(LockPuzzleSocket socketMin, LockPuzzleSocket socketMax)
    {
        if (Direction == DragDirection.Horizontal)
        {
            MinDragPos = socketMin.transform.position.x;
            MaxDragPos = socketMax.transform.position.x;
        }
        else if (Direction == DragDirection.Vertical)
        {
            MinDragPos = socketMin.transform.position.y;
            MaxDragPos = socketMax.transform.position.y;
        }
    }

    /// <summary>
    /// Clearing the flag blocks further drags, though a later TweenToSocket sets it back to true
    /// when its tween ends.
    /// </summary>
    public void LockPuzzleCompleted()
    {
        _isInteractable = false;
    }

    IEnumerator CoroutineTweenToSocket(LockPuzzleSocket socket)
    {
        // Dragging is disabled for the length of the tween.
        _isInteractable = false;
        TweenPos.worldSpace = true;
        TweenPos.to = socket.transform.position;
        // The tween starts from the piece's current position with its factor rewound to 0, so it
        // always runs the full path to the socket.
        TweenPos.SetStartToCurrentValue();
        TweenPos.tweenFactor = 0f;

        yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(TweenPos));

        _isInteractable = true;
    }

    /// <summary>
    /// Returns a new copy of the grid values, with Direction stored as Orientation.
    /// </summary>
    public PuzzlePieceData GetPieceData()
    {
        return new PuzzlePieceData
        {
            PieceLength = _pieceLength,
            PiecePosX = _piecePosX,
            PiecePosY = _piecePosY,
            Orientation = Direction,
            IsGoalPiece = _isGoalPiece
        };
    }

    public TweenPosition TweenPos;

    public UISprite PuzzleSprite;

    [NonSerialized]
    protected Transform mTrans;

    [NonSerialized]
    protected Transform mParent;

    [NonSerialized]
    protected bool mPressed;

    [NonSerialized]
    protected bool mDragging;

    [NonSerialized]
    protected UICamera.MouseOrTouch mTouch;

    int _pieceLength;
    int _piecePosX;
    int _piecePosY;
    bool _isGoalPiece;
    bool _isInteractable = true;

    public delegate void SelectedDelegate(LockPuzzlePiece puzzlePiece);

    public delegate void DeselectedDelegate(LockPuzzlePiece puzzlePiece);

    public enum DragDirection
    {
        Horizontal = 0,
        Vertical
    }

    [Serializable]
    public class PuzzlePieceData
    {
        public int PieceLength;
        public int PiecePosX;
        public int PiecePosY;
        public DragDirection Orientation;
        public bool IsGoalPiece;
    }
}
