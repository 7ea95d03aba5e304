/*
 * Represents one party seat. Load fills the seat from a selection slot. Unload empties it and
 * restores that slot's button and full-brightness colours. A click raises Selected so the manager
 * can free the seat. isSelected marks an occupied seat, and the button is enabled only while the
 * seat is occupied.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class InvestigatorPartySlot : MonoBehaviour
	{
		public UI2DSprite InvestigatorIcon;
		public InvestigatorSelectionSlot myInvestigator;
		public bool isSelected;

		public UIButton MyButton;

		public event InvestigatorSelectionManager.SelectedPartyDelegate Selected;

		private void Start()
		{
			MyButton.isEnabled = false;
		}

		public void Load(InvestigatorSelectionSlot investigator)
		{
			MyButton.isEnabled = true;
			isSelected = true;
			InvestigatorIcon.sprite2D = investigator.Icon;
			myInvestigator = investigator;
		}

		public void Unload()
		{
			MyButton.isEnabled = false;
			isSelected = false;

			if (myInvestigator != null) {
				myInvestigator.MyButton.isEnabled = true;
				myInvestigator.InvestigatorPortrait.color = new Color(1f, 1f, 1f);
				myInvestigator.InvestigatorFrame.color = new Color(1f, 1f, 1f);
			}

			myInvestigator = null;
			InvestigatorIcon.sprite2D = null;
		}

		public void OnClicked()
		{
			if (Selected != null) {
				Selected(this);
			}
		}
	}
}
