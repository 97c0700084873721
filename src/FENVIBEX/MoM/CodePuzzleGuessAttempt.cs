using UnityEngine;
using System.Collections.Generic;

namespace FENVIBEX.MoM
{
    public class CodePuzzleGuessAttempt : MonoBehaviour
    {
        public UITable GuessTable;
        public UITable ResultsTable;
        public GameObject ResultIndicatorPrefab;
        public GameObject GuessPiecePrefab;

        public const string kCorrectSocketSpriteName = "correctSocket";
        public const string kCorrectSymbolSpriteName = "correctSymbol";

        /// <summary>
        /// Builds the row's left part from the guessed values and its right part from the two match
        /// counts.
        /// </summary>
        public void DisplayGuessAttempt(CodePuzzleGuessData guessData, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
        {
            CreateGuessDisplay(guessData.SolutionGuess, skin);
            CreateResultDisplay(guessData.ExactMatches, guessData.CloseMatches);
        }

        //Guess Display functions
        private void CreateGuessDisplay(List<int> combination, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
        {
            // Adds one piece per guessed value, in socket order. Each piece is made
            // non-interactive so history rows ignore clicks and drags. If the prefab lacks the
            // piece component, the table is not repositioned.
            for(int i = 0; i < combination.Count; i++)
            {
                GameObject codePieceObj = NGUITools.AddChild(GuessTable.gameObject, GuessPiecePrefab);

                CodePuzzleCodePiece codePiece = codePieceObj.GetComponent<CodePuzzleCodePiece>();
                if (codePiece == null)
                    return;
                codePiece.Initialize(combination[i], skin);
                codePiece.isInteractible = false;
            }
            
            GuessTable.Reposition();
        }

        //Results functions
        private void CreateResultDisplay(int exactMatches, int closeMatches)
        {
            // Creates all exact-match indicators first, then all close-match ones. For example, 2
            // exact and 1 close creates two correctSocket sprites and then one correctSymbol
            // sprite. If the prefab lacks a UISprite, it returns early and skips the reposition.
            for(int i = 0; i < exactMatches; i++)
            {
                GameObject resultIndicatorObj = NGUITools.AddChild(ResultsTable.gameObject, ResultIndicatorPrefab);

                UISprite resultIndicatorSprite = resultIndicatorObj.GetComponent<UISprite>();
                if (resultIndicatorSprite == null)
                    return;
                
                resultIndicatorSprite.spriteName = kCorrectSocketSpriteName;
            }

            for(int i = 0; i < closeMatches; i++)
            {
                GameObject resultIndicatorObj = NGUITools.AddChild(ResultsTable.gameObject, ResultIndicatorPrefab);

                UISprite resultIndicatorSprite = resultIndicatorObj.GetComponent<UISprite>();
                if (resultIndicatorSprite == null)
                    return;
                
                resultIndicatorSprite.spriteName = kCorrectSymbolSpriteName;
            }
            
            ResultsTable.Reposition();
        }

        /// <summary>
        /// One scored guess: the values in socket order plus the exact and close counts.
        /// CodePuzzleManager keeps these in GuessHistory and replays them to rebuild the rows.
        /// </summary>
        [System.Serializable]
        public class CodePuzzleGuessData
        {
            public List<int> SolutionGuess;
            public int ExactMatches;
            public int CloseMatches;
        }
    }

}
