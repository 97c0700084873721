/*
 * Builds one investigator portrait per investigator once game data is ready, and plays a
 * full-screen phase overlay when a phase begins. Start polls until GameData.IsInitialized, adds an
 * InvestigatorPrefab child under InvestigatorTable for each investigator, sets its texture from
 * LoadImage and repositions the table. BeginInvestigatorPhase and BeginMythosPhase each play a
 * sound and run the same coroutine with their own alpha tween and position tweens. That coroutine
 * fades the overlay in, holds it, sets the HUD tint and fades it out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_GamePhaseTransition : MonoBehaviour
	{
		private void Awake()
		{
			this._investigatorTextures = new List<Texture2D>(6);
		}

		private void OnDestroy()
		{
			if (this._investigatorTextures != null)
			{
				for (int i = 0; i < this._investigatorTextures.Count; i++)
				{
					Resources.UnloadAsset(this._investigatorTextures[i]);
				}
			}
		}

		private IEnumerator Start()
		{
			// Waits one frame per check, so the investigator list is read only after
			// initialization.
			while (!GameData.IsInitialized)
			{
				yield return null;
			}

			if (MoM_InvestigatorManager.Investigators == null)
			{
				yield break;
			}

			for (int i = 0; i < MoM_InvestigatorManager.Investigators.Count; i++)
			{
				GameObject investObj = NGUITools.AddChild(InvestigatorTable.gameObject, this.InvestigatorPrefab);
				UITexture investTex = investObj.GetComponent<UITexture>();
				// A prefab without a UITexture ends the coroutine, so later investigators get no
				// portrait and the table is not repositioned.
				if (investTex == null)
				{
					yield break;
				}
				investTex.mainTexture = MoM_InvestigatorManager.Investigators[i].LoadImage();
			}

			this.InvestigatorTable.Reposition();
			yield break;
		}

		public void BeginInvestigatorPhase()
		{
			FENVIBEX.Common.AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
			base.StartCoroutine(this.CoroutineStartTransition(this.TweenInvestigator, this.InvestigatorAnimations));
		}

		public void BeginMythosPhase()
		{
			FENVIBEX.Common.AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
			base.StartCoroutine(this.CoroutineStartTransition(this.TweenMythos, this.MythosAnimations));
		}

		private IEnumerator CoroutineStartTransition(TweenAlpha phaseTween, TweenPosition[] positionTweens)
		{
			// The overlay is activated and forced fully opaque before the position tweens restart
			// and the fade plays.
			phaseTween.gameObject.SetActive(true);
			phaseTween.GetComponent<UIWidget>().alpha = 1f;
			foreach (TweenPosition tweenPos in positionTweens)
			{
				FENVIBEXTools.ResetPlayForward(tweenPos);
			}

			// Waits for the fade-in to finish, then keeps the overlay up for two seconds.
			yield return base.StartCoroutine(FENVIBEXTools.CoroutinePlayForward(phaseTween));
			yield return new WaitForSeconds(2f);

			// The tint changes while the overlay covers the screen; it passes true for every phase
			// except Mythos.
			MoM_TintManager.SetTint(GameController.CurrentPhase != GamePhase.Mythos);

			// Setting the factor to 1 makes the reverse play start from the fully shown end.
			phaseTween.tweenFactor = 1f;
			yield return base.StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(phaseTween));
			phaseTween.gameObject.SetActive(false);
			yield break;
		}

		public UnityEngine.GameObject InvestigatorPrefab;

		public UITable InvestigatorTable;

		public TweenAlpha TweenInvestigator;

		public TweenPosition[] InvestigatorAnimations;

		public TweenAlpha TweenMythos;

		public TweenPosition[] MythosAnimations;

		private List<Texture2D> _investigatorTextures;
	}
}
