// Stand-in for NGUI's UIInput: a text field holding its value and selection; Submit runs onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? string.Empty; }
	}

	// Whether the field has the keyboard focus.
	public bool isSelected { get; set; }

	// What pressing Enter in the field does.
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	void OnClick()
	{
		isSelected = true;
	}
}
