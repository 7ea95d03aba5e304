/*
 * Creates the row of guess sockets and keeps them in a list. It fills the first empty socket when
 * a pool piece is clicked, and it reads all socket values into a guess for the puzzle manager.
 * SetUpSockets must run before the other methods, since they read the list it creates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
	public class CodePuzzleGuessSocketManager : MonoBehaviour {

		public GameObject GuessSocketPrefab;
		public UIGrid 	  GuessSocketGrid;

		List<CodePuzzleGuessSocket> _sockets;
		public CodePuzzleCodePieceManager CodePieceManager;
		public CodePuzzleManager CodePuzzleManager;

		public void SetUpSockets(int numOfSymbols)
		{
			_sockets = new List<CodePuzzleGuessSocket>();

			for(int i = 0; i < numOfSymbols; i++)
			{
				GameObject newGuessSocketObj = NGUITools.AddChild(GuessSocketGrid.gameObject, GuessSocketPrefab);

				CodePuzzleGuessSocket newSocket = newGuessSocketObj.GetComponent<CodePuzzleGuessSocket>();

				if(newSocket == null)
					return;

				_sockets.Add(newSocket);
			}

			GuessSocketGrid.Reposition();

		}

		public void CodePieceClicked(CodePuzzleCodePiece codePiece)
		{
			for(int i = 0; i < _sockets.Count; i++)
			{
				// Sockets are scanned in list order. If every socket is occupied, the click has no
				// effect.
				if(_sockets[i].IsOccupied)
				{
					continue;
				}

				CodePieceManager.CreateCodePieceOnSocket(_sockets[i], codePiece.CodePieceValue, codePiece.Skin);

				return;
			}
		}

		public void AttemptGuess()
		{
			List<int> guessedCombination = new List<int>();

			for(int i = 0; i < _sockets.Count; i++)
			{
				// A single empty socket cancels the whole submission and leaves every piece in
				// place.
				if(!_sockets[i].IsOccupied)
					return;

				guessedCombination.Add(_sockets[i].SocketValue);
			}

			// Sockets are emptied only after the full combination has been read, so the next guess
			// starts from blank sockets.
			foreach(CodePuzzleGuessSocket socket in _sockets)
			{
				socket.RemoveCodePiece();
			}

			CodePuzzleManager.SubmitGuess(guessedCombination);
		}
	}
}
