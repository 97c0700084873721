/*
 * Starts a rotate puzzle as soon as the scene runs. It builds puzzle data from inspector fields,
 * has RotatePuzzleManager create a solution, and hands the result to PuzzleViewController together
 * with a close callback.
 */
using FENVIBEX.MoM;
using FENVIBEX.Tools;
using UnityEngine;

namespace FENVIBEX.Tests
{
    public class TestPuzzle : MonoBehaviour
    {
        public RotatePuzzleManager.RotatePuzzleData.RotatePuzzleSkin PuzzleSkin;

        /// <summary>
        /// Range only clamps the inspector sliders, so values assigned from code are not limited.
        /// </summary>
        [Range(3, 12)]
        public int Difficulty;

        [Range(3, 6)]
        public int SymbolsUsed;

        [Range(0, 18)]
        public int DialSymbolsHidden;

        [Range(0, 6)]
        public int SolutionSymbolsHidden;

        // Start is called before the first frame update
        void Start()
        {
            RotatePuzzleManager.RotatePuzzleData data = new RotatePuzzleManager.RotatePuzzleData
            {
                Difficulty = Difficulty,
                PuzzleSkin = PuzzleSkin,
                NumberOfSymbols = SymbolsUsed,
                NumberOfSymbolsHidden = DialSymbolsHidden,
                NumberOfSolutionsHidden = SolutionSymbolsHidden
            };

            // The returned data replaces the local one, so the view gets the version that carries
            // the solution.
            data = RotatePuzzleManager.CreatePuzzleSolution(data);

            PuzzleViewController.StartRotatePuzzle(data, OnPuzzleClosed);
        }

        /// <summary>
        /// Receives whether the puzzle was completed; this test ignores it.
        /// </summary>
        private void OnPuzzleClosed(bool completed)
        {
        }
    }
}
