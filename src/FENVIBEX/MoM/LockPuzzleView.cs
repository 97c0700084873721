/*
 * Lock puzzle panel: CreateLockPuzzle sets up the manager from save data, subscribes to its move
 * and completion events, and seeds the labels with zero moves against the saved total. It also
 * swaps in the mechanical background when that skin is chosen. Show plays the tween forward, and
 * Hide reverses it before reporting completion.
 */
using UnityEngine;
using System.Collections;

namespace FENVIBEX.MoM
{
public class LockPuzzleView : PuzzleViewBase
{
	public TweenPosition ViewTween;
	public LockPuzzleManager LockPuzzle;
    public UITexture PuzzleBackground;
    public Texture MechanicalBGTexture;



	void OnDestroy()
	{
		if (LockPuzzle != null)
		{
			UnregisterPuzzleEvents(LockPuzzle);
		}
	}

	public void CreateLockPuzzle(LockPuzzleManager.LockPuzzleData saveData)
	{
		LockPuzzle.SetUpLockPuzzle(saveData);
		RegisterPuzzleEvents(LockPuzzle);

		InitializeAbilityType(saveData.AbilityType);
		OnMoveCountUpdated(0, saveData.TotalMoves);

        // Only the mechanical skin changes the texture; otherwise the background assigned in the
        // scene stays.
        if (saveData.PuzzleSkin == LockPuzzleManager.LockPuzzleData.LockPuzzleSkin.Mechanical)
        {
            PuzzleBackground.mainTexture = MechanicalBGTexture;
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


	private void RegisterPuzzleEvents(LockPuzzleManager lockPuzzle)
	{
		// make sure we don't subscribe more than once
		lockPuzzle.MoveMade -= OnMoveCountUpdated;
		lockPuzzle.MoveMade += OnMoveCountUpdated;
		lockPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
		lockPuzzle.PuzzleCompleted += OnPuzzleCompleted;
	}

	private void UnregisterPuzzleEvents(LockPuzzleManager lockPuzzle)
	{
		lockPuzzle.MoveMade -= OnMoveCountUpdated;
		lockPuzzle.PuzzleCompleted -= OnPuzzleCompleted;
	}

	private IEnumerator CoroutineHide()
	{
		yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(ViewTween));

		// Fires only once the reverse tween has finished.
		PuzzleClosedEvent(LockPuzzle.IsComplete);
	}
}
}
