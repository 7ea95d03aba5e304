/*
 * Code puzzle action that builds or restores its puzzle data, then opens the code puzzle view
 * through DisplayPuzzleBase.OnEnter. The data comes from a saved entry when MoM_PuzzleManager has
 * a usable one. Otherwise the solution is parsed from PredeterminedSolution or drawn at random,
 * and the puzzle is registered. The read-only properties expose that state and fall back to 0,
 * false or null before any data exists. Completing the puzzle clears the data through
 * OnUnregisterPuzzle.
 */
namespace FENVIBEX.MoM.Actions
{
	using System;
	using System.Collections.Generic;

	using HutongGames.PlayMaker;

	using UnityEngine;

	using FENVIBEX.Common;
	using FENVIBEX.Common.UI;
	using FENVIBEX.MoM;

	[ActionCategory("Mansions of Madness")]
	public class DisplayCodePuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public int SolutionSize;
		[RequiredField]
		public int SymbolSize;
		[RequiredField]
		public CodePuzzleManager.CodePuzzleData.CodePuzzleSkin PuzzleSkin;
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		[HutongGames.PlayMaker.Tooltip("Optional predetermined solution to the puzzle")]
		[UIHint(UIHint.Variable)]
		public FsmString PredeterminedSolution;

		/// <summary>
		/// This is null until InitializeData runs and becomes null again after the puzzle is
		/// completed; every property reads through it.
		/// </summary>
		private CodePuzzleManager.CodePuzzleData _data = null;

		public int TotalMoves	{ get { return _data != null ? _data.TotalMoves : 0; } }
		public bool Completed	{ get { return _data != null ? _data.Completed : false; } }
		/// <summary>
		/// WARNING - NEVER MODIFY THESE VALUES DIRECTLY OR YOU WILL BE LYNCHED BY AN ANGRY MOB
		/// </summary>
		public List<int> Solution { get { return _data != null ? _data.PuzzleSolution : null; } }
		/// <summary>
		/// WARNING - NEVER MODIFY THESE VALUES DIRECTLY OR YOU WILL BE LYNCHED BY AN ANGRY MOB
		/// </summary>
		public List<CodePuzzleGuessAttempt.CodePuzzleGuessData> GuessHistory 
		{ 
			get { return _data != null ? _data.GuessHistory : null; } 
		}

		/// <summary>
		/// Restores a saved state. If the entry, its guess history or its solution is null, it
		/// returns and leaves _data as it was, so the caller falls back to a new solution.
		/// </summary>
		public void InitializeData(SavedPuzzleCode savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}

			if(savedPuzzle.GuessHistory == null)
			{
				return;
			}

			if(savedPuzzle.Solution == null)
			{
				return;
			}

			// Sizes, ability and skin come from this action's settings, while history, solution,
			// completion and moves come from the save.
			_data = new CodePuzzleManager.CodePuzzleData();
			_data.SolutionSize = this.SolutionSize;
			_data.SymbolSize = this.SymbolSize;
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;

			// Assign the deserialized data
			_data.GuessHistory = savedPuzzle.GuessHistory;
			_data.PuzzleSolution = savedPuzzle.Solution;
			_data.Completed = savedPuzzle.Completed;
			_data.TotalMoves = savedPuzzle.TotalMoves;
		}

		protected override void InitializeData()
		{
			if(_data == null)
			{
				_data = new CodePuzzleManager.CodePuzzleData();
				_data.SolutionSize = this.SolutionSize;
				_data.SymbolSize = this.SymbolSize;
				_data.AbilityType = this.AbilityType;
				_data.PuzzleSkin = this.PuzzleSkin;

				// A saved entry for this action takes priority. Only without one, or when it
				// holds no solution or history, is a new solution made (and registered, if new).
				var lookup = MoM_PuzzleManager.GetSavedPuzzle(this);
				if(lookup is SavedPuzzleCode)
				{
					InitializeData(lookup as SavedPuzzleCode);
				}
				// This is reached with a null solution when there was no saved entry or it was
				// rejected; history is then emptied and completion cleared.
				if(_data.PuzzleSolution == null)
				{
					_data.GuessHistory = new List<CodePuzzleGuessAttempt.CodePuzzleGuessData>();
					_data.Completed = false;

					List<int> puzzleSolution = null;
					if(this.PredeterminedSolution != null && !string.IsNullOrEmpty(this.PredeterminedSolution.Value))
					{
						puzzleSolution = ParseSolution(this.PredeterminedSolution.Value);
					}

					// No predetermined value means a random solution. The integer Random.Range
					// excludes its upper bound, so SolutionSize 4 and SymbolSize 6 give four
					// symbols, each from 0 to 5.
					if(puzzleSolution == null)
					{
						puzzleSolution = new List<int>(_data.SolutionSize);
						for(int i=0; i<_data.SolutionSize; i++)
						{
							puzzleSolution.Add(UnityEngine.Random.Range(0, _data.SymbolSize));
						}
					}
					_data.PuzzleSolution = puzzleSolution;

					MoM_PuzzleManager.RegisterPuzzle(this);
				}
			}
		}

		protected override void StartPuzzle()
		{
			// Multi-touch is turned off while the view is open; OnPuzzleClosed in the base class
			// turns it back on.
			Input.multiTouchEnabled = false;
			PuzzleViewController.StartCodePuzzle( _data, OnPuzzleClosed );
		}

		/// <summary>
		/// Dropping the data makes the next entry into this state look up or build a fresh puzzle.
		/// </summary>
		protected override void OnUnregisterPuzzle()
		{
			_data = null;
		}

		/// <summary>
		/// Reads each character as one digit, so "3021" gives 3, 0, 2, 1; a non-digit character
		/// makes int.Parse throw a FormatException.
		/// </summary>
		private static List<int> ParseSolution(string strSolution)
		{
			List<int> solution = null;

			if(!string.IsNullOrEmpty(strSolution))
			{
				solution = new List<int>(strSolution.Length);
				for(int i = 0; i < strSolution.Length; i++)
				{
					solution.Add(int.Parse(strSolution[i].ToString()));
				}
			}

			return solution;
		}
	}
}
