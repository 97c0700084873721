/*
 * Runs a swap-tile picture puzzle. The order of PuzzlePieces is the solved order, and each piece's
 * starting local position becomes a grid slot. InitializePuzzle must run before
 * SetUpPicturePuzzle, which builds a slot adjacency table for the grid type and places each piece
 * according to the save data's layout. Clicking a piece flags it and the pieces in neighbouring
 * slots as swappable, and hovering a swappable piece highlights it. Releasing then swaps the two
 * pieces' slots, layout entries and rest positions, and reports the move counts through MoveMade.
 * Once every piece sits in its own slot, the completion sequence ends by raising PuzzleCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PicturePuzzleManager : MonoBehaviour
    {
        /// <summary>
        /// Grid shapes, named as columns by rows; each one selects a slot adjacency table in
        /// SetUpPicturePuzzle.
        /// </summary>
        public enum PicturePuzzleType
        {
            Puzzle3x3,
            Puzzle3x2,
            Puzzle4x2
        }

        /// <summary>
        /// Save data for one puzzle, held by reference, so the manager's swaps, move totals and
        /// completion flag write straight into it. PuzzleLayout maps each slot to the piece number
        /// sitting in it, and a solved puzzle has PuzzleLayout[i] == i.
        /// </summary>
        public class PuzzleSlideData : PuzzleDataBase
        {
            public PicturePuzzleType PuzzleType;
            public int[] PuzzleLayout;
            public Texture PuzzleImage;
            public PuzzleAbilityType AbilityType;

            /// <summary>
            /// Lists the layout after the "Layout: " prefix with a leading space before each value,
            /// so {1, 0, 2} gives "Layout:  1 0 2".
            /// </summary>
            public override string ToString()
            {
                string layout = "Layout: ";

                for (int i = 0; i < PuzzleLayout.Length; i++)
                {
                    layout += " " + PuzzleLayout[i];
                }

                return layout;
            }
        }
        
        /// <summary>
        /// curMoves counts swaps since InitializePuzzle; totalMoves is the running total kept in
        /// the save data.
        /// </summary>
        public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
        public delegate void PuzzleCompletedDelegate();

        public event MoveMadeDelegate MoveMade;
        public event PuzzleCompletedDelegate PuzzleCompleted;
        
        /// <summary>
        /// The piece at list position i is piece number i, and its local position at initialization
        /// becomes slot i.
        /// </summary>
        public List<PicturePuzzlePiece> PuzzlePieces;
        public Material PuzzleMatOpaque;
        public Material PuzzleMatTransparent;
        public MeshRenderer CompletedImage;
        public TweenRotation CompletedTween;
        [SerializeField]
        private UISprite _swapHighlight;

        /// <summary>
        /// Local position of each slot, indexed by slot number and captured before any piece is
        /// moved.
        /// </summary>
        private List<Vector3> _puzzlePiecePos;

        /// <summary>
        /// Maps a slot number to the slots orthogonally next to it in the current grid; only pieces
        /// in these slots may swap with a held piece.
        /// </summary>
        private Dictionary<int, List<int>> _swapTable;
        private int _curMoveCount;
        /// <summary>
        /// Piece picked up by the last click; cleared on release.
        /// </summary>
        private PicturePuzzlePiece _curSelectedPiece;
        /// <summary>
        /// Swappable piece under the pointer while a piece is held; releasing while this is null
        /// sends the held piece back to its slot.
        /// </summary>
        private PicturePuzzlePiece _curHighlightedPiece;
        private PuzzleSlideData _puzzleData;

        /// <summary>
        /// Detaches this manager's handlers from every piece so they are no longer called after it
        /// is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                UnregisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }
        
        /// <summary>
        /// False until SetUpPicturePuzzle has supplied save data.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                if (_puzzleData == null)
                    return false;

                return _puzzleData.Completed;
            }
        }
        
        /// <summary>
        /// Resets the session move count and recreates the slot list and an empty adjacency table,
        /// which SetUpPicturePuzzle fills. Each piece's number is its list position.
        /// </summary>
        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            _swapTable = new Dictionary<int, List<int>>();
            _puzzlePiecePos = new List<Vector3>();

            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].StartingPieceNum = i;
                _puzzlePiecePos.Add(PuzzlePieces[i].transform.localPosition);
                RegisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }

        public void SetUpPicturePuzzle(PuzzleSlideData saveData)
        {
            _puzzleData = saveData;

            // Both materials share the puzzle image; the transparent one marks the held piece.
            PuzzleMatOpaque.mainTexture = _puzzleData.PuzzleImage;
            PuzzleMatTransparent.mainTexture = _puzzleData.PuzzleImage;
            CompletedImage.material = PuzzleMatOpaque;

            // Tables use row-major slot numbers; for example, in 3x3 the centre slot 4 neighbours
            // 1, 3, 5 and 7. Dictionary.Add throws on a repeated key, so this runs once per
            // InitializePuzzle. A type outside these cases leaves the table empty.
            switch (saveData.PuzzleType)
            {
                case PicturePuzzleType.Puzzle3x3:
                {
                    _swapTable.Add(0, new List<int> {1, 3});
                    _swapTable.Add(1, new List<int> {0, 2, 4});
                    _swapTable.Add(2, new List<int> {1, 5});
                    _swapTable.Add(3, new List<int> {0, 4, 6});
                    _swapTable.Add(4, new List<int> {1, 3, 5, 7});
                    _swapTable.Add(5, new List<int> {2, 4, 8});
                    _swapTable.Add(6, new List<int> {3, 7});
                    _swapTable.Add(7, new List<int> {4, 6, 8});
                    _swapTable.Add(8, new List<int> {5, 7});
                    break;
                }

                case PicturePuzzleType.Puzzle3x2:
                {
                    _swapTable.Add(0, new List<int> {1, 3});
                    _swapTable.Add(1, new List<int> {0, 2, 4});
                    _swapTable.Add(2, new List<int> {1, 5});
                    _swapTable.Add(3, new List<int> {0, 4});
                    _swapTable.Add(4, new List<int> {1, 3, 5});
                    _swapTable.Add(5, new List<int> {2, 4});
                    break;
                }

                case PicturePuzzleType.Puzzle4x2:
                {
                    _swapTable.Add(0, new List<int> {1, 4});
                    _swapTable.Add(1, new List<int> {0, 2, 5});
                    _swapTable.Add(2, new List<int> {1, 6, 3});
                    _swapTable.Add(3, new List<int> {2, 7});
                    _swapTable.Add(4, new List<int> {0, 5});
                    _swapTable.Add(5, new List<int> {1, 4, 6});
                    _swapTable.Add(6, new List<int> {2, 5, 7});
                    _swapTable.Add(7, new List<int> {3, 6});
                    break;
                }
            }

            // Places piece PuzzleLayout[i] in slot i; for example, layout {2, 0, 1} gives piece 2
            // Index 0 and slot 0's position. Each layout value must be a valid PuzzlePieces index,
            // and the layout may be no longer than the slot list.
            for (int i = 0; i < _puzzleData.PuzzleLayout.Length; i++)
            {
                PuzzlePieces[_puzzleData.PuzzleLayout[i]].TileMesh.material = PuzzleMatOpaque;
                PuzzlePieces[_puzzleData.PuzzleLayout[i]].Index = i;
                PuzzlePieces[_puzzleData.PuzzleLayout[i]].RestPosition = _puzzlePiecePos[i];
                PuzzlePieces[_puzzleData.PuzzleLayout[i]].Initialize();
            }
        }

        /// <summary>
        /// Returns the object given to SetUpPicturePuzzle, which already holds every swap, the move
        /// total and the completion flag.
        /// </summary>
        public PuzzleSlideData SavePicturePuzzle()
        {
            return _puzzleData;
        }

        /// <summary>
        /// The puzzle is solved when each piece's slot equals its own number. The Completed check
        /// stops the completion sequence from starting twice, and a save already marked complete
        /// never starts it.
        /// </summary>
        private void CheckForWin()
        {
            if (_puzzleData.Completed)
            {
                return;
            }
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                if (PuzzlePieces[i].Index != PuzzlePieces[i].StartingPieceNum)
                    return;
            }

            _puzzleData.Completed = true;
            StartCoroutine(OnPuzzleCompleted());
        }
        
        /// <summary>
        /// After a 0.5 s delay, plays the sound and restarts the completed-image tween, then raises
        /// PuzzleCompleted 1.5 s later, two seconds after the winning swap.
        /// </summary>
        IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds(0.5f);

            AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
            FENVIBEXTools.ResetPlayForward(CompletedTween);

            yield return new WaitForSeconds(1.5f);
            
            PuzzleCompleted();
        }

        //-----------------------------------------------------------------------------------------
        // Picture Puzzle Piece Events
        //-----------------------------------------------------------------------------------------
        private void OnLetGoPiece(PicturePuzzlePiece puzzlePiece)
        {
            // The held piece becomes opaque and clickable again whether or not a swap follows.
            _curSelectedPiece.PuzzlePieceCollider.enabled = true;
            _curSelectedPiece.TileMesh.material = PuzzleMatOpaque;

            // With no valid target under the pointer, the piece tweens back to its own slot and no
            // move is counted.
            if (_curHighlightedPiece == null)
            {
                puzzlePiece.TweenToRestPosition();
                _curSelectedPiece = null;

                return;
            }

            AudioController.PlaySound(SoundID.Puzzles_Click);
            
            // The held piece's slot and the released piece's rest position are kept here because
            // the swap overwrites them.
            int selectedIndex = _curSelectedPiece.Index;
            Vector3 tempPos = puzzlePiece.RestPosition;

            // Swap Matrix values
            int selectedLayoutValue = _puzzleData.PuzzleLayout[selectedIndex];
            // Example: held piece 2 in slot 0, target piece 0 in slot 1, layout {2, 0, ...}. The
            // layout becomes {0, 2, ...}, the held piece's Index becomes 1 and the target's
            // becomes 0, and their rest positions trade to match.
            _puzzleData.PuzzleLayout[_curSelectedPiece.Index] = _puzzleData.PuzzleLayout[_curHighlightedPiece.Index];
            _puzzleData.PuzzleLayout[_curHighlightedPiece.Index] = selectedLayoutValue;
            
            _curSelectedPiece.Index = _curHighlightedPiece.Index;
            _curHighlightedPiece.Index = selectedIndex;

            _curSelectedPiece.RestPosition = _curHighlightedPiece.RestPosition;
            _curHighlightedPiece.RestPosition = tempPos;

            _curSelectedPiece.TweenToRestPosition();
            _curHighlightedPiece.TweenToRestPosition();
            
            // The session count and the saved total each rise by one per swap.
            _curMoveCount++;
            _puzzleData.TotalMoves++;
            
            // Inform the puzzle view that there has been a Move Made
            MoveMade(_curMoveCount, _puzzleData.TotalMoves);

            // Clearing both references ends the pick-up before the win check runs.
            _curSelectedPiece = null;
            _curHighlightedPiece = null;
            
            _swapHighlight.gameObject.SetActive(false);
            CheckForWin();
        }

        /// <summary>
        /// Picks up a piece: it turns transparent and its collider is disabled. Then every flag is
        /// cleared, and only this piece and the pieces in neighbouring slots are flagged as
        /// swappable.
        /// </summary>
        private void OnClickedPiece(PicturePuzzlePiece puzzlePiece)
        {
            AudioController.PlaySound(SoundID.Puzzles_Click);
            
            _curSelectedPiece = puzzlePiece;
            _curSelectedPiece.PuzzlePieceCollider.enabled = false;
            _curSelectedPiece.TileMesh.material = PuzzleMatTransparent;
            _curHighlightedPiece = null;
            
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].IsSwappablePiece = false;
            }

            puzzlePiece.IsSwappablePiece = true;
            
            // Each neighbouring slot number is matched to the piece now in that slot; for example,
            // slot 0 in 3x3 flags the pieces in slots 1 and 3.
            List<int> availableMoves = _swapTable[puzzlePiece.Index];
            for (int j = 0; j < availableMoves.Count; j++)
            {
                for (int k = 0; k < PuzzlePieces.Count; k++)
                {
                    if (PuzzlePieces[k].Index == availableMoves[j])
                    {
                        PuzzlePieces[k].IsSwappablePiece = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A null piece, an unswappable piece or no held piece clears the target and hides the
        /// highlight, so a later release sends the held piece back.
        /// </summary>
        private void OnHoverPiece(PicturePuzzlePiece puzzlePiece)
        {
            if (puzzlePiece == null || !puzzlePiece.IsSwappablePiece || _curSelectedPiece == null)
            {
                _curHighlightedPiece = null;
                _swapHighlight.gameObject.SetActive(false);
                return;
            }

            _curHighlightedPiece = puzzlePiece;
            _swapHighlight.gameObject.SetActive(true);
            _swapHighlight.transform.position = puzzlePiece.transform.position;
        }

        //-----------------------------------------------------------------------------------------
        // Picture Puzzle Events
        //-----------------------------------------------------------------------------------------
        private void RegisterPuzzlePieceEvents(PicturePuzzlePiece toRegister)
        {
            // Removing each handler before adding it keeps a repeated registration from attaching
            // it twice.
            toRegister.HoverPiece -= OnHoverPiece;
            toRegister.HoverPiece += OnHoverPiece;

            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;

            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.LetGoPiece += OnLetGoPiece;
        }

        private void UnregisterPuzzlePieceEvents(PicturePuzzlePiece toRegister)
        {
            toRegister.HoverPiece -= OnHoverPiece;
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.ClickedPiece -= OnClickedPiece;
        }
    }
}
