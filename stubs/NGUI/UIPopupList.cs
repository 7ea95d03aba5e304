// Stand-in for NGUI's UIPopupList: a list of items with attached data; a click opens it, choosing a value closes it and runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mSelected;
	bool mOpen;

	public bool isOpen { get { return mOpen; } }

	// The selected item; setting another one closes the list and runs onChange.
	public string value
	{
		get { return mSelected; }
		set
		{
			mOpen = false;
			if (mSelected == value)
			{
				return;
			}
			mSelected = value;
			EventDelegate.Execute(onChange);
		}
	}

	// The data attached to the selected item.
	public object data
	{
		get
		{
			int index = items.IndexOf(mSelected);
			return index >= 0 && index < itemData.Count ? itemData[index] : null;
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			mOpen = !mOpen;
		}
	}
}
