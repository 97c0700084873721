/*
 * Represents one symbol piece in the code puzzle. It holds the piece's symbol value and skin,
 * chooses its sprite from them, and passes clicks and drag start/end to whatever subscribed to its
 * events. Clicking a piece that sits in a socket does not raise Clicked; it empties that socket
 * instead, which destroys the piece. When isInteractible is false, clicks and drags do nothing.
 */
using UnityEngine;

using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	public class CodePuzzleCodePiece : MonoBehaviour
	{
		[HideInInspector]
		public Camera	PuzzleCam;

		[HideInInspector]
		public bool		isInteractible = true;

		public int CodePieceValue;
		public UISprite SpriteNumberBlock;
		public CodePuzzleManager.CodePuzzleData.CodePuzzleSkin Skin;

		public CodePuzzleGuessSocket CurSocket;

		public bool IsSocketed{ get { return CurSocket != null; } }

		public void OnClick()
		{
			if (!isInteractible)
				return;

			AudioController.PlaySound(SoundID.Puzzles_Move);
				
			if (IsSocketed)
				CurSocket.RemoveCodePiece();
			else if(Clicked != null) Clicked(this);
		}

        /// <summary>
        /// Fades only this piece's own sprite to 0.2 alpha. The drag manager uses this on a
        /// socketed piece while it is being dragged.
        /// </summary>
        public void HidePiece() {
            GetComponent<UISprite>().alpha = 0.2f;
        }

        public event ClickedDelegate Clicked;
		public delegate void		ClickedDelegate(CodePuzzleCodePiece codePiece);

		/// <summary>
		/// Sprite names are one-based, so value 0 with the Runic skin gives "RunicBlock1" and value
		/// 2 with CombinationLock gives "numberblock3". Skin is stored only when SpriteNumberBlock
		/// is set, so a piece without that sprite keeps its previous Skin.
		/// </summary>
		public void Initialize(int value, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			CodePieceValue = value;

			if (SpriteNumberBlock != null)
			{
				Skin = skin;

				switch (skin)
				{
					case CodePuzzleManager.CodePuzzleData.CodePuzzleSkin.CombinationLock:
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

		//DRAGGING FUNCTIONS
		public event DragStartDelegate DragStart;
		public delegate void DragStartDelegate(CodePuzzleCodePiece codePiece);

		public void OnDragStart()
		{
			if (!isInteractible)
				return;

			DragStart(this);
		}

		public event DragEndDelegate DragEnd;
		public delegate void DragEndDelegate(CodePuzzleCodePiece codePiece);

		public void OnDragEnd()
		{
			if (!isInteractible)
				return;

			DragEnd(this);
		}
	}

}
