using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using FENVIBEX.MoM;

namespace FENVIBEX.MoM
{
    /// <summary>
    /// Runs the drag-and-drop tower puzzle. Pieces move between zones, and it is won when one zone
    /// holds every piece in strictly increasing order.
    /// </summary>
    public class TowerPuzzleManager : MonoBehaviour
    {

        public enum TowerPuzzleType
        {
            Height_4 = 0,
            Height_5 = 1,
            Height_6 = 2,
        }

        public class PuzzleTowerData : PuzzleDataBase
        {
            public override string ToString()
            {
                string output = "Tower Puzzle Data -  ";
                for(int x = 0; x < PuzzleLayout.Length; x++)
                {
                    output += "  Zone_" + (x+1) + ": ";
                    for(int y = 0; y < PuzzleLayout[x].Count; y++)
                    {
                        output += PuzzleLayout[x][y].ToString();
                        if(y != PuzzleLayout[x].Count - 1)
                        {
                            output += ", ";
                        }
                    }
                }
                return output;
            }

            public TowerPuzzleType PuzzleType;
            public PuzzleAbilityType AbilityType;

            public bool UseUniqueTexture = false;
            public Texture PuzzleImage;

            public List<int>[] PuzzleLayout;
        }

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

        public Texture BlockTexture;
        public Material PuzzleMatOpaque;
        public Material PuzzleMatTransparent;

        // The pieces the player can interact with
        public List<TowerPuzzlePiece> PuzzlePieces;

        private TowerPuzzleZone _curHoveredZone;
        private TowerPuzzleZone[] _zones;
        private int _curMoveCount = 0;

        // Keep track of the last moved piece, since Unity UI selection is so inconsistent
        private TowerPuzzlePiece _curSelectedPiece;
        private PuzzleTowerData _puzzleData;

        /// <summary>
        /// Returns true if the puzzle has been completed
        /// </summary>
        public bool IsComplete
        {
            get 
            {
                return _puzzleData != null ? _puzzleData.Completed : false;
            }
        }

        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                RegisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }

        public void SetUpTowerPuzzle(PuzzleTowerData saveData, TowerPuzzleZone[] zones)
        {
            _puzzleData = saveData;
            _zones = zones;

            // The shared block texture is used unless a unique image is both asked for and set.
            // This overwrites PuzzleImage in the save data.
            if (_puzzleData.PuzzleImage == null || !_puzzleData.UseUniqueTexture)
            {
                _puzzleData.PuzzleImage = BlockTexture;
            }
            // Both materials are shared assets, so they are retextured for every piece at once.
            PuzzleMatOpaque.mainTexture = _puzzleData.PuzzleImage;
            PuzzleMatTransparent.mainTexture = _puzzleData.PuzzleImage;
          
            for (int i = 0; i < _zones.Length; i++)
            {
                _zones[i].HoverPiece -= OnZoneHover;
                _zones[i].HoverPiece += OnZoneHover;
                // PuzzleLayout must have at least as many entries as there are zones.
                _zones[i].SetupZone(_puzzleData.PuzzleLayout[i], PuzzlePieces, _puzzleData.PuzzleType);
            }

            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].Initialize();
            }


            switch(_puzzleData.PuzzleType)
            {
                case TowerPuzzleType.Height_4:
                    if (PuzzlePieces.Count != 4)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 4 pieces - was given " + PuzzlePieces.Count);
                    }
                        break;
                    case TowerPuzzleType.Height_5:
                    if (PuzzlePieces.Count != 5)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 5 pieces - was given " + PuzzlePieces.Count);
                    }
                        break;
                    case TowerPuzzleType.Height_6:
                    if (PuzzlePieces.Count != 6)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 6 pieces - was given " + PuzzlePieces.Count);
                    }
                        break;
            }
        }

        private void SavePuzzle()
        {
            // The save always has exactly three zones, so _zones must have at least three entries.
            List<int>[] savedPieces = new List<int>[3];
            for (int i = 0; i < savedPieces.Length; i++)
            {
                savedPieces[i] = _zones[i].GetTowerPieces();
            }

            _puzzleData.PuzzleLayout = savedPieces;
        }

        private void OnLetGoPiece(TowerPuzzlePiece puzzlePiece)
        {
            // Only run puzzle movement code if the selected zone is different than our current zone
            if (_curHoveredZone != null && _curHoveredZone != puzzlePiece.CurZone)
            {
                puzzlePiece.CurZone.RemoveTopPiece(puzzlePiece);
                _curHoveredZone.AddTopPiece(puzzlePiece);

                _curHoveredZone.SetUpPiece(puzzlePiece);

                _curMoveCount++;
                _puzzleData.TotalMoves++;
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);
                // The layout is saved before the win check, so a completed puzzle is stored with
                // its winning layout.
                SavePuzzle();

                CheckForWin();
            }


            // This uses _curSelectedPiece and not the argument, so a release needs a preceding
            // click that set it.
            _curSelectedPiece.PuzzlePieceCollider.enabled = true;
            _curSelectedPiece.TileMesh.material = PuzzleMatOpaque;
            puzzlePiece.TweenToRestPosition();
            
            _curSelectedPiece = null;
            _curHoveredZone = null;

            // Every collider disabled on click is turned back on here, so zones can take raycasts
            // during a drag and pieces can take clicks afterwards.
            for (int i = 0; i < PuzzlePieces.Count; i++ )
            {
               PuzzlePieces[i].PuzzlePieceCollider.enabled = true;
            }
        }

        /// <summary>
        /// Callback from puzzle cell, called when the player hovers over the Puzzle Zone while dragging a piece.
        /// Simply highlights the cell.
        /// </summary>
        /// <param name="puzzleZone">Puzzle zone.</param>
        private void OnZoneHover(TowerPuzzleZone puzzleZone)
        {
            if (puzzleZone == null)
            {
                _curHoveredZone = null;
                return;
            }

            if (_curSelectedPiece == null)
            {
                return;
            }

            // Hovering the zone the piece came from, or one whose top piece is smaller, clears the
            // target, so releasing there is not counted as a move.
            if (puzzleZone == _curSelectedPiece.CurZone || !puzzleZone.isValidZone(_curSelectedPiece))
            {
                _curHoveredZone = null;
                return;
            }

            _curHoveredZone = puzzleZone;
            puzzleZone.SetHighlight(true);
        }

        /// <summary>
        /// Callback from puzzle piece, called when the player chooses to select a piece.
        /// </summary>
        /// <param name="puzzlePiece">Puzzle piece.</param>
        private void OnClickedPiece(TowerPuzzlePiece puzzlePiece)
        {
            FENVIBEX.Common.AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            _curSelectedPiece.PuzzlePieceCollider.enabled = false;
			_curSelectedPiece.TileMesh.material = PuzzleMatTransparent;
            _curHoveredZone = null;
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                // All piece colliders are disabled while dragging so the pointer reaches the zones
                // underneath.
                PuzzlePieces[i].PuzzlePieceCollider.enabled = false;
            }
        }

        /// <summary>
        /// Checks if the player has completed the puzzle or not.
        /// </summary>
        private void CheckForWin()
        {
            // Loop through each zone, and see if it has a winning combination.
            for(int i = 0; i < _zones.Length; i++)
            {
                // Zones won't be given wins unless they hold every piece.
                if(_zones[i].GetTowerPieces().Count != PuzzlePieces.Count)
                {
                    continue;
                }

                // The order has to be strictly increasing from index 0. Duplicates or any drop in
                // value fail the check.
                List<int> zonePieces = _zones[i].GetTowerPieces();
                int prevVal = -1;
                bool won = true;
                for(int j = 0; j < zonePieces.Count; j++)
                {
                    if(zonePieces[j] > prevVal)
                    {
                        prevVal = zonePieces[j];
                    }
                    else
                    {
                        won = false;
                        break;
                    }
                }
                // No break follows, so if more than one zone qualified, the completion coroutine
                // would start more than once.
                if(won)
                {
                    _puzzleData.Completed = true;
                    StartCoroutine(OnPuzzleCompleted());
                }
            }
        }

        private IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds(0.5f);
		
            yield return new WaitForSeconds(0.5f);

            // Raised with no null check after a one-second delay in total.
            PuzzleCompleted();
        }

        private void RegisterPuzzlePieceEvents(TowerPuzzlePiece toRegister)
        {
            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.LetGoPiece += OnLetGoPiece;
        }

        private void UnregisterPuzzlePieceEvents(TowerPuzzlePiece toUnregister)
        {
            toUnregister.LetGoPiece -= OnLetGoPiece;
            toUnregister.ClickedPiece -= OnClickedPiece;
        }
    }
}
