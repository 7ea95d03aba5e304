// The title's path into a new game, as the inspector wires it: the investigator pages, list slots, party seats and the starting item card.
using FENVIBEX.MoM;
using UnityEngine;

public static class TitleSetupPath
{
	// Seats in the party row.
	const int kPartySeats = 5;

	public static void Build(GameObject setup)
	{
		InvestigatorSelectionManager investigators = setup.GetComponentInChildren<InvestigatorSelectionManager>(true);
		GameObject grid = Host.NewPrefab("InvestigatorGrid");
		grid.AddComponent<UIGrid>();
		grid.AddComponent<UICenterOnChild>();
		investigators.InvestigatorGridPrefab = grid;
		InvestigatorSelectionSlot slot = SceneKit.Prefab<InvestigatorSelectionSlot>("InvSelectionSlot");
		slot.MyButton.onClick.Add(new EventDelegate(slot, "OnClicked"));
		investigators.InvSelectionSlotPrefab = slot;
		GameObject party = SceneKit.Child(investigators.gameObject, "Party");
		investigators.PartyInvestigators = new InvestigatorPartySlot[kPartySeats];
		for (int i = 0; i < kPartySeats; i++)
		{
			// An empty seat: no investigator in it until one is tapped.
			InvestigatorPartySlot seat = SceneKit.Child(party, "Seat" + (i + 1)).AddComponent<InvestigatorPartySlot>();
			seat.InvestigatorIcon = SceneKit.Child(seat.gameObject, "InvestigatorIcon").AddComponent<UI2DSprite>();
			seat.MyButton = seat.gameObject.AddComponent<UIButton>();
			seat.MyButton.onClick.Add(new EventDelegate(seat, "OnClicked"));
			investigators.PartyInvestigators[i] = seat;
		}
		// The panel's Next and Back go on to the starting items and back to the scenario.
		SetupViewController controller = setup.GetComponent<SetupViewController>();
		investigators.ButtonNext = SceneKit.Button(investigators.gameObject, "ButtonNext", controller, "ContinueFromInvestigator");
		investigators.ButtonBack = SceneKit.Button(investigators.gameObject, "ButtonBack", controller, "BackFromInvestigator");
		// A starting item's card is hidden until the panel reveals it.
		StartingItem card = SceneKit.Prefab<StartingItem>("StartingItemPrefab");
		card.ItemImage.alpha = 0f;
		setup.GetComponentInChildren<SetupStartingItems>(true).StartingItemPrefab = card;
	}

	// The starting items' Continue goes to the loading screen (the transition is built after the setup view).
	public static void Continue(GameObject root)
	{
		SetupStartingItems items = root.GetComponentInChildren<SetupStartingItems>(true);
		items.ContinueButton = SceneKit.Button(items.gameObject, "ContinueButton", root.GetComponentInChildren<TransitionController>(true), "TransitionToLoadingScreen");
	}
}
