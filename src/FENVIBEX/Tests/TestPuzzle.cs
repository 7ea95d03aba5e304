/*
 * Test component that, on Start, copies its inspector settings into a new RotatePuzzleData. It
 * passes that data to RotatePuzzleManager.CreatePuzzleSolution and opens the returned data with
 * PuzzleViewController.StartRotatePuzzle.
 */
using UnityEngine;

namespace FENVIBEX.Tests
{
	public class TestPuzzle : MonoBehaviour 
	{
		public FENVIBEX.MoM.RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin PuzzleSkin;
		[Range(3, 12)]
		public int Difficulty;
		[Range(3, 6)]
		public int SymbolsUsed;
		[Range(0, 18)]
		public int DialSymbolsHidden;
		[Range(0, 6)]
		public int SolutionSymbolsHidden;
	
		private void Start()
		{
			var testPuzzleData = new FENVIBEX.MoM.RotatePuzzleManager.RotatePuzzleData();
			testPuzzleData.Difficulty = this.Difficulty;
			testPuzzleData.PuzzleSkin = this.PuzzleSkin;
			testPuzzleData.NumberOfSymbols = this.SymbolsUsed;
			testPuzzleData.NumberOfSymbolsHidden = this.DialSymbolsHidden;
			testPuzzleData.NumberOfSolutionsHidden = this.SolutionSymbolsHidden;

			testPuzzleData = FENVIBEX.MoM.RotatePuzzleManager.CreatePuzzleSolution(testPuzzleData);

			FENVIBEX.MoM.PuzzleViewController.StartRotatePuzzle(testPuzzleData, this.OnPuzzleClosed);
		}

		/// <summary>
		/// Close callback that ignores the completed flag, so closing the puzzle has no further
		/// effect here.
		/// </summary>
		private void OnPuzzleClosed(bool completed){}

	}
}
