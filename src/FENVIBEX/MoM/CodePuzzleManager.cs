/*
 * Runs one code-breaking puzzle. It builds pieces and sockets from saved data, scores each
 * submitted guess against the stored solution, and keeps that data current with moves, completion
 * and guess history. A guess arrives from the socket manager, is scored as exact and close
 * matches, is reported through GuessMade, and is added as a new row in the history table. The data
 * object is kept by reference and returned as it is by SaveCodePuzzle, so changes made here show
 * up in it directly. SetUpPuzzle must run before any guess is submitted.
 */
using UnityEngine;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class CodePuzzleManager : MonoBehaviour
	{
		public delegate void GuessMadeDelegate (int curGuesses, int totalGuesses);
		public event GuessMadeDelegate GuessMade;

		public delegate void PuzzleCompletedDelegate();
		public event PuzzleCompletedDelegate PuzzleCompleted;

		public CodePuzzleCodePieceManager CodePieceManager;

		public CodePuzzleGuessSocketManager GuessSocketManager;

		public UITable						GuessHistoryTable;
		public GameObject					GuessAttemptPrefab;
		public UIScrollView					GuessScrollView;

		int 								_curMoveCount;

		CodePuzzleData						_puzzleData;

		public bool IsComplete { get { return _puzzleData != null ? _puzzleData.Completed : false; } }

		public void SetUpPuzzle(CodePuzzleData saveData)
		{
			// _curMoveCount counts the guesses in this session only, while TotalMoves lives in the
			// saved data and carries over between sessions.
			_curMoveCount = 0;

			_puzzleData = saveData;

			CodePieceManager.SetUpCodePieces(_puzzleData.SymbolSize, saveData.PuzzleSkin);

			GuessSocketManager.SetUpSockets(_puzzleData.SolutionSize);

			if(_puzzleData.GuessHistory == null)
				_puzzleData.GuessHistory = new List<CodePuzzleGuessAttempt.CodePuzzleGuessData>();

			// Saved guesses are shown again as they were stored, without being rescored.
			for(int i = 0; i < _puzzleData.GuessHistory.Count; i++) {
				CreateGuessAttempt(_puzzleData.GuessHistory[i]);
			}
		}

		public void SubmitGuess(List<int> submittedGuess)
		{
			// Scoring indexes PuzzleSolution by guess position, so the solution needs at least as
			// many entries as the guess.
			int codeSize 		= submittedGuess.Count;

			int numExactMatches = 0;
			int numCloseMatches = 0;

			// The two flag arrays stop a solution position or a guessed position from being
			// counted twice.
			bool[] socketsAccounted	= new bool[codeSize];
			bool[] guessAccounted 	= new bool[codeSize];

			for(int i = 0; i < codeSize; i++)
			{
				// Exact match
				if(submittedGuess[i] == _puzzleData.PuzzleSolution[i])
				{
					numExactMatches++;

					socketsAccounted[i] = true;
					guessAccounted[i] = true;
				}
			}

			// Each unmatched guess position pairs with the first unused solution position of the
			// same value. For example, with solution 0,1,1 and guess 1,1,2, position 1 is exact
			// and guess 0 pairs with solution 2. Guess 2 matches nothing, which gives 1 exact and
			// 1 close.
			for(int j = 0; j < codeSize; j++)
			{
				if(guessAccounted[j])
					continue;

				for(int k = 0; k < codeSize; k++)
				{
					// Not an Exact match, which means we don't care about the socket order
					if(!socketsAccounted[k] && submittedGuess[j] == _puzzleData.PuzzleSolution[k])
					{
						numCloseMatches++;

						socketsAccounted[k] = true;
						guessAccounted[j] 	= true;
						break;
					}
				}
			}

			_curMoveCount++;
			_puzzleData.TotalMoves++;

			// Both counts are reported after being incremented, so the first guess of a session
			// reports 1.
			GuessMade(_curMoveCount, _puzzleData.TotalMoves);

			// Completion requires every position to be exact. The guess sound plays only for
			// guesses that are not the solution.
			if(numExactMatches == codeSize)
			{
				_puzzleData.Completed = true;

				PuzzleCompleted();
			}
			else{
				AudioController.PlaySound(SoundID.Puzzles_Guess);
			}

			CodePuzzleGuessAttempt.CodePuzzleGuessData guessData = new CodePuzzleGuessAttempt.CodePuzzleGuessData();
			guessData.SolutionGuess	= submittedGuess;
			guessData.ExactMatches	= numExactMatches;
			guessData.CloseMatches	= numCloseMatches;

			CreateGuessAttempt(guessData);

			// SetUpPuzzle gave a data without history an empty one, so GuessHistory is non-null here.
			_puzzleData.GuessHistory.Add(guessData);

			GuessScrollView.ResetPosition();
		}

		public void CreateGuessAttempt(CodePuzzleGuessAttempt.CodePuzzleGuessData guessData)
		{
			GameObject newGuessAttemptObj = NGUITools.AddChild(GuessHistoryTable.gameObject, GuessAttemptPrefab);

			// Moves the new row to the end of its siblings so it follows the earlier guesses in
			// child order.
			newGuessAttemptObj.transform.SetAsLastSibling();

			CodePuzzleGuessAttempt newGuessAttempt = newGuessAttemptObj.GetComponent<CodePuzzleGuessAttempt>();

			if(newGuessAttempt == null)
				return;

			newGuessAttempt.DisplayGuessAttempt(guessData, _puzzleData.PuzzleSkin);

			GuessHistoryTable.Reposition();
		}

		public CodePuzzleData SaveCodePuzzle()
		{
			return _puzzleData;
		}

		/// <summary>
		/// Saved state of one puzzle. SymbolSize sets how many pool pieces are offered, and
		/// SolutionSize sets how many sockets a guess has.
		/// </summary>
		public class CodePuzzleData : PuzzleDataBase
		{
			public List<CodePuzzleGuessAttempt.CodePuzzleGuessData>	GuessHistory;
			public CodePuzzleManager.CodePuzzleData.CodePuzzleSkin PuzzleSkin;
			public List<int>				PuzzleSolution;
			public int						SolutionSize;
			public int 						SymbolSize;
			public PuzzleAbilityType		AbilityType; 

			public override string ToString ()
			{
				string solutionStr = "Solution: ";

				for(int i = 0; i < PuzzleSolution.Count; i++) {
					// The printed values are one-based, matching the sprite names. A stored
					// solution of 0,2 prints as "Solution:  1 3".
					solutionStr += " " + (1 + PuzzleSolution[i]);
				}
				return solutionStr;
			}

			public enum CodePuzzleSkin
			{
				Runic,
				CombinationLock,
				Element
			}
		}
	}
}
