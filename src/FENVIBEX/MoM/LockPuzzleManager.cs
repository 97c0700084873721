/*
 * Runs a sliding-block lock puzzle on a 6 by 6 grid of sockets. SetUpLockPuzzle first builds the
 * sockets, then spawns a length-2 or length-3 piece for each save-data entry and marks the sockets
 * each piece covers as occupied. Selecting a piece frees its sockets and limits its drag to the
 * free run along its axis. Releasing it snaps it to the nearest socket, counts a move if its cell
 * changed, reoccupies its sockets and writes the new position back into the save data. Dropping
 * the goal piece onto the goal socket marks the puzzle completed and raises PuzzleCompleted.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
    public class LockPuzzleManager : MonoBehaviour
    {
        /// <summary>
        /// Save state for one lock puzzle; PuzzlePieces is both the layout read at setup and the
        /// record rewritten after each move, indexed by each piece's PieceNum.
        /// </summary>
        public class LockPuzzleData : PuzzleDataBase
        {
            /// <summary>
            /// Sprite names for pieces are built from this value, and the view picks its background
            /// from it.
            /// </summary>
            public enum LockPuzzleSkin
            {
                Wooden,
                Mechanical
            }

            public string ReferenceID;
            public PuzzleAbilityType AbilityType;
            public LockPuzzlePiece.PuzzlePieceData[] PuzzlePieces;
            public LockPuzzleSkin PuzzleSkin;
        }

        /// <summary>
        /// curMoves counts moves since this setup; totalMoves is the save data's count, so it
        /// includes earlier sessions.
        /// </summary>
        public delegate void MoveMadeDelegate(int curMoves, int totalMoves);
        public event MoveMadeDelegate MoveMade;

        public delegate void PuzzleCompletedDelegate();
        public event PuzzleCompletedDelegate PuzzleCompleted;


        /// <summary>
        /// Local spacing between socket columns and rows: socket (x, y) sits at (x * xSpaceValue, y
        /// * ySpaceValue) under SocketGridParent.
        /// </summary>
        public float xSpaceValue;
        public float ySpaceValue;
        public GameObject SocketPrefab;
        public GameObject SocketGridParent;
        public GameObject PuzzlePieceParent;
        public GameObject PuzzlePiece_Size2;
        public GameObject PuzzlePiece_Size3;
        /// <summary>
        /// Extra socket outside the grid; only the goal piece is ever snapped or limited to it, and
        /// landing on it solves the puzzle.
        /// </summary>
        public LockPuzzleSocket GoalSocket;

        public UILabel LabelReferenceID;

        /// <summary>
        /// Row index of the goal line; the goal piece reaches the goal from column 5 of this row.
        /// </summary>
        private const int kGoalLine = 3;
        private const int kGridWidth = 6;
        private const int kGridHeight = 6;

        /// <summary>
        /// Indexed [x, y], with x from 0 to kGridWidth - 1 and y from 0 to kGridHeight - 1.
        /// </summary>
        private LockPuzzleSocket[,] _socketGrid;
        private List<LockPuzzlePiece> _puzzlePieces;
        private LockPuzzleData _puzzleData;
        /// <summary>
        /// Moves made since the last SetUpLockPuzzle; unlike TotalMoves it restarts from zero at
        /// each setup.
        /// </summary>
        private int _curMoveCount;
        

        public void SetUpLockPuzzle(LockPuzzleData lockPuzzleData)
        {
            _puzzleData = lockPuzzleData;
            _curMoveCount = 0;

            _puzzlePieces = new List<LockPuzzlePiece>();
            _socketGrid = new LockPuzzleSocket[kGridWidth, kGridHeight];

            LabelReferenceID.text = "ID: " + _puzzleData.ReferenceID;
            
            // Sockets must exist before pieces, since piece creation reads socket positions and
            // marks socket occupancy.
            CreateSocketGrid();
            CreatePuzzlePieces(_puzzleData.PuzzlePieces);
        }

        /// <summary>
        /// False before any setup; after that it mirrors the save data's Completed flag, which
        /// PuzzleSolved sets.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                if (_puzzleData == null)
                {
                    return false;
                }
                else
                {
                    return _puzzleData.Completed;
                }
            }
        }
        
        /// <summary>
        /// Drops this manager's handlers from every piece it created, including a Deselected
        /// handler left by a drag still in progress.
        /// </summary>
        public void OnDestroy()
        {
            if (_puzzlePieces != null)
            {
                foreach (var p in _puzzlePieces)
                {
                    UnregisterPuzzlePieceEvents(p);
                }
            }
        }

        /// <summary>
        /// Creates one socket per cell, row by row, names it Socket_(x,y) and stores its
        /// coordinates; a failed spawn logs and stops, leaving later cells null.
        /// </summary>
        public void CreateSocketGrid()
        {
            for (int i = 0; i < kGridHeight; i++)
            {
                for (int j = 0; j < kGridWidth; j++)
                {
                    Vector3 newLocation = new Vector3(j * xSpaceValue, i * ySpaceValue, 0);
                    GameObject newSocket = NGUITools.AddChild(SocketGridParent, SocketPrefab);
                    if (newSocket == null)
                    {
                        DebugBehaviour.LogError("newSocket is null");
                        return;
                    }
                    _socketGrid[j, i] = newSocket.GetComponent<LockPuzzleSocket>();
                    if (_socketGrid[j, i] == null)
                    {
                        DebugBehaviour.LogError("LockPuzzleSocket component is null");
                        return;
                    }
                    newSocket.transform.localPosition = newLocation;
                    newSocket.name = "Socket_(" + j + "," + i + ")";
                    _socketGrid[j, i].LocationX = j;
                    _socketGrid[j, i].LocationY = i;
                }
            }
        }

        /// <summary>
        /// Index i becomes the piece's PieceNum, which ties the piece back to this array when its
        /// position is saved.
        /// </summary>
        public void CreatePuzzlePieces(LockPuzzlePiece.PuzzlePieceData[] puzzlePieces)
        {
            for (int i = 0; i < puzzlePieces.Length; i++)
            {
                if (puzzlePieces[i].IsGoalPiece)
                {
                    LockPuzzlePiece newGoalPiece = CreateNewPuzzlePiece(puzzlePieces[i], i);
                    newGoalPiece.IsGoalPiece = true;
                    // Replaces the length-based sprite set during creation with the skin's key
                    // sprite, e.g. Piece_Wooden_Key.
                    newGoalPiece.PuzzleSprite.spriteName = string.Format("Piece_{0}_Key", _puzzleData.PuzzleSkin);
                    continue;
                }
                CreateNewPuzzlePiece(puzzlePieces[i], i);
            }
        }

        /// <summary>
        /// Freeing the piece's own sockets first keeps them from blocking its drag range;
        /// Deselected is subscribed per selection and removed again on release.
        /// </summary>
        public void OnPuzzlePieceSelected(LockPuzzlePiece puzzlePiece)
        {
            puzzlePiece.Deselected -= OnPuzzlePieceDeselected;
            puzzlePiece.Deselected += OnPuzzlePieceDeselected;
            EmptySockets(puzzlePiece);
            puzzlePiece.SetDragLimits(GetMinValidSocket(puzzlePiece), GetMaxValidSocket(puzzlePiece));
        }

        public void OnPuzzlePieceDeselected(LockPuzzlePiece puzzlePiece)
        {
            puzzlePiece.Deselected -= OnPuzzlePieceDeselected;
            // Snaps to the nearest socket along the piece's axis, or to GoalSocket for the goal
            // piece.
            LockPuzzleSocket newSocket = GetNearestSocket(puzzlePiece);

            // Check if the piece has moved
            if (puzzlePiece.PiecePosX != newSocket.LocationX || puzzlePiece.PiecePosY != newSocket.LocationY)
            {
                // A drag that ends in its starting cell counts nothing; otherwise both the
                // persistent and the per-session counters go up by one.
                _puzzleData.TotalMoves++;
                _curMoveCount++;

                Common.AudioController.PlaySound(SoundID.Puzzles_Move);

                // Notify any listeners about the move
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);
            }

            // On the goal branch the piece tweens to the goal socket without updating its grid
            // position, reoccupying sockets or writing its entry back.
            if (newSocket == GoalSocket)
            {

                puzzlePiece.TweenToSocket(GoalSocket);
                Common.AudioController.PlaySound(SoundID.Puzzles_Unlock);
                PuzzleSolved();
            }
            else
            {
                puzzlePiece.PiecePosX = newSocket.LocationX;
                puzzlePiece.PiecePosY = newSocket.LocationY;
                puzzlePiece.TweenToSocket(_socketGrid[puzzlePiece.PiecePosX, puzzlePiece.PiecePosY]);
                OccupySockets(puzzlePiece);

                // Keeps the save data's layout in step with the board, so a save taken mid-puzzle
                // restores this position.
                _puzzleData.PuzzlePieces[puzzlePiece.PieceNum] = puzzlePiece.GetPieceData();
            }
        }

        /// <summary>
        /// Returns null on bad position, bad length or a prefab without LockPuzzlePiece; only a
        /// piece it creates is added to the list.
        /// </summary>
        private LockPuzzlePiece CreateNewPuzzlePiece(LockPuzzlePiece.PuzzlePieceData pieceData, int pieceNum)
        {
            if (pieceData.PiecePosX >= kGridWidth || pieceData.PiecePosY >= kGridHeight)
            {
                DebugBehaviour.LogError("Puzzle piece location larger than grid: (" + pieceData.PiecePosX + "," + pieceData.PiecePosY + ").");
                return null;
            }

            GameObject newPiecePrefab;

            // use the pieceLength to figure out which prefab to use
            if (pieceData.PieceLength == 2)
            {
                newPiecePrefab = PuzzlePiece_Size2;
            }
            else if (pieceData.PieceLength == 3)
            {
                newPiecePrefab = PuzzlePiece_Size3;
            }
            else
            {
                DebugBehaviour.LogError("Puzzle piece setup with incorrect size: " + pieceData.PieceLength);
                newPiecePrefab = null;
                return null;
            }

            // Spawned at the anchor socket's world position, so the piece's origin lines up with
            // socket (PiecePosX, PiecePosY).
            GameObject newPiece = GameObject.Instantiate(
                newPiecePrefab,
                _socketGrid[pieceData.PiecePosX, pieceData.PiecePosY].transform.position,
                Quaternion.identity) as GameObject;
            // New objects get instantiated in the middle of the scene
            // So, we need to set the parent & local scale explicitly
            newPiece.transform.parent = PuzzlePieceParent.transform;
            newPiece.transform.localScale = Vector3.one;

            LockPuzzlePiece newLockPuzzlePiece = newPiece.GetComponent<LockPuzzlePiece>();
            if (newLockPuzzlePiece == null)
            {
                return null;
            }

            newLockPuzzlePiece.Direction = pieceData.Orientation;
            newLockPuzzlePiece.PieceLength = pieceData.PieceLength;
            newLockPuzzlePiece.PiecePosX = pieceData.PiecePosX;
            newLockPuzzlePiece.PiecePosY = pieceData.PiecePosY;
            // PieceNum is the index into the save data's PuzzlePieces array.
            newLockPuzzlePiece.PieceNum = pieceNum;
            
            // Initialize() must be called after the above parameters are set
            newLockPuzzlePiece.Initialize();
            // Sprite name joins skin and length, e.g. Piece_Mechanical_3 for a length-3 piece on
            // the mechanical skin.
            newLockPuzzlePiece.PuzzleSprite.spriteName = string.Format("Piece_{0}_{1}", _puzzleData.PuzzleSkin, newLockPuzzlePiece.PieceLength);
            _puzzlePieces.Add(newLockPuzzlePiece);

            // Only Selected is subscribed here; Deselected is added when the piece is picked up.
            RegisterPuzzlePieceEvents(newLockPuzzlePiece);
            OccupySockets(newLockPuzzlePiece);
            return newLockPuzzlePiece;
        }

        /// <summary>
        /// Scans the piece's row if it is horizontal, or its column if vertical, measuring from the
        /// piece's current world position to each socket and keeping the closest; on a tie the
        /// lower index wins.
        /// </summary>
        private LockPuzzleSocket GetNearestSocket(LockPuzzlePiece puzzlePiece)
        {
            LockPuzzleSocket nearestSocket = null;
            float nearestDist = float.PositiveInfinity;

            if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal)
            {
                for (int i = 0; i < kGridWidth; i++)
                {
                    float dist = Vector3.Distance(puzzlePiece.transform.position,
                        _socketGrid[i, puzzlePiece.PiecePosY].transform.position);
                    if (dist < nearestDist)
                    {
                        nearestDist = dist;
                        nearestSocket = _socketGrid[i, puzzlePiece.PiecePosY];
                    }
                }
            }
            else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical)
            {
                for (int i = 0; i < kGridHeight; i++)
                {
                    float dist = Vector3.Distance(puzzlePiece.transform.position,
                        _socketGrid[puzzlePiece.PiecePosX, i].transform.position);
                    if (dist < nearestDist)
                    {
                        nearestDist = dist;
                        nearestSocket = _socketGrid[puzzlePiece.PiecePosX, i];
                    }
                }
            }

            // For the goal piece the goal socket competes as well, and a snap to column 5 of the
            // goal row is also turned into reaching the goal.
            if (puzzlePiece.IsGoalPiece)
            {
                float distFromGoal = Vector3.Distance(puzzlePiece.transform.position, GoalSocket.transform.position);
                if (distFromGoal < nearestDist)
                {
                    nearestDist = distFromGoal;
                    nearestSocket = GoalSocket;
                }
                if (nearestSocket == _socketGrid[5, kGoalLine])
                {
                    nearestSocket = GoalSocket;
                }
            }

            return nearestSocket;
        }

        /// <summary>
        /// Returns the lowest anchor socket the piece can slide to before an occupied cell. For
        /// example, a horizontal piece anchored at x 3 with x 1 occupied has x 3 and x 2 free, x 1
        /// stops the scan, and the limit is (2, y). Returns null if the first cell checked is
        /// occupied.
        /// </summary>
        private LockPuzzleSocket GetMinValidSocket(LockPuzzlePiece puzzlePiece)
        {
            int minSocket = 99;
            LockPuzzleSocket min = null;

            if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal)
            {
                for (int i = puzzlePiece.PiecePosX; i >= 0; i--)
                {
                    if (_socketGrid[i, puzzlePiece.PiecePosY].IsOccupied)
                    {
                        break;
                    }
                    minSocket = i;
                    min = _socketGrid[minSocket, puzzlePiece.PiecePosY];
                }
            }
            else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical)
            {
                // Vertical pieces cover the anchor and the cells below it in index, so the scan
                // starts at the lowest covered cell and adds PieceLength - 1 back to get the
                // anchor. For example, length 3 at y 4 starts at y 2; with y 1 free and y 0
                // occupied, the limit anchor is y 3.
                for (int i = puzzlePiece.PiecePosY - (puzzlePiece.PieceLength - 1); i >= 0; i--)
                {
                    if (_socketGrid[puzzlePiece.PiecePosX, i].IsOccupied)
                    {
                        break;
                    }
                    minSocket = i + puzzlePiece.PieceLength - 1 ;
                    min = _socketGrid[puzzlePiece.PiecePosX, minSocket];
                }
            }
            
            return min;
        }

        /// <summary>
        /// Mirrors GetMinValidSocket toward higher indices. The horizontal scan starts at the
        /// rightmost covered cell and subtracts PieceLength - 1 to get the anchor: a length-2 piece
        /// at x 1 with cells 2, 3 and 4 free and 5 occupied gets anchor 3.
        /// </summary>
        private LockPuzzleSocket GetMaxValidSocket(LockPuzzlePiece puzzlePiece)
        {
            int maxSocket = 99;
            LockPuzzleSocket max = null;

            if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal)
            {
                for (int i = puzzlePiece.PiecePosX + (puzzlePiece.PieceLength-1);  i < kGridWidth; i++)
                {                    
                    if (_socketGrid[i, puzzlePiece.PiecePosY].IsOccupied)
                    {
                        break;
                    }
                    maxSocket = i - (puzzlePiece.PieceLength - 1);
                    max = _socketGrid[maxSocket, puzzlePiece.PiecePosY];
                }
            }
            else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical)
            {
                // A vertical anchor is the highest covered cell, so scanning upward from the
                // anchor itself needs no offset.
                for (int i = puzzlePiece.PiecePosY; i < kGridHeight; i++)
                {
                    if (_socketGrid[puzzlePiece.PiecePosX, i].IsOccupied)
                    {
                        break;
                    }
                    maxSocket = i;
                    max = _socketGrid[puzzlePiece.PiecePosX, maxSocket];
                }
            }

            // Anchor 4 on the goal row means a length-2 piece covers columns 4 and 5, the row's
            // end, so the goal piece may be dragged on to the goal socket.
            if (max == _socketGrid[4, kGoalLine] && puzzlePiece.IsGoalPiece)
            {
                max = GoalSocket;
            }

            return max;
        }

        /// <summary>
        /// Lists the sockets a piece covers, starting at its anchor: rightward for horizontal,
        /// downward in y index for vertical. For example, vertical length 3 at (2, 4) gives (2, 4),
        /// (2, 3), (2, 2); entries stay null for any other direction.
        /// </summary>
        private LockPuzzleSocket[] GetSocketsForPiece(LockPuzzlePiece puzzlePiece)
        {
            LockPuzzleSocket[] retval = new LockPuzzleSocket[puzzlePiece.PieceLength];
            int i = 0;

            if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Horizontal)
            {
                for (int j = puzzlePiece.PiecePosX; j < puzzlePiece.PiecePosX + puzzlePiece.PieceLength; j++)
                {
                    retval[i] = _socketGrid[j, puzzlePiece.PiecePosY];
                    i++;
                }
            }
            else if (puzzlePiece.Direction == LockPuzzlePiece.DragDirection.Vertical)
            {
                for (int j = puzzlePiece.PiecePosY; j > puzzlePiece.PiecePosY - puzzlePiece.PieceLength; j--)
                {
                    retval[i] = _socketGrid[puzzlePiece.PiecePosX, j];
                    i++;
                }
            }

            return retval;
        }

        /// <summary>
        /// Occupy and Empty bracket a drag: sockets are freed on selection and reoccupied on
        /// release unless the piece reached the goal.
        /// </summary>
        private void OccupySockets(LockPuzzlePiece puzzlePiece)
        {
            LockPuzzleSocket[] retval = GetSocketsForPiece(puzzlePiece);
            foreach (LockPuzzleSocket s in retval)
            {
                s.IsOccupied = true;
            }
        }

        private void EmptySockets(LockPuzzlePiece puzzlePiece)
        {
            LockPuzzleSocket[] retval = GetSocketsForPiece(puzzlePiece);
            foreach (LockPuzzleSocket s in retval)
            {
                s.IsOccupied = false;
            }
        }

        /// <summary>
        /// Tells every piece the puzzle is done before flagging the save data and raising
        /// PuzzleCompleted.
        /// </summary>
        private void PuzzleSolved()
        {   
            foreach (LockPuzzlePiece p in _puzzlePieces)
            {
                p.LockPuzzleCompleted();
            }

            _puzzleData.Completed = true;
            PuzzleCompleted();
        }

        private void RegisterPuzzlePieceEvents(LockPuzzlePiece toRegister)
        {
            // make sure we don't subscribe more than once
            toRegister.Selected -= OnPuzzlePieceSelected;
            toRegister.Selected += OnPuzzlePieceSelected;
        }

        /// <summary>
        /// Deselected is removed too, because a piece destroyed mid-drag still holds it.
        /// </summary>
        private void UnregisterPuzzlePieceEvents(LockPuzzlePiece toRegister)
        {
            toRegister.Selected -= OnPuzzlePieceSelected;
            toRegister.Deselected -= OnPuzzlePieceDeselected;
        }
    }
}
