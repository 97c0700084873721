/*
 * Represents one tower holding a stack of pieces in a linked list, bottom first, where only the
 * top piece is selectable. SetupZone builds the stack from piece indices given top first.
 * AddTopPiece and RemoveTopPiece change the stack, and each piece's rest position comes from its
 * height in the stack. isValidZone accepts a held piece only if its number is below the current
 * top piece, and an empty zone reports 10. Drag events report the hovered zone through HoverPiece.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace FENVIBEX.MoM
{
	public class TowerPuzzleZone : MonoBehaviour
	{
		public delegate void HoverPieceDelegate(TowerPuzzleZone zoneHovered);
		public event TowerPuzzleZone.HoverPieceDelegate HoverPiece;

		public Transform BottomPieceLocation ;
		public UISprite SpriteHighlight;
		
		/// <summary>
		/// Head is the bottom piece and Last is the top piece.
		/// </summary>
		private LinkedList<TowerPuzzlePiece> _myPieces;
	    private TowerPuzzleManager.TowerPuzzleType _puzzleType;
		public void SetupZone(List<int> pieceList, List<TowerPuzzlePiece> allPieces, TowerPuzzleManager.TowerPuzzleType puzzleType)
		{
			if (pieceList == null  || allPieces == null) { return; }
            _puzzleType = puzzleType;
			_myPieces = new LinkedList<TowerPuzzlePiece>();

			int[] copiedList = new int[pieceList.Count];
			pieceList.CopyTo(copiedList);
            // pieceList lists pieces from top to bottom, so it is reversed to add the bottom piece
            // first; GetTowerPieces returns the same top-first order.
            copiedList=copiedList.Reverse().ToArray();
			for (int i = 0; i < copiedList.Length; i++)
			{
				_myPieces.AddLast(allPieces[copiedList[i]]);
				SetUpPiece(allPieces[copiedList[i]]);
			}
			if (_myPieces.Last != null) { _myPieces.Last.Value.IsSelectable = true; }
			SpriteHighlight.gameObject.SetActive(false);
		}


		public void SetUpPiece(TowerPuzzlePiece puzzlePiece)
		{
			float offset = 0f;
            switch (_puzzleType)
            {
                case TowerPuzzleManager.TowerPuzzleType.Height_4:
                    offset = 96;
                    break;
                case TowerPuzzleManager.TowerPuzzleType.Height_5:
                    offset = 77;
                    break;
                case TowerPuzzleManager.TowerPuzzleType.Height_6:
                    offset = 66;
                    break;

            }
            
            // The piece is already in the list, so Count - 1 is its stack position; with Height_5
            // (offset 77) the first piece rests 38.5 above the bottom location and the second
            // rests at 115.5.
            Vector3 myLocation = BottomPieceLocation.localPosition + new Vector3(0f, (offset / 2) + (offset * (_myPieces.Count - 1)), 0f);

			
			puzzlePiece.transform.SetParent(transform);
			
			puzzlePiece.RestPosition = myLocation;
			puzzlePiece.CurZone = this;
		}

		public void AddTopPiece(TowerPuzzlePiece puzzlePiece)
		{
			if (puzzlePiece == null) { return; }

			// The previous top piece becomes unselectable; the new piece takes its place on top.
			if (_myPieces.Last != null) { _myPieces.Last.Value.IsSelectable = false; }
			_myPieces.AddLast(puzzlePiece);
			SetUpPiece(puzzlePiece);
		}

		public void RemoveTopPiece(TowerPuzzlePiece puzzlePiece)
		{
			if (puzzlePiece == null) { return; }
			// Only the current top piece can be removed; any other piece is ignored.
			if (puzzlePiece != _myPieces.Last.Value) { return; }

			_myPieces.RemoveLast();
			// The piece now on top becomes selectable.
			if (_myPieces.Last != null) { _myPieces.Last.Value.IsSelectable = true; }
		}

		public bool isValidZone(TowerPuzzlePiece heldPiece)
		{
			// An empty zone reports 10, so any piece numbered below 10 fits; otherwise the held
			// piece needs a smaller number than the top piece.
			if (heldPiece.TowerPieceNum < CheckTopPiece()) { return true; }
			return false;
		}

		public List<int> GetTowerPieces()
		{
			int[] tempArray = new int[_myPieces.Count];
			for (int i = 0; i < _myPieces.Count; i++)
			{
				// Walks the list from the bottom, so the reversed result lists pieces top first.
				tempArray[i] = _myPieces.ElementAt<TowerPuzzlePiece>(i).TowerPieceNum;
			}
			return tempArray.Reverse().ToList();

		}

		/// <summary>
		/// Returns the number of the top piece, or 10 if the zone is empty
		/// </summary>
		public int CheckTopPiece()
		{
			int tempValue = 10;

			if (_myPieces.Last != null) { tempValue = _myPieces.Last.Value.TowerPieceNum; }
			return tempValue;
		}

		public void SetHighlight(bool isVisible)
		{
			SpriteHighlight.gameObject.SetActive(isVisible);
		}

		protected void OnDragOver(GameObject obj)
		{
			HoverPiece(this);
		}

		protected virtual void OnDragOut(GameObject obj)
		{
			// On drag out, reports the zone now under the pointer, or null if there is none, and
			// turns off this zone's highlight.
			TowerPuzzleZone hoveredZone = UICamera.hoveredObject != null ? UICamera.hoveredObject.GetComponent<TowerPuzzleZone>() : null;
			if (hoveredZone == null) { HoverPiece(null); }
			else { HoverPiece(hoveredZone); }
			SetHighlight(false);
		}
	}
}
