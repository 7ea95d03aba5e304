using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM {
	public class SetupViewController : MonoBehaviour
	{	
		/// <summary>
		/// Gets or sets the selected variant.
		/// </summary>
		[NonSerialized]
		public ScenarioVariant SelectedVariant;

		public GameObject BlockInput;

		public ScenarioSelectionController	PanelScenarioSelect;
		public InvestigatorSelectionManager	PanelInvestigatorSelect;
		public SetupStartingItems			PanelStartingItems;


		public void LoadInvestigators()
		{
			PanelInvestigatorSelect.SetUpInvestigatorPages();
		}


		public void ContinueFromScenario()
		{
			// An IAP scenario that has not been bought leaves the player on the scenario panel,
			// with no sound and no transition.
			if (PanelScenarioSelect.SelectedScenario != null && PanelScenarioSelect.SelectedScenario.IsIAP && 
				!PersistantGameObject.Instance.IAPManager.HasPurchased(PanelScenarioSelect.SelectedScenario.GetSKU()) ) {

				return;
			}

			AudioController.PlaySound(SoundID.UI_Button1);
			StartCoroutine(CoroutineContinueFromScenario());
		}


		public void BackFromInvestigator()
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			StartCoroutine(CoroutineBackFromInvestigator());
		}


		public void ContinueFromInvestigator()
		{
			AudioController.PlaySound(SoundID.UI_Button1);
			StartCoroutine(CoroutineContinueFromInvestigator());
		}


		/// <summary>
		/// Null variants are skipped, and so are variants whose required additional products are
		/// not all in the user collection; an empty list is possible.
		/// </summary>
		public List<ScenarioVariant>		FindPossibleVariants(Scenario scenario)
		{
			List<ScenarioVariant> foundVariants = new List<ScenarioVariant>();
			foreach (ScenarioVariant variant in scenario.Variants) {
				if (variant != null) {
					bool variantAvailable = UserCollectionManager.IsAllOwned (variant.RequiredAdditionalProducts, true);
					if (variantAvailable) {
						foundVariants.Add (variant);
					}	
				}
			}
			return foundVariants;		
		}


		public IEnumerator CoroutineContinueFromScenario()
		{
			// Block Input so that nothing dumb can happen
			BlockInput.SetActive( true );

			// Make the investigator select panel active so that the tween will happen on it.
			PanelInvestigatorSelect.gameObject.SetActive( true );

			// Make the scenario select controller hide
			StartCoroutine(PanelScenarioSelect.CoroutineHide());

			// The scenario panel hide runs alongside this wait, so the investigator panel starts
			// showing while the other still fades.
			yield return new WaitForSeconds(0.5f);

			// Show the investigator select controller
			yield return StartCoroutine(PanelInvestigatorSelect.CoroutineShow());

			// Allow input again
			BlockInput.SetActive( false );
		}


		public IEnumerator CoroutineBackFromInvestigator()
		{
			// Block Input so nothing dumb can happen
			BlockInput.SetActive( true );

			// Make the investigator select controller start hidden
			StartCoroutine(PanelInvestigatorSelect.CoroutineHide());

			// Make the scenario selection panel active so that the tween will happen.
			PanelScenarioSelect.gameObject.SetActive( true );

			yield return new WaitForSeconds(0.5f);

			// Load the scenario selection controller.
			yield return StartCoroutine(PanelScenarioSelect.CoroutineShow());

			// Allow input again.
			BlockInput.SetActive( false );
		}

		public IEnumerator CoroutineContinueFromInvestigator()
		{
			// Block input so nothing dumb can happend.
			BlockInput.SetActive( true );

			// Make the Investigator select controller hide
			StartCoroutine (PanelInvestigatorSelect.CoroutineProceedToItems ());

			// Assemble list of investigator data
			List<InvestigatorModel> investigators = new List<InvestigatorModel>(PanelInvestigatorSelect.PartyInvestigators.Length);
			// Empty party slots, or slots with no model, are skipped, so the list can be shorter
			// than the party array.
			for (int i = 0; i < PanelInvestigatorSelect.PartyInvestigators.Length; i++) {
				if (PanelInvestigatorSelect.PartyInvestigators [i] != null && 
					PanelInvestigatorSelect.PartyInvestigators [i].myInvestigator != null &&
					PanelInvestigatorSelect.PartyInvestigators [i].myInvestigator.Model != null) {

					investigators.Add (PanelInvestigatorSelect.PartyInvestigators [i].myInvestigator.Model);	
				}
			}

			// Wait for tween to finish
			yield return new WaitForSeconds(1.0f);

			// Assemble list of item and loyalty data
			PanelStartingItems.Initialize(PanelScenarioSelect.SelectedScenario, investigators);

			// This check runs after the array was already read above, so it only guards the steps
			// that follow.
			if ( PanelInvestigatorSelect == null || PanelInvestigatorSelect.PartyInvestigators == null )
			{
				DebugBehaviour.LogError("Investigator Panel: Party Investigators invalid");
				yield break;
			}

			// Pick the scenario and variant
			Scenario scenario = PanelScenarioSelect.SelectedScenario;
			if (scenario == null)
			{
				DebugBehaviour.LogError("Null scenario selected");
				BlockInput.SetActive( false );
				yield break;
			}

			ScenarioVariant variant = SelectedVariant;
			// A missing selection or the "Random Variant" entry picks among owned variants only;
			// an empty choice aborts and allows input again.
			if ( variant == null || variant.name == "Random Variant" )
			{
				variant = FENVIBEXTools.GetRandomElement(FindPossibleVariants(scenario));
				if (variant == null)
				{
					DebugBehaviour.LogError("Null variant selected for scenario: " + scenario);
					BlockInput.SetActive( false );
					yield break;
				}
			}

			// Initialize the game data before the starting items panel is shown.
			GameData.Initialize( new GameDataModel () {
				GameScenario	= scenario,
				GameVariant		= variant,
				Investigators	= investigators,
				ScenarioId		= scenario.Id,
				VariantName		= variant.SceneName
			} );

			// Allow input again.
			BlockInput.SetActive( false );

			// Tween into the next panel.
			StartCoroutine (PanelStartingItems.CoroutineShow());
		}
	} 
}// namespace FENVIBEX.MoM
