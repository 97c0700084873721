/*
 * Creates the row of guess sockets and turns their contents into a submitted guess. SetUpSockets
 * must run first, because the other methods read the list it builds.
 */
using System.Collections.Generic;
using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
	public class CodePuzzleGuessSocketManager : MonoBehaviour
	{
        public GameObject GuessSocketPrefab;
        public UIGrid GuessSocketGrid;
        List<CodePuzzleGuessSocket> _sockets;

        //External references
        public CodePuzzleCodePieceManager CodePieceManager;
        public CodePuzzleManager CodePuzzleManager;

        public void SetUpSockets(int numOfSymbols)
        {
            _sockets = new List<CodePuzzleGuessSocket>();
            
            for(int i = 0; i < numOfSymbols; i++)
            {
                GameObject socketObj = NGUITools.AddChild(GuessSocketGrid.gameObject, GuessSocketPrefab);

                CodePuzzleGuessSocket socket = socketObj.GetComponent<CodePuzzleGuessSocket>();
                if (socket == null)
                    return;

                _sockets.Add(socket);
            }

            GuessSocketGrid.Reposition();
        }

        /// <summary>
        /// Copies the clicked piece into the leftmost empty socket. When every socket is full, the
        /// click changes nothing.
        /// </summary>
        public void CodePieceClicked(CodePuzzleCodePiece codePiece)
        {
            for(int i = 0; i < _sockets.Count; i++)
            {
                if(_sockets[i].IsOccupied == false)
                {
					CodePieceManager.CreateCodePieceOnSocket(_sockets[i], codePiece.CodePieceValue, codePiece.Skin);
					
					break;
                }
            }
        }

        /// <summary>
        /// Any empty socket aborts the submit and leaves every piece in place. Otherwise the values
        /// are read left to right, all sockets are emptied, and the list is passed to SubmitGuess
        /// for scoring.
        /// </summary>
        public void AttemptGuess()
        {
			List<int> guess = new List<int>();

            for(int i = 0; i < _sockets.Count; i++)
            {
				if (_sockets[i].IsOccupied == false)
					return;

				guess.Add(_sockets[i].SocketValue);
            }

			// Clear pieces off of sockets

			foreach (CodePuzzleGuessSocket socket in _sockets)
			{
				socket.RemoveCodePiece();
			}
            
            CodePuzzleManager.SubmitGuess(guess);
        }
	}

}
