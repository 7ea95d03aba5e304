using UnityEngine;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// A HUD or popup button: a click (NGUI's OnClick message) raises Clicked.
	/// </summary>
	public class GameViewButton : MonoBehaviour
	{
		public delegate void ClickedDelegate(GameViewButton button);
		public event ClickedDelegate Clicked;

		[SerializeField]
		private LocalizedTextNGUI _label;

		public void SetLocalization(LocalizationPacket localization)
		{
			if (_label == null)
			{
				_label = GetComponentInChildren<LocalizedTextNGUI>(true);
			}
			if (_label != null)
			{
				_label.UpdateLocalization(localization);
			}
		}

		public void OnClick()
		{
			if (Clicked != null)
			{
				Clicked(this);
			}
		}
	}
}
