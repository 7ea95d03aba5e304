/*
 * Lock puzzle action that restores a saved layout, or else draws a random lock model between
 * DifficultyMin and DifficultyMax from MoMDBManager.DB and registers the new puzzle with
 * MoM_PuzzleManager. It then opens the lock puzzle view. The properties report moves, completion
 * and the current piece layout, returning 0, false or null when there is no data.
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
	public class DisplayLockPuzzle : DisplayPuzzleBase
	{
		[RequiredField]
		public int DifficultyMin;
		[RequiredField]
		public int DifficultyMax;
		[RequiredField]
		public LockPuzzleManager.LockPuzzleData.LockPuzzleSkin PuzzleSkin;
		[RequiredField]
		public PuzzleAbilityType AbilityType;
		
		private LockPuzzleManager.LockPuzzleData _data = null;

		public int TotalMoves 	{ get { return _data != null ? _data.TotalMoves : 0; } }
		public bool Completed	{ get { return _data != null ? _data.Completed : false; } }
		/// <summary>
		/// WARNING - NEVER MODIFY THESE VALUES DIRECTLY OR YOU WILL BE LYNCHED BY AN ANGRY MOB
		/// </summary>
		public LockPuzzlePiece.PuzzlePieceData[] CurrentLayout { get { return _data != null ? _data.PuzzlePieces : null; } }
		
		/// <summary>
		/// Restores a saved layout; if the entry or its layout is null, _data is left unchanged.
		/// </summary>
		public void InitializeData(SavedPuzzleLock savedPuzzle)
		{
			if(savedPuzzle == null)
			{
				return;
			}

			if(savedPuzzle.CurrentLayout == null)
			{
				return;
			}

			_data = new LockPuzzleManager.LockPuzzleData();
			_data.AbilityType = this.AbilityType;
			_data.PuzzleSkin = this.PuzzleSkin;

			// Assign the deserialized data
			_data.PuzzlePieces = new LockPuzzlePiece.PuzzlePieceData[savedPuzzle.CurrentLayout.Length];
			savedPuzzle.CurrentLayout.CopyTo(_data.PuzzlePieces, 0);
			_data.TotalMoves = savedPuzzle.TotalMoves;
			_data.Completed = savedPuzzle.Completed;
		}

		protected override void InitializeData()
		{
			if(_data == null)
			{
				var lookup = MoM_PuzzleManager.GetSavedPuzzle(this);
				if(lookup is SavedPuzzleLock)
				{
					// A saved entry without a layout leaves _data null here, and StartPuzzle then
					// opens nothing.
					InitializeData(lookup as SavedPuzzleLock);
				}
				else
				{
					_data = new LockPuzzleManager.LockPuzzleData();
					_data.AbilityType = this.AbilityType;
					_data.PuzzleSkin = this.PuzzleSkin;

					// If no lock model can be drawn, the puzzle is reported failed at once, nothing
					// is registered and no data is kept, so no puzzle opens.
					LockPuzzleModel curModel = MoMDBManager.DB.GetRandomLockPuzzle(this.DifficultyMin, this.DifficultyMax);

					if(curModel == null)
					{
						_data = null;
						this.OnPuzzleClosed(false);
					}
					else
					{
						// Pieces are copied into a new array rather than shared with the model,
						// and the model's name is kept as ReferenceID.
						_data.PuzzlePieces = new LockPuzzlePiece.PuzzlePieceData[curModel.PuzzlePieces.Length];
						curModel.PuzzlePieces.CopyTo(_data.PuzzlePieces, 0);
						_data.ReferenceID = curModel.name;
						_data.TotalMoves = 0;
						_data.Completed = false;

						MoM_PuzzleManager.RegisterPuzzle(this);
					}
				}
			}
		}

		protected override void StartPuzzle()
		{
			// Null data, from a failed draw or an unusable save, leaves the view closed.
			if(_data == null)
				return;

			Input.multiTouchEnabled = false;
			PuzzleViewController.StartLockPuzzle( _data, OnPuzzleClosed );
		}

		/// <summary>
		/// Clearing the data makes the next entry look up or draw a new lock.
		/// </summary>
		protected override void OnUnregisterPuzzle()
		{
			_data = null;
		}
	}
}
