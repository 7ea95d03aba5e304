using UnityEngine;
using System.Collections.Generic;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Sits on the UI root; sets the font size of the message labels from the font option's code.
	/// Without labels of its own it uses the message label of every popup under it.
	/// </summary>
	public class MoM_UIController : MonoBehaviour
	{
		public UILabel[] MessageLabels;
		public int DefaultFontSize = 24;
		public int LargeFontSize = 30;

		public void SetMessageFontSize(string fontSize)
		{
			int size = (fontSize == MenuOptions.s_AllFontCodes[1]) ? LargeFontSize : DefaultFontSize;

			List<UILabel> labels = new List<UILabel>();
			if (MessageLabels != null && MessageLabels.Length > 0)
			{
				labels.AddRange(MessageLabels);
			}
			else
			{
				foreach (MoM_MessagePopup popup in GetComponentsInChildren<MoM_MessagePopup>(true))
				{
					if (popup.LabelMessage != null)
					{
						labels.Add(popup.LabelMessage.GetComponent<UILabel>());
					}
				}
			}

			foreach (UILabel label in labels)
			{
				if (label != null)
				{
					label.fontSize = size;
				}
			}
		}
	}
}
