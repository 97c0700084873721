/*
 * Shows and hides the code puzzle panel with a position tween and passes the puzzle manager's
 * events on to the shared view logic. CreateCodePuzzle must run before the panel is used, because
 * it builds the puzzle from save data, subscribes to guess and completion events, and seeds the
 * move labels. Hiding waits for the reverse tween before it reports whether the puzzle was solved.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
public class CodePuzzleView : PuzzleViewBase
{
	public CodePuzzleManager CodePuzzle;
	public TweenPosition ViewTween;

	void Start()
	{
	}

	/// <summary>
	/// Removes the handlers so the manager's events no longer hold delegates to this destroyed
	/// view.
	/// </summary>
	void OnDestroy()
	{
		if (CodePuzzle != null)
		{
			UnregisterPuzzleEvents(CodePuzzle);
		}
	}


	public override void Show()
	{
		base.Show();
		gameObject.SetActive(true);
		FENVIBEXTools.ResetPlayForward(ViewTween);
	}

	public override void Hide()
	{
		base.Hide();

		StartCoroutine(CoroutineHide());
	}
	private IEnumerator CoroutineHide()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));

		// Runs only after the reverse tween has finished, so listeners hear about closing once the
		// panel is fully out.
		PuzzleClosedEvent(CodePuzzle.IsComplete);
	}

	public void CreateCodePuzzle(CodePuzzleManager.CodePuzzleData saveData)
	{
		CodePuzzle.SetUpPuzzle(saveData);
		RegisterPuzzleEvents(CodePuzzle);

		InitializeAbilityType(saveData.AbilityType);
		// Labels start at zero moves for this session against the saved total.
		OnMoveCountUpdated(0, saveData.TotalMoves);
	}
		

	protected override void OnMoveCountUpdated(int curMoves, int totalMoves)
	{
		LabelCurMoves.text = curMoves.ToString();
		LabelTotalMoves.text = totalMoves.ToString();
	}
		

	private void RegisterPuzzleEvents(CodePuzzleManager codePuzzle)
	{
		// make sure we don't subscribe more than once
		codePuzzle.GuessMade -= OnMoveCountUpdated;
		codePuzzle.GuessMade += OnMoveCountUpdated;
		codePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
		codePuzzle.PuzzleCompleted += OnPuzzleCompleted;
	}

	private void UnregisterPuzzleEvents(CodePuzzleManager codePuzzle)
	{
		codePuzzle.GuessMade -= OnMoveCountUpdated;
		codePuzzle.PuzzleCompleted -= OnPuzzleCompleted;
	}
}
}
