/*
 * Builds the pool of code pieces, wires each piece's events to itself, and turns clicks and
 * drag-and-drop into socket changes. A pool click is passed to the socket manager, which fills the
 * first free socket. A drop creates a fresh copy of the dragged piece on the target socket and
 * then removes the source piece if it sat in another socket. While a drag runs, Update moves the
 * single DragDropVisual sprite along the pointer ray each frame, and the dragged piece itself
 * stays where it is. Pieces change sockets only by being copied and destroyed, never by being
 * reparented.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class CodePuzzleCodePieceManager : MonoBehaviour
	{
		public GameObject		CodePiecePrefab;

		public UIGrid			CodePieceGrid;

		public CodePuzzleGuessSocketManager SocketManager;

		public UnityEngine.Camera			PuzzleCam;

		public UISprite			DragDropVisual;

		bool _isDragging 	= false;

		public Transform		UIRootInstance;

		void Start()
		{
			// Looks up the scene object named "UI Root" once at start. Its scale sets how far
			// along the ray Update places the drag visual.
			var uiRoot = GameObject.Find("UI Root").transform;
			if(uiRoot != null) {
				UIRootInstance = uiRoot;
			}
		}

		void Update()
		{
			if(_isDragging) {
				var mousePos = Input.mousePosition;
				var ray = PuzzleCam.ScreenPointToRay(mousePos);
				// The visual sits on the camera ray at the UI root's x scale times 1403. For
				// example, a root scale of 0.002 puts it about 2.8 units from the ray origin.
				DragDropVisual.transform.position = ray.origin + ray.direction.normalized * (UIRootInstance.transform.localScale.x * 1403f);
			}
		}

		public void SetUpCodePieces(int numOfSymbols, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			for(int i = 0; i < numOfSymbols; i++)
			{
				GameObject newCodePieceObj = NGUITools.AddChild(CodePieceGrid.gameObject, CodePiecePrefab);

				CodePuzzleCodePiece newCodePiece = newCodePieceObj.GetComponent<CodePuzzleCodePiece>();

				// A prefab without a piece component ends the method early, so the grid is not
				// repositioned.
				if(newCodePiece == null)
					return;

				// Values run from 0 to numOfSymbols - 1, one pool piece per value.
				newCodePiece.Initialize(i, skin);

				newCodePiece.PuzzleCam = PuzzleCam;

				RegisterCodePiece(newCodePiece);
			}

			CodePieceGrid.Reposition();
		}

		public void CreateCodePieceOnSocket(CodePuzzleGuessSocket guessSocket, int pieceValue, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			// Any piece already in the target socket is destroyed first, so a socket holds at most
			// one piece.
			if(guessSocket.IsOccupied) {
				guessSocket.RemoveCodePiece();
			}

			GameObject newCodePieceObj = NGUITools.AddChild(guessSocket.gameObject, CodePiecePrefab);
			
			CodePuzzleCodePiece newCodePiece = newCodePieceObj.GetComponent<CodePuzzleCodePiece>();

			if(newCodePiece == null)
				return;

			newCodePiece.Initialize(pieceValue, skin);

			// Registering the copy lets the piece in the socket be clicked or dragged again.
			RegisterCodePiece(newCodePiece);
			
			// Both links are set so that IsSocketed and IsOccupied agree. RemoveCodePiece clears
			// only the socket's side, since it destroys the piece with it.
			newCodePiece.CurSocket = guessSocket;
			
			guessSocket.SocketedPiece = newCodePiece;
		}

		public void CodePieceClicked(CodePuzzleCodePiece codePiece)
		{
			SocketManager.CodePieceClicked(codePiece);
		}

		public void CodePieceDragStart(CodePuzzleCodePiece codePiece)
		{
			_isDragging = true;

			// Only a socketed piece is dimmed. A pool piece stays fully visible because dragging
			// it copies it rather than moving it.
			if(codePiece.IsSocketed) 
				codePiece.HidePiece();	

			DragDropVisual.gameObject.SetActive(true);
			DragDropVisual.spriteName = codePiece.SpriteNumberBlock.spriteName;
		}

		public void CodePieceDragEnd(CodePuzzleCodePiece codePiece)
		{
			_isDragging = false;

			DragDropVisual.gameObject.SetActive(false);

			// NGUI's hovered object at the moment of release decides what the piece was dropped
			// on.
			var hoveredObject = UICamera.hoveredObject;

			// A drag that ends over nothing counts as dragged off the puzzle.
			CodePuzzleGuessSocket hoveredGuessSocket = hoveredObject != null ? hoveredObject.GetComponent<CodePuzzleGuessSocket>() : null;
			CodePuzzleCodePiece		hoveredCodePiece = hoveredObject != null ? hoveredObject.GetComponent<CodePuzzleCodePiece>() : null;

			// Dragged off puzzle
			if(hoveredGuessSocket == null && hoveredCodePiece == null) {
				if(codePiece.IsSocketed) {
					codePiece.CurSocket.RemoveCodePiece();
				}

				AudioController.PlaySound(SoundID.Puzzles_Move);

				return;
			}

			// Dragged onto CodePiece
			if(hoveredCodePiece != null) {

				// Dropping onto a socketed piece overwrites it with the dragged value. Dropping
				// onto a pool piece changes no socket except possibly the source. For example,
				// dragging socket A's piece onto socket B's piece copies it into B and then
				// empties A.
				if(hoveredCodePiece.IsSocketed) {
					CreateCodePieceOnSocket(hoveredCodePiece.CurSocket, codePiece.CodePieceValue, codePiece.Skin);
				}

				// A drop onto itself is excluded because the copy has already replaced this piece.
				// CurSocket still points at that socket, so removing from it would destroy the new
				// copy.
				if(codePiece.IsSocketed && codePiece != hoveredCodePiece) {
					codePiece.CurSocket.RemoveCodePiece();					
				}

				AudioController.PlaySound(SoundID.Puzzles_Move);

				return;
			}
			
			if(hoveredGuessSocket != null) {
			 
				// The copy is made before the old socket is cleared, so a drop onto the piece's own
				// socket leaves that socket alone, as the copy has already replaced the piece.
				CreateCodePieceOnSocket(hoveredGuessSocket, codePiece.CodePieceValue, codePiece.Skin);

				AudioController.PlaySound(SoundID.Puzzles_Move);

				if(codePiece.IsSocketed && codePiece.CurSocket != hoveredGuessSocket) {
					codePiece.CurSocket.RemoveCodePiece();
				}


				return;
			}
		}

		public void RegisterCodePiece(CodePuzzleCodePiece codePiece)
		{
			// Removing each handler before adding it keeps it subscribed only once, even if the
			// same piece is registered twice.
			codePiece.Clicked -= CodePieceClicked;
			codePiece.Clicked += CodePieceClicked;

			codePiece.DragStart -= CodePieceDragStart;
			codePiece.DragStart += CodePieceDragStart;

			codePiece.DragEnd 	-= CodePieceDragEnd;
			codePiece.DragEnd   += CodePieceDragEnd;
		}

		public void UnregisterCodePiece(CodePuzzleCodePiece codePiece)
		{
			codePiece.Clicked -= CodePieceClicked;
			codePiece.DragStart -= CodePieceDragStart;
			codePiece.DragEnd   -= CodePieceDragEnd;
		}
	}
}
