/*
 * Generates and shows a rotate puzzle, keeping its state in _data. InitializeData keeps existing
 * data, otherwise restores a saved rotate puzzle from MoM_PuzzleManager. Otherwise it fills in the
 * symbol counts, hidden counts and difficulty and uses whatever
 * RotatePuzzleManager.CreatePuzzleSolution returns. This fresh path makes no database draw and
 * never calls RegisterPuzzle. StartPuzzle disables multi-touch and opens the view with
 * OnPuzzleClosed, and unregistering drops the data.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayRotatePuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin PuzzleSkin;
		
		[RequiredField]
		[Tooltip("3 - 12")]
		public int Difficulty;
		
		[RequiredField]
		[Tooltip("3 - 6")]
		public int SymbolsUsed;
		
		[RequiredField]
		[Tooltip("0 - 18")]
		public int DialSymbolsHidden;
		
		[RequiredField]
		[Tooltip("0 - 6")]
		public int SolutionSymbolsHidden;
		
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		
		//Saved Puzzle Data
		private RotatePuzzleManager.RotatePuzzleData _data;
		
		public int TotalMoves
		{
			get
			{
				return _data != null ? _data.TotalMoves : 0;
			}
		}
		
		public bool Completed
		{
			get
			{
				return _data != null ? _data.Completed : false;
			}
		}
		
		public RotatePuzzleManager.RotatePuzzleData.RotateDialData[] CurrentLayout
		{
			get
			{
				return _data != null ? _data.PuzzleLayout : null;
			}
		}
		
		/// <summary>
		/// Restores state from a save into new data, copying the dial layout into a new array. A
		/// null save or a null layout leaves _data unchanged.
		/// </summary>
		public void InitializeData(SavedPuzzleRotate savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}
			
			if(savedPuzzle.CurrentLayout == null)
			{
				return;
			}
			
			_data = new RotatePuzzleManager.RotatePuzzleData ();
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;
			_data.PuzzleLayout = new RotatePuzzleManager.RotatePuzzleData.RotateDialData[savedPuzzle.CurrentLayout.Length];
			savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}
		
		protected override void InitializeData()
		{
			if(_data != null)
				return;
			
			SavedPuzzleRotate data = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleRotate;
			
			if(data != null)
			{
				InitializeData(data);
			}
			else
			{
				_data = new RotatePuzzleManager.RotatePuzzleData ();
				_data.AbilityType = this.AbilityType;
				_data.PuzzleSkin = this.PuzzleSkin;
				_data.NumberOfSymbols = this.SymbolsUsed;
				_data.NumberOfSymbolsHidden = this.DialSymbolsHidden;
				_data.NumberOfSolutionsHidden = this.SolutionSymbolsHidden;
				_data.Difficulty = this.Difficulty;
				
				// The returned object replaces _data, so the fields set above serve only as input
				// to the generator.
				_data = RotatePuzzleManager.CreatePuzzleSolution(_data);
			}
		}
		
		protected override void StartPuzzle()
		{
			Input.multiTouchEnabled = false;
			PuzzleViewController.StartRotatePuzzle (_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle ()
		{
			_data = null;
		}
	}
}
