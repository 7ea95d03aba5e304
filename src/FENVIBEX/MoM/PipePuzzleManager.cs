/*
 * Runs a 3x3 pipe or wire puzzle. The player swaps grid-adjacent tiles by dragging and rotates the
 * last touched tile in 90-degree steps. InitializePuzzle records the tiles' authored positions and
 * subscribes to their hover, click and release events. SetUpPipePuzzle must follow it: it places
 * the start and exit markers, fills the adjacency table and applies the saved layout to the tiles.
 * Every swap or rotation raises both move counters, writes the change into the shared save data,
 * raises MoveMade and runs a depth-first search for a connected path. A found path marks the data
 * completed and starts a coroutine that lights the path, then raises PuzzleCompleted.
 */
using FENVIBEX.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PipePuzzleManager : MonoBehaviour
    {
        /// <summary>
        /// Moves made since InitializePuzzle. Unlike PuzzlePipeData.TotalMoves, this count is not
        /// kept in the save data.
        /// </summary>
        private int _curMoveCount;

        /// <summary>
        /// Tiles in grid order. A swap reorders this list so that slot k holds the tile whose Index
        /// is k, and GetNeighborInDirection relies on that.
        /// </summary>
        [SerializeField]
        public List<PipePuzzlePiece> PuzzlePieces;
        public List<GameObject> PipeAssets;
        public List<GameObject> WireAssets;

        public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
        public event MoveMadeDelegate MoveMade;

        public delegate void PuzzleCompletedDelegate();
        public event PuzzleCompletedDelegate PuzzleCompleted;

        /// <summary>
        /// Tiles on the winning path. RecursiveFindPath fills it from the exit tile back to the
        /// start tile.
        /// </summary>
        private List<PipePuzzlePiece> _piecesPath;
        public Animator CompletionAnimator;
        public Material PuzzleMatOpaque;
        public Material PuzzleMatTransparent;
        public GameObject SpriteStart;
        public GameObject SpriteEnd;

        [SerializeField]
        private UISprite _swapHighlight;

        /// <summary>
        /// The tiles' authored local positions in list order. InitializePuzzle captures them and
        /// SetUpPipePuzzle hands them out as rest positions.
        /// </summary>
        private List<Vector3> _puzzlePiecePos;
        /// <summary>
        /// Maps each grid index 0-8 to the indices directly above, below, left and right of it.
        /// Only those tiles can be swapped with it.
        /// </summary>
        private Dictionary<int, List<int>> _swapTable;
        private PipePuzzlePiece _curSelectedPiece;
        private PipePuzzlePiece _curHighlightedPiece;
        private PuzzlePipeData _puzzleData;
        /// <summary>
        /// Target of RotatePieceRight and RotatePieceLeft. It is set on click and not cleared in
        /// this class.
        /// </summary>
        private PipePuzzlePiece _lastInteractedPiece;
        /// <summary>
        /// Grid indices of the entry and exit tiles, derived in SetUpPipePuzzle.
        /// </summary>
        private int _startIndex;
        private int _endIndex;

        /// <summary>
        /// Used for the selected tile's highlight and for colouring the solved path.
        /// </summary>
        private Color _colorOrange = new Color(1.0f, 0.50196f, 0.28627f, 1.0f);

        private void OnDestroy()
        {
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                UnregisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }

        public bool IsComplete
        {
            get
            {
                // With no save data yet, the puzzle reads as unsolved.
                return _puzzleData == null ? false : _puzzleData.Completed;
            }
        }

        /// <summary>
        /// Must run before SetUpPipePuzzle, which reads _puzzlePiecePos and adds to _swapTable.
        /// </summary>
        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            _swapTable = new Dictionary<int, List<int>>();
            _puzzlePiecePos = new List<Vector3>();
            _piecesPath = new List<PipePuzzlePiece>();

            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                _puzzlePiecePos.Add(PuzzlePieces[i].transform.localPosition);
                RegisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }

        public void SetUpPipePuzzle(PuzzlePipeData saveData)
        {
            _puzzleData = saveData;
            // Start_Left picks a row of the left column: Top (0) gives index 0, Middle (1) gives
            // 3, Bottom (2) gives 6.
            _startIndex = (int)_puzzleData.Start_Left * 3;
            // Exit_Right picks a row of the right column: Top gives (0+1)*3-1 = 2, Middle gives 5,
            // Bottom gives 8.
            _endIndex = ((int)_puzzleData.Exit_Right + 1) * 3 - 1;

            Vector3 markerPosition = PuzzlePieces[_startIndex].transform.localPosition;
            // The start marker sits 119 units left of the start tile and the end marker 119 units
            // right of the exit tile.
            markerPosition.x -= 119.0f;
            SpriteStart.transform.localPosition = markerPosition;

            markerPosition = PuzzlePieces[_endIndex].transform.localPosition;
            markerPosition.x += 119.0f;
            SpriteEnd.transform.localPosition = markerPosition;

            // Dictionary.Add throws on a key that already exists, so this method can run only once
            // per InitializePuzzle. The grid is row-major, so the centre index 4 lists 1, 3, 5 and
            // 7.
            _swapTable.Add(0, new List<int>() { 1, 3 });
            _swapTable.Add(1, new List<int>() { 0, 2, 4 });
            _swapTable.Add(2, new List<int>() { 1, 5 });

            _swapTable.Add(3, new List<int>() { 0, 4, 6 });
            _swapTable.Add(4, new List<int>() { 1, 3, 5, 7 });
            _swapTable.Add(5, new List<int>() { 2, 4, 8 });

            _swapTable.Add(6, new List<int>() { 3, 7 });
            _swapTable.Add(7, new List<int>() { 4, 6, 8 });
            _swapTable.Add(8, new List<int>() { 5, 7 });


            // A wrong count is only logged. The loop below still walks the layout as given.
            if (_puzzleData.PuzzleLayout.Length != 9)
            {
                Debug.LogErrorFormat("Pipe puzzle requires 9 pieces, and found {0}!", _puzzleData.PuzzleLayout.Length);
            }
            for (int i = 0; i < _puzzleData.PuzzleLayout.Length; i++)
            {
                // The sprite name is the skin name followed by the piece type. For example, the
                // Wires skin with a Straight_Piece gives "Wires_Straight_Piece".
                switch(_puzzleData.PuzzleLayout[i].PieceType)
                {
                    case PuzzlePipeData.PipePuzzlePiece_Type.Cross_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_Cross_Piece";
                        break;
                    case PuzzlePipeData.PipePuzzlePiece_Type.Straight_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_Straight_Piece";
                        break;
                    case PuzzlePipeData.PipePuzzlePiece_Type.TShape_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_TShape_Piece";
                        break;
                    case PuzzlePipeData.PipePuzzlePiece_Type.LShape_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_LShape_Piece";
                        break;
                    default:
                        break;
                        
                }

                // Each tile takes its saved type and orientation, index i, and the i-th authored
                // position as its rest position.
                PuzzlePieces[i].PieceType = _puzzleData.PuzzleLayout[i].PieceType;
                PuzzlePieces[i].SetRotation(_puzzleData.PuzzleLayout[i].PieceOrientation, true);
                PuzzlePieces[i].Index = i;
                PuzzlePieces[i].RestPosition = _puzzlePiecePos[i];
                PuzzlePieces[i].Initialize();
            }
            // Only the decoration set that matches the skin is switched on. Neither set is
            // switched off here.
            if (_puzzleData.PuzzleSkin == PuzzlePipeData.PipePuzzleSkin.Pipes)
            {
                for (int i = 0; i < PipeAssets.Count; i++)
                {
                    PipeAssets[i].SetActive(true);
                }
            }
            else if (_puzzleData.PuzzleSkin == PuzzlePipeData.PipePuzzleSkin.Wires)
            {
                for (int i = 0; i < WireAssets.Count; i++)
                {
                    WireAssets[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Returns the same object passed to SetUpPipePuzzle, which swaps and rotations have been
        /// updating in place.
        /// </summary>
        public PuzzlePipeData SavePipePuzzle()
        {
            return _puzzleData;
        }

        public void RotatePieceRight()
        {
            if (_lastInteractedPiece != null)
            {
                RotatePiece(_lastInteractedPiece, true);
            }
        }

        public void RotatePieceLeft()
        {
            if (_lastInteractedPiece != null)
            {
                RotatePiece(_lastInteractedPiece, false);
            }
        }

        private void RotatePiece(PipePuzzlePiece piece, bool isClockwise)
        {
            // Rotating a piece that is still moving, or once the puzzle is solved, is ignored and
            // counts no move.
            if (piece.IsTweening || _puzzleData.Completed)
            {
                return;
            }

            // Clockwise steps run 0 to 90 to 180 to 270 and back to 0. Counter-clockwise steps run
            // the other way.
            switch (piece.Orientation)
            {
                case PuzzlePipeData.PipeOrientation.Orientation_0:
                    if (isClockwise)
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_90, false);
                    }
                    else
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_270, false);
                    }
                    break;
                case PuzzlePipeData.PipeOrientation.Orientation_90:
                    if (isClockwise)
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_180, false);
                    }
                    else
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_0, false);
                    }
                    break;
                case PuzzlePipeData.PipeOrientation.Orientation_180:
                    if (isClockwise)
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_270, false);
                    }
                    else
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_90, false);
                    }
                    break;
                case PuzzlePipeData.PipeOrientation.Orientation_270:
                    if (isClockwise)
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_0, false);
                    }
                    else
                    {
                        piece.SetRotation(PuzzlePipeData.PipeOrientation.Orientation_180, false);
                    }
                    break;
            }

            // A rotation counts as one move in both counters.
            _curMoveCount++;
            _puzzleData.TotalMoves++;

            // Stores the tile's new state in the layout slot for its current grid index, so the
            // saved data follows the board.
            _puzzleData.PuzzleLayout[piece.Index] = piece.GetPieceData();

            MoveMade(_curMoveCount, _puzzleData.TotalMoves);
            CheckForWin();
            
        }

        private void CheckForWin()
        {
            // Visited flags are reset before every search so that a previous search does not block
            // tiles.
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].HasBeenVisited = false;
            }

            _piecesPath.Clear();
            
            // The start tile must open West, toward the marker on the left edge, before any search
            // runs.
            if (PuzzlePieces[_startIndex].ValidConnections[(int)Direction.West] == true && RecursiveFindPath(PuzzlePieces[_startIndex]))
            {
                Debug.Log("Puzzle Completed!");
                _puzzleData.Completed = true;
                StartCoroutine(OnPuzzleCompleted());
            }

        }

        /// <summary>
        /// Depth-first search. It returns true when this piece leads, through mutually connected
        /// neighbours, to the exit tile opening East. Tiles are appended while the calls return, so
        /// _piecesPath is ordered exit first and start last. For example, the path 3, 4, 5 with
        /// exit 5 yields [5, 4, 3].
        /// </summary>
        private bool RecursiveFindPath(PipePuzzlePiece piece)
        {
            //Base Case - If this piece is the end (on far right)
            if (piece.Index == _endIndex && piece.ValidConnections[(int)Direction.East] == true)
            {
                _piecesPath.Add(piece);
                return true;
            }

            // The tile is marked before its neighbours are explored, so the search never loops
            // back through it.
            piece.HasBeenVisited = true;
            // ValidConnections is indexed by Direction value: North 0, East 1, South 2, West 3.
            for (int i = 0; i < piece.ValidConnections.Count; i++)
            {
                if(piece.ValidConnections[i] == true)
                {
                    PipePuzzlePiece neighbor = GetNeighborInDirection(piece, (Direction)i);
                    // A step needs an opening on both sides. For example, going East from tile 3
                    // to tile 4 requires tile 4 to open West.
                    if (neighbor != null && neighbor.HasBeenVisited == false && neighbor.ValidConnections[(int)GetOppositeDirection((Direction)i)] == true)
                    {
                        bool isComplete = RecursiveFindPath(neighbor);
                        if (isComplete == true)
                        {
                            _piecesPath.Add(piece);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private Direction GetOppositeDirection(Direction originalDirection)
        {
            switch(originalDirection)
            {
                case Direction.North:
                    return Direction.South;
                case Direction.East:
                    return Direction.West;
                case Direction.South:
                    return Direction.North;
                case Direction.West:
                    return Direction.East;
                // Reached only by a value outside the four named directions. It logs the error and
                // falls back to North.
                default:
                    DebugBehaviour.LogError("Something terrible occured - GetOppositeDirection given null value?");
                    return Direction.North;
            }
        }

        /// <summary>
        /// Maps a grid index to its neighbour in the row-major 3x3 grid, or returns null when that
        /// step leaves the board.
        /// </summary>
        private PipePuzzlePiece GetNeighborInDirection(PipePuzzlePiece piece, Direction direction)
        {
            int curIndex = piece.Index;
            int neighborIndex = curIndex;

            switch(direction)
            {
                case Direction.North:
                    neighborIndex -= 3;
                    break;
                case Direction.East:
                    // Indices 2, 5 and 8 form the right column, so East from them leaves the
                    // board.
                    if((neighborIndex - 2) % 3 == 0)
                    {
                        return null;
                    } else
                    {
                        neighborIndex += 1;
                    }
                    break;
                case Direction.South:
                    neighborIndex += 3;
                    break;
                case Direction.West:
                    // Indices 0, 3 and 6 form the left column, so West from them leaves the board.
                    if(neighborIndex % 3 == 0)
                    {
                        return null;
                    } else {
                        neighborIndex -= 1;
                    }
                    break;
            }

            // North from the top row or South from the bottom row falls outside 0-8. For example,
            // North from index 1 gives 1-3 = -2.
            if (neighborIndex < 0 || neighborIndex > 8)
            {
                return null;
            }
            else
            {
                return PuzzlePieces[neighborIndex];
            }

        }

        #region Events

        public enum Direction
        {
            North,
            East,
            South,
            West
        }

        /// <summary>
        /// Sequence: a 0.5 s pause, then the sound plays and the animator skin is set (1 for Pipes,
        /// 2 for Wires). Path tiles are coloured one per 0.2 s, then a 2.5 s hold, then
        /// PuzzleCompleted fires. A five-tile path takes 0.5 + 1.0 + 2.5 = 4 s.
        /// </summary>
        IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds(0.5f);
            AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
            if (_puzzleData.PuzzleSkin == PuzzlePipeData.PipePuzzleSkin.Pipes)
            {
                CompletionAnimator.SetInteger("SkinType", 1);
            }
            else if (_puzzleData.PuzzleSkin == PuzzlePipeData.PipePuzzleSkin.Wires)
            {
                CompletionAnimator.SetInteger("SkinType", 2);
            }

            // The loop runs backwards, so colouring goes from the start tile to the exit tile.
            for (int i = _piecesPath.Count - 1; i >= 0; i--)
            {
                _piecesPath[i].TileSprite.color = _colorOrange;
                yield return new WaitForSeconds(0.2f);
            }

            yield return new WaitForSeconds(2.5f);
            PuzzleCompleted();
        }

        private void OnLetGoPiece(PipePuzzlePiece puzzlePiece)
        {

            // Restores the collider and draw depth that OnClickedPiece changed.
            _curSelectedPiece.PuzzlePieceCollider.enabled = true;
            _curSelectedPiece.TileSprite.depth = -1;

            // If the piece is released with no valid swap target, it returns to its rest position
            // and no move is counted.
            if (_curHighlightedPiece == null)
            {
                puzzlePiece.TweenToRestPosition();
                _curSelectedPiece = null;
                return;
            }

            FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Click);
            
            // The released piece's rest position is captured first, because rest positions are
            // overwritten below and the highlighted tile then takes this one.
            Vector3 tempPosition = puzzlePiece.RestPosition;
            // Layout entries and list slots are swapped using the old indices. These four lines
            // must come before the Index values are exchanged.
            _puzzleData.PuzzleLayout[_curSelectedPiece.Index] = _curHighlightedPiece.GetPieceData();
            _puzzleData.PuzzleLayout[_curHighlightedPiece.Index] = _curSelectedPiece.GetPieceData();
            PuzzlePieces[_curSelectedPiece.Index] = _curHighlightedPiece;
            PuzzlePieces[_curHighlightedPiece.Index] = _curSelectedPiece;
            int tempTileIndex = _curSelectedPiece.Index;
            _curSelectedPiece.Index = _curHighlightedPiece.Index;
            _curHighlightedPiece.Index = tempTileIndex;
            _curSelectedPiece.RestPosition = _curHighlightedPiece.RestPosition;
            _curHighlightedPiece.RestPosition = tempPosition;
            _curSelectedPiece.TweenToRestPosition();
            _curHighlightedPiece.TweenToRestPosition();

            // A swap counts as one move. The highlight and selection are cleared before the win
            // check.
            _curMoveCount++;
            _puzzleData.TotalMoves++;
            MoveMade(_curMoveCount, _puzzleData.TotalMoves);
            _curSelectedPiece = null;
            _curHighlightedPiece = null;
            _swapHighlight.gameObject.SetActive(false);

            CheckForWin();
        }

        /// <summary>
        /// Makes the pressed tile both the selected tile and the last touched tile and highlights
        /// it. It raises the tile's draw depth to 5 and disables its collider so drag-over events
        /// reach the tiles beneath it.
        /// </summary>
        private void OnClickedPiece(PipePuzzlePiece puzzlePiece)
        {
            if (_lastInteractedPiece != null)
            {
                _lastInteractedPiece.ClearHighlight();
            }
            FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            _lastInteractedPiece = puzzlePiece;
            _curSelectedPiece.HighlightPiece(_colorOrange);
            _curSelectedPiece.PuzzlePieceCollider.enabled = false;
            _curSelectedPiece.TileSprite.depth = 5;
            _curHighlightedPiece = null;

            // Clears every swappable flag, then sets it on the pressed tile and its grid
            // neighbours. For example, a tile at index 0 enables the tiles at 1 and 3.
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].IsSwappablePiece = false;
            }

            puzzlePiece.IsSwappablePiece = true;

            List<int> swappablePieces = _swapTable[puzzlePiece.Index];

            for (int i = 0; i < swappablePieces.Count; i++)
            {
                // Neighbours are matched by their current Index, not by list slot.
                for (int j = 0; j < PuzzlePieces.Count; j++)
                {
                    if (PuzzlePieces[j].Index == swappablePieces[i])
                    {
                        PuzzlePieces[j].IsSwappablePiece = true;
                        break;
                    }
                }
            }
        }

        private void OnHoverPiece(PipePuzzlePiece puzzlePiece)
        {
            // A hover counts as a swap target only while a piece is selected, the hovered piece is
            // swappable and the puzzle is not yet solved.
            if (puzzlePiece == null || !puzzlePiece.IsSwappablePiece || _curSelectedPiece == null || _puzzleData.Completed)
            {
                // With no target, the swap highlight is hidden, so a release sends the piece back.
                _curHighlightedPiece = null;
                _swapHighlight.gameObject.SetActive(false);
            }
            else
            {
                _curHighlightedPiece = puzzlePiece;
                _swapHighlight.gameObject.SetActive(true);
                // The highlight moves to the hovered tile's world position.
                _swapHighlight.transform.position = puzzlePiece.transform.position;
            }
        }


        private void RegisterPuzzlePieceEvents(PipePuzzlePiece toRegister)
        {
            // Remove-then-add keeps a single subscription per event even if registration repeats.
            toRegister.HoverPiece -= OnHoverPiece;
            toRegister.HoverPiece += OnHoverPiece;
            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.LetGoPiece += OnLetGoPiece;
        }

        private void UnregisterPuzzlePieceEvents(PipePuzzlePiece toUnregister)
        {
            toUnregister.HoverPiece -= OnHoverPiece;
            toUnregister.LetGoPiece -= OnLetGoPiece;
            toUnregister.ClickedPiece -= OnClickedPiece;
        }

        #endregion

        /// <summary>
        /// Saved state of a pipe puzzle: entry and exit rows, nine tile entries in row-major order,
        /// the skin and the ability type. TotalMoves and Completed, used above, come from
        /// PuzzleDataBase.
        /// </summary>
        public class PuzzlePipeData : PuzzleDataBase
        {
            public PipePuzzleEdgeConnection Start_Left;
            public PipePuzzleEdgeConnection Exit_Right;
            public PipeTileData[] PuzzleLayout;
            public int[] Orientation;
            public PipePuzzleSkin PuzzleSkin;
            public PuzzleAbilityType AbilityType;

            /// <summary>
            /// Appends each tile entry after "Layout:", separated by spaces.
            /// </summary>
            public override string ToString()
            {
                string layout = "Layout: ";
                for (int i = 0; i < PuzzleLayout.Length; i++)
                {
                    layout = layout + " " + PuzzleLayout[i];
                }
                return layout;
            }

            [Serializable]
            public class PipeTileData
            {
                public PipePuzzlePiece_Type PieceType;
                public PipeOrientation PieceOrientation;
            }

            /// <summary>
            /// Each value equals its angle in degrees.
            /// </summary>
            public enum PipeOrientation
            {
                Orientation_0 = 0,
                Orientation_90 = 90,
                Orientation_180 = 180,
                Orientation_270 = 270
            }

            /// <summary>
            /// Row of the entry on the left edge or the exit on the right edge. SetUpPipePuzzle
            /// uses its numeric value 0-2 as the row number.
            /// </summary>
            public enum PipePuzzleEdgeConnection
            {
                Top,
                Middle,
                Bottom
            }

            public enum PipePuzzlePiece_Type
            {
                Cross_Piece,
                Straight_Piece,
                TShape_Piece,
                LShape_Piece
            }

            public enum PipePuzzleSkin
            {
                Wires,
                Pipes
            }
        }

    }
}
