/*
 * Shows the investigator cards and plays the full-screen banner that marks a switch to the
 * investigator or Mythos phase. Start waits until GameData holds a model, adds one card per
 * investigator to the table, loads each image, and keeps the image so OnDestroy can unload it.
 * Each Begin method plays the same sound and runs the shared transition coroutine with that
 * phase's alpha tween and position tweens.
 */
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MoM_GamePhaseTransition : MonoBehaviour
	{
		public GameObject InvestigatorPrefab;

		public UITable InvestigatorTable;

		public TweenAlpha TweenInvestigator;

		public TweenPosition[] InvestigatorAnimations;

		public TweenAlpha TweenMythos;

		public TweenPosition[] MythosAnimations;

		private List<Texture2D> _investigatorTextures;

		private void Awake()
		{
			// The investigator card textures loaded in Start are kept here and freed in OnDestroy.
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

		/// <summary>
		/// Runs as a coroutine. If the prefab has no UITexture, it stops before Reposition, and any
		/// cards already added are left unarranged.
		/// </summary>
		private IEnumerator Start()
		{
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
				GameObject cardGO = NGUITools.AddChild(this.InvestigatorTable.gameObject, this.InvestigatorPrefab);
				UITexture cardTexture = cardGO.GetComponent<UITexture>();
				if (cardTexture == null)
				{
					yield break;
				}
				Texture2D image = MoM_InvestigatorManager.Investigators[i].LoadImage();
				this._investigatorTextures.Add(image);
				cardTexture.mainTexture = image;
			}
			this.InvestigatorTable.Reposition();
		}

		public void BeginInvestigatorPhase()
		{
			AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
			StartCoroutine(this.CoroutineStartTransition(this.TweenInvestigator, this.InvestigatorAnimations));
		}

		public void BeginMythosPhase()
		{
			AudioController.PlaySound(SoundID.Phase_TransitionGeneric);
			StartCoroutine(this.CoroutineStartTransition(this.TweenMythos, this.MythosAnimations));
		}

		/// <summary>
		/// Fades the banner in, holds it for two seconds, sets the tint, then fades it out and
		/// hides it. The tint changes while the banner fully covers the screen, and SetTint gets
		/// false only when the current phase is Mythos.
		/// </summary>
		private IEnumerator CoroutineStartTransition(TweenAlpha phaseTween, TweenPosition[] positionTweens)
		{
			phaseTween.gameObject.SetActive(true);
			phaseTween.GetComponent<UIWidget>().alpha = 1f;
			// Position tweens are restarted without waiting, so they play alongside the fade-in.
			foreach (TweenPosition positionTween in positionTweens)
			{
				FENVIBEXTools.ResetPlayForward(positionTween);
			}
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(phaseTween));
			yield return new WaitForSeconds(2f);
			MoM_TintManager.SetTint(GameController.CurrentPhase != GamePhase.Mythos);
			// Forcing the factor to 1 makes the reverse play run from the fully shown end.
			phaseTween.tweenFactor = 1f;
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(phaseTween));
			phaseTween.gameObject.SetActive(false);
		}
	}
}
