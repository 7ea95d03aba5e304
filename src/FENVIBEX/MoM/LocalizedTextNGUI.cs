using UnityEngine;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Drives the UILabel on this object from a LocalizationPacket plus format arguments, and
	/// writes it again when the language changes.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class LocalizedTextNGUI : MonoBehaviour, ILanguageChangedListener
	{
		private UILabel _label;

		private LocalizationPacket _packet;
		private object[] _args;

		public void UpdateLocalization(LocalizationPacket packet, params object[] args)
		{
			_packet = packet;
			_args = args;
			Refresh();
		}

		public void OnLanguageChanged(object newlanguageCode)
		{
			Refresh();
		}

		// NGUI's message to every localized widget after a language change.
		private void OnLocalize()
		{
			Refresh();
		}

		private void Refresh()
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
				if (_label == null)
				{
					return;
				}
			}

			_label.text = GetText(_packet, _args);
		}

		/// <summary>
		/// A resolved MoM packet keeps its resolved text; any other packet is looked up by key.
		/// </summary>
		private static string GetText(LocalizationPacket packet, object[] args)
		{
			if (packet == null || string.IsNullOrEmpty(packet.Key))
			{
				return string.Empty;
			}

			string text;
			MoM_LocalizationPacket momPacket = packet as MoM_LocalizationPacket;
			if (momPacket != null && !string.IsNullOrEmpty(momPacket.LocalizedValue))
			{
				text = momPacket.LocalizedValue;
			}
			else
			{
				text = Localization.Get(packet.Key);
			}

			if (args != null && args.Length > 0 && text != null)
			{
				try
				{
					text = string.Format(text, args);
				}
				catch (System.FormatException)
				{
					DebugBehaviour.LogErrorFormat("Unable to format localization {0}", packet.Key);
				}
			}
			return text;
		}
	}
}
