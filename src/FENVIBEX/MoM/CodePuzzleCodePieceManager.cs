/*
 * Builds the puzzle's palette of symbol pieces and handles click and drag input from every piece
 * it registers. Palette pieces never move. Putting a symbol into a guess socket always creates a
 * new piece there through CreateCodePieceOnSocket. During a drag, a separate sprite follows the
 * mouse. On release, the object under the UI camera decides the result: the symbol is copied into
 * a socket, it replaces a socketed piece, or the dragged socketed piece is removed. Clicks go to
 * the socket manager, which fills the next free socket.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class CodePuzzleCodePieceManager : MonoBehaviour
    {
        public GameObject CodePiecePrefab;
        public UIGrid CodePieceGrid;
        public CodePuzzleGuessSocketManager SocketManager;
        public Camera PuzzleCam;
        public UISprite DragDropVisual;

        private bool _isDragging = false;

        public Transform UIRootInstance; 

        /// <summary>
        /// Caches the scene's UI Root transform. Its x scale sets the drag visual's distance from
        /// the camera in Update.
        /// </summary>
        private void Start() {
            Transform UIRoot = GameObject.Find("UI Root").transform;
            if (UIRoot != null) {
                UIRootInstance = UIRoot;
            }
        }

        /// <summary>
        /// While a drag is active, moves the drag sprite each frame along the puzzle camera's ray
        /// through the mouse, at the UI Root's x scale times 1403.
        /// </summary>
        private void Update() {
            if (_isDragging) {
                Vector3 pc = UnityEngine.Input.mousePosition;
                Ray ray = PuzzleCam.ScreenPointToRay(pc);
				DragDropVisual.transform.position = ray.origin + ray.direction.normalized * (UIRootInstance.transform.localScale.x * 1403);
            }
        }

        /// <summary>
        /// Creates one palette piece per symbol with values 0 to numOfSymbols-1 and wires each one
        /// to this manager. If the prefab has no CodePuzzleCodePiece, it stops at once and the grid
        /// is not repositioned.
        /// </summary>
        public void SetUpCodePieces(int numOfSymbols, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
        {
            for(int i = 0; i < numOfSymbols; i++)
            {
                GameObject codePieceObj = NGUITools.AddChild(CodePieceGrid.gameObject, CodePiecePrefab);

                CodePuzzleCodePiece codePiece = codePieceObj.GetComponent<CodePuzzleCodePiece>();
                if (codePiece == null)
                    return;

                codePiece.Initialize(i, skin);
				codePiece.PuzzleCam = PuzzleCam;

                RegisterCodePiece(codePiece);
            }
            
            CodePieceGrid.Reposition();
        }

        /// <summary>
        /// Any piece already in the socket is destroyed first. CurSocket and SocketedPiece are
        /// linked both ways because IsSocketed and IsOccupied read one side each.
        /// </summary>
        public void CreateCodePieceOnSocket(CodePuzzleGuessSocket guessSocket, int pieceValue, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
        {
            if(guessSocket.IsOccupied)
                guessSocket.RemoveCodePiece();
            
            GameObject codePieceObj = NGUITools.AddChild(guessSocket.gameObject, CodePiecePrefab);
            CodePuzzleCodePiece codePiece = codePieceObj.GetComponent<CodePuzzleCodePiece>();
            if(codePiece == null)
                return;
            
            codePiece.Initialize(pieceValue, skin);
            RegisterCodePiece(codePiece);

            codePiece.CurSocket = guessSocket;
            guessSocket.SocketedPiece = codePiece;
        }

        /// <summary>
        /// Palette clicks are routed to the socket manager, which decides which socket gets the
        /// copy.
        /// </summary>
        public void CodePieceClicked(CodePuzzleCodePiece codePiece)
        {
            SocketManager.CodePieceClicked(codePiece);
        }

        /// <summary>
        /// A socketed source is only dimmed here, not removed; the drop in CodePieceDragEnd decides
        /// what happens to it.
        /// </summary>
        public void CodePieceDragStart(CodePuzzleCodePiece codePiece)
        {
            _isDragging = true;
            if (codePiece.IsSocketed) {
                codePiece.HidePiece();
            }
            
            DragDropVisual.gameObject.SetActive(true);
            DragDropVisual.spriteName = codePiece.SpriteNumberBlock.spriteName;
        }

        /// <summary>
        /// Looks at the object the UI camera reports under the cursor. If that object is neither a
        /// socket nor a piece, a socketed source is removed, so dragging a piece out of its socket
        /// deletes it, and a palette source is left alone.
        /// </summary>
        public void CodePieceDragEnd(CodePuzzleCodePiece codePiece)
        {
            _isDragging = false;
            DragDropVisual.gameObject.SetActive(false);

            GameObject dragEndObject = UICamera.hoveredObject;

			CodePuzzleGuessSocket guessSocket	= dragEndObject != null ? dragEndObject.GetComponent<CodePuzzleGuessSocket>() : null;
			CodePuzzleCodePiece dragEndPiece	= dragEndObject != null ? dragEndObject.GetComponent<CodePuzzleCodePiece>() : null;

			if (guessSocket == null &&
				dragEndPiece == null)
			{
				if (codePiece.IsSocketed)
				{
					codePiece.CurSocket.RemoveCodePiece();
				}

				AudioController.PlaySound(SoundID.Puzzles_Move);

				return;
			}

			// Dropping onto a socketed piece replaces it with a copy of the dragged value. A
			// socketed source is then cleared unless it was dropped on itself, so socket to socket
			// behaves as a move. Dropping onto a palette piece only clears a socketed source.
			if (dragEndPiece != null)
			{
				if (dragEndPiece.IsSocketed)
				{
					CreateCodePieceOnSocket(dragEndPiece.CurSocket, codePiece.CodePieceValue, codePiece.Skin);
				}

				if (codePiece.IsSocketed &&
					codePiece != dragEndPiece)
				{
					codePiece.CurSocket.RemoveCodePiece();
				}

				AudioController.PlaySound(SoundID.Puzzles_Move);

				return;
			}
            
			if(guessSocket != null)
            {
                // The source socket is cleared before the copy is placed, so dropping onto its own
                // socket leaves the new copy in place.
                int pieceValue = codePiece.CodePieceValue;
                CodePuzzleManager.CodePuzzleData.CodePuzzleSkin pieceSkin = codePiece.Skin;

				if (codePiece.IsSocketed)
				{
					codePiece.CurSocket.RemoveCodePiece();
				}

                CreateCodePieceOnSocket(guessSocket, pieceValue, pieceSkin);

				AudioController.PlaySound(SoundID.Puzzles_Move);
			}
        }


        /// <summary>
        /// Removing each handler before adding it means a piece registered twice still calls each
        /// handler once per event.
        /// </summary>
        public void RegisterCodePiece(CodePuzzleCodePiece codePiece)
        {
            codePiece.Clicked -= CodePieceClicked;
            codePiece.Clicked += CodePieceClicked;

            codePiece.DragStart -= CodePieceDragStart;
            codePiece.DragStart += CodePieceDragStart;

            codePiece.DragEnd -= CodePieceDragEnd;
            codePiece.DragEnd += CodePieceDragEnd;
        }

        public void UnregisterCodePiece(CodePuzzleCodePiece codePiece)
        {
            codePiece.Clicked -= CodePieceClicked;
            codePiece.DragStart -= CodePieceDragStart;
            codePiece.DragEnd -= CodePieceDragEnd;
        }
    }
}
