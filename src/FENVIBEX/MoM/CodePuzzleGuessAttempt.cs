/*
 * Shows one past guess as a row. Each guessed symbol appears as a non-interactive piece, followed
 * by one marker per exact match and one per close match. The nested data class holds the guess and
 * its two counts, and it is marked serializable so it can be stored in the puzzle's guess history.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace FENVIBEX.MoM
{

	public class CodePuzzleGuessAttempt : MonoBehaviour {

		[Serializable]
		public class CodePuzzleGuessData
		{
			public List<int> SolutionGuess;
			public int		 ExactMatches;
			public int 		 CloseMatches;
		}
		
		public UITable GuessTable;
		public UITable ResultsTable;

		public GameObject ResultIndicatorPrefab;
		public GameObject GuessPiecePrefab;

		public const string kCorrectSocketSpriteName 	= "correctSocket";
		public const string kCorrectSymbolSpriteName	= "correctSymbol";

		public void DisplayGuessAttempt(CodePuzzleGuessData guessData, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			CreateGuessDisplay(guessData.SolutionGuess, skin);

			CreateResultDisplay(guessData.ExactMatches, guessData.CloseMatches);
		}

		void CreateGuessDisplay(List<int> combination, CodePuzzleManager.CodePuzzleData.CodePuzzleSkin skin)
		{
			for(int i = 0; i < combination.Count; i++)
			{
				GameObject newCodePieceObj = NGUITools.AddChild(GuessTable.gameObject, GuessPiecePrefab);

				CodePuzzleCodePiece newCodePiece = newCodePieceObj.GetComponent<CodePuzzleCodePiece>();

				if(newCodePiece == null)
					return;

				newCodePiece.Initialize(combination[i], skin);
				// Turning off interaction makes these display copies ignore clicks and drags. They
				// are also never registered with the piece manager.
				newCodePiece.isInteractible = false;
			}

			GuessTable.Reposition();
		}

		void CreateResultDisplay(int exactMatches, int closeMatches)
		{
			// Exact markers are added before close markers. For example, 2 exact and 1 close give
			// two correctSocket sprites, then one correctSymbol.
			for(int i = 0; i < exactMatches; i++)
			{
				GameObject resultIndicatorObj = NGUITools.AddChild(ResultsTable.gameObject, ResultIndicatorPrefab);

				UISprite indicatorSprite = resultIndicatorObj.GetComponent<UISprite>();

				// A prefab without a UISprite ends the method, which skips the remaining markers
				// and the table layout.
				if(indicatorSprite == null)
					return;

				indicatorSprite.spriteName = kCorrectSocketSpriteName;
			} 

			for(int j = 0; j < closeMatches; j++)
			{
				GameObject resultIndicatorObj = NGUITools.AddChild(ResultsTable.gameObject, ResultIndicatorPrefab);
				
				UISprite indicatorSprite = resultIndicatorObj.GetComponent<UISprite>();
				
				if(indicatorSprite == null)
					return;
				
				indicatorSprite.spriteName = kCorrectSymbolSpriteName;
			}

			ResultsTable.Reposition();
		}
	}

}
