/*
 * Runs a tower puzzle in which numbered pieces are moved between zones by pressing and releasing
 * them. A press selects a piece, turns it transparent and disables every piece collider. Zone
 * hover events record the target zone. On release the piece moves there if the zone accepts it,
 * and the move is counted, the saved layout is rebuilt and a win is checked. A win is one zone
 * holding every piece in strictly increasing order, and PuzzleCompleted follows one second later.
 * InitializePuzzle subscribes to the piece events, and SetUpTowerPuzzle then loads the layout into
 * the zones.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class TowerPuzzleManager : MonoBehaviour 
    {
        // Events
        public delegate void MoveMadeDelegate( int curMoves, int totalMoves);
		public event MoveMadeDelegate MoveMade;	
        public delegate void PuzzleCompletedDelegate();
		public event PuzzleCompletedDelegate PuzzleCompleted;

        // Prefabs
        public Texture BlockTexture;
        /// <summary>
        /// Both materials get the puzzle image. A piece uses the opaque one at rest and the
        /// transparent one while it is held.
        /// </summary>
        public Material PuzzleMatOpaque;
        public Material PuzzleMatTransparent;

        public List<TowerPuzzlePiece> PuzzlePieces;
        private TowerPuzzleZone[] _zones;
        private TowerPuzzleZone _curHoveredZone;
        private TowerPuzzlePiece _curSelectedPiece;
        private int _curMoveCount = 0;
        private PuzzleTowerData _puzzleData;

        #region TowerPuzzleData struct
        /// <summary>
        /// The height names how many pieces SetUpTowerPuzzle expects: 4, 5 or 6.
        /// </summary>
        public enum TowerPuzzleType
        {
            Height_4,
            Height_5,
            Height_6,
        }
        public class PuzzleTowerData : PuzzleDataBase
        {
            public TowerPuzzleType PuzzleType;
            public PuzzleAbilityType AbilityType;
            
            public bool UseUniqueTexture;
            public Texture PuzzleImage;
            /// <summary>
            /// One list of piece values for each zone, in zone order.
            /// </summary>
            public List<int>[] PuzzleLayout;

            public override string ToString()
            {
                string resultString = "Tower Puzzle Data -  ";
                for ( int zoneIndex = 0; zoneIndex < PuzzleLayout.Length; zoneIndex++ )
                {
                    resultString += "  Zone_" + (zoneIndex+1).ToString() + ": ";
                    for(int pieceIndex = 0; pieceIndex < PuzzleLayout[zoneIndex].Count; pieceIndex++)
                    {
                        resultString += PuzzleLayout[zoneIndex][pieceIndex].ToString();
                        if ( pieceIndex != PuzzleLayout[zoneIndex].Count - 1)
                        {
                            resultString += ", ";
                        }
                    }

                }

                return resultString;
            }
        }
        #endregion
        // TowerPuzzleData struct

        #region Tower Puzzle Methods
        public bool IsComplete
        {
            get
            {
                if( _puzzleData == null )
                    return false;
                return _puzzleData.Completed;
            }
        }

        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            for( int pieceIndex = 0; pieceIndex < PuzzlePieces.Count; pieceIndex++ )
            {
                RegisterPuzzlePieceEvents( PuzzlePieces[pieceIndex] );
            }
        }
       
        /// <summary>
        /// PuzzleImage is overwritten with BlockTexture when it is null or unique textures are off,
        /// so the caller's data object changes too. Setting mainTexture on these two materials
        /// changes every renderer that uses them.
        /// </summary>
        public void SetUpTowerPuzzle(PuzzleTowerData saveData, TowerPuzzleZone[] zones)
        {   
            _puzzleData = saveData;
            _zones = zones;

            if (_puzzleData.PuzzleImage == null || !_puzzleData.UseUniqueTexture)
            {
                _puzzleData.PuzzleImage = BlockTexture;
            }
            PuzzleMatOpaque.mainTexture = _puzzleData.PuzzleImage;
            PuzzleMatTransparent.mainTexture = _puzzleData.PuzzleImage;

            // create zone layout
            for( int zoneIndex = 0; zoneIndex < _zones.Length; zoneIndex++ )
            {
                // Removing before adding stops a zone from sending duplicate hover events if setup
                // runs again.
                _zones[zoneIndex].HoverPiece -= OnZoneHover;
                _zones[zoneIndex].HoverPiece += OnZoneHover;

                // set up pieces here for save data
                _zones[zoneIndex].SetupZone( _puzzleData.PuzzleLayout[zoneIndex], PuzzlePieces, _puzzleData.PuzzleType );
            }

            for( int pieceIndex = 0; pieceIndex < PuzzlePieces.Count; pieceIndex++)
            {
                // Pieces are initialized only after every zone has been set up from the layout.
                PuzzlePieces[pieceIndex].Initialize();
            }

            // A wrong piece count is only logged; the zones and pieces have already been set up by
            // this point.
            switch( _puzzleData.PuzzleType )
            {
                case TowerPuzzleType.Height_4:
                {
                    if ( PuzzlePieces.Count != 4)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 4 pieces - was given " + PuzzlePieces.Count.ToString());
                        return;
                    }
                    break;
                }
                case TowerPuzzleType.Height_5:
                {
                    if ( PuzzlePieces.Count != 5)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 5 pieces - was given " + PuzzlePieces.Count.ToString());
                        return;
                    }
                    break;
                }
                case TowerPuzzleType.Height_6:
                {
                    if ( PuzzlePieces.Count != 6)
                    {
                        DebugBehaviour.LogError("Tower Puzzle expected 6 pieces - was given " + PuzzlePieces.Count.ToString());
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the layout from the first three zones' current pieces and replaces PuzzleLayout
        /// with these new lists, so it needs at least three zones.
        /// </summary>
        void SavePuzzle()
        {
            List<int>[] savedPuzzle = new List<int>[3];
            for( int zoneIndex = 0; zoneIndex < savedPuzzle.Length; zoneIndex++ )
            {
                savedPuzzle[zoneIndex] = _zones[zoneIndex].GetTowerPieces();
            }

            _puzzleData.PuzzleLayout = savedPuzzle;
        }

        #endregion
        // Tower Puzzle Methods
        #region Tower Puzzle Event Handlers

        void OnLetGoPiece( TowerPuzzlePiece puzzlePiece )
        {
            // A piece counts as moved only when it is dropped on a zone other than its own whose
            // top piece is larger. Otherwise it just returns to rest.
            if ( _curHoveredZone != null && _curHoveredZone != puzzlePiece.CurZone && _curHoveredZone.isValidZone( puzzlePiece ) )
            {
                // The piece is removed from its old zone before it is added to the new one, and
                // then the new zone places it.
                puzzlePiece.CurZone.RemoveTopPiece( puzzlePiece );
                _curHoveredZone.AddTopPiece( puzzlePiece );

                _curHoveredZone.SetUpPiece( puzzlePiece );

                // Counting, saving and the win check run only for an accepted move.
                _curMoveCount++;
                _puzzleData.TotalMoves++;
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);
                SavePuzzle();
                CheckForWin();
            }
            
            // Whether or not the move happened, the held piece goes back to the opaque material
            // and tweens to its rest position. Every collider is also turned back on, undoing
            // OnClickedPiece.
            _curSelectedPiece.PuzzlePieceCollider.enabled = true;
            _curSelectedPiece.TileMesh.material = PuzzleMatOpaque;
            puzzlePiece.TweenToRestPosition();
            _curSelectedPiece = null;
            _curHoveredZone = null;
            for( int pieceIndex = 0; pieceIndex < PuzzlePieces.Count; pieceIndex++ )
            {
                PuzzlePieces[pieceIndex].PuzzlePieceCollider.enabled = true;
            }
        }
        /// <summary>
        /// A null zone, or the held piece's own zone, clears the target, so releasing there moves
        /// nothing. Hovers while no piece is held are ignored.
        /// </summary>
        void OnZoneHover( TowerPuzzleZone puzzleZone )
        {
            if ( puzzleZone == null )
            {
                _curHoveredZone = null;
                return;
            }
            if ( _curSelectedPiece == null )
            {
                return;
            }
            if (puzzleZone == _curSelectedPiece.CurZone )
            {
                _curHoveredZone = null;
                return;
            }

            _curHoveredZone = puzzleZone;
            puzzleZone.SetHighlight( true );
        }
        void OnClickedPiece( TowerPuzzlePiece puzzlePiece )
        {
            AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            // The colliders on all pieces stay off until OnLetGoPiece turns them back on.
            _curSelectedPiece.PuzzlePieceCollider.enabled = false;
            _curSelectedPiece.TileMesh.material = PuzzleMatTransparent;
            _curHoveredZone = null;
            for( int pieceIndex = 0; pieceIndex < PuzzlePieces.Count; pieceIndex++ )
            {
                PuzzlePieces[pieceIndex].PuzzlePieceCollider.enabled = false;
            }
        }

        private void CheckForWin()
        {
            // Stops a later move from starting the completion coroutine a second time.
            if (_puzzleData.Completed)
            {
                return;
            }

            for( int zoneIndex = 0; zoneIndex < _zones.Length; zoneIndex++)
            {
                if( _zones[zoneIndex].GetTowerPieces().Count == PuzzlePieces.Count)
                {
                    List<int> zonePieceList = _zones[zoneIndex].GetTowerPieces();
                    // Only a zone holding every piece is tested. pieceTop starts at -1, so each
                    // value must be greater than the one before it: for four pieces 0, 1, 2, 3
                    // wins, while 0, 2, 1, 3 fails at the third entry.
                    int pieceTop = -1;
                    bool isFound = true;
                    for( int pieceIndex = 0; pieceIndex < zonePieceList.Count; pieceIndex++)
                    {
                        if( zonePieceList[pieceIndex] > pieceTop)
                        {
                            pieceTop = zonePieceList[pieceIndex];
                        }
                        else
                        {
                            isFound = false;
                            break;
                        }
                    }

                    if( isFound )
                    {
                        _puzzleData.Completed = true;
                        StartCoroutine(OnPuzzleCompleted());
                    }
                }
            }
        }

        /// <summary>
        /// Two half-second waits, so PuzzleCompleted is raised one second after the win.
        /// </summary>
        IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds( 0.5f );

            yield return new WaitForSeconds( 0.5f );
            
            // solution has been solved
            PuzzleCompleted();
        }

        /// <summary>
        /// Removing before adding stops double subscriptions if InitializePuzzle runs again.
        /// </summary>
        void RegisterPuzzlePieceEvents( TowerPuzzlePiece toRegister)
        {
            toRegister.ClickedPiece -= OnClickedPiece;
            toRegister.ClickedPiece += OnClickedPiece;
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.LetGoPiece += OnLetGoPiece;
        }

        void UnregisterPuzzlePieceEvents( TowerPuzzlePiece toRegister)
        {
            toRegister.LetGoPiece -= OnLetGoPiece;
            toRegister.ClickedPiece -= OnClickedPiece;
        }
        #endregion 
        // Tower Puzzle Event Handlers
    }
}
