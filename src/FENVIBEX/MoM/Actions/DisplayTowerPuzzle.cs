/*
 * Builds and shows a tower puzzle made of three zones of ints, optionally with a unique image, and
 * keeps progress in _data. InitializeData reuses existing data, otherwise restores a saved tower
 * puzzle. Otherwise it draws a random puzzle by size and difficulty range, fills the three zones
 * from its Zone_1 to Zone_3 lists and registers this action. StartPuzzle opens the tower view with
 * OnPuzzleClosed, and unregistering clears _data.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace FENVIBEX.MoM.Actions
{
	[ActionCategory("Mansions of Madness")]
	public class DisplayTowerPuzzle : DisplayPuzzleBase
	{
		public FsmBool UseUniqueImage;
		
		public Texture Image;
		
		public TowerPuzzleManager.TowerPuzzleType Size;
		
		public int DifficultyMin;
		
		public int DifficultyMax;
		
		public PuzzleAbilityType AbilityType;
		
		//Saved Puzzle Data
		private TowerPuzzleManager.PuzzleTowerData _data;
		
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
		
		public System.Collections.Generic.List<int>[] CurrentLayout
		{
			get
			{
				return _data != null ? _data.PuzzleLayout : null;
			}
		}
		
		/// <summary>
		/// The image is required only when UseUniqueImage is set; otherwise a null image passes
		/// this check.
		/// </summary>
		public override string ErrorCheck ()
		{
			if(UseUniqueImage.Value == true)
			{
				if(Image == null)
				{
					return "Puzzle image is null";
				}
			}

			return base.ErrorCheck ();
		}
		
		/// <summary>
		/// Restores from a save, taking size, ability type, image and the unique-image flag from
		/// this action's current settings. A null save or a null layout leaves _data unchanged.
		/// </summary>
		public void InitializeData(SavedTowerPuzzle savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}
			
			if(savedPuzzle.CurrentLayout == null)
			{
				return;
			}
			
			_data = new TowerPuzzleManager.PuzzleTowerData ();
			_data.PuzzleType = this.Size;
			_data.AbilityType = this.AbilityType;
			_data.UseUniqueTexture = this.UseUniqueImage.Value;
			_data.PuzzleImage = this.Image;
			// Three slots, one per zone, matching how a fresh puzzle fills Zone_1 to Zone_3.
			_data.PuzzleLayout = new System.Collections.Generic.List<int>[3];
			savedPuzzle.CurrentLayout.CopyTo(_data.PuzzleLayout, 0);
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}
		
		protected override void InitializeData()
		{
			if(_data != null)
				return;
			
			SavedTowerPuzzle data = MoM_PuzzleManager.GetSavedPuzzle(this) as SavedTowerPuzzle;
			
			if(data != null)
			{
				InitializeData(data);
			}
			else
			{
				_data = new TowerPuzzleManager.PuzzleTowerData ();
				_data.PuzzleType = this.Size;
				_data.AbilityType = this.AbilityType;
				_data.UseUniqueTexture = this.UseUniqueImage.Value;
				_data.PuzzleImage = this.Image;
				
				TowerPuzzleModel randomPuzzle = MoMDBManager.DB.GetRandomTowerPuzzle (this.Size, this.DifficultyMin, this.DifficultyMax);
				
				// When no puzzle matches, the action closes as not solved, nothing is registered
				// and no data is kept, so no puzzle opens and the next entry draws again.
				if(randomPuzzle == null)
				{
					//No puzzle with the right parameters could be found ><
					_data = null;
					OnPuzzleClosed(false);
					return;
				}
				
				_data.PuzzleLayout = new System.Collections.Generic.List<int>[3];
				_data.PuzzleLayout[0] = randomPuzzle.Zone_1;
				_data.PuzzleLayout[1] = randomPuzzle.Zone_2;
				_data.PuzzleLayout[2] = randomPuzzle.Zone_3;
				_data.TotalMoves = 0;
				_data.Completed = false;
				
				MoM_PuzzleManager.RegisterPuzzle(this);
			}
		}
		
		/// <summary>
		/// Nothing opens when no puzzle was found or restored. Multi-touch is turned off before the
		/// tower view starts.
		/// </summary>
		protected override void StartPuzzle()
		{
			if(_data == null)
				return;

			Input.multiTouchEnabled = false;
			PuzzleViewController.StartTowerPuzzle (_data, OnPuzzleClosed);
		}

		protected override void OnUnregisterPuzzle ()
		{
			_data = null;
		}
	}
}
