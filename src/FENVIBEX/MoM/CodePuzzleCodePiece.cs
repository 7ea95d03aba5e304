/*
 * A single puzzle symbol that the player clicks or drags. It stores its value and skin and picks
 * its sprite from them. It reports input through its Clicked, DragStart and DragEnd events to
 * whatever has subscribed. A piece sitting in a socket handles a click itself by asking that
 * socket to remove it, while a piece in the pool raises Clicked instead.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class CodePuzzleCodePiece : MonoBehaviour {

		public delegate void ClickedDelegate(CodePuzzleCodePiece codePiece);
		public event ClickedDelegate Clicked;

		public delegate void DragStartDelegate(CodePuzzleCodePiece codePiece);
		public event DragStartDelegate DragStart;

		public delegate void DragEndDelegate (CodePuzzleCodePiece codePiece);
		public event DragEndDelegate DragEnd;

		[HideInInspector]
		public UnityEngine.Camera			PuzzleCam;

		public int 							CodePieceValue;

		public UISprite 					SpriteNumberBlock;

		public CodePuzzleManager.CodePuzzleData.CodePuzzleSkin Skin;

		public CodePuzzleGuessSocket 		CurSocket;

		[HideInInspector]
		public bool isInteractible			=	true;

		public void Initialize(int value, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			CodePieceValue = value;

			// Without a sprite to draw on, the skin is not stored either, so Skin keeps its
			// previous value.
			if (SpriteNumberBlock != null) {
				Skin = skin;
				switch (skin) {

					case CodePuzzleManager.CodePuzzleData.CodePuzzleSkin.CombinationLock:
						// Sprite names are one-based, so value 0 with the CombinationLock skin
						// gives "numberblock1".
						SpriteNumberBlock.spriteName = "numberblock" + (value + 1);
						break;

					case CodePuzzleManager.CodePuzzleData.CodePuzzleSkin.Element:
						SpriteNumberBlock.spriteName = "Element_" + (value + 1);
						break;

					case CodePuzzleManager.CodePuzzleData.CodePuzzleSkin.Runic:
						SpriteNumberBlock.spriteName = "RunicBlock" + (value + 1);
						break;
				}
			}
		}

		public bool IsSocketed
		{
			get{ return CurSocket != null; }
		}

		public void OnClick()
		{
			// Non-interactive pieces, such as the copies shown in the guess history, ignore clicks
			// and drags entirely.
			if(!isInteractible)
				return;

			AudioController.PlaySound(SoundID.Puzzles_Move);

			// Clicked from socket
			if(IsSocketed)
			{
				CurSocket.RemoveCodePiece();
			}
			// Clicked from piece pool
			else
			{
				if(Clicked != null)
					Clicked(this);
			}
		}

		public void HidePiece()
		{
			// This dims the UISprite on this object to 20 percent opacity rather than hiding it.
			// That sprite may not be SpriteNumberBlock.
			GetComponent<UISprite>().alpha = 0.2f;
		}

		public void OnDragStart()
		{
			if(!isInteractible)
				return;

			DragStart (this);
		}

		public void OnDragEnd()
		{
			if(!isInteractible)
				return;
			
			DragEnd (this);
		}
	}
}
