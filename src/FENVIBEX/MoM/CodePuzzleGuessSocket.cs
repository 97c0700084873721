/*
 * A guess slot holding at most one piece. Removing the piece destroys its GameObject and empties
 * the slot.
 */
using System;
using FENVIBEX.Common;

using UnityEngine;



namespace FENVIBEX.MoM
{
    public class CodePuzzleGuessSocket : MonoBehaviour
    {
        public CodePuzzleCodePiece SocketedPiece;

		public bool IsOccupied{ get{ return SocketedPiece != null; } }

		/// <summary>
		/// Logs and returns 99 when the slot is empty. AttemptGuess checks IsOccupied before
		/// reading it.
		/// </summary>
		public int	SocketValue
		{ 
			get
			{
				if (IsOccupied)
					return SocketedPiece.CodePieceValue;
				
				Debug.Log("Checking SocketValue when Socket it empty.");

				return 99;
			}
		}

		public void RemoveCodePiece()
		{
			if (!IsOccupied)
				return;

			UnityEngine.Object.Destroy(SocketedPiece.gameObject);
			SocketedPiece = null;
		}
    }

}
