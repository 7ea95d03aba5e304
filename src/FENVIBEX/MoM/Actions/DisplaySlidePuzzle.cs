/*
 * Builds and shows a sliding picture puzzle from the configured image, size and difficulty range,
 * keeping its progress in _data. InitializeData keeps data that is already present, otherwise
 * restores a saved slide puzzle. Otherwise it draws a random layout of the chosen size from the
 * database and registers this action with MoM_PuzzleManager. StartPuzzle opens the picture puzzle
 * view with OnPuzzleClosed, and unregistering clears _data so a later entry starts over.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplaySlidePuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public PicturePuzzleManager.PicturePuzzleType Size;
		
		[RequiredField]
		public int DifficultyMin;
		
		[RequiredField]
		public int DifficultyMax;
		
		[RequiredField]
		public Texture Image;
		
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		
		//Saved Puzzle Data
		private PicturePuzzleManager.PuzzleSlideData _data;
		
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
		
		public int[] CurrentLayout
		{
			get
			{
				return _data != null ? _data.PuzzleLayout : null;
			}
		}
		
		/// <summary>
		/// A missing image is reported before the base checks run, because the image is passed
		/// straight into the puzzle data on both the restore path and the fresh path.
		/// </summary>
		public override string ErrorCheck ()
		{
			if(Image == null)
			{
				return "Puzzle image is null";
			}
			
			return base.ErrorCheck ();
		}
		
		/// <summary>
		/// Restores from a save using this action's size, ability type and image rather than saved
		/// ones, and copies the saved layout into a new array. A null save or a null layout leaves
		/// _data unchanged.
		/// </summary>
		public void InitializeData(SavedPuzzleSlide savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}
			
			if(savedPuzzle.CurrentLayout == null)
			{
				return;
			}
			
			_data = new PicturePuzzleManager.PuzzleSlideData ();
			_data.PuzzleType = this.Size;
			_data.AbilityType = this.AbilityType;
			_data.PuzzleImage = this.Image;
			_data.PuzzleLayout = new int[savedPuzzle.CurrentLayout.Length];
			savedPuzzle.CurrentLayout.CopyTo (_data.PuzzleLayout, 0);
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}
		
		protected override void InitializeData()
		{
			if(_data != null)
				return;
			
			SavedPuzzleSlide data = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedPuzzleSlide;
			
			if(data != null)
			{
				InitializeData(data);
			}
			else
			{
				_data = new PicturePuzzleManager.PuzzleSlideData ();
				_data.PuzzleType = this.Size;
				_data.AbilityType = this.AbilityType;
				_data.PuzzleImage = this.Image;
				
				SlidePuzzleModel randomPuzzle = MoMDBManager.DB.GetRandomSlidePuzzle (this.Size, this.DifficultyMin, this.DifficultyMax);
				
				// When no puzzle matches, the action closes as not solved, nothing is registered
				// and no data is kept, so no puzzle opens and the next entry draws again.
				if(randomPuzzle == null)
				{
					//No puzzle with the right parameters could be found ><
					_data = null;
					OnPuzzleClosed(false);
					return;
				}
				
				_data.PuzzleLayout = new int[randomPuzzle.Layout.Length];
				randomPuzzle.Layout.CopyTo (_data.PuzzleLayout, 0);
				_data.TotalMoves = 0;
				_data.Completed = false;
				
				MoM_PuzzleManager.RegisterPuzzle(this);
			}
		}
		
		/// <summary>
		/// Returns without opening a view when no puzzle could be drawn or restored.
		/// </summary>
		protected override void StartPuzzle()
		{
			if(_data == null)
				return;

			Input.multiTouchEnabled = false;
			PuzzleViewController.StartPicturePuzzle (_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle ()
		{
			_data = null;
		}
	}
}
