using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Read-only view of the item side menu (MenuViewManager&lt;MoM_NodeItem&gt;).
	/// </summary>
	public static class ItemView
	{
		public static bool IsVisible
		{
			get { return MenuViewManager<MoM_NodeItem>.IsVisible; }
		}

		public static bool IsItemSelected
		{
			get { return MenuViewManager<MoM_NodeItem>.IsItemSelected; }
		}
	}
}
