/*
 * Runs the four-dial rotate puzzle. The static CreatePuzzleSolution builds a new layout with the
 * same symbol sequence on every ring, some slots hidden, and the rings after the first turned by
 * the difficulty. At runtime InitializePuzzle must run before SetUpRotatePuzzle, which copies each
 * layout entry onto a dial and initializes it. A press on a dial selects and highlights it, and
 * RotatePieceRight and RotatePieceLeft then turn the last pressed dial one 60-degree step. Each
 * turn writes the new orientation back into the shared data, raises MoveMade and checks for a win,
 * which needs every dial at Orientation_0; a win raises PuzzleCompleted after a short delay.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class RotatePuzzleManager : MonoBehaviour
    {
        public delegate void MoveMadeDelegate( int curMoves, int totalMoves );
		public event MoveMadeDelegate MoveMade;	
		
        public delegate void PuzzleCompletedDelegate( );
		public event PuzzleCompletedDelegate PuzzleCompleted;

        /// <summary>
        /// Highlight colour for the selected dial: RGB 255, 128, 73 scaled into the 0 to 1 range
        /// that Color expects.
        /// </summary>
        private Color _colorOrange = new Color(255 / 255.0f, 128 / 255.0f, 73 / 255.0f);

        // puzzle pieces
        const int _numDials = 4;
        /// <summary>
        /// Six symbol slots per dial, one for each 60-degree orientation step.
        /// </summary>
        const int _dialSize = 6;
        /// <summary>
        /// Counts moves since InitializePuzzle. RotatePiece reports it together with
        /// _puzzleData.TotalMoves, which starts from whatever the loaded data holds.
        /// </summary>
        private int _curMoveCount = 0;
        [SerializeField]
        public List<RotatePuzzleDial> PuzzleDials;
        public List<UISprite> SymbolImages;

        public Animator CompletionAnimator;

        /// <summary>
        /// Filled in InitializePuzzle with each dial's starting local position, in PuzzleDials
        /// order.
        /// </summary>
        private List<Vector3> _puzzlePiecePos;
        private RotatePuzzleDial _curSelectedPiece;
        private RotatePuzzleData _puzzleData;

        /// <summary>
        /// The dial the rotate buttons act on. It is null until the first press, so
        /// RotatePieceRight and RotatePieceLeft do nothing before then.
        /// </summary>
        private RotatePuzzleDial _lastInteractedPiece;

        #region RotatePuzzleData struct
        public class RotatePuzzleData : PuzzleDataBase
        {
            public enum RotatePuzzleSkin
            {
                Stone,
                Metal,
            }
            public enum RotateDialType
            {
                Dial_Solution,
                Dial_Inner,
                Dial_Middle,
                Dial_Outer
            }
            /// <summary>
            /// The values equal the angle in degrees, which lets CreatePuzzleSolution cast a
            /// computed multiple of 60 straight to an orientation.
            /// </summary>
            public enum RotateDialOrientation
            {
                Orientation_0   = 0 ,
                Orientation_60  = 60 ,
                Orientation_120 = 120 ,
                Orientation_180 = 180 ,
                Orientation_240 = 240 ,
                Orientation_300 = 300
            }
            
            [Serializable]
            public class RotateDialData
            {
                public RotateDialOrientation DialOrientation = RotateDialOrientation.Orientation_0;
                /// <summary>
                /// Defaults to four slots. CreatePuzzleSolution replaces it with six slots, and
                /// SetUpRotatePuzzle copies whatever length the data holds.
                /// </summary>
                public int[] SymbolOrder = new int[_dialSize-2];
            }

            //data

            public RotateDialData[] PuzzleLayout;
            public int NumberOfSymbols;         // 0 - 6
            public int NumberOfSymbolsHidden;   // before matching the solution
            public int NumberOfSolutionsHidden; // only on top turn ring
            public int Difficulty;              // how many times to turn each ring during puzzle setup
            public RotatePuzzleSkin PuzzleSkin;

            public PuzzleAbilityType AbilityType;

            /// <summary>
            /// Adds each ring entry's string form after a space, in ring order.
            /// </summary>
            public override string ToString()
            {
                string resultString = "Layout: ";
                for( int ringIndex = 0; ringIndex < PuzzleLayout.Length; ringIndex++ )
                {
                    resultString += " " + PuzzleLayout[ringIndex];
                }
                return resultString;
            }
        }
        #endregion
        // RotatePuzzleData struct

        #region RotatePuzzle methods
        void OnDestroy()
        {
            // Unhooks this manager from the click event of every dial in PuzzleDials.
            for(int pieceIndex = 0; pieceIndex < PuzzleDials.Count; pieceIndex++)
            {
                UnregisterPuzzlePieceEvents( PuzzleDials[ pieceIndex ] );
            }
        }

        public bool IsComplete
        {
            get
            {
                // Reports false until SetUpRotatePuzzle has supplied data.
                if( _puzzleData == null )
                    return false;
                return _puzzleData.Completed;
            }
        }

        /// <summary>
        /// Must run before SetUpRotatePuzzle. It resets the session move count, records dial
        /// positions and subscribes to each dial's click.
        /// </summary>
        public void InitializePuzzle()
        {
            _curMoveCount = 0;
            _puzzlePiecePos = new List<Vector3>();
            for( int pieceIndex = 0; pieceIndex < PuzzleDials.Count; pieceIndex++ )
            {
                _puzzlePiecePos.Add( PuzzleDials[pieceIndex].transform.localPosition );
                RegisterPuzzlePieceEvents( PuzzleDials[pieceIndex] );
            }
        }

       // assumes you have instantiated the struct
        public static RotatePuzzleData CreatePuzzleSolution(RotatePuzzleData initialData)
        {
            // Creates four rings, each with a six-slot SymbolOrder. Below, these arrays are
            // replaced by copies of the filled sequence.
            initialData.PuzzleLayout = new RotatePuzzleData.RotateDialData[_numDials];
            
            for( int dialIndex = 0; dialIndex < initialData.PuzzleLayout.Length; dialIndex++ )
            {
                initialData.PuzzleLayout[dialIndex] = new RotatePuzzleData.RotateDialData();
                initialData.PuzzleLayout[dialIndex].SymbolOrder = new int[_dialSize];
            }
            
            // track order of solution
            int firstSymbol = 0;
            List<int> solutionArray = new List<int>();
            // With fewer than six symbols the run starts at a random symbol, and with six it
            // starts at 0. Indices wrap modulo six, so four symbols starting at 3 give 3, 4, 5, 0.
            if ( initialData.NumberOfSymbols < _dialSize )
            {
                firstSymbol = UnityEngine.Random.Range(0,initialData.NumberOfSymbols );
            }
            
            for( int symbolIndex = 0; symbolIndex < initialData.NumberOfSymbols; symbolIndex++ )
            {
                solutionArray.Add( (firstSymbol + symbolIndex) % _dialSize );
            }
            
            // fill solution with random variating of item
            int loopSize = solutionArray.Count;
            List<int> populatedArray = new List<int>();
            // The six slots are filled from the solution run. For counts other than 3 to 6,
            // populatedArray stays empty and each ring gets an empty SymbolOrder.
            switch( loopSize )
            {
                default:
                {
                    break;
                }
                // For three symbols a, b, c, slots 0 to 2 get a, b, c in order. Slot 4 is b or c
                // at random, and slots 3 and 5 are any of the three.
                case 3:
                {
                    // 1, 2, 3, 1, 2, 2 (3, 4, 5)
                    for(int symbolCopyIndex = 0; symbolCopyIndex < _dialSize; symbolCopyIndex++)
                    {
                        if ( symbolCopyIndex < 3 )
                        {
                            populatedArray.Add( solutionArray[symbolCopyIndex] );
                        }
                        else if ( symbolCopyIndex == 4 )
                        {
                            if ( UnityEngine.Random.Range(0, 2) == 0 )
                            {
                                populatedArray.Add( solutionArray[1] );
                            }
                            else
                            {
                                populatedArray.Add( solutionArray[2] );
                            }
                        }
                        else
                        {
                            populatedArray.Add( solutionArray[ UnityEngine.Random.Range(0, solutionArray.Count)] );
                        }
                    }
                    break;    
                }
                // Four to six symbols fill the first slots in run order and fill any slots left
                // over with random repeats. With six symbols the run fills every slot and no
                // random pick happens.
                case 4:
                case 5:
                case 6:                
                {
                    // 0, 1, 2, 3, 4, 5
                    for(int symbolCopyIndex = 0; symbolCopyIndex < _dialSize; symbolCopyIndex++)
                    {
                        if ( symbolCopyIndex < solutionArray.Count )
                        {
                            populatedArray.Add( solutionArray[symbolCopyIndex] );
                        }
                        else
                        {
                            populatedArray.Add( solutionArray[ UnityEngine.Random.Range(0, solutionArray.Count)] );
                        }
                    }
                    break;  
                }
            }
            
            
            // determine which rings will have hidden symbols
            
            int[] symbolsHiddenInfo = new int[_numDials];
            // Ring 0 hides NumberOfSolutionsHidden slots. NumberOfSymbolsHidden is split evenly
            // over rings 1 to 3, and each leftover goes to a random ring among them, possibly the
            // same ring twice. For example, 7 hidden gives 2 each plus 1 extra, so one ring hides
            // 3.
            symbolsHiddenInfo[0] = initialData.NumberOfSolutionsHidden;
            int symbolsForEachRing = initialData.NumberOfSymbolsHidden / (_numDials-1);
            for( int ringIndex = 1; ringIndex < _numDials; ringIndex++ )
            {
                symbolsHiddenInfo[ringIndex] = symbolsForEachRing;
            }
            
            int numberOfExtra = initialData.NumberOfSymbolsHidden % (_numDials-1);
            
            for( int extraSymbolIndex = 0; extraSymbolIndex < numberOfExtra; extraSymbolIndex++)
            {
                // Unity's integer Range excludes its upper bound, so this picks ring 1, 2 or 3 and
                // never ring 0.
                int ringIndex = UnityEngine.Random.Range(1,_numDials );
                symbolsHiddenInfo[ringIndex]++;
            }
            // determine which symbols will be hidden
            for( int initialIndex = 0; initialIndex < initialData.PuzzleLayout.Length; initialIndex++ )
            {
                // ToArray gives each ring its own copy, so hiding slots on one ring below leaves
                // the other rings as they are.
                initialData.PuzzleLayout[initialIndex].SymbolOrder = populatedArray.ToArray();
            }
            List<int> remainingHiddenIndexes = new List<int>();
            for( int symbolHiddenIndex = 0; symbolHiddenIndex < symbolsHiddenInfo.Length; symbolHiddenIndex++ )
            {
                remainingHiddenIndexes.Clear(); 
                // Each ring starts from all six slot indexes. Removing each picked index keeps a
                // ring from hiding the same slot twice, so a ring's hidden count must stay at six
                // or below.
                remainingHiddenIndexes = Enumerable.Range( 0, _dialSize ).ToList();
                for( int numIndex = 0; numIndex < symbolsHiddenInfo[symbolHiddenIndex]; numIndex++ )
                {
                    // randomly remove a symbol
                    int randomIndex = UnityEngine.Random.Range( 0, remainingHiddenIndexes.Count ); // which index in remaining hidden list
                    initialData.PuzzleLayout[symbolHiddenIndex].SymbolOrder[remainingHiddenIndexes[randomIndex]] = -1;  // set up hidden index value
                    remainingHiddenIndexes.RemoveAt( randomIndex );  // remove from remaining slots
                }
            }
            
            // prune difficulty by y moves
            int[] turnInfo = new int[_numDials];
            // Difficulty is split like the hidden counts: an even share for rings 1 to 3 plus
            // leftovers on random rings. For example, Difficulty 5 gives each of those rings one
            // turn, and two more turns land on random rings among them.
            turnInfo[0] = initialData.Difficulty;
            int turnCounts = initialData.Difficulty / (_numDials-1);
            for( int ringIndex = 1; ringIndex < _numDials; ringIndex++ )
            {
                turnInfo[ringIndex] = turnCounts;
            }
            
            int numberOfExtraTurns = initialData.Difficulty % (_numDials-1);
            
            for( int extraSymbolIndex = 0; extraSymbolIndex < numberOfExtraTurns; extraSymbolIndex++)
            {
                int ringIndex = UnityEngine.Random.Range(1,_numDials );
                turnInfo[ringIndex]++;
            }
            
            for(int dialIndex = 0; dialIndex < initialData.PuzzleLayout.Length; dialIndex++ )
            {
                if ( dialIndex > 0 ) // don't modify top index
                {
                    // Each ring picks one random direction and applies it to its whole turn count.
                    // A ring whose count is zero or a multiple of six stays at Orientation_0.
                    bool isReverse = false;
                    if ( UnityEngine.Random.Range(0,2) == 1 )
                    {
                        isReverse = true;
                    }
                    
                    // Every pass writes the same value, so the result is the total turn count
                    // times 60, wrapped within 360, in a random direction. For example, 2 turns
                    // gives 120, or 360-120 = 240.
                    for(int turnCount = 0; turnCount < turnInfo[dialIndex];turnCount++ ) // items to remove
                    {
                        if ( isReverse )
                        {
                            initialData.PuzzleLayout[dialIndex].DialOrientation = (RotatePuzzleData.RotateDialOrientation)((turnInfo[dialIndex] * 60) % 360);
                        }
                        else
                        {
                            // The total is wrapped within 360, so any turn count gives a named
                            // orientation.
                            initialData.PuzzleLayout[dialIndex].DialOrientation = (RotatePuzzleData.RotateDialOrientation)((360 - (turnInfo[dialIndex]*60) % 360) % 360);
                        }
                    }
                }   
            }
            
            // Returns the same object that was passed in, now filled.
            return initialData;
        }
        
        /// <summary>
        /// Keeps a reference to the data, so later moves write into the caller's object. A wrong
        /// ring count is only logged; the loop still runs over every layout entry and needs a dial
        /// for each one.
        /// </summary>
        public void SetUpRotatePuzzle( RotatePuzzleData saveData )
        {
            _puzzleData = saveData;
            
            // sanity check
            if ( _puzzleData.PuzzleLayout.Length != _numDials)
            {
                Debug.LogErrorFormat("Rotate puzzle requires 4 pieces, and found {0}!", _puzzleData.PuzzleLayout.Length );
            }
            
            for( int pieceIndex = 0; pieceIndex < _puzzleData.PuzzleLayout.Length; pieceIndex++)
            {
                // Each dial gets its own copy of the symbol order. Orientation is set before
                // Initialize because Initialize snaps the texture to it without animation.
                PuzzleDials[pieceIndex].SymbolOrder = new int[_puzzleData.PuzzleLayout[pieceIndex].SymbolOrder.Length];
                _puzzleData.PuzzleLayout[pieceIndex].SymbolOrder.CopyTo( PuzzleDials[pieceIndex].SymbolOrder, 0);
                PuzzleDials[pieceIndex].Orientation = _puzzleData.PuzzleLayout[pieceIndex].DialOrientation;
                // Index lets RotatePiece write the dial's new orientation back into the matching
                // layout entry.
                PuzzleDials[pieceIndex].Index = pieceIndex;
                PuzzleDials[pieceIndex].Initialize( _puzzleData.PuzzleSkin );
            }
        }

        /// <summary>
        /// Returns the live data object, whose orientations and TotalMoves each tracked move has
        /// updated.
        /// </summary>
        public RotatePuzzleData SaveRotatePuzzle()
        {
            return _puzzleData;
        }

        public void RotatePieceRight( )
        {
            // Does nothing until a dial has been pressed, and takes no moves once the puzzle is
            // marked completed.
            if ( _lastInteractedPiece != null && !_puzzleData.Completed )
            {
                RotatePiece( _lastInteractedPiece, true );
            }
        }  

        public void RotatePieceLeft( )
        {
            if ( _lastInteractedPiece != null && !_puzzleData.Completed )
            {
                RotatePiece( _lastInteractedPiece, false );
            }
        }
        
        /// <summary>
        /// Steps the dial one orientation clockwise or counter-clockwise, wrapping between
        /// Orientation_300 and Orientation_0. A dial that is still tweening ignores the call, so a
        /// quick second press is dropped, not queued.
        /// </summary>
        void RotatePiece( RotatePuzzleDial piece, bool isClockwise, bool trackStats = true )
        {
            // make sure its not currently tweening
            if( piece.IsTweening )
            {
                return;
            }
      
            // change to new orientation
            switch( piece.Orientation)
            {
                case RotatePuzzleData.RotateDialOrientation.Orientation_0:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_60); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_300); 
                    }
                    break;
                }   
                case RotatePuzzleData.RotateDialOrientation.Orientation_60:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_120); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_0); 
                    }
                    break;
                } 
                case RotatePuzzleData.RotateDialOrientation.Orientation_120:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_180); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_60); 
                    }
                    break;
                } 
                case RotatePuzzleData.RotateDialOrientation.Orientation_180:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_240); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_120); 
                    }
                    break;
                } 
                case RotatePuzzleData.RotateDialOrientation.Orientation_240:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_300); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_180); 
                    }
                    break;
                } 
                case RotatePuzzleData.RotateDialOrientation.Orientation_300:
                {
                    if ( isClockwise )
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_0); 
                    }
                    else
                    {
                        piece.SetRotation(RotatePuzzleData.RotateDialOrientation.Orientation_240); 
                    }
                    break;
                } 
            }
            
            // With trackStats false the dial turns, but nothing is counted, written into the data
            // or checked for a win. GetPieceData already returns the new orientation because
            // SetRotation sets it before the tween finishes.
            if( trackStats )
            {
                _curMoveCount++;
                _puzzleData.TotalMoves++;
                _puzzleData.PuzzleLayout[piece.Index].DialOrientation = piece.GetPieceData();
                MoveMade(_curMoveCount, _puzzleData.TotalMoves);
                CheckForWin();
            }
        }

        /// <summary>
        /// The puzzle is solved only when every dial, the first one included, sits at
        /// Orientation_0. For generated data every ring holds the same symbol sequence, so this is
        /// where the rings line up. Once Completed is set the rotate methods stop, so the
        /// completion coroutine starts only once.
        /// </summary>
        void CheckForWin()
        {
            bool isFirstDialComplete = true;
            for( int pieceIndex = 0; pieceIndex < PuzzleDials.Count; pieceIndex++ )
            {
                if (PuzzleDials[pieceIndex].Orientation != RotatePuzzleData.RotateDialOrientation.Orientation_0 )
                {
                    isFirstDialComplete = false;
                }

            }
            
            // if puzzle has been solved, switch controls and set up animations
            if( isFirstDialComplete )
            {
                _puzzleData.Completed = true;
                StartCoroutine(OnPuzzleCompleted());
            }
        }

        /// <summary>
        /// PuzzleCompleted is raised 0.6 seconds after the win. The animator's SkinType is set
        /// between the two waits, 1 for Stone and 2 for Metal.
        /// </summary>
        IEnumerator OnPuzzleCompleted()
        {
            yield return new WaitForSeconds( 0.5f );
			AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
            if ( _puzzleData.PuzzleSkin == RotatePuzzleData.RotatePuzzleSkin.Stone )
            {
                CompletionAnimator.SetInteger("SkinType", 1);
            }
            else if ( _puzzleData.PuzzleSkin == RotatePuzzleData.RotatePuzzleSkin.Metal )
            {
                CompletionAnimator.SetInteger("SkinType", 2);
            }
            yield return new WaitForSeconds( 0.1f );
            
            // solution has been solved
			PuzzleCompleted();
        }

        #endregion
        // RotatePuzzle Methods

        #region RotatePuzzle Event Handlers

        // Events we are listening for on the puzzle objects
        void OnClickedPiece( RotatePuzzleDial puzzlePiece )
        {
            // Only one dial is highlighted at a time: the previous one is cleared before the new
            // one is tinted orange.
            if( _lastInteractedPiece != null)
            {
                _lastInteractedPiece.ClearHighlight();
            }

            AudioController.PlaySound(SoundID.Puzzles_Click);
            _curSelectedPiece = puzzlePiece;
            _lastInteractedPiece = puzzlePiece;
            _curSelectedPiece.HighlightPiece( _colorOrange);
        }

		/// <summary>
		/// Removing before adding stops a dial from getting a second subscription when
		/// InitializePuzzle runs more than once. Removing a handler that is not attached has no
		/// effect.
		/// </summary>
		void RegisterPuzzlePieceEvents( RotatePuzzleDial toRegister)
        {
            toRegister.ClickedPiece -= OnClickedPiece;
			toRegister.ClickedPiece += OnClickedPiece;
        }

        void UnregisterPuzzlePieceEvents( RotatePuzzleDial toRegister)
        {
            toRegister.ClickedPiece -= OnClickedPiece;
        }
        #endregion 
        // RotatePuzzle Event Handlers

    }
}
