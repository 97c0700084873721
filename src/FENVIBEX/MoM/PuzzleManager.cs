/*
 * Keeps one save record per live puzzle action and moves puzzle state between those actions and
 * save data. RegisterPuzzle creates a record whose subtype matches the action and stores where the
 * action lives: the owner's full object name, the state name and the FSM index. Save copies each
 * action's live state into its record and returns them all. Load discards the current map, finds
 * the action for each unfinished record in the scene, initializes it from the record and maps it
 * again. The static methods forward to the singleton instance, and only Register and Unregister
 * also require s_initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace FENVIBEX.MoM
{
    public class MoM_PuzzleManager : SingletonBehaviour<MoM_PuzzleManager>
    {
        /// <summary>
        /// Map from action to record; created lazily by registration or Load, and null until then,
        /// in which case lookups and Save return null.
        /// </summary>
        private System.Collections.Generic.Dictionary<Actions.DisplayPuzzleBase, SavedPuzzle> _allInProgressPuzzles;

        protected override void Initialize()
        {
        }

        // Static Methods

        public static void RegisterPuzzle(Actions.DisplayPuzzleBase puzzle)
        {
            if (puzzle == null)
            {
                return;
            }
            // Registration before initialization is logged and dropped, so that puzzle gets no
            // record.
            if (!s_initialized)
            {
                DebugBehaviour.LogError("Manager not initialized yet");
                return;
            }

            // s_instance is cast to this type; a null or differently typed instance makes the call
            // do nothing.
            MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
            if (manager != null)
            {
                manager.ImplRegisterPuzzle(puzzle);
            }
        }

        public static void UnregisterPuzzle(Actions.DisplayPuzzleBase puzzle)
        {
            if (puzzle == null)
            {
                return;
            }
            if (!s_initialized)
            {
                DebugBehaviour.LogError("Manager not initialized yet");
                return;
            }

            MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
            if (manager != null)
            {
                manager.ImplUnregisterPuzzle(puzzle);
            }
        }

        /// <summary>
        /// Returns null when there is no instance or the action has no record.
        /// </summary>
        public static SavedPuzzle GetSavedPuzzle(Actions.DisplayPuzzleBase puzzleAction)
        {
            MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
            if (manager != null)
            {
                return manager.ImplGetSavedPuzzle(puzzleAction);
            }
            return null;
        }

        public static SavedPuzzle[] Save()
        {
            MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
            if (manager != null)
            {
                return manager.ImplSave();
            }
            return null;
        }

        /// <summary>
        /// Records whose objects are not in the scene when this runs are skipped and left out of
        /// the rebuilt map.
        /// </summary>
        public static void Load(SavedPuzzle[] savedPuzzleData)
        {
            MoM_PuzzleManager manager = s_instance as MoM_PuzzleManager;
            if (manager != null)
            {
                manager.ImplLoad(savedPuzzleData);
            }
        }

        // Private Methods

        private SavedPuzzle ImplGetSavedPuzzle(Actions.DisplayPuzzleBase puzzleAction)
        {
            if (_allInProgressPuzzles == null)
            {
                return null;
            }
            if (!_allInProgressPuzzles.ContainsKey(puzzleAction))
            {
                return null;
            }
            return _allInProgressPuzzles[puzzleAction];
        }

        /// <summary>
        /// Copies live state from each action into its record before the records are returned.
        /// </summary>
        private SavedPuzzle[] ImplSave()
        {
            if (_allInProgressPuzzles == null)
            {
                return null;
            }

            // Records created by registration match these branches, since their subtype was chosen
            // by the same type checks on the same action.
            foreach (var entry in _allInProgressPuzzles)
            {
                if (entry.Key is Actions.DisplaySlidePuzzle)
                {
                    Actions.DisplaySlidePuzzle slidePuzzle = entry.Key as Actions.DisplaySlidePuzzle;
                    SavedPuzzleSlide savedData = entry.Value as SavedPuzzleSlide;

                    savedData.TotalMoves = slidePuzzle.TotalMoves;
                    savedData.Completed = slidePuzzle.Completed;
                    savedData.CurrentLayout = slidePuzzle.CurrentLayout;
                }
                else if (entry.Key is Actions.DisplayLockPuzzle)
                {
                    Actions.DisplayLockPuzzle lockPuzzle = entry.Key as Actions.DisplayLockPuzzle;
                    SavedPuzzleLock savedData = entry.Value as SavedPuzzleLock;

                    savedData.TotalMoves = lockPuzzle.TotalMoves;
                    savedData.Completed = lockPuzzle.Completed;
                    savedData.CurrentLayout = lockPuzzle.CurrentLayout;
                }
                else if (entry.Key is Actions.DisplayCodePuzzle)
                {
                    Actions.DisplayCodePuzzle codePuzzle = entry.Key as Actions.DisplayCodePuzzle;
                    SavedPuzzleCode savedData = entry.Value as SavedPuzzleCode;

                    savedData.TotalMoves = codePuzzle.TotalMoves;
                    savedData.Completed = codePuzzle.Completed;
                    savedData.Solution = codePuzzle.Solution;
                    savedData.GuessHistory = codePuzzle.GuessHistory;
                }
                else if (entry.Key is Actions.DisplayTowerPuzzle)
                {
                    Actions.DisplayTowerPuzzle towerPuzzle = entry.Key as Actions.DisplayTowerPuzzle;
                    SavedTowerPuzzle savedData = entry.Value as SavedTowerPuzzle;

                    savedData.TotalMoves = towerPuzzle.TotalMoves;
                    savedData.Completed = towerPuzzle.Completed;
                    savedData.CurrentLayout = towerPuzzle.CurrentLayout;
                }
                else if (entry.Key is Actions.DisplayPipePuzzle)
                {
                    Actions.DisplayPipePuzzle pipePuzzle = entry.Key as Actions.DisplayPipePuzzle;
                    SavedPuzzlePipe savedData = entry.Value as SavedPuzzlePipe;

                    savedData.TotalMoves = pipePuzzle.TotalMoves;
                    savedData.Completed = pipePuzzle.Completed;
                    savedData.CurrentLayout = pipePuzzle.CurrentLayout;
                    savedData.Start_Left = pipePuzzle.StartLeft;
                    savedData.Exit_Right = pipePuzzle.ExitRight;
                }
                else if (entry.Key is Actions.DisplayRotatePuzzle)
                {
                    Actions.DisplayRotatePuzzle rotatePuzzle = entry.Key as Actions.DisplayRotatePuzzle;
                    SavedPuzzleRotate savedData = entry.Value as SavedPuzzleRotate;

                    savedData.TotalMoves = rotatePuzzle.TotalMoves;
                    savedData.Completed = rotatePuzzle.Completed;
                    savedData.CurrentLayout = rotatePuzzle.CurrentLayout;
                }
                else
                {
                    // Actions of other types get no state copied; their plain record is still
                    // returned below.
                    DebugBehaviour.LogError("Unknown puzzle type detected: " + entry);
                }
            }
            // Completed puzzles are included here, but Load skips them.
            return _allInProgressPuzzles.Values.ToArray<SavedPuzzle>();
        }

        private void ImplLoad(SavedPuzzle[] savedPuzzleData)
        {
            // A null array leaves the current map untouched; any other input replaces it, even an
            // empty one.
            if (savedPuzzleData == null)
            {
                return;
            }
            if (_allInProgressPuzzles != null)
            {
                _allInProgressPuzzles.Clear();
            }
            else
            {
                _allInProgressPuzzles = new System.Collections.Generic.Dictionary<Actions.DisplayPuzzleBase, SavedPuzzle>();
            }

            GameObject foundPiece;
            PlayMakerFSM[] fsm = null;
            HutongGames.PlayMaker.FsmState foundState = null;
            Actions.DisplayPuzzleBase puzzleAction = null;
            for (int i = 0; i < savedPuzzleData.Length; i++)
            {
                // Finished puzzles are not restored, so Load gives their actions no record.
                if (savedPuzzleData[i] == null || savedPuzzleData[i].Completed)
                {
                    continue;
                }

                // From here on, each lookup failure skips the record silently: missing object, FSM
                // index out of range, missing state, or no enabled puzzle action.
                foundPiece = GameObject.Find(savedPuzzleData[i].GameObjectName);
                if (foundPiece == null)
                {
                    continue;
                }

                // a given FSMType may have multiple puzzles attached to different states
                fsm = foundPiece.GetComponents<PlayMakerFSM>();
                if (fsm == null || fsm.Length <= 0 || savedPuzzleData[i].FSMIndex >= fsm.Length || savedPuzzleData[i].FSMIndex < 0)
                {
                    continue;
                }

                // FSMIndex picks the component when the object has several PlayMakerFSMs, and
                // StateName then picks the state within it.
                foundState = fsm[savedPuzzleData[i].FSMIndex].Fsm.GetState(savedPuzzleData[i].StateName);
                if (foundState == null)
                {
                    continue;
                }


                // Uses the first enabled puzzle action in the state.
                puzzleAction = foundState.Actions.FirstOrDefault((HutongGames.PlayMaker.FsmStateAction action) =>
                        action.Enabled && action is Actions.DisplayPuzzleBase) as Actions.DisplayPuzzleBase;

                if (puzzleAction == null)
                {
                    continue;
                }

                //since all puzzles are extended from DisplayPuzzleBase, casting is necessary.
                if (puzzleAction is Actions.DisplaySlidePuzzle)
                {
                    (puzzleAction as Actions.DisplaySlidePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleSlide);
                }
                else if (puzzleAction is Actions.DisplayLockPuzzle)
                {
                    (puzzleAction as Actions.DisplayLockPuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleLock);
                }
                else if (puzzleAction is Actions.DisplayCodePuzzle)
                {
                    (puzzleAction as Actions.DisplayCodePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleCode);
                }
                else if (puzzleAction is Actions.DisplayTowerPuzzle)
                {
                    (puzzleAction as Actions.DisplayTowerPuzzle).InitializeData(savedPuzzleData[i] as SavedTowerPuzzle);
                }
                else if (puzzleAction is Actions.DisplayPipePuzzle)
                {
                    (puzzleAction as Actions.DisplayPipePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzlePipe);
                }
                else if (puzzleAction is Actions.DisplayRotatePuzzle)
                {
                    (puzzleAction as Actions.DisplayRotatePuzzle).InitializeData(savedPuzzleData[i] as SavedPuzzleRotate);
                }
                // An action matching none of the types is still mapped, though not initialized; a
                // second record resolving to the same action makes Dictionary.Add throw.
                _allInProgressPuzzles.Add(puzzleAction, savedPuzzleData[i]);
            }
        }

        private void ImplRegisterPuzzle(Actions.DisplayPuzzleBase puzzle)
        {
            if (puzzle == null)
            {
                return;
            }

            if (_allInProgressPuzzles == null)
            {
                _allInProgressPuzzles = new System.Collections.Generic.Dictionary<Actions.DisplayPuzzleBase, SavedPuzzle>();
            }
            // An action that is already mapped keeps its record, including one restored by Load,
            // so registering again does not reset saved progress.
            if (_allInProgressPuzzles.ContainsKey(puzzle))
            {
                return;
            }


            //since all puzzles are extended from DisplayPuzzleBase, casting is necessary.
            SavedPuzzle savedData = null;
            // The subtype chosen here decides which branch of ImplSave fills the record;
            // unrecognized action types get a plain SavedPuzzle.
            if (puzzle is Actions.DisplaySlidePuzzle)
            {
                savedData = new SavedPuzzleSlide();
            }
            else if (puzzle is Actions.DisplayLockPuzzle)
            {
                savedData = new SavedPuzzleLock();
            }
            else if (puzzle is Actions.DisplayCodePuzzle)
            {
                savedData = new SavedPuzzleCode();
            }
            else if (puzzle is Actions.DisplayTowerPuzzle)
            {
                savedData = new SavedTowerPuzzle();
            }
            else if (puzzle is Actions.DisplayPipePuzzle)
            {
                savedData = new SavedPuzzlePipe();
            }
            else if (puzzle is Actions.DisplayRotatePuzzle)
            {
                savedData = new SavedPuzzleRotate();
            }
            else
            {
                savedData = new SavedPuzzle();
            }

            // These location fields are what ImplLoad uses to find the action again.
            savedData.GameObjectName = FENVIBEXTools.GetFullName(puzzle.Owner);
            savedData.StateName = puzzle.State.Name;

            // a given gameobject may have multiple fsm's attached, which may each pass through this state
            Common.FsmSerializer serializer = puzzle.Owner.GetComponent<Common.FsmSerializer>();
            // Without an FsmSerializer, FSMIndex stays 0, so Load uses the first PlayMakerFSM on
            // the object.
            if (serializer != null)
            {
                savedData.FSMIndex = serializer.IndexOfFSM(puzzle.Fsm.Owner as PlayMakerFSM);
                // A negative index is logged, but the record is still added; Load will skip it.
                if (savedData.FSMIndex < 0)
                {
                    DebugBehaviour.LogErrorFormat("Invalid index found for DisplayPuzzleBase: GameObject: {0}, State: {1}",
                        savedData.GameObjectName, savedData.StateName);
                }
            }

            _allInProgressPuzzles.Add(puzzle, savedData);
        }

        private void ImplUnregisterPuzzle(Actions.DisplayPuzzleBase puzzle)
        {
            if (puzzle == null)
            {
                return;
            }

            if (_allInProgressPuzzles == null)
            {
                return;
            }
            // Once removed, the puzzle's state is left out of the next Save; a key that is not
            // present is ignored.
            _allInProgressPuzzles.Remove(puzzle);
        }
    }

    [System.Serializable]
    public class SavedPuzzleSlide : SavedPuzzle
    {
        public int[] CurrentLayout;
    }

    [System.Serializable]
    public class SavedTowerPuzzle : SavedPuzzle
    {
        public System.Collections.Generic.List<int>[] CurrentLayout;
    }

    [System.Serializable]
    public class SavedPuzzleLock : SavedPuzzle
    {
        public LockPuzzlePiece.PuzzlePieceData[] CurrentLayout;
    }
    
    [System.Serializable]
    public class SavedPuzzleCode : SavedPuzzle
    {
        public System.Collections.Generic.List<CodePuzzleGuessAttempt.CodePuzzleGuessData> GuessHistory;
        public System.Collections.Generic.List<int> Solution;
    }
    
    [System.Serializable]
    public class SavedPuzzlePipe : SavedPuzzle
    {
        public PipePuzzleManager.PuzzlePipeData.PipeTileData[] CurrentLayout;
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Start_Left;
        public PipePuzzleManager.PuzzlePipeData.PipePuzzleEdgeConnection Exit_Right;
    }
    
    [System.Serializable]
    public class SavedPuzzleRotate : SavedPuzzle
    {
        public RotatePuzzleManager.RotatePuzzleData.RotateDialData[] CurrentLayout;
    }

    /// <summary>
    /// Base record: GameObjectName, FSMIndex and StateName locate the action on load, while
    /// TotalMoves and Completed hold progress; it is also used as is for unrecognized action types.
    /// </summary>
    [System.Serializable]
    public class SavedPuzzle
    {
        public string GameObjectName;
        public int FSMIndex;
        public string StateName;
        public int TotalMoves;
        public bool Completed;
    }
}
