/*
 * Shows one investigator card that can be picked. Initialize stores the model, loads its portrait
 * and icon, and sets the name label; a party seat later reads the icon through Icon. A click
 * raises Selected for the manager, which matches slots to seats by Model.
 */
using UnityEngine;

namespace FENVIBEX.MoM
{
	public class InvestigatorSelectionSlot : MonoBehaviour
	{
		public UITexture InvestigatorPortrait;
		public UISprite InvestigatorFrame;
		public UIButton MyButton;
		public UILabel LabelName;

		private InvestigatorModel _investigator;
		private Texture2D _investigatorImage;
		private Sprite _investigatorIcon;

		public event InvestigatorSelectionManager.SelectedInvestigatorDelegate Selected;

		private void OnDestroy()
		{
			if (_investigatorImage != null) {
				_investigatorImage = null;
			}
			if (_investigatorIcon != null) {
				_investigatorIcon = null;
			}
		}

		public Sprite Icon {
			get { return _investigatorIcon; }
		}

		public InvestigatorModel Model {
			get { return _investigator; }
		}

		public void Initialize(InvestigatorModel investigator)
		{
			_investigator = investigator;

			_investigatorImage = investigator.LoadImage();
			_investigatorIcon = investigator.LoadIcon();
			InvestigatorPortrait.mainTexture = _investigatorImage;
			LabelName.text = investigator.name;
		}

		public void OnClicked()
		{
			// Selected is null when no handler is subscribed, and the check avoids invoking a null
			// delegate.
			if (Selected != null) {
				Selected(this);
			}
		}
	}
}
