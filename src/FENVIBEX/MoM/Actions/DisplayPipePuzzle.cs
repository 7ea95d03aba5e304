/*
 * Builds and shows a pipe puzzle as a PlayMaker action and keeps its state in _data, so progress
 * carries across entries. InitializeData reuses existing data first, then a saved puzzle from
 * MoM_PuzzleManager. Only when neither exists does it draw a random puzzle within the difficulty
 * range and register this action. StartPuzzle hands the data to the puzzle view with
 * OnPuzzleClosed as the callback, and unregistering clears the data so the next entry builds a
 * fresh puzzle.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayPipePuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public int DifficultyMin;
		
		[RequiredField]
		public int DifficultyMax;
		
		[RequiredField]
		public PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin PuzzleSkin;
		
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		
		//Saved Puzzle Data
		private PipePuzzleManager.PuzzlePipeData _data;
		
		/// <summary>
		/// These progress properties report 0, false and null while no puzzle data exists.
		/// </summary>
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
		
		public PipePuzzleManager.PuzzlePipeData.PipeTileData[] CurrentLayout
		{
			get
			{
				return _data != null ? _data.PuzzleLayout : null;
			}
		}
		
		/// <summary>
		/// Rebuilds _data from a save, taking ability type and skin from this action and copying
		/// the saved layout into a new array. A null save or a null layout leaves _data unchanged.
		/// </summary>
		public void InitializeData(SavedPuzzlePipe savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}
			
			if(savedPuzzle.CurrentLayout == null)
			{
				return;
			}
			
			_data = new PipePuzzleManager.PuzzlePipeData ();
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;
			_data.PuzzleLayout = new PipePuzzleManager.PuzzlePipeData.PipeTileData[savedPuzzle.CurrentLayout.Length];
			savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
			_data.Start_Left = savedPuzzle.Start_Left;
			_data.Exit_Right = savedPuzzle.Exit_Right;
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}
		
		protected override void InitializeData()
		{
			if(_data != null)
				return;
			
			SavedPuzzlePipe data = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzlePipe;
			
			if(data != null)
			{
				InitializeData(data);
			}
			else
			{
				_data = new PipePuzzleManager.PuzzlePipeData ();
				_data.AbilityType = this.AbilityType;
				_data.PuzzleSkin = this.PuzzleSkin;
			
				PipePuzzleModel randomPuzzle = MoMDBManager.DB.GetRandomPipePuzzle(this.DifficultyMin, this.DifficultyMax);
			
				// When no puzzle matches, the action closes as not solved, nothing is registered
				// and no data is kept, so no puzzle opens and the next entry draws again.
				if(randomPuzzle == null)
				{
					//No puzzle with the right parameters could be found ><
					_data = null;
					OnPuzzleClosed(false);
					return;
				}
			
				_data.PuzzleLayout = new PipePuzzleManager.PuzzlePipeData.PipeTileData[randomPuzzle.Layout.Length];
				randomPuzzle.Layout.CopyTo(_data.PuzzleLayout, 0);
				_data.Start_Left = randomPuzzle.Start_Left;
				_data.Exit_Right = randomPuzzle.Exit_Right;
				_data.TotalMoves = 0;
				_data.Completed = false;
				
				MoM_PuzzleManager.RegisterPuzzle(this);
			}
		}
		
		/// <summary>
		/// Returns without opening a view when initialization left no data. Multi-touch is turned
		/// off before the view starts.
		/// </summary>
		protected override void StartPuzzle()
		{
			if(_data == null)
				return;

			Input.multiTouchEnabled = false;
			PuzzleViewController.StartPipePuzzle (_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle ()
		{
			_data = null;
		}
	}
}
