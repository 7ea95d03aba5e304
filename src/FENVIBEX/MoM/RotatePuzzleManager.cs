using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using FENVIBEX.MoM;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Runs a four-dial rotate puzzle. It generates layouts, applies player turns, counts moves and
    /// detects when every dial is back at 0.
    /// </summary>
    public class RotatePuzzleManager : MonoBehaviour 
    {
        private const int _numDials = 4;
        private const int _dialSize = 6;
        private int _curMoveCount = 0;

        /// <summary>
        /// Any listener will invoke this delegate whenever the player interacts with the puzzle, moving a piece.
        /// </summary>
        public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
        public event MoveMadeDelegate MoveMade;

        /// <summary>
        /// Any listener will invoke this delegate when the puzzle has been completed
        /// </summary>
        public delegate void PuzzleCompletedDelegate();
        public event PuzzleCompletedDelegate PuzzleCompleted;

        private List<Vector3> _puzzlePiecePos;

        // The pieces the player can interact with
        [SerializeField]
        public List<RotatePuzzleDial> PuzzleDials;
        
        public List<UISprite> SymbolImages;

        private Color _colorOrange = new Color(255f / 255f, 128f / 255f, 73f / 255f, 1f);

        public Animator CompletionAnimator;

        // Keep track of the last moved piece, since Unity UI selection is so inconsistent
        private RotatePuzzleDial _curSelectedPiece;
        private RotatePuzzleData _puzzleData;
        private RotatePuzzleDial _lastInteractedPiece;

        void OnDestroy()
        {
			foreach(var puzzleDial in PuzzleDials)
				UnregisterPuzzlePieceEvents(puzzleDial);
        }

        public bool IsComplete
        {
            get 
            {
                // A manager with no data yet counts as not complete instead of throwing.
                return _puzzleData != null ? _puzzleData.Completed : false;
            }
        }

        /// <summary>
        /// Sets up the initial state of the puzzle itself.
        /// </summary>
        public void InitializePuzzle()
        {
            // _curMoveCount counts this session only. TotalMoves lives in the saved data and
            // carries over between sessions.
            _curMoveCount = 0;
            _puzzlePiecePos = new List<Vector3>();

            for (int i = 0; i < PuzzleDials.Count; i++)
            {
                _puzzlePiecePos.Add(PuzzleDials[i].transform.localPosition);
                // Registering removes the handler before adding it, so calling InitializePuzzle
                // again does not double-subscribe.
                RegisterPuzzlePieceEvents(PuzzleDials[i]);
            }
        }

		// Returns a solution for the given initialData 
		public static RotatePuzzleData CreatePuzzleSolution(RotatePuzzleData initialData)
		{
			// Prep our layout array to be the right size
			initialData.PuzzleLayout = new RotatePuzzleData.RotateDialData[_numDials];
			for(int i = 0; i < initialData.PuzzleLayout.Length; i++)
			{
				initialData.PuzzleLayout[i] = new RotatePuzzleData.RotateDialData();
				initialData.PuzzleLayout[i].SymbolOrder = new int[_dialSize];
			}

			#region Create a generic order

			// This is the solution's layout. From this we will calculate how to hide Symbols, and how to rotate the rest.
			int startIndex = 0;
			var solutionOrder = new List<int>();
			// With all six symbols the start index stays 0. Otherwise the run starts at a random
			// symbol and wraps modulo 6, so 4 symbols starting at 4 give 4,5,0,1.
			if(initialData.NumberOfSymbols < _dialSize) 
			{
				// No point in figuring out a start index if we have all the elements of the dial
				startIndex = Random.Range(0, _dialSize);
			}

			// Build out our number of Symbols we intend to have (based off of initial data)
			for(int i = 0; i < initialData.NumberOfSymbols; i++)
			{
				solutionOrder.Add((startIndex + i) % _dialSize);
			}

			// Working with the number of symbols we have on our solution, ccreate a symbol order for all 4 dials.
			var fullCircleSolution = new List<int>();
			// The cases only cover 3 to 6 symbols. Any other NumberOfSymbols leaves
			// fullCircleSolution empty, which gives every dial an empty SymbolOrder.
			switch(solutionOrder.Count)
			{
				case 3:
					for(int i = 0; i < _dialSize; i++)
					{
						// Index 3 falls through to the final else and gets a random symbol, while
						// index 4 gets a copy of the second or third symbol.
						if(i < 3)
						{
							fullCircleSolution.Add(solutionOrder[i]);
						}
						else if(i == 4)
						{
							if(Random.Range(0,2) == 0)
							{
								fullCircleSolution.Add(solutionOrder[1]);
							}
							else
							{
								fullCircleSolution.Add(solutionOrder[2]);
							}
						}
						else
						{
							fullCircleSolution.Add(solutionOrder[Random.Range(0, solutionOrder.Count)]);
						}
					}
					break;
				case 4:
				case 5:
				case 6:
					for(int i = 0; i < _dialSize; i++)
					{
						if(i < solutionOrder.Count)
						{
							fullCircleSolution.Add(solutionOrder[i]);
						}
						else
						{
							fullCircleSolution.Add(solutionOrder[Random.Range(0, solutionOrder.Count)]);
						}
					}
					break;
			}
			#endregion

			#region Hide Symbols X times

			// Hide the user specified number of solutions. 
			// The solution dial(solution index)always hides first, and can be reduced to 0.
			var symbolsToHide = new int [_numDials] {
                initialData.NumberOfSolutionsHidden, 
                initialData.NumberOfSymbolsHidden / 3, 
                initialData.NumberOfSymbolsHidden / 3, 
                initialData.NumberOfSymbolsHidden / 3
            };

            for(int i = 0; i < initialData.NumberOfSymbolsHidden % 3; i++)
            {
                // The Random.Range int max is exclusive, so this picks dials 1 to 3 and never the
                // solution dial.
                int randomIndex = Random.Range(1, _numDials);
                symbolsToHide[randomIndex]++;
            }

			#endregion

			// Give every dial the solution's symbol order
			for(int i = 0; i < initialData.PuzzleLayout.Length; i++)
			{
				// Each dial gets its own array through ToArray, so hiding symbols on one dial does
				// not touch the others.
				initialData.PuzzleLayout[i].SymbolOrder = fullCircleSolution.ToArray();
			}

			// Randomly select indices on each dial/array to make = -1 (this hides the symbol)
			var indicesToChange = new List<int>();
			for(int i = 0; i < symbolsToHide.Length; i++)
			{
				indicesToChange.Clear();
				// Removing each chosen index means a slot is never hidden twice. The count per
				// dial must stay at or below 6 or Random.Range runs out of slots.
				indicesToChange = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Range(0, _dialSize));
				for(int j = 0; j < symbolsToHide[i]; j++)
				{
					int selectedIndex = Random.Range(0, indicesToChange.Count);
					initialData.PuzzleLayout[i].SymbolOrder[indicesToChange[selectedIndex]] = -1;
					indicesToChange.RemoveAt(selectedIndex);
				}
			}

			#region Randomize the dial positions

			// Difficulty is split the same way as hidden symbols. For example, Difficulty 5 gives
			// 1,1,1, then two random +1s. Dial 0's share is never used.
			int[] maxDialMover = new int [_numDials]  { 
                initialData.Difficulty,
                initialData.Difficulty / 3, 
                initialData.Difficulty / 3,
                initialData.Difficulty / 3
            };

            for(int i = 0; i < initialData.Difficulty % 3; i++)
            {
                int randomIndex = Random.Range(1, _numDials);
                maxDialMover[randomIndex]++;
            }
			// Rotates the dials to a random orientation. The number of clicks is based off the initial data
			// Positive == Clockwise, Negative == CounterClock
			for(int i = 0; i < initialData.PuzzleLayout.Length; i++)
			{
				// The solution itself doesn't change
				if(i > 0)
				{
					// Randomly decide what direction the dials go
					bool goClockwise = false;
					if(Random.Range(0, 2) == 1)
					{
						goClockwise = true;	
					}

					// Every pass assigns the same value, so only the final count matters. For
					// example, 2 clicks clockwise give 120, and 2 counterclockwise give 240.
					for(int j = 0; j < maxDialMover[i]; j++)
					{
						if(goClockwise)
						{
							initialData.PuzzleLayout[i].DialOrientation = (RotatePuzzleData.RotateDialOrientation)(maxDialMover[i] * 60);  // maxDialMover[i] = number of clicks needed
						}
						else
						{
							// With 0 clicks this loop does not run, so the dial keeps its default
							// of 0. Six or more clicks produce values that are not defined
							// orientations.
							initialData.PuzzleLayout[i].DialOrientation = (RotatePuzzleData.RotateDialOrientation)(360 - maxDialMover[i] * 60);
						}
					}
				}
			}

			#endregion

			// Return the saveData so that RotatePuzzle can save it
			return initialData;
		}

        /// <summary>
        /// Setup our puzzle state using Data retrieved from the save file. If this is a new puzzle, then the creation of a new puzzle will happen here.
        /// </summary>
        public void SetUpRotatePuzzle(RotatePuzzleData saveData)
        {
			_puzzleData = saveData;

            // The mismatch is only logged and not stopped. The loop below indexes PuzzleDials by
            // layout length and still runs.
            if(_puzzleData.PuzzleLayout.Length != _numDials)
            {
                Debug.LogErrorFormat("Rotate puzzle requires 4 pieces, and found {0}!", _puzzleData.PuzzleLayout.Length);
            }

			for(int i = 0; i < _puzzleData.PuzzleLayout.Length; i++)
			{
                // The dial gets a copy, so changes on the dial side do not alias the saved array.
                PuzzleDials[i].SymbolOrder = new int[_puzzleData.PuzzleLayout[i].SymbolOrder.Length];
                _puzzleData.PuzzleLayout[i].SymbolOrder.CopyTo(PuzzleDials[i].SymbolOrder,0);
				PuzzleDials[i].Orientation = _puzzleData.PuzzleLayout[i].DialOrientation;
				PuzzleDials[i].Index = i;
				PuzzleDials[i].Initialize(_puzzleData.PuzzleSkin);
			}
        }

        /// <summary>
        /// Called to save data on this puzzle. Saves all possible data regardless if it was finished.
        /// </summary>
        public RotatePuzzleData SaveRotatePuzzle()
        {
            // Returns the live object, not a copy. Orientations are written into it on each move.
            return _puzzleData;
        }

        public void RotatePieceRight()
        {
            if (_lastInteractedPiece != null && !_puzzleData.Completed)
            {
                RotatePiece(_lastInteractedPiece, true);
            }
        }

        public void RotatePieceLeft()
        {
            if (_lastInteractedPiece != null && !_puzzleData.Completed)
            {
                RotatePiece(_lastInteractedPiece, false);
            }
        }

        private void RotatePiece(RotatePuzzleDial piece, bool isClockwise, bool trackStats = true)
        {
            // A turn asked for mid-tween is dropped without counting a move.
            if (piece.IsTweening)
                return;

            #region Change Piece Orientation
            switch (piece.Orientation)
            {
                case RotatePuzzleData.RotateDialOrientation.Orientation_0:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_60);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_300);
                    }
                    break;
                case RotatePuzzleData.RotateDialOrientation.Orientation_60:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_120);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_0);
                    }
                    break;
                case RotatePuzzleData.RotateDialOrientation.Orientation_120:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_180);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_60);
                    }
                    break;
                case RotatePuzzleData.RotateDialOrientation.Orientation_180:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_240);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_120);
                    }
                    break;
                case RotatePuzzleData.RotateDialOrientation.Orientation_240:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_300);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_180);
                    }
                    break;
                case RotatePuzzleData.RotateDialOrientation.Orientation_300:
                    if (isClockwise)
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_0);
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_240);
                    }
                    break;
            }

            #endregion

            if (trackStats)
            {
                _curMoveCount++;
                _puzzleData.TotalMoves++;
                // The saved orientation is updated per move so a save at any time reflects the
                // current dials.
                _puzzleData.PuzzleLayout[piece.Index].DialOrientation = piece.GetPieceData();

                // Raised with no null check, so a listener has to be registered before moves are
                // made.
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);

                CheckForWin();
            }
        }

        private void CheckForWin()
        {
            // Check winner here. If winner, SetComplete
            bool isAligned = true;
            for(int i = 0; i < PuzzleDials.Count; i++)
            {
                // The puzzle is solved only when every dial, including the solution dial, is at 0.
                if(PuzzleDials[i].Orientation != RotatePuzzleData.RotateDialOrientation.Orientation_0)
                {
                    isAligned = false;
                }
            }

			if(isAligned)
            {
                // Completed is set at once, which blocks RotatePieceLeft and RotatePieceRight
                // before the animation starts.
                _puzzleData.Completed = true;
                StartCoroutine(OnPuzzleCompleted());
            }
        }

        private IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds(0.5f);
            AudioController.PlaySound(SoundID.Phase_TransitionGeneric);

			if(_puzzleData.PuzzleSkin == RotatePuzzleData.RotatePuzzleSkin.Stone)
            	CompletionAnimator.SetInteger("SkinType", 1);
			else if(_puzzleData.PuzzleSkin == RotatePuzzleData.RotatePuzzleSkin.Metal)
				CompletionAnimator.SetInteger("SkinType", 2);
            
            yield return new WaitForSeconds(0.1f);
            // The delays give the last dial's tween time to play before completion is reported.
            // The event is raised with no null check.
            PuzzleCompleted();
        }

        /// <summary>
        /// Callback from puzzle piece, called when the player chooses to select a piece.
        /// </summary>
        /// <param name="puzzlePiece">Puzzle piece.</param>
        private void OnClickedPiece(RotatePuzzleDial puzzlePiece)
        {
            // Only one dial stays highlighted; the previous selection is cleared first.
            if(_lastInteractedPiece != null)
            {
                _lastInteractedPiece.ClearHighlight();    
            }

            AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            _lastInteractedPiece = puzzlePiece;
            _curSelectedPiece.HighlightPiece(_colorOrange);
        }

        private void RegisterPuzzlePieceEvents(RotatePuzzleDial toRegister)
        {
            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;
        }

        private void UnregisterPuzzlePieceEvents(RotatePuzzleDial toUnregister)
        {
            toUnregister.ClickedPiece -= OnClickedPiece;
        }

        /// <summary>
        /// Saved state of a rotate puzzle. PuzzleLayout[0] is the solution dial.
        /// </summary>
        public class RotatePuzzleData : PuzzleDataBase
        {
			public enum RotatePuzzleSkin
			{
				Stone,
				Metal
			}

            public enum RotateDialOrientation
            {
                Orientation_0 = 0,
                Orientation_60 = 60,
                Orientation_120 = 120,
                Orientation_180 = 180,
                Orientation_240 = 240,
                Orientation_300 = 300
            }

            public enum RotateDialType
            {
                Dial_Solution = 0,
                Dial_Inner = 1,
                Dial_Middle = 2,
                Dial_Outer = 3
            }

			[System.Serializable]
			public class RotateDialData
			{
				public RotateDialOrientation DialOrientation;
				public int[] SymbolOrder = new int[4];
			}

            public override string ToString()
            {
                string output = "Layout: ";
                for(int x = 0; x < PuzzleLayout.Length; x++)
                {
                    output += " " + PuzzleLayout[x]; 
                }
                return output;
            }

            public RotateDialData[] PuzzleLayout;
            public int NumberOfSymbols;
            public int NumberOfSymbolsHidden;
            public int NumberOfSolutionsHidden;
            public int Difficulty;

			public RotatePuzzleSkin PuzzleSkin;
			public PuzzleAbilityType AbilityType;
        }
    }
}
