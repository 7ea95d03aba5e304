using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using FENVIBEX.Common;
using FENVIBEX.MoM.Actions;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Singleton that pairs each live puzzle action with the save record written out for it.
	/// Completed puzzles are skipped on load, so only unfinished ones come back after a restore.
	/// </summary>
	public class MoM_PuzzleManager : SingletonBehaviour<MoM_PuzzleManager>
	{
		/// <summary>
		/// In-progress puzzles, along with their Save Data
		/// </summary>
		private Dictionary<DisplayPuzzleBase, SavedPuzzle> _allInProgressPuzzles = null;

		protected override void Initialize()
		{
		}

		/// <summary>
		/// Registers a newly created Puzzle with the MoM_PuzzleManager
		/// </summary>
		/// <param name="puzzle">Puzzle.</param>
		public static void RegisterPuzzle(DisplayPuzzleBase puzzle)
		{
			if (puzzle == null)
			{
				return;
			}

			// Static entry points guard on initialization so a puzzle created before the singleton
			// exists is dropped with an error instead of being lost silently.
			if (!s_initialized)
			{
				DebugBehaviour.LogError("Manager not initialized yet");
				return;
			}

			MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;

			if (manager != null)
			{
				manager.ImplRegisterPuzzle(puzzle);
			}
		}

		/// <summary>
		/// Unregisters a puzzle with the MoM_PuzzleManager, e.g when the puzzle is opened and closed
		/// </summary>
		/// <param name="puzzle">Puzzle.</param>
		public static void UnregisterPuzzle(DisplayPuzzleBase puzzle)
		{
			if (puzzle == null)
			{
				return;
			}

			if (!s_initialized)
			{
				DebugBehaviour.LogError("Manager not initialized yet");
				return;
			}

			MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;

			if (manager != null)
			{
				manager.ImplUnregisterPuzzle(puzzle);
			}
		}

		/// <summary>
		///  Retrieves a puzzle if there is one
		/// </summary>
		/// <returns>The puzzle.</returns>
		/// <param name="puzzleAction">Puzzle action.</param>
		public static SavedPuzzle GetSavedPuzzle(DisplayPuzzleBase puzzleAction)
		{
			MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
			// Returns null both when there is no manager and when the puzzle was never registered,
			// so callers must treat null as "start fresh".
			return manager != null ? manager.ImplGetSavedPuzzle(puzzleAction) : null;
		}

		/// <summary>
		/// Saves all In-Progress Puzzles
		/// </summary>
		public static SavedPuzzle[] Save()
		{
			MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
			return manager != null ? manager.ImplSave() : null;
		}

		/// <summary>
		/// Loads the Provided Saved Puzzles
		/// </summary>
		/// <param name="savedPuzzleData">Saved puzzle data.</param>
		public static void Load(SavedPuzzle[] savedPuzzleData)
		{
			MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;

			if (manager != null)
			{
				manager.ImplLoad(savedPuzzleData);
			}
		}

		private SavedPuzzle ImplGetSavedPuzzle(DisplayPuzzleBase puzzleAction)
		{
			if (_allInProgressPuzzles == null)
			{
				return null;
			}

			// A missing key would throw from the indexer, so it is checked first and reported as
			// null.
			if (!_allInProgressPuzzles.ContainsKey(puzzleAction))
			{
				return null;
			}

			return _allInProgressPuzzles[puzzleAction];
		}

		private SavedPuzzle[] ImplSave()
		{
			if (_allInProgressPuzzles == null)
			{
				return null;
			}

			// Copies the live state of each puzzle into its save record before handing the records
			// out; the records are the same objects held in the dictionary, so they are filled in
			// place.
			foreach (KeyValuePair<DisplayPuzzleBase, SavedPuzzle> kvp in _allInProgressPuzzles)
			{
				// Save off SlidePuzzle Data
				if (kvp.Key is DisplaySlidePuzzle)
				{
					DisplaySlidePuzzle displayAction = kvp.Key as DisplaySlidePuzzle;
					// The record type was chosen at registration from the same puzzle type, so
					// this cast matches as long as registration and saving test types the same
					// way.
					SavedPuzzleSlide puzzleData = kvp.Value as SavedPuzzleSlide;

					puzzleData.TotalMoves = displayAction.TotalMoves;
					puzzleData.Completed = displayAction.Completed;
					puzzleData.CurrentLayout = displayAction.CurrentLayout;
				}
				// Save off LockPuzzle Data
				else if (kvp.Key is DisplayLockPuzzle)
				{
					DisplayLockPuzzle displayAction = kvp.Key as DisplayLockPuzzle;
					SavedPuzzleLock puzzleData = kvp.Value as SavedPuzzleLock;

					puzzleData.TotalMoves = displayAction.TotalMoves;
					puzzleData.Completed = displayAction.Completed;
					puzzleData.CurrentLayout = displayAction.CurrentLayout;
				}
				// Save off CodePuzzle Data
				else if (kvp.Key is DisplayCodePuzzle)
				{
					DisplayCodePuzzle displayAction = kvp.Key as DisplayCodePuzzle;
					SavedPuzzleCode puzzleData = kvp.Value as SavedPuzzleCode;

					puzzleData.TotalMoves = displayAction.TotalMoves;
					puzzleData.Completed = displayAction.Completed;
					puzzleData.Solution = displayAction.Solution;
					puzzleData.GuessHistory = displayAction.GuessHistory;
				}
				// Save off TowerPuzzle Data
				else if (kvp.Key is DisplayTowerPuzzle)
				{
					DisplayTowerPuzzle displayAction = kvp.Key as DisplayTowerPuzzle;
					SavedTowerPuzzle puzzleData = kvp.Value as SavedTowerPuzzle;

					puzzleData.TotalMoves = displayAction.TotalMoves;
					puzzleData.Completed = displayAction.Completed;
					puzzleData.CurrentLayout = displayAction.CurrentLayout;
				}
				else
				{
					// Plain puzzles land here too, so their records are still returned but with no
					// state copied into them.
					DebugBehaviour.LogError("Unknown puzzle type detected: " + kvp);
				}
			}

			// The array holds completed puzzles as well; filtering happens only on load.
			return _allInProgressPuzzles.Values.ToArray();
		}

		private void ImplLoad(SavedPuzzle[] savedPuzzleData)
		{
			if (savedPuzzleData == null)
			{
				return;
			}

			// Loading replaces the whole set, so any puzzles registered earlier are forgotten even
			// if the loaded array is empty.
			if (_allInProgressPuzzles != null)
			{
				_allInProgressPuzzles.Clear();
			}
			else
			{
				_allInProgressPuzzles = new Dictionary<DisplayPuzzleBase, SavedPuzzle>();
			}

			for (int i = 0; i < savedPuzzleData.Length; ++i)
			{
				if (savedPuzzleData[i] == null)
				{
					continue;
				}

				// Completed puzzles are not reloaded
				if (savedPuzzleData[i].Completed)
				{
					continue;
				}

				// Find GameObject attached to PuzzleAction
				GameObject go = GameObject.Find(savedPuzzleData[i].GameObjectName);
				if (go == null)
				{
					continue;
				}

				// Find correct FSM
				PlayMakerFSM[] fsmList = go.GetComponents<PlayMakerFSM>();
				if (fsmList == null || fsmList.Length == 0)
				{
					continue;
				}

				// Make sure we didn't save off invalid data
				if (savedPuzzleData[i].FSMIndex < 0 || savedPuzzleData[i].FSMIndex >= fsmList.Length)
				{
					continue;
				}

				// Get access to the FSM State that the PuzzleAction is in
				FsmState state = fsmList[savedPuzzleData[i].FSMIndex].Fsm.GetState(savedPuzzleData[i].StateName);
				if (state == null)
				{
					continue;
				}

				// Find the correct DisplayPuzzleAction amongst all DisplayPuzzleActions
				DisplayPuzzleBase puzzle = state.Actions.FirstOrDefault(action => action.Enabled && 
															 (action is DisplaySlidePuzzle ||
															  action is DisplayLockPuzzle || 
															  action is DisplayCodePuzzle ||
															  action is DisplayTowerPuzzle)) as DisplayPuzzleBase;

				if (puzzle != null)
				{
					// Reload the Save Data onto the Puzzle Data Object
					if (puzzle is DisplaySlidePuzzle)
					{
						(puzzle as DisplaySlidePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleSlide);
					}
					else if (puzzle is DisplayLockPuzzle)
					{
						(puzzle as DisplayLockPuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleLock);
					}
					else if (puzzle is DisplayCodePuzzle)
					{
						(puzzle as DisplayCodePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleCode);
					}
					else if (puzzle is DisplayTowerPuzzle)
					{
						(puzzle as DisplayTowerPuzzle).InitializeData(savedPuzzleData[i] as SavedTowerPuzzle);
					}

					// Add would throw if two records resolve to the same action, so each state may
					// hold only one saved puzzle.
					_allInProgressPuzzles.Add(puzzle, savedPuzzleData[i]);
				}
			}
		}

		private void ImplRegisterPuzzle(DisplayPuzzleBase puzzle)
		{
			if (puzzle == null)
			{
				return;
			}

			if (_allInProgressPuzzles == null)
			{
				_allInProgressPuzzles = new Dictionary<DisplayPuzzleBase, SavedPuzzle>();
			}

			// Registering the same puzzle again keeps the existing record and its progress.
			if (_allInProgressPuzzles.ContainsKey(puzzle))
			{
				return;
			}

			// Construct proper SavedPuzzle type
			SavedPuzzle savedPuzzle = null;
			if (puzzle is DisplaySlidePuzzle)
			{
				savedPuzzle = new SavedPuzzleSlide();
			}
			else if (puzzle is DisplayLockPuzzle)
			{
				savedPuzzle = new SavedPuzzleLock();
			}
			else if (puzzle is DisplayCodePuzzle)
			{
				savedPuzzle = new SavedPuzzleCode();
			}
            else if (puzzle is DisplayTowerPuzzle)
            {
                savedPuzzle = new SavedTowerPuzzle();
            }
			else
			{
				savedPuzzle = new SavedPuzzle();
			}

			// Name and state name are the keys ImplLoad uses to find this puzzle again.
			savedPuzzle.GameObjectName = puzzle.Owner.GetFullName();
			savedPuzzle.StateName = puzzle.State.Name;

			// Get access to FsmSerializer
			FsmSerializer fsmSerializer = puzzle.Owner.GetComponent<FsmSerializer>();
			// Without an FsmSerializer, FSMIndex keeps its default of 0, so loading will look at
			// the first FSM on the object.
			if (fsmSerializer != null)
			{
				savedPuzzle.FSMIndex = fsmSerializer.IndexOfFSM(puzzle.Fsm.Owner as PlayMakerFSM);
				if (savedPuzzle.FSMIndex < 0)
				{
					DebugBehaviour.LogErrorFormat("Invalid index found for DisplayPuzzleBase: " + 
												  "GameObject: {0}, State: {1}",
												  savedPuzzle.GameObjectName, savedPuzzle.StateName);
				}
			}

			_allInProgressPuzzles.Add(puzzle, savedPuzzle);
		}

		private void ImplUnregisterPuzzle(DisplayPuzzleBase puzzle)
		{
			if (puzzle == null)
			{
				return;
			}

			if (_allInProgressPuzzles == null)
			{
				return;
			}

			// Removing drops the record too, so an unregistered puzzle's progress is not included
			// in the next save.
			_allInProgressPuzzles.Remove(puzzle);
		}
	}

	[Serializable]
	public class SavedPuzzleSlide : SavedPuzzle
	{
		public int[] CurrentLayout;
	}

    [Serializable]
    public class SavedTowerPuzzle : SavedPuzzle
    {
        public List<int>[] CurrentLayout;
    }

	[Serializable]
	public class SavedPuzzleLock : SavedPuzzle
	{
		public LockPuzzlePiece.PuzzlePieceData[] CurrentLayout;
	}

	[Serializable]
	public class SavedPuzzleCode : SavedPuzzle
	{
		public List<CodePuzzleGuessAttempt.CodePuzzleGuessData> GuessHistory;
		public List<int> Solution;
	}

	[Serializable]
	public class SavedPuzzlePipe : SavedPuzzle
	{
		public PipePuzzleManager.PuzzlePipeData.PipeTileData[] CurrentLayout;
		public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Start_Left;
		public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Exit_Right;
	}

	[Serializable]
	public class SavedPuzzleRotate : SavedPuzzle
	{
		public RotatePuzzleManager.RotatePuzzleData.RotateDialData[] CurrentLayout;
	}
	
	/// <summary>
	/// Base class for puzzle saving
	/// </summary>
	[Serializable]
	public class SavedPuzzle
	{
		/// <summary>
		/// The name of the GameObject that PuzzleAction is attached to
		/// </summary>
		public string GameObjectName;

		/// <summary>
		/// The index of the correct FSM on the GameObject
		/// </summary>
		public int FSMIndex;

		/// <summary>
		/// The current state of the FSM that the PuzzleAction is placed on
		/// </summary>
		public string StateName;

		/// <summary>
		/// The number of times each player has attempted to solve the PuzzleAction
		/// </summary>
		public int TotalMoves;

		/// <summary>
		/// Whether or not the PuzzleAction has been completed
		/// </summary>
		public bool Completed;
	}
}
