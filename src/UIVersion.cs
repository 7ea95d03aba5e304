/*
 * On Start, fills the attached UILabel with the app version, either alone or wrapped in a
 * localized update message.
 */
using UnityEngine;

public class UIVersion : MonoBehaviour {
	
	public bool isUpdateLabel = false;
	
	// Use this for initialization
	void Start () 
	{
		UILabel label = this.GetComponent<UILabel>();
		if(label != null)
		{
			if(isUpdateLabel)
			{
				label.text = Localization.Format("UI_UPDATE_VERSION", FENVIBEX.Common.Version.AppVersion);
			}
			else
			{
				label.text = FENVIBEX.Common.Version.AppVersion;
			}
		}
	}
}
