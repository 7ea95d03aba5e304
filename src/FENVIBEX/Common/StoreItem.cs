/*
 * Shows a store entry that deactivates itself on Awake when it is not offered on the current
 * build. When clicked, it passes itself to the popup, which reads its ID and large image. Only the
 * BattleLoreCommand entry is hidden, and only when the IsAmazon check passes.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
	public class StoreItem : MonoBehaviour
	{
		public enum ItemID
		{
			Invalid,
			BattleLoreCommand,
			HeyThatsMyFish,
			StarWarsDice,
			ElderSignOmens,
			ArkhamHorror,
			ElderSign,
			EldritchHorror,
			XCOMTBG,
		}
		
		public StoreProductPopup MyStoreMenu;
		
		public RuntimeTexture SmallImage;
		public RuntimeTexture LargeImage;

		public ItemID MyID;
		
		
		
		public void Clicked()
		{
			MyStoreMenu.Show(this);
		}
		
		
		void Awake()
		{
			gameObject.SetActive(IsShown());
		}
		
		private bool IsShown()
		{
			if(FENVIBEXTools.IsAmazon() && MyID == ItemID.BattleLoreCommand)
			{
				return false;
			}
			
			return true;
		}
	}
}
