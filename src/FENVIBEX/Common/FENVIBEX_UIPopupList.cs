/// <summary>
/// A popup list that asks its listeners whether an item may be picked before taking it.
/// </summary>
public class FENVIBEX_UIPopupList : UIPopupList
{
	public delegate bool IsItemSelectableDelegate(object data);
	public event IsItemSelectableDelegate IsItemSelectable;
}
