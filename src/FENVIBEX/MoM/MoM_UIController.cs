using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Sits on the UI root; sets the font size of the message label of every popup under it from
	/// the font option's code.
	/// </summary>
	public class MoM_UIController : MonoBehaviour
	{
		public int DefaultFontSize = 24;
		public int LargeFontSize = 30;

		// The saved font option is applied once as the UI loads.
		private void Start()
		{
			SetMessageFontSize(FENVIBEXPlayerPrefs.GetString(MenuOptions.kPrefFont, null));
		}

		public void SetMessageFontSize(string fontSize)
		{
			int size = (fontSize == MenuOptions.s_AllFontCodes[1]) ? LargeFontSize : DefaultFontSize;
			foreach (MoM_MessagePopup popup in GetComponentsInChildren<MoM_MessagePopup>(true))
			{
				if (popup.LabelMessage != null)
				{
					popup.LabelMessage.GetComponent<UILabel>().fontSize = size;
				}
			}
		}
	}
}
