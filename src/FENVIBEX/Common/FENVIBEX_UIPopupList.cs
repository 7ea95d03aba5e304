using System;

/// <summary>
/// A popup list that asks its listeners whether an item may be picked before taking it.
/// </summary>
public class FENVIBEX_UIPopupList : UIPopupList
{
	public delegate bool IsItemSelectableDelegate(object data);
	public event IsItemSelectableDelegate IsItemSelectable;

	/// <summary>
	/// Picks the item at index (from 0) when every listener allows its data.
	/// </summary>
	public void SelectItem(int index)
	{
		if (items == null || index < 0 || index >= items.Count)
		{
			return;
		}

		object itemDatum = (itemData != null && index < itemData.Count) ? itemData[index] : null;
		if (!CanSelect(itemDatum))
		{
			return;
		}
		value = items[index];
	}

	private bool CanSelect(object data)
	{
		if (IsItemSelectable == null)
		{
			return true;
		}
		foreach (Delegate handler in IsItemSelectable.GetInvocationList())
		{
			if (!((IsItemSelectableDelegate)handler)(data))
			{
				return false;
			}
		}
		return true;
	}
}
