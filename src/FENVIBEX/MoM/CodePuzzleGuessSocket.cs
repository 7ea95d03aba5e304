using UnityEngine;

namespace FENVIBEX.MoM
{
	public class CodePuzzleGuessSocket : MonoBehaviour {

		public CodePuzzleCodePiece SocketedPiece;

		public bool IsOccupied
		{
			get{ return SocketedPiece != null; }
		}

		public int SocketValue
		{
			get{ 
			
				if(IsOccupied) {
					return SocketedPiece.CodePieceValue;
				}

				Debug.Log("Checking SocketValue when Socket it empty.");

				// 99 lies outside any symbol value, so an empty socket can never equal a solution
				// entry.
				return 99; // Number outside range, should generate validation failure, since there is an empty socket
			}
		}

		public void RemoveCodePiece()
		{
			if(!IsOccupied)
				return;

			// The piece's GameObject is destroyed and the socket slot is cleared.
			Destroy(SocketedPiece.gameObject);
			
			SocketedPiece = null;
		}
	}

}
