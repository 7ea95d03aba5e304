using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.MoM {
	/// <summary>
	/// Manages the lock-style puzzle.
	/// </summary>
	public class LockPuzzleManager : MonoBehaviour {

		/// <summary>
		/// curMoves counts moves since the last SetUpLockPuzzle, and totalMoves is the saved
		/// running total. For example, with 10 saved moves the first move raises (1, 11).
		/// </summary>
		public delegate void MoveMadeDelegate(int curMoves, int totalMoves);	// Delegate to register to MoveMade events
		public delegate void PuzzleCompletedDelegate();							// Delegate to register to PuzzleCompleted events

		public event MoveMadeDelegate MoveMade;					// Event fired when a move is made on the lock puzzle
		public event PuzzleCompletedDelegate PuzzleCompleted;	// Event fired when the lock puzzle has been solved

		/// <summary>
		/// Socket (j, i) sits at local (j * xSpaceValue, i * ySpaceValue). For example, xSpaceValue
		/// 100 puts column 3 at x 300.
		/// </summary>
		public float xSpaceValue;	// X-axis placement of each socket
		public float ySpaceValue;	// Y-axis placement of each socket

		// Prefabs
		public GameObject SocketPrefab;			// Prefab for the lock puzzle sockets
		public GameObject SocketGridParent;		// Parent object for each socket that is instantiated
		public GameObject PuzzlePieceParent;	// Parent object for puzzle pieces

		// Puzzle pieces
		public GameObject PuzzlePiece_Size2;	// Prefab for a size 2 puzzle piece
		public GameObject PuzzlePiece_Size3;	// Prefab for a size 3 puzzle piece
		/// <summary>
		/// Lies outside the grid and is not created by CreateSocketGrid. Only the goal piece can
		/// snap to it.
		/// </summary>
		public LockPuzzleSocket GoalSocket;		// Socket where the goal piece will drop

		// UI
		public UILabel LabelReferenceID;	// Debug label to show Reference ID of this puzzle

		// Const
		private const int kGoalLine = 3;	// Y-coordinate of the goal row
		/// <summary>
		/// The hard-coded columns 4 and 5 in the goal checks below are the last two columns of this
		/// width, so they must change with it.
		/// </summary>
		private const int kGridWidth = 6;	// Width of Socket grid
		private const int kGridHeight = 6;	// Height of Socket grid

		// State
		private LockPuzzleSocket[,] _socketGrid;			// The grid of LockPuzzleSockets

		private List<LockPuzzlePiece> _puzzlePieces;		// The list of LockPuzzlePieces
		private LockPuzzleData _puzzleData;					// Save data for the lock puzzle
		/// <summary>
		/// Reset on every setup. The persistent count is _puzzleData.TotalMoves.
		/// </summary>
		private int _curMoveCount;							// Number of moves made on this particular puzzle

		/// <summary>
		/// Initializes a new Lock Puzzle to the state in <lockPuzzleData>.
		/// </summary>
		/// <param name="lockPuzzleData">LockPuzzleData to initialize.</param>
		public void SetUpLockPuzzle(LockPuzzleData lockPuzzleData) {
			_puzzleData = lockPuzzleData;
			_curMoveCount = 0;
			_puzzlePieces = new List<LockPuzzlePiece>();
			// Indexed [x, y]: the first index is the column, the second the row.
			_socketGrid = new LockPuzzleSocket[kGridWidth, kGridHeight];

			LabelReferenceID.text = "ID: " + _puzzleData.ReferenceID;
			
			// The grid must exist before the pieces, because pieces spawn at socket positions and
			// mark sockets occupied.
			CreateSocketGrid();
			CreatePuzzlePieces(_puzzleData.PuzzlePieces);
		}

		/// <summary>
		/// Returns true if this puzzle is solved, false otherwise.
		/// </summary>
		public bool IsComplete {
			get {
				// False before SetUpLockPuzzle has run.
				return _puzzleData != null ? _puzzleData.Completed : false;
			}
		}

		/// <summary>
		/// Cleans up events registered, etc.
		/// </summary>
		public void OnDestroy() {
			// Null when destroyed before any setup.
			if (_puzzlePieces != null) {
				foreach (LockPuzzlePiece puzzlePiece in _puzzlePieces) {
					UnregisterPuzzlePieceEvents(puzzlePiece);
				}
			}
		}

		/// <summary>
		/// Creates the grid of sockets where each puzzle piece can be dropped.
		/// </summary>
		public void CreateSocketGrid() {
			// Parse each element of the array and create a new Socket object for each
			for (int i = 0; i < kGridHeight; i++) {
				for (int j = 0; j < kGridWidth; j++) {
					Vector3 position = new Vector3(j * xSpaceValue, i * ySpaceValue, 0.0f);
					GameObject newSocket = NGUITools.AddChild(SocketGridParent, SocketPrefab);

					if (newSocket == null) {
						DebugBehaviour.LogError("newSocket is null");
						// Stops building, so the cells not yet reached stay null.
						return;
					}
						
					_socketGrid[j, i] = newSocket.GetComponent<LockPuzzleSocket>();
					if (_socketGrid[j, i] == null) {
						DebugBehaviour.LogError("LockPuzzleSocket component is null");
						return;
					}

					newSocket.transform.localPosition = position;
					newSocket.name = "Socket_(" + j + "," + i + ")";

					// Lets a socket found by distance map back to grid coordinates.
					_socketGrid[j, i].LocationX = j;
					_socketGrid[j, i].LocationY = i;
				}
			}
		}

		/// <summary>
		/// Creates the Lock Puzzle Pieces.
		/// </summary>
		/// <param name="puzzlePieces">Puzzle piece data.</param>
		public void CreatePuzzlePieces(LockPuzzlePiece.PuzzlePieceData[] puzzlePieces) {
			for (int i = 0; i < puzzlePieces.Length; i++) {
				if (puzzlePieces[i].IsGoalPiece) {
					// The array index becomes PieceNum, so later moves are written back to the
					// same save slot.
					LockPuzzlePiece puzzlePiece = CreateNewPuzzlePiece(puzzlePieces[i], i);
					puzzlePiece.IsGoalPiece = true;
					// Runs after CreateNewPuzzlePiece so the key sprite replaces the length-based
					// sprite set there.
					puzzlePiece.PuzzleSprite.spriteName = string.Format("Piece_{0}_Key", _puzzleData.PuzzleSkin);

				} else {
					CreateNewPuzzlePiece(puzzlePieces[i], i);
				}
			}
		}

		/// <summary>
		/// Event triggered when a Lock Puzzle is selected.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle piece being dragged</param>
		public void OnPuzzlePieceSelected(LockPuzzlePiece puzzlePiece) {
            // Remove-then-add keeps a single subscription if Selected fires again before release.
            // The handler removes itself, so it runs once per drag.
            puzzlePiece.Deselected -= OnPuzzlePieceDeselected;
			puzzlePiece.Deselected += OnPuzzlePieceDeselected;

			// The piece's own cells must be free before the limits are computed, or each scan
			// would start on an occupied cell and stop at once. They are occupied again on
			// release.
			EmptySockets(puzzlePiece);
			puzzlePiece.SetDragLimits(GetMinValidSocket(puzzlePiece), GetMaxValidSocket(puzzlePiece));
		}

		/// <summary>
		/// Event triggered when a Lock Puzzle has been deselected.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle piece that has been released.</param>
		public void OnPuzzlePieceDeselected(LockPuzzlePiece puzzlePiece) {
			puzzlePiece.Deselected -= OnPuzzlePieceDeselected;

			LockPuzzleSocket newSocket = GetNearestSocket(puzzlePiece);
			// Compares the snapped cell with the cell held at pickup, so dropping a piece back
			// where it was is not counted.
			if ((puzzlePiece.PiecePosX != newSocket.LocationX) || (puzzlePiece.PiecePosY != newSocket.LocationY)) {
				// Only count move if the player has actually moved the puzzle piece
				_puzzleData.TotalMoves++;
				_curMoveCount++;
				FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Move);
				// Raised before the goal check, so the winning move is counted too.
				MoveMade(_curMoveCount, _puzzleData.TotalMoves);
			}

			// On the goal, the piece's cells stay empty and its save slot is not rewritten.
			// Completion is recorded by PuzzleSolved instead.
			if (newSocket == GoalSocket) {
				puzzlePiece.TweenToSocket(GoalSocket);
				FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Unlock);
				PuzzleSolved();
			}
			else {
				// The position is updated first because the tween target and OccupySockets both
				// read PiecePosX/PiecePosY.
				puzzlePiece.PiecePosX = newSocket.LocationX;
				puzzlePiece.PiecePosY = newSocket.LocationY;
				puzzlePiece.TweenToSocket(_socketGrid[puzzlePiece.PiecePosX, puzzlePiece.PiecePosY]);
				OccupySockets(puzzlePiece);
				_puzzleData.PuzzlePieces[puzzlePiece.PieceNum] = puzzlePiece.GetPieceData();
			}
		}

		/// <summary>
		/// Instantiates a new puzzle piece.
		/// </summary>
		/// <param name="pieceData">The puzzle piece's position data.</param>
		private LockPuzzlePiece CreateNewPuzzlePiece(LockPuzzlePiece.PuzzlePieceData pieceData, int pieceNum) {
			// Anchors at or past the grid edge are rejected before anything is created.
			if (pieceData.PiecePosX >= kGridWidth || pieceData.PiecePosY >= kGridHeight) {
				DebugBehaviour.LogError("Puzzle piece location larger than grid: (" + pieceData.PiecePosX + "," + pieceData.PiecePosY + ").");
				return null;
			}

			GameObject puzzlePrefab;
			// Only lengths 2 and 3 have prefabs. Any other length logs and creates nothing.
			if (pieceData.PieceLength == 2) {
				puzzlePrefab = PuzzlePiece_Size2;

			}
			else if (pieceData.PieceLength == 3) {
				puzzlePrefab = PuzzlePiece_Size3;

			} else {
                DebugBehaviour.LogError("Puzzle piece setup with incorrect size: " + pieceData.PieceLength);
				puzzlePrefab = null;
                return null;
			}

			GameObject newPuzzlePiece = Instantiate(puzzlePrefab, _socketGrid[pieceData.PiecePosX, pieceData.PiecePosY].transform.position, Quaternion.identity);
			// Assigning transform.parent keeps the world transform, so the local scale is reset to
			// one afterwards.
			newPuzzlePiece.transform.parent = PuzzlePieceParent.transform;
			newPuzzlePiece.transform.localScale = Vector3.one;

			LockPuzzlePiece puzzlePiece = newPuzzlePiece.GetComponent<LockPuzzlePiece>();
			if (puzzlePiece == null) {
				return null;
			}

			puzzlePiece.Direction = pieceData.Orientation;
			puzzlePiece.PieceLength = pieceData.PieceLength;
			puzzlePiece.PiecePosX = pieceData.PiecePosX;
			puzzlePiece.PiecePosY = pieceData.PiecePosY;
			puzzlePiece.PieceNum = pieceNum;

			puzzlePiece.Initialize();
			// Combines skin name and length, for example "Piece_Wooden_2".
			puzzlePiece.PuzzleSprite.spriteName = string.Format("Piece_{0}_{1}", _puzzleData.PuzzleSkin, puzzlePiece.PieceLength);
			_puzzlePieces.Add(puzzlePiece);
			RegisterPuzzlePieceEvents(puzzlePiece);
			// Marks the piece's cells so other pieces' drag limits stop at it.
			OccupySockets(puzzlePiece);
			return puzzlePiece;
		}

		/// <summary>
		/// Calculates the nearest valid socket to a given puzzle piece.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle piece to consider.</param>
		/// <returns> The nearest socket to the puzzle piece.</returns>
		private LockPuzzleSocket GetNearestSocket(LockPuzzlePiece puzzlePiece) {
			// Only sockets on the piece's own row or column are considered, so a snap never leaves
			// its track.
			LockPuzzleSocket closestSocket = null;
			float closestSocketDistance = float.PositiveInfinity;

			if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal) {
				for (int i = 0; i < kGridWidth; i++) {
					float curDistance = Vector3.Distance(puzzlePiece.transform.position, _socketGrid[i, puzzlePiece.PiecePosY].transform.position);
					if (curDistance < closestSocketDistance) {
						closestSocketDistance = curDistance;
						closestSocket = _socketGrid[i, puzzlePiece.PiecePosY];
					}
				}

			}
			else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical) {
				for (int i = 0; i < kGridHeight; i++) {
					float curDistance = Vector3.Distance(puzzlePiece.transform.position, _socketGrid[puzzlePiece.PiecePosX, i].transform.position);
					if (curDistance < closestSocketDistance) {
						closestSocketDistance = curDistance;
						closestSocket = _socketGrid[puzzlePiece.PiecePosX, i];
					}
				}
			}

			// GoalSocket competes on plain distance with the row's sockets.
			if (puzzlePiece.IsGoalPiece) {
				// If this is the goal piece, also consider the visible goal socket
				float curDistance = Vector3.Distance(puzzlePiece.transform.position, GoalSocket.transform.position);
				if (curDistance < closestSocketDistance) {
					closestSocketDistance = curDistance;
					closestSocket = GoalSocket;
				}
				// Last in-grid socket at 5, 3 can also snap to GoalSocket visual
				if (closestSocket == _socketGrid[5, kGoalLine]) {
					closestSocket = GoalSocket;
				}
			}

			return closestSocket;
		}

		/// <summary>
		/// Gets the minimum valid socket for a given puzzle piece.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle Piece.</param>
		/// <returns>The minimum socket the puzzle piece can legally be moved to.</returns>
		private LockPuzzleSocket GetMinValidSocket(LockPuzzlePiece puzzlePiece) {
			// Placeholders. Only minSocket is returned.
			int minX = 99;
			int minY = 99;
			LockPuzzleSocket minSocket = null;
			
			if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal) {
				// A horizontal anchor is its leftmost cell, so the scan runs left from it while
				// cells are free.
				for (int i = puzzlePiece.PiecePosX; i >= 0; i--) {
					if (_socketGrid[i, puzzlePiece.PiecePosY].IsOccupied == false) {
						minX = i;
						minSocket = _socketGrid[minX, puzzlePiece.PiecePosY];
						
					}
					else {
						break;
					}
				}
				
			}
			else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical) {
				// A vertical piece covers PiecePosY down to PiecePosY - PieceLength + 1, so the
				// scan starts at its lowest cell.
				for (int i = (puzzlePiece.PiecePosY - puzzlePiece.PieceLength) + 1; i >= 0; i--) {
					if (_socketGrid[puzzlePiece.PiecePosX, i].IsOccupied == false) {
						// Converts the free lowest cell back to an anchor. For example, a length 3
						// piece at Y 4 holds 4, 3 and 2; if 1 and 0 are free, the minimum anchor
						// is 0 + 2 = 2.
						minY = i + (puzzlePiece.PieceLength - 1);
						minSocket = _socketGrid[puzzlePiece.PiecePosX, minY];
					}
					else {
						break;
					}
				}
			}

			// The caller empties the piece's own cells first, so the starting cell is free and
			// this is not null.
			return minSocket;
		}

		/// <summary>
		/// Gets the maximum valid socket for a given puzzle piece.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle Piece.</param>
		/// <returns>The maximum socket the puzzle piece can legally be moved to.</returns>
		private LockPuzzleSocket GetMaxValidSocket(LockPuzzlePiece puzzlePiece) {
			int maxX = 99;
			int maxY = 99;
			LockPuzzleSocket maxSocket = null;

			if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal) {
				// Starts at the rightmost cell. For example, a length 2 piece at X 1 holds 1 and
				// 2; if 3 to 5 are free, the maximum anchor is 5 - 2 + 1 = 4.
				for (int i = puzzlePiece.PiecePosX+puzzlePiece.PieceLength-1; i < kGridWidth; i++) {
					if (_socketGrid[i, puzzlePiece.PiecePosY].IsOccupied == false) {
						maxX = i - puzzlePiece.PieceLength+1;
						maxSocket = _socketGrid[maxX, puzzlePiece.PiecePosY];

					}
					else {
						break;
					}
				}
				
			}
			else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical) {
				// A vertical anchor is the piece's highest-index cell, so each free cell above it
				// is directly an anchor.
				for (int i = puzzlePiece.PiecePosY; i < kGridHeight; i++) {
					if (_socketGrid[puzzlePiece.PiecePosX, i].IsOccupied == false) {
						maxY = i;
						maxSocket = _socketGrid[puzzlePiece.PiecePosX, maxY];
					}
					else {
						break;
					}
				}
			}
			
			// A goal piece that can reach socket 4,3 may move on to the goal socket
			if (maxSocket == _socketGrid[4, kGoalLine] && puzzlePiece.IsGoalPiece) {
				// With length 2, anchor 4 puts the piece's end on column 5, the last column, so
				// the limit is extended to GoalSocket.
				return GoalSocket;
			}
			return maxSocket;
		}

		/// <summary>
		/// Gets the sockets for the size of a given puzzle piece.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle Piece.</param>
		/// <returns>All the sockets the puzzle piece rests on.</returns>
		private LockPuzzleSocket[] GetSocketsForPiece(LockPuzzlePiece puzzlePiece) {
			// Horizontal cells run from the anchor toward higher X, vertical cells from the anchor
			// toward lower Y. For example, a length 3 vertical piece at Y 4 gives 4, 3 and 2.
			LockPuzzleSocket[] occupiedSockets = new LockPuzzleSocket[puzzlePiece.PieceLength];
			int counter = 0;

			if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal) {
				for (int i = puzzlePiece.PiecePosX; i < (puzzlePiece.PiecePosX + puzzlePiece.PieceLength); i++) {
					occupiedSockets[counter] = _socketGrid[i, puzzlePiece.PiecePosY];
					counter++;
				}

			}
			else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical) {
				for (int i = puzzlePiece.PiecePosY; i > puzzlePiece.PiecePosY - puzzlePiece.PieceLength; i--) {
					occupiedSockets[counter] = _socketGrid[puzzlePiece.PiecePosX, i];
					counter++;
				}
			}
			
			// A piece reaching past the grid makes the indexing above throw
			// IndexOutOfRangeException.
			return occupiedSockets;
		}

		/// <summary>
		/// Helper method to declare sockets being taken by a given puzzle piece as occupied.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle Piece.</param>
		private void OccupySockets(LockPuzzlePiece puzzlePiece) {
			LockPuzzleSocket[] occupiedSockets = GetSocketsForPiece(puzzlePiece);
			foreach(LockPuzzleSocket socket in occupiedSockets) {
				socket.IsOccupied = true;
			}
		}
		
		/// <summary>
		/// Helper method to declare sockets being taken by a given puzzle piece as empty.
		/// </summary>
		/// <param name="puzzlePiece">The Puzzle Piece.</param>
		private void EmptySockets(LockPuzzlePiece puzzlePiece) {
			LockPuzzleSocket[] occupiedSockets = GetSocketsForPiece(puzzlePiece);
			foreach(LockPuzzleSocket socket in occupiedSockets) {
				socket.IsOccupied = false;
			}
		}

		/// <summary>
		/// Signals a completion of this puzzle.
		/// </summary>
		private void PuzzleSolved() {
			// Pieces are finished before the flag and event, so listeners see a finished board.
			foreach(LockPuzzlePiece puzzlePiece in _puzzlePieces) {
				puzzlePiece.LockPuzzleCompleted();
			}

			// Stored in the save data, so IsComplete stays true when the puzzle is reopened.
			_puzzleData.Completed = true;
			PuzzleCompleted();
		}

		/// <summary>
		/// Helper function to register puzzle piece delegates to fire the correct functions.
		/// </summary>
		/// <param name="toRegister">A puzzle piece about to go live.</param>
		private void RegisterPuzzlePieceEvents(LockPuzzlePiece toRegister) {
			// Remove-then-add prevents a double subscription if a piece is registered twice.
			toRegister.Selected -= OnPuzzlePieceSelected;
			toRegister.Selected += OnPuzzlePieceSelected;
		}

		/// <summary>
		/// Helper function to unregister puzzle piece delegates to fire the correct functions.
		/// </summary>
		/// <param name="toUnregister">A puzzle piece about to go inactive.</param>
		private void UnregisterPuzzlePieceEvents(LockPuzzlePiece toUnregister) {
			toUnregister.Selected -= OnPuzzlePieceSelected;
			// Deselected is removed as well, covering destruction in the middle of a drag.
			toUnregister.Deselected -= OnPuzzlePieceDeselected;
		}


		/// <summary>
		/// A save data object holding the state of this puzzle - number of moves, completion 
		/// state and so on.
		/// </summary>
		public class LockPuzzleData : PuzzleDataBase {
			
			// Puzzle identifier, used for Challenge hook
			public string ReferenceID;
			
			// Puzzle ability
			public PuzzleAbilityType AbilityType;
			
			// Puzzle piece position data
			public LockPuzzlePiece.PuzzlePieceData[] PuzzlePieces;

            /// <summary>
            /// The skin selects the sprite name prefix and, in the view, the background.
            /// </summary>
            public enum LockPuzzleSkin
            {
                Wooden,
                Mechanical
            }

            public LockPuzzleSkin PuzzleSkin;
		}
	}
}
