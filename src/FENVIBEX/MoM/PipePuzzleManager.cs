/*
 * Runs a 3x3 tile puzzle in which pieces are dragged to swap with an orthogonal neighbour or
 * rotated in 90-degree steps, aiming for a connected route from a left-edge start tile to a
 * right-edge exit tile. InitializePuzzle must run before SetUpPipePuzzle, because the setup fills
 * the swap table and reads the rest positions that initialization creates. Piece click, hover and
 * release events drive the selection held in _curSelectedPiece and _curHighlightedPiece. Each swap
 * or rotation rewrites the layout in _puzzleData, raises MoveMade and then runs a depth-first
 * search from start to exit. A found route starts a coroutine that colours the path tile by tile
 * and then raises PuzzleCompleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class PipePuzzleManager : MonoBehaviour
    {
        /// <summary>
        /// curMoves counts moves since InitializePuzzle reset it; totalMoves is the count stored in
        /// the puzzle data, so it carries over between setups of the same data.
        /// </summary>
        public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
        public event MoveMadeDelegate MoveMade;

        public delegate void PuzzleCompletedDelegate();
        public event PuzzleCompletedDelegate PuzzleCompleted;

        #region [Inspector-assigned]
        [SerializeField]
        public List<PipePuzzlePiece> PuzzlePieces;

        // Different assets to load
        public List<GameObject> PipeAssets;
        public List<GameObject> WireAssets;
        public Animator CompletionAnimator;
        public Material PuzzleMatOpaque;
        public Material PuzzleMatTransparent;

        // For visualizing where the pipe/wire should start/end
        public GameObject SpriteStart;
        public GameObject SpriteEnd;

        // Visualizes the swap direction when dragging a valid puzzle piece.
        [SerializeField] private UISprite _swapHighlight;
        #endregion

        #region [Private]
        /// <summary>
        /// Filled once in InitializePuzzle before any swap, so entry i keeps the original local
        /// position of grid slot i even after pieces have moved.
        /// </summary>
        private List<Vector3> _puzzlePiecePos;
        /// <summary>
        /// Maps each grid slot index (row * 3 + column) to the slots directly above, below, left
        /// and right of it. For example, the centre slot 4 maps to 1, 3, 5 and 7.
        /// </summary>
        private Dictionary<int, List<int>> _swapTable;

        private PipePuzzlePiece _curSelectedPiece;
        private PipePuzzlePiece _curHighlightedPiece;
        /// <summary>
        /// Each byte-style component is divided by 255 to fit Color's 0-1 range.
        /// </summary>
        private Color _colorOrange = new Color(255 / 255f, 128 / 255f, 73 / 255f, 255 / 255f);
        private PuzzlePipeData _puzzleData;
        private int _curMoveCount;
        /// <summary>
        /// Target of RotatePieceRight/Left; it stays set after release, so a piece can be rotated
        /// after it has been dropped.
        /// </summary>
        private PipePuzzlePiece _lastInteractedPiece;
        /// <summary>
        /// Built end-first by RecursiveFindPath as the recursion unwinds, so index 0 is the exit
        /// tile and the last entry is the start tile.
        /// </summary>
        private List<PipePuzzlePiece> _piecesPath;
        private int _startIndex;
        private int _endIndex;

        #endregion


        /// <summary>
        /// Unsubscribing from a handler that was never attached does nothing, so this is harmless
        /// even when InitializePuzzle never ran.
        /// </summary>
        void OnDestroy()
        {
            // Unregister events to prevent memory leaks.
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                UnregisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }

        /// <summary>
        /// PuzzleLayout is rewritten on every swap and rotation, so the object returned by
        /// SavePipePuzzle always reflects the board as it currently stands.
        /// </summary>
        public class PuzzlePipeData : PuzzleDataBase
        {
            public PipePuzzleEdgeConnection Start_Left;
            public PipePuzzleEdgeConnection Exit_Right;
            public PipeTileData[] PuzzleLayout;
            public int[] Orientation;
            public PipePuzzleSkin PuzzleSkin;
            public PuzzleAbilityType AbilityType;


            public override string ToString()
            {
                string str = "Layout: ";
                for (int i = 0; i < PuzzleLayout.Length; i++)
                {
                    // The null-conditional adds an empty entry for a null tile instead of
                    // throwing.
                    str += " " + PuzzleLayout[i]?.ToString();
                }
                return str;
            }

            public enum PipePuzzlePiece_Type
            {
                Cross_Piece,
                Straight_Piece,
                TShape_Piece,
                LShape_Piece
            }

            /// <summary>
            /// Values are degrees, so casting gives the angle directly.
            /// </summary>
            public enum PipeOrientation
            {
                Orientation_0 = 0,
                Orientation_90 = 90,
                Orientation_180 = 180,
                Orientation_270 = 270,
            }

            /// <summary>
            /// Ordinals 0, 1 and 2 are used as the row number of the start and exit tiles.
            /// </summary>
            public enum PipePuzzleEdgeConnection
            {
                Top,
                Middle,
                Bottom,
            }

            public enum PipePuzzleSkin
            {
                Wires,
                Pipes,
            }

            [Serializable]
            public class PipeTileData
            {
                public PipePuzzlePiece_Type PieceType;
                public PipeOrientation PieceOrientation;
            }
        }

        /// <summary>
        /// Ordinals 0-3 index each piece's ValidConnections list, so this order must match the
        /// order in which that list stores openings.
        /// </summary>
        public enum Direction
        {
            North,
            East,
            South,
            West,
        }
        
        #region [Public Methods]

        public bool IsComplete
        {
            get
            {
                // There is no data before SetUpPipePuzzle has run, which counts as incomplete.
                if (_puzzleData == null)
                {
                    return false;
                }
                return _puzzleData.Completed;
            }
        }

        /// <summary>
        /// Resets per-session state and captures slot positions from the pieces' current local
        /// positions. Events are registered here, so no input reaches the manager until this has
        /// run.
        /// </summary>
        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            _swapTable = new Dictionary<int, List<int>>();

            _puzzlePiecePos = new List<Vector3>();
            _piecesPath = new List<PipePuzzlePiece>();
            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                _puzzlePiecePos.Add(PuzzlePieces[i].transform.localPosition);
                RegisterPuzzlePieceEvents(PuzzlePieces[i]);
            }
        }


        /// <summary>
        /// Sets up the pieces from the given puzzle data.
        /// </summary>
        /// <param name="saveData"></param>
        public void SetUpPipePuzzle(PuzzlePipeData saveData)
        {
            // The same instance is kept and mutated by later moves.
            _puzzleData = saveData;

            // 0-2 = index_0, 3-5 = index_1, 6-8 = index_2
            _startIndex = ((int)_puzzleData.Start_Left) * 3;
            // Exit_Right Top gives (0+1)*3-1 = 2, Middle gives 5 and Bottom gives 8, the
            // right-hand column of each row. Start_Left Middle likewise gives 1*3 = 3.
            _endIndex = (((int)_puzzleData.Exit_Right) + 1) * 3 - 1;

            // Initialize where the start/end sprites are.
            var pos = PuzzlePieces[_startIndex].transform.localPosition;
            // The start sprite sits 119 units left of the start tile and the end sprite 119 units
            // right of the exit tile.
            pos.x -= 119f;
            SpriteStart.transform.localPosition = pos;
            var pos2 = PuzzlePieces[_endIndex].transform.localPosition;
            pos2.x += 119;
            SpriteEnd.transform.localPosition = pos2;
            
            // Dictionary.Add throws on a repeated key, so this table can be filled only once after
            // each InitializePuzzle.
            _swapTable.Add(0, new List<int>() { 1, 3 });
            _swapTable.Add(1, new List<int>() { 0, 2, 4 });
            _swapTable.Add(2, new List<int>() { 1, 5 });
            _swapTable.Add(3, new List<int>() { 0, 4, 6 });
            _swapTable.Add(4, new List<int>() { 1, 3, 5, 7 });
            _swapTable.Add(5, new List<int>() { 2, 4, 8 });
            _swapTable.Add(6, new List<int>() { 3, 7 });
            _swapTable.Add(7, new List<int>() { 4, 6, 8 });
            _swapTable.Add(8, new List<int>() { 5, 7 });

            // This only logs; the loop below still walks the layout's actual length.
            if (_puzzleData.PuzzleLayout.Length != 9)
            {
                Debug.LogErrorFormat("Pipe puzzle requires 9 pieces, and found {0}!", _puzzleData.PuzzleLayout.Length);
            }
            for (int i = 0; i < _puzzleData.PuzzleLayout.Length; i++)
            {
                // Update the correct asset
                switch (_puzzleData.PuzzleLayout[i].PieceType)
                {
                    case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Cross_Piece:
                        // The sprite name is the skin's enum name plus a type suffix, for example
                        // Pipes with a cross gives "Pipes_Cross_Piece".
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_Cross_Piece";
                        break;

                    case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.Straight_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_Straight_Piece";
                        break;

                    case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.TShape_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_TShape_Piece";
                        break;

                    case PipePuzzleManager.PuzzlePipeData.PipePuzzlePiece_Type.LShape_Piece:
                        PuzzlePieces[i].TileSprite.spriteName = _puzzleData.PuzzleSkin.ToString() + "_LShape_Piece";
                        break;

                    default:
                        break;
                }
                
                // Update the orientation
                PuzzlePieces[i].PieceType = _puzzleData.PuzzleLayout[i].PieceType;
                // Setup passes true as the second argument, whereas player rotations in
                // RotatePiece pass false.
                PuzzlePieces[i].SetRotation(_puzzleData.PuzzleLayout[i].PieceOrientation, true);
                // Index and RestPosition bind the piece to slot i; swaps later exchange these
                // values between two pieces.
                PuzzlePieces[i].Index = i;
                PuzzlePieces[i].RestPosition = _puzzlePiecePos[i];
                PuzzlePieces[i].Initialize();
            }

            // Only the group matching the skin is switched on; nothing here switches the other
            // group off.
            if(_puzzleData.PuzzleSkin == PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin.Pipes)
            {
                for(int i = 0; i < PipeAssets.Count; i++)
                {
                    PipeAssets[i].SetActive(true);
                }
            }
            else if(_puzzleData.PuzzleSkin == PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin.Wires)
            {
                for (int i = 0; i < WireAssets.Count; i++)
                {
                    WireAssets[i].SetActive(true);
                }
            }
        }

        public PuzzlePipeData SavePipePuzzle()
        {
            return _puzzleData;
        }


        /// <summary>
        /// Does nothing until some piece has been clicked.
        /// </summary>
        public void RotatePieceRight()
        {
            if(_lastInteractedPiece != null)
            {
                RotatePiece(_lastInteractedPiece, true);
            }
        }

        public void RotatePieceLeft()
        {
            if (_lastInteractedPiece != null)
            {
                RotatePiece(_lastInteractedPiece, false);
            }
        }
        #endregion


        #region [Private Methods]

        /// <summary>
        /// Steps the orientation one quarter turn through 0, 90, 180 and 270 with wrap-around; for
        /// example, 270 clockwise becomes 0 and 0 anticlockwise becomes 270. A piece that is still
        /// tweening is ignored and no move is counted. Otherwise the piece's new data is written
        /// back into the layout at its slot, MoveMade is raised and a win check runs.
        /// </summary>
        private void RotatePiece(PipePuzzlePiece piece, bool isClockwise)
        {
            if (piece.IsTweening)
            {
                return;
            }
            switch (piece.Orientation)
            {
                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0:
                    if (isClockwise)
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90, false);
                    }
                    else
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270, false);
                    }
                    break;

                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90:
                    if (isClockwise)
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180, false);
                    }
                    else
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0, false);
                    }
                    break;

                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180:
                    if (isClockwise)
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270, false);
                    }
                    else
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_90, false);
                    }
                    break;

                case PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_270:
                    if (isClockwise)
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_0, false);
                    }
                    else
                    {
                        piece.SetRotation(PipePuzzleManager.PuzzlePipeData.PipeOrientation.Orientation_180, false);
                    }
                    break;

                default:
                    break;
            }
            _curMoveCount++;
            _puzzleData.TotalMoves++;
            // The layout is indexed by slot, and piece.Index is the piece's current slot after any
            // swaps.
            _puzzleData.PuzzleLayout[piece.Index] = piece.GetPieceData();
            MoveMade(_curMoveCount, _puzzleData.TotalMoves);
            CheckForWin();
        }
        
        // Check for a winning condition
        private void CheckForWin()
        {
            if (_puzzleData.Completed)
            {
                return;
            }
            // Reset 'has been visited' tags.
            for(int i = 0; i < PuzzlePieces.Count; ++i)
            {
                // Visited flags are left over from the previous search, so they must be cleared
                // before each new one.
                PuzzlePieces[i].HasBeenVisited = false;
            }
            _piecesPath.Clear();

            
            // The start tile must be open to the West, facing the start sprite, before any search
            // is made.
            if ((PuzzlePieces[_startIndex].ValidConnections[(int)Direction.West]) && RecursiveFindPath(PuzzlePieces[_startIndex]) == true)
            {
                Debug.Log("Puzzle Completed!");
                _puzzleData.Completed = true;
                StartCoroutine(OnPuzzleCompleted());
            }
        }

        /// <summary>
        /// Depth-first search that succeeds on reaching the exit slot with an East opening. It
        /// steps only to an unvisited neighbour that is open back toward the current tile. Tiles
        /// are appended while returning, so the route 3, 4, 5 is stored as 5, 4, 3.
        /// </summary>
        private bool RecursiveFindPath(PipePuzzlePiece piece)
        {
            if ((piece.Index == _endIndex) && (piece.ValidConnections[(int)Direction.East]))
            {
                _piecesPath.Add(piece);
                return true;
            }

            // Marking before recursing stops the search from looping around cycles of connected
            // tiles. The exit tile is marked here too when it lacks an East opening, and the
            // search continues through it.
            piece.HasBeenVisited = true;

            for (int i = 0; i < piece.ValidConnections.Count; ++i)
            {

                if (piece.ValidConnections[i])
                {

                    PipePuzzlePiece nextPiece = GetNeighborInDirection(piece, (Direction)i);

                    if ((nextPiece != null) && (!nextPiece.HasBeenVisited) && (nextPiece.ValidConnections[(int)GetOppositeDirection((Direction)i)]))
                    {
                        if (RecursiveFindPath(nextPiece))
                        {
                            _piecesPath.Add(piece);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// All four defined values return from the switch; North is only a fallback after logging.
        /// </summary>
        private Direction GetOppositeDirection(Direction originalDirection)
        {
            switch(originalDirection)
            {
                case Direction.North:
                    return Direction.South;
                case Direction.East:
                    return Direction.West;
                case Direction.South:
                    return Direction.North;
                case Direction.West:
                    return Direction.East;
                default:
                    DebugBehaviour.LogError("Something terrible occured - GetOppositeDirection given null value?");
                    break;
            }
            return Direction.North;
        }

        /// <summary>
        /// Slots are numbered row * 3 + column, so North is -3, South is +3 and East/West are ±1.
        /// East is refused for the right column (2, 5, 8) and West for the left column (0, 3, 6),
        /// which stops a step from wrapping into another row. North and South are instead caught by
        /// the 0-8 range check; for example, slot 1 North gives -2, which returns null.
        /// </summary>
        private PipePuzzlePiece GetNeighborInDirection(PipePuzzlePiece piece, Direction direction)
        {
            int pieceIndex = piece.Index;

            switch (direction)
            {
                case Direction.North:
                    {
                        pieceIndex -= 3;
                        break;
                    }
                case Direction.East:
                    {
                        if ((pieceIndex - 2) % 3 == 0)
                        {
                            return null;
                        }
                        ++pieceIndex;
                        break;
                    }
                case Direction.South:
                    {
                        pieceIndex += 3;
                        break;
                    }
                case Direction.West:
                    {
                        if (pieceIndex % 3 == 0)
                        {
                            return null;
                        }
                        --pieceIndex;
                        break;
                    }
                default:
                    break;
            }

            // Validate indexing.
            if (pieceIndex < 0 || pieceIndex > 8)
            {
                return null;
            }

            // PuzzlePieces is kept in slot order by OnLetGoPiece, so the list position equals the
            // slot.
            return PuzzlePieces[pieceIndex];
        }

        /// <summary>
        /// After a short pause it plays the transition sound and sets the animator's SkinType (1
        /// for Pipes, 2 for Wires). It then colours the path from start tile to exit tile at
        /// 0.2-second steps and raises PuzzleCompleted 2.5 seconds later.
        /// </summary>
        private IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds(0.5f);
            AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
            if(_puzzleData.PuzzleSkin == PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin.Pipes)
            {
                CompletionAnimator.SetInteger("SkinType", 1);
            }
            else if (_puzzleData.PuzzleSkin == PipePuzzleManager.PuzzlePipeData.PipePuzzleSkin.Wires)
            {
                CompletionAnimator.SetInteger("SkinType", 2);
            }
            // Walks backwards because _piecesPath is stored exit-first.
            for (int i = _piecesPath.Count - 1; i >= 0; --i)
            {
                _piecesPath[i].TileSprite.color = _colorOrange;
                yield return new WaitForSeconds(0.2f);
            }
            yield return new WaitForSeconds(2.5f);
            PuzzleCompleted();
        }


        /// <summary>
        /// Restores the collider and draw depth changed on click. With no valid hover target, the
        /// piece returns to its rest position. Otherwise the two pieces exchange layout entries,
        /// list positions, Index values and rest positions, then tween to their new rests and count
        /// as one move.
        /// </summary>
        private void OnLetGoPiece(PipePuzzlePiece puzzlePiece)
        {
            _curSelectedPiece.PuzzlePieceCollider.enabled = true;
            _curSelectedPiece.TileSprite.depth = -1;
            if (_curHighlightedPiece == null)
            {
                puzzlePiece.TweenToRestPosition();
                _curSelectedPiece = null;
            }
            else
            {
                AudioController.PlaySound(SoundID.Puzzles_Click);
                // This is captured before the selected piece's rest position is overwritten, so
                // the other piece can receive it.
                var originalPos = puzzlePiece.RestPosition;

                _puzzleData.PuzzleLayout[_curSelectedPiece.Index] = _curHighlightedPiece.GetPieceData();
                _puzzleData.PuzzleLayout[_curHighlightedPiece.Index] = _curSelectedPiece.GetPieceData();

                // Both list writes read the Index values before those values are exchanged below;
                // swapping the Index values first would write both pieces to the wrong slots.
                PuzzlePieces[_curSelectedPiece.Index] = _curHighlightedPiece;
                PuzzlePieces[_curHighlightedPiece.Index] = _curSelectedPiece;

                var indexHold = _curSelectedPiece.Index;
                _curSelectedPiece.Index = _curHighlightedPiece.Index;
                _curHighlightedPiece.Index = indexHold;
                _curSelectedPiece.RestPosition = _curHighlightedPiece.RestPosition;
                _curHighlightedPiece.RestPosition = originalPos;
                _curSelectedPiece.TweenToRestPosition();
                _curHighlightedPiece.TweenToRestPosition();

                _curMoveCount++;
                _puzzleData.TotalMoves++;
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);
                _curSelectedPiece = null;
                _curHighlightedPiece = null;
                _swapHighlight.gameObject.SetActive(false);
                CheckForWin();
            }
        }

        /// <summary>
        /// Selects the piece for dragging and moves the highlight from the previously interacted
        /// piece. The collider is disabled and the depth raised to 5 until release restores them.
        /// Only the clicked piece and the pieces whose Index is listed as adjacent in _swapTable
        /// are marked swappable.
        /// </summary>
        private void OnClickedPiece(PipePuzzlePiece puzzlePiece)
        {
            if(_lastInteractedPiece != null)
            {
                _lastInteractedPiece.ClearHighlight();
            }
            AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            _lastInteractedPiece = puzzlePiece;

            _curSelectedPiece.HighlightPiece(_colorOrange);
            _curSelectedPiece.PuzzlePieceCollider.enabled = false;
            _curSelectedPiece.TileSprite.depth = 5;
            _curHighlightedPiece = null;

            for (int i = 0; i < PuzzlePieces.Count; i++)
            {
                PuzzlePieces[i].IsSwappablePiece = false;
            }
            puzzlePiece.IsSwappablePiece = true;

            var swapIndices = _swapTable[puzzlePiece.Index];
            for (int i = 0; i < swapIndices.Count; i++)
            {
                for (int j = 0; j < PuzzlePieces.Count; j++)
                {
                    // Pieces are matched by their Index field, that is by slot rather than by
                    // position in the list.
                    if (PuzzlePieces[j].Index == swapIndices[i])
                    {
                        PuzzlePieces[j].IsSwappablePiece = true;
                        break;
                    }
                }
            }
        }

        private void OnHoverPiece(PipePuzzlePiece puzzlePiece)
        {
            // A hover over nothing, over a non-adjacent piece, or with no drag in progress clears
            // the target. A release in that state then sends the dragged piece back.
            if (puzzlePiece == null || !puzzlePiece.IsSwappablePiece || _curSelectedPiece == null)
            {
                _curHighlightedPiece = null;
                _swapHighlight.gameObject.SetActive(false);
            }
            else
            {
                _curHighlightedPiece = puzzlePiece;
                _swapHighlight.gameObject.SetActive(true);
                _swapHighlight.transform.position = puzzlePiece.transform.position;
            }
        }

        /// <summary>
        /// Removing each handler before adding it keeps a piece from getting a duplicate
        /// subscription if InitializePuzzle runs again on the same pieces.
        /// </summary>
        private void RegisterPuzzlePieceEvents(PipePuzzlePiece toRegister)
        {
            toRegister.HoverPiece -= OnHoverPiece;
            toRegister.HoverPiece += OnHoverPiece;

            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;

            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.LetGoPiece += OnLetGoPiece;
        }

        private void UnregisterPuzzlePieceEvents(PipePuzzlePiece toRegister)
        {
            toRegister.HoverPiece -= OnHoverPiece;
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.ClickedPiece -= OnClickedPiece;
        }
        #endregion
    }
}
