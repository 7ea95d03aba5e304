using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Read-only view of the monster side menu (MenuViewManager&lt;MoM_NodeMonster&gt;).
	/// </summary>
	public static class MonsterView
	{
		public static bool IsVisible
		{
			get { return MenuViewManager<MoM_NodeMonster>.IsVisible; }
		}

		public static bool IsItemSelected
		{
			get { return MenuViewManager<MoM_NodeMonster>.IsItemSelected; }
		}
	}
}
