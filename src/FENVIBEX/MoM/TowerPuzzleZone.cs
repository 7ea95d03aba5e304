using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// One column of the puzzle. The last node of _myPieces is the top piece, and it is the only
	/// selectable one.
	/// </summary>
	public class TowerPuzzleZone : MonoBehaviour
	{
		public delegate void HoverPieceDelegate( TowerPuzzleZone zoneHovered );
		public event HoverPieceDelegate HoverPiece;

		public Transform BottomPieceLocation;
		public UISprite SpriteHighlight;

		/// <summary>
		/// The linked list of towers in this Zone
		/// </summary>
		private LinkedList<TowerPuzzlePiece> _myPieces;
		private TowerPuzzleManager.TowerPuzzleType _puzzleType;

		/// <summary>
		/// Set up the zone list of a given tower puzzle
		/// </summary>
		/// <param name="pieceList">Interal ID list of pieces in a tower</param>
		/// <param name="allPieces">All tower pieces</param>
		/// <param name="puzzleType">The tower height type of the puzzle</param>
		public void SetupZone(List<int> pieceList, List<TowerPuzzlePiece> allPieces, TowerPuzzleManager.TowerPuzzleType puzzleType)
		{
			if (pieceList == null || allPieces == null)
				return;

			_puzzleType = puzzleType;
			
			// Zone linked list is true order
			_myPieces = new LinkedList<TowerPuzzlePiece>();
			// The input list is copied before reversal, so the caller's list is left unchanged.
			var pieceArray = new int[pieceList.Count];
			pieceList.CopyTo(pieceArray);

			// List is True order so reverse it to build the linked list
			pieceArray = pieceArray.Reverse().ToArray();

			for (int i = 0;i < pieceArray.Length;++i)
			{
				// Each entry in pieceList indexes allPieces, so every id must be below
				// allPieces.Count.
				_myPieces.AddLast(allPieces[pieceArray[i]]);
				SetUpPiece(allPieces[pieceArray[i]]);
			}

			// Mark first piece selectable
			if (_myPieces.Last != null)
			{
				_myPieces.Last.Value.IsSelectable = true;
			}
			SpriteHighlight.gameObject.SetActive(false);
		}

		/// <summary>
		/// Sets up a single tower piece of a given zone.
		/// </summary>
		/// <param name="puzzlePiece">Piece.</param>
		public void SetUpPiece(TowerPuzzlePiece puzzlePiece)
		{
			// Calculate the desired tower location of a given piece
			float spanHeight = 0;
			
			// The spacing per piece shrinks as the tower grows, so a full tower keeps about the
			// same total height: 4 x 96 = 384, 5 x 77 = 385, 6 x 66 = 396.
			switch(_puzzleType)
			{
			case TowerPuzzleManager.TowerPuzzleType.Height_4:
				spanHeight = 96;
				break;
			case TowerPuzzleManager.TowerPuzzleType.Height_5:
				spanHeight = 77;
				break;
			case TowerPuzzleManager.TowerPuzzleType.Height_6:
				spanHeight = 66;
				break;
			}
			
			Vector3 newLocation = BottomPieceLocation.localPosition;
			newLocation.y += spanHeight / 2f;
			// Call this after the piece is in _myPieces. For example, with Height_4 and the third
			// piece: 48 + 96 x 2 = 240 above the bottom.
			newLocation.y += spanHeight * (_myPieces.Count - 1);
			
			// Set up this piece's values
			puzzlePiece.transform.SetParent(transform);
			puzzlePiece.RestPosition = newLocation;
			puzzlePiece.CurZone = this;
		}

		public void AddTopPiece(TowerPuzzlePiece puzzlePiece)
		{
			// The new top piece is not made selectable here; IsSelectable is left as the piece
			// already had it.
			if (puzzlePiece == null)
				return;
			
			//Mark previous piece not selectable, new piece selectable
			if (_myPieces.Last != null)
			{
				_myPieces.Last.Value.IsSelectable = false;
			}
			
			_myPieces.AddLast(puzzlePiece);
			SetUpPiece(puzzlePiece);		// Let zone figure out piece rest location
		}

		public void RemoveTopPiece(TowerPuzzlePiece puzzlePiece)
		{
			if (puzzlePiece == null)
				return;

			// Make sure it is the Top Piece
			if (puzzlePiece != _myPieces.Last.Value)
				return;

			_myPieces.RemoveLast();

			// Now if we have a top piece, mark it as selectable
			if (_myPieces.Last != null)
			{
				_myPieces.Last.Value.IsSelectable = true;
			}
		}

		//Compare the zone value to the piece number.
		//If the piece number is lower, return true, else return false.
		public bool isValidZone(TowerPuzzlePiece heldPiece)
		{
			if (heldPiece.TowerPieceNum < CheckTopPiece())
			{
				return true;
			}
			return false;
		}

		public List<int> GetTowerPieces()
		{
			// Construct it in reverse order so the list is back to bottom to top in True Order
			int[] retArray = new int[_myPieces.Count];

			for (int i = 0; i < _myPieces.Count; ++i)
			{
				// ElementAt walks the linked list each time, so building this list is quadratic in
				// the tower height. That is fine for six pieces.
				retArray[i] = _myPieces.ElementAt(i).TowerPieceNum;
			}
			// Do a Linq Reverse, so it is now back to true order
			return retArray.Reverse().ToList();
		}
		
		/// <summary>
		/// Checks the top piece value of stack.
		/// Returns the piece value, or >9 if there is no top piece.
		/// </summary>
		/// <returns>Value of top piece in stack.</returns>
		public int CheckTopPiece()
		{
			// Set Default to 10, meaning empty stack
			int retPieceNumber = 10;
			
			// If there is a top piece, retrieve its TowerPieceNum
			if (_myPieces.Last != null)
			{
				retPieceNumber = _myPieces.Last.Value.TowerPieceNum;
			}
			
			return retPieceNumber;
		}

		/// <summary>
		/// Sets whether or not the highlight sprite is visible
		/// </summary>
		/// <param name="isVisible">If set to <c>true</c> is visible.</param>
		public void SetHighlight(bool isVisible)
		{
			SpriteHighlight.gameObject.SetActive(isVisible);
		}
		
		/// <summary>
		/// Trigger when an object hovers over this zone
		/// </summary>
		/// <param name="obj">GameObject it is hovering.</param>
		protected void OnDragOver(GameObject obj)
		{
			// HoverPiece is invoked without a null check, so a listener must be subscribed before
			// anything is dragged.
			HoverPiece(this);
		}

		/// <summary>
		/// Trigger when nothing is dragged over this zone.
		/// </summary>
		/// <param name="obj">The GameObject something is dragged over.</param>
		protected virtual void OnDragOut(GameObject obj)
		{
			// When a drag leaves this zone and goes straight onto another one, the new zone is
			// reported instead of null.
			TowerPuzzleZone curZone = UICamera.hoveredObject != null ? UICamera.hoveredObject.GetComponent<TowerPuzzleZone>() : null;

			if (curZone == null)
			{
				HoverPiece(null);
			}
			else
			{
				HoverPiece(curZone);
			}

			SetHighlight(false);
		}
	}
}
