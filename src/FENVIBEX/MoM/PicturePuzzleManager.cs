using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using FENVIBEX.Common;
using FENVIBEX.MoM.Actions;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// This class is responsible for managing the connections between the puzzle pieces so that the 
	/// puzzle will be in the correct state at all times. 
	/// </summary>
	public class PicturePuzzleManager : MonoBehaviour
	{
		#region members
		
		public enum PicturePuzzleType
		{
			Puzzle3x3,
			Puzzle3x2,
			Puzzle4x2
		}
		
		/// <summary>
		/// PuzzleLayout[slot] holds the number of the piece in that slot; a solved puzzle has
		/// PuzzleLayout[i] == i.
		/// </summary>
		public class PuzzleSlideData : PuzzleDataBase
		{
			public PicturePuzzleType PuzzleType;
			public int[] PuzzleLayout;
			public Texture PuzzleImage;
            public PuzzleAbilityType AbilityType;     // The ability type that this puzzle is valid for

			public override string ToString ()
			{
				string s = "Layout: ";
				for (int i = 0; i < PuzzleLayout.Length; i++)
				{
					s += " " + PuzzleLayout[i];
				}
				return s;
			}
		}
		
		public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
		public event MoveMadeDelegate MoveMade;
		
		public delegate void PuzzleCompletedDelegate();
		public event PuzzleCompletedDelegate PuzzleCompleted;
		
		private int _curMoveCount;
				
		public List<PicturePuzzlePiece> PuzzlePieces;		/*!< list of all PuzzlePieces */
				
		public Material PuzzleMatOpaque;					/*!< material with the picture on it */
		public Material PuzzleMatTransparent;				/*!< material with the picture on it for transparency */
		
		public MeshRenderer CompletedImage;				/*!< mesh that is used to display the completed picture behind the puzzle */
		public TweenRotation CompletedTween;				/*!< animation for completed image spinning */
		
		[SerializeField]
		private UISprite _swapHighlight;					/*!< sprite to display piece that the currently selected piece can be swapped with */
		
		/// <summary>
		/// Slot positions captured from the scene layout; slot i always sits at _puzzlePiecePos[i]
		/// no matter which piece occupies it.
		/// </summary>
		private List<Vector3> _puzzlePiecePos;				 /*!< stored list of positions for the pieces */
		/// <summary>
		/// Maps a slot index to the slots next to it in the grid, for example slot 4 of a 3x3 grid
		/// can swap with 1, 3, 5 and 7.
		/// </summary>
		private Dictionary<int,List<int>> _swapTable;		/*!< dictionary of options for which piece to swap, one entry for every index in the puzzle */
		
		private PicturePuzzlePiece _curSelectedPiece;		/*!< currently selected piece (if we're in the middle of swapping 2 pieces) */
		private PicturePuzzlePiece _curHighlightedPiece;	/*!< currently highlighted piece we can swap with */
		
		private PuzzleSlideData _puzzleData;

        public bool IsComplete
        {
            get
            {
                return _puzzleData != null ? _puzzleData.Completed : false;
            }
        }

		#endregion
		
		/// <summary>
		/// OnDestroy() is called by Unity when the object is destroyed
		/// </summary>
		private void OnDestroy()
		{
			for (int i = 0; i < PuzzlePieces.Count; i++)
			{
				UnregisterPuzzlePieceEvents(PuzzlePieces[i]);
			}
		}
		
		/// <summary>
		/// InitializePuzzle() is called when Player begins solving the PuzzleManager.  Initialize variables, register
		/// the PuzzlePieceDelegates, etc
		/// </summary>
		public void InitializePuzzle()
		{
			// Only the session count resets here; TotalMoves lives in the save data and carries
			// across sessions.
			_curMoveCount = 0;
			
			_swapTable = new Dictionary<int, List<int>>();
			_puzzlePiecePos = new List<Vector3>();
			
			for (int i = 0; i < PuzzlePieces.Count; i++)
			{
				// Each piece's number is its position in PuzzlePieces, which is also its solved
				// slot, so the list order in the scene defines the correct picture.
				PuzzlePieces[i].StartingPieceNum = i;
				_puzzlePiecePos.Add(PuzzlePieces[i].transform.localPosition);
				
				RegisterPuzzlePieceEvents(PuzzlePieces[i]);
			}
		}
		
		/// <summary>
		/// This will set up the picture puzzle for proper play.  It will initialize all of the puzzle
		/// pieces, to where they should currently be.
		/// </summary>
		public void SetUpPicturePuzzle(PuzzleSlideData saveData)
		{			
			// Must run after InitializePuzzle, which creates _swapTable and _puzzlePiecePos; Add
			// also throws if this is called twice without re-initializing.
			_puzzleData = saveData;

			PuzzleMatOpaque.mainTexture = _puzzleData.PuzzleImage;
			PuzzleMatTransparent.mainTexture = _puzzleData.PuzzleImage;
			CompletedImage.material = PuzzleMatOpaque;

			switch (saveData.PuzzleType)
			{
				case PicturePuzzleType.Puzzle3x3:
					// Row-major indices, three per row: slot i neighbours i±1 in the same row and
					// i±3 in the next row.
					_swapTable.Add(0, new List<int>(){1, 3});
					_swapTable.Add(1, new List<int>(){0, 2, 4});
					_swapTable.Add(2, new List<int>(){1, 5});
					_swapTable.Add(3, new List<int>(){0, 4, 6});
					_swapTable.Add(4, new List<int>(){1, 3, 5, 7});
					_swapTable.Add(5, new List<int>(){2, 4, 8});
					_swapTable.Add(6, new List<int>(){3, 7});
					_swapTable.Add(7, new List<int>(){4, 6, 8});
					_swapTable.Add(8, new List<int>(){5, 7});
					break;
				case PicturePuzzleType.Puzzle3x2:
					// Two rows of three: slots 0-2 on top, 3-5 below, so vertical neighbours
					// differ by 3.
					_swapTable.Add(0, new List<int>(){1, 3});
					_swapTable.Add(1, new List<int>(){0, 2, 4});
					_swapTable.Add(2, new List<int>(){1, 5});
					_swapTable.Add(3, new List<int>(){0, 4});
					_swapTable.Add(4, new List<int>(){1, 3, 5});
					_swapTable.Add(5, new List<int>(){2, 4});
					break;
				case PicturePuzzleType.Puzzle4x2:
					// Two rows of four: slots 0-3 on top, 4-7 below, so vertical neighbours differ
					// by 4.
					_swapTable.Add(0, new List<int>(){1, 4});
					_swapTable.Add(1, new List<int>(){0, 2, 5});
					_swapTable.Add(2, new List<int>(){1, 6, 3});
					_swapTable.Add(3, new List<int>(){2, 7});
					_swapTable.Add(4, new List<int>(){0, 5});
					_swapTable.Add(5, new List<int>(){1, 4, 6});
					_swapTable.Add(6, new List<int>(){2, 5, 7});
					_swapTable.Add(7, new List<int>(){3, 6});
					break;
			}
			
			// Loop through the puzzle, set the pieces where they should be, 
			// set their textures (which will change how it looks since it is a UV mapped image),
			// store the corresponding index
			for (int i = 0; i < _puzzleData.PuzzleLayout.Length; i++)
			{
				PuzzlePieces[_puzzleData.PuzzleLayout[i]].TileMesh.material = PuzzleMatOpaque;
				PuzzlePieces[_puzzleData.PuzzleLayout[i]].Index = i;
				PuzzlePieces[_puzzleData.PuzzleLayout[i]].RestPosition = _puzzlePiecePos[i];
                PuzzlePieces[_puzzleData.PuzzleLayout[i]].Initialize();
			}
		}
		
		/// <summary>
		/// Returns the current state of the Puzzle
		/// </summary>
		/// <returns>The puzzle data</returns>
		public PuzzleSlideData SavePicturePuzzle()
		{
			return _puzzleData;
		}
		
		#region private functions

		/// <summary>
		/// This will check all of the pieces to make sure they are in the correct order,
		/// by comparing starting index with its current index.
		/// Start a winning coroutine if they are all correct
		/// </summary>
		private void CheckForWin()
		{
			for (int i = 0; i < PuzzlePieces.Count; i++)
			{
				// Index is the current slot and StartingPieceNum the solved slot, so all pieces
				// must match before the puzzle counts as finished.
				if (PuzzlePieces[i].Index != PuzzlePieces[i].StartingPieceNum)
				{
					return;
				}
			}
			// Set before the celebration delay, so a save taken during the animation already
			// records the puzzle as completed.
			_puzzleData.Completed = true;
			
			StartCoroutine(OnPuzzleCompleted());
		}
		
		/// <summary>
		/// When the puzzle is completed, start the animation that congratulates the Player
		/// </summary>
		private IEnumerator OnPuzzleCompleted()
		{
			// Delays let the last swap tween settle, then the spin play, before listeners are told
			// the puzzle is done.
			yield return new WaitForSeconds(.5f);
			AudioController.PlaySound(SoundID.Phase_TransitionGeneric);

			FENVIBEXTools.ResetPlayForward(CompletedTween);
			
			yield return new WaitForSeconds(1.5f);
			
			PuzzleCompleted();
		}
		
		/// <summary>
		/// This callback is registered to the OnLetgo event on each PuzzlePiece.
		/// Swaps places between 2 pieces.
		/// </summary>
		/// <param name='puzzlePiece'>
		/// The Current PuzzlePiece that was Let Go
		/// </param>
		private void OnLetGoPiece(PicturePuzzlePiece puzzlePiece)
		{
			// Re-enable box collider
			_curSelectedPiece.PuzzlePieceCollider.enabled = true;
			
			// Set the texture back to Opaque so it's obvious that the piece is located on top of the Puzzle
			_curSelectedPiece.TileMesh.material = PuzzleMatOpaque;
			
			// Only get here if we pressed down on 1 piece and then let go of the mouse
			// whilst we were on top of another piece.  This is where we will swap them.
			if (_curHighlightedPiece == null)
			{
				// Dropped away from a valid target: the piece returns to its own slot and no move
				// is counted.
				puzzlePiece.TweenToRestPosition();
				_curSelectedPiece = null;
				return;
			}
			
			AudioController.PlaySound(SoundID.Puzzles_Click);
			
			// Store off some temporary variables from the Selected Piece
			int tempTileIndex = _curSelectedPiece.Index;
			// Read before the selected piece's RestPosition is overwritten below, so the
			// highlighted piece can take the selected piece's old slot position.
			Vector3 tempPosition = puzzlePiece.RestPosition;
			
			// Various Pieces should store indicies that are associated with their correct
			// Piece number.  We are swapping them here.
			int puzzlePieceNum = _puzzleData.PuzzleLayout[tempTileIndex];
			_puzzleData.PuzzleLayout[_curSelectedPiece.Index] = _puzzleData.PuzzleLayout[_curHighlightedPiece.Index];
			_puzzleData.PuzzleLayout[_curHighlightedPiece.Index] = puzzlePieceNum;
			_curSelectedPiece.Index = _curHighlightedPiece.Index;
			_curHighlightedPiece.Index = tempTileIndex;
			
			// Update the RestPositions on the 2 Pieces.
			_curSelectedPiece.RestPosition = _curHighlightedPiece.RestPosition;
			_curHighlightedPiece.RestPosition = tempPosition;

			_curSelectedPiece.TweenToRestPosition();
			_curHighlightedPiece.TweenToRestPosition();
			
			// Iterate move counters
			_curMoveCount++;
			_puzzleData.TotalMoves++;
			
			// Invoked without a null check, so at least one MoveMade listener must be attached
			// before play.
			MoveMade(_curMoveCount, _puzzleData.TotalMoves);
			
			_curSelectedPiece = null;
			_curHighlightedPiece = null;
			_swapHighlight.gameObject.SetActive(false);
			
			// Always want to call this AFTER we clear _curSelectedPiece and _curHighlightedPiece
			CheckForWin();
		}
		
		/// <summary>
		/// This callback is registered to the OnClicked event on each PuzzlePiece.
		/// This function will be called when we Mouse Down and have clicked a PuzzlePiece.
		/// </summary>
		/// <param name='puzzlePiece'>
		/// The current puzzlepiece that was clicked
		/// </param>
		private void OnClickedPiece(PicturePuzzlePiece puzzlePiece)
		{
			// Play a noise
			AudioController.PlaySound(SoundID.Puzzles_Click);
			
			// Store off the Current Tile that the user has Mouse-Downed on
			_curSelectedPiece = puzzlePiece;
			
			// Disable the box collider, because if we have this enabled, the Mouse Raycast will NOT 
			// register a mouse over to any other puzzlePiece, because it thinks we're hovering over ourselves
			_curSelectedPiece.PuzzlePieceCollider.enabled = false;
			
			// Set texture to Transparent Texture to give a semi transparent image (like ghost)
			_curSelectedPiece.TileMesh.material = PuzzleMatTransparent;
			
			// Reset the _curHighlightedPiece since we're now looking for a new piece to swap with
			_curHighlightedPiece = null;
			
			// Loop through all of the puzzle pieces and set their IsSwappable flag to false.
			// We do this because we do NOT want the MouseController to potentially raycast into
			// a puzzle piece that we do NOT want to be hoverable
			for (int i = 0; i < PuzzlePieces.Count; i++)
			{
				PuzzlePieces[i].IsSwappablePiece = false;
			}
			
			// The current selected piece is swappable, otherwise we aren't even registering that we
			// have clicked it down.
			puzzlePiece.IsSwappablePiece = true;
			
			// Get the list of possible indicies to see who we can swap with
			// Flag all of those pieces that we're able to swap with with the IsSwappablePiece = true;
			List<int> swappablePieces = _swapTable[puzzlePiece.Index];
			for (int i = 0; i < swappablePieces.Count; i++)
			{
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
		
		/// <summary>
		/// This callback is registered with the OnHover event for every PuzzlePiece.
		/// It will display highlight triangle with the appropriate position if the piece
		/// is able to be swapped with.
		/// </summary>
		/// <param name='puzzlePiece'>
		/// The current puzzle piece that is being hovered over
		/// </param>
		private void OnHoverPiece(PicturePuzzlePiece puzzlePiece)
		{
			// Hovers that arrive without a selection or over a non-neighbour clear the target, so
			// letting go there returns the piece instead of swapping.
			if (puzzlePiece == null ||
				puzzlePiece.IsSwappablePiece == false ||
				_curSelectedPiece == null)
			{
				_curHighlightedPiece = null;
				_swapHighlight.gameObject.SetActive(false);
			}
			else
			{
				_curHighlightedPiece = puzzlePiece;
				_swapHighlight.gameObject.SetActive(true);
				_swapHighlight.transform.position = puzzlePiece.transform.position;
			}
		}
		
		#endregion PrivateFunctions

		#region RegistrationFunctions

		/// <summary>
		/// Registers the PuzzlePieceDelegates
		/// </summary>
		/// <param name='toRegister'>
		/// The PuzzlePiece to register the delegates on
		/// </param>
		private void RegisterPuzzlePieceEvents(PicturePuzzlePiece toRegister)
		{
			// Removing before adding keeps a piece from getting duplicate handlers when
			// InitializePuzzle runs more than once.
			toRegister.HoverPiece -= OnHoverPiece;
			toRegister.HoverPiece += OnHoverPiece;
		
			toRegister.ClickedPiece -= OnClickedPiece;
			toRegister.ClickedPiece += OnClickedPiece;
		
			toRegister.LetGoPiece -= OnLetGoPiece;
			toRegister.LetGoPiece += OnLetGoPiece;
		}
	
		/// <summary>
		/// Unregisters the PuzzlePieceDelegates
		/// </summary>
		/// <param name='toUnregister'>
		/// The PuzzlePiece to unregister the delegates on
		/// </param>
		private void UnregisterPuzzlePieceEvents(PicturePuzzlePiece toUnregister)
		{
			toUnregister.HoverPiece -= OnHoverPiece;
			toUnregister.LetGoPiece -= OnLetGoPiece;
			toUnregister.ClickedPiece -= OnClickedPiece;
		}
		#endregion RegistrationFunctions
	}
}
