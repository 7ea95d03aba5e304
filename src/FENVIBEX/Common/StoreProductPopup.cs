/*
 * Shows a product popup for a clicked store item. It loads the item's large image asynchronously
 * and then fades and scales the popup in. More Info opens a page chosen by the item's ID and sends
 * an analytics event. Hide fades the popup out, then clears and unloads the image and deactivates
 * the object. Show must run with an item before OnMoreInfoClicked, which relies on the stored ID.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;


namespace FENVIBEX.Common
{
	public class StoreProductPopup : MonoBehaviour
	{
		// Markup
		public TweenAlpha TweenStoreAlpha;
		public TweenScale TweenStoreScale;
		public UITexture MarketingImage;
		
		// Data 
		private StoreItem.ItemID ShownItem;
		/// <summary>
		/// Set only while hiding, so repeated Hide calls during the fade-out are ignored; Show does
		/// not check it.
		/// </summary>
		private bool isTweening = false;
		private RuntimeTexture _marketingImageResource;
		
		// Functions
		public void Show(StoreItem item)
		{
			ShownItem = item.MyID;
            _marketingImageResource = item.LargeImage;
			
			// Activation comes first because a coroutine cannot start on an inactive object.
			this.gameObject.SetActive(true);
				
			StartCoroutine(CoroutineShow());
		}
		
		public void Hide()
		{
			if (isTweening)
				return;
			
			StartCoroutine(CoroutineHide());
		}
		
		IEnumerator CoroutineShow()
		{
            if (_marketingImageResource != null)
			{
                // The tweens start only after the load completes, so the popup appears once its
                // image is assigned.
                yield return _marketingImageResource.LoadAsync();

				if (MarketingImage != null)
				{
					MarketingImage.mainTexture = _marketingImageResource.Asset;
				}
			}
			AudioController.PlaySound(SoundID.UI_Button1);
			AudioController.PlaySound(SoundID.UI_PaperSlideIn);
			TweenStoreAlpha.PlayForward();
			TweenStoreScale.PlayForward();
		}
		
		IEnumerator CoroutineHide()
		{
			isTweening = true;
			AudioController.PlaySound(SoundID.UI_Button1);
			AudioController.PlaySound(SoundID.UI_PaperSlideOut);
			// The scale reverse runs alongside the fade; only the alpha reverse is awaited.
			TweenStoreScale.PlayReverse();
			yield return StartCoroutine(FENVIBEXTools.CoroutinePlayReverse(TweenStoreAlpha));

			if (MarketingImage != null)
			{
				// The widget drops its texture before the resource is unloaded, so it never points
				// at a released asset.
				MarketingImage.mainTexture = null;
			}
			if(_marketingImageResource != null)
			{
				_marketingImageResource.Unload();
				_marketingImageResource = null;
			}
			
			this.gameObject.SetActive(false);
			isTweening = false;
		}
		
		public void OnMoreInfoClicked()
		{
			// The label defaults to the enum name, for example "XCOMTBG". The default case nulls
			// it, so unmatched IDs such as Invalid only log a warning and send no event.
			string event_label = ShownItem.ToString();
			switch (ShownItem)
			{
				case StoreItem.ItemID.BattleLoreCommand:
					OpenURLBattleLoreCommand();
					break;
				case StoreItem.ItemID.HeyThatsMyFish:
					OpenURLHeyThatsMyFish();
					break;
				case StoreItem.ItemID.ElderSignOmens:
					OpenURLElderSignOmens();
					break;
				case StoreItem.ItemID.StarWarsDice:
					OpenURLStarWarsDice();
					break;
				case StoreItem.ItemID.ArkhamHorror:
					OpenURLArkhamHorror();
					break;
				case StoreItem.ItemID.ElderSign:
					OpenURLElderSign();
					break;
				case StoreItem.ItemID.EldritchHorror:
					OpenURLEldritchHorror();
					break;
				case StoreItem.ItemID.XCOMTBG:
					OpenURLXCOMTBG();
					break;
				default:
					Debug.LogWarning("No URL Available for " + ShownItem.ToString());
					event_label = null;
					break;
			}

			if (event_label != null)
			{
				Analytics.CustomEvent("ProductAdClicked", new Dictionary<string, object>
					{
						{ "Product", event_label },
					});
			}
		}
		
		/// <summary>
		/// Uses a single link with no store check, which matches StoreItem hiding this entry when
		/// IsAmazon is true.
		/// </summary>
		private void OpenURLBattleLoreCommand()
		{
			string storeLocation = string.Empty;
	
			storeLocation = "market://details?id=com.boardplay.BattleLore";
		
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLHeyThatsMyFish()
		{
			string storeLocation = string.Empty;
			// Chooses between two store links according to the IsAmazon check.
			if(FENVIBEXTools.IsAmazon())
			{
				storeLocation = "amzn://apps/android?p=com.boardplay.htmf";
			}
			else
			{
				storeLocation = "market://details?id=com.boardplay.htmf";
			};
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLElderSignOmens()
		{
			string storeLocation = string.Empty;
			if(FENVIBEXTools.IsAmazon())
			{
				storeLocation = "amzn://apps/android?p=com.boardplay.ESAndroid";
			}
			else
			{
				storeLocation = "market://details?id=com.boardplay.ESAndroid";
			}
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLStarWarsDice()
		{
			string storeLocation = string.Empty;
			if(FENVIBEXTools.IsAmazon())
			{
				storeLocation = "amzn://apps/android?p=com.boardplay.swdice";
			}
			else
			{
				storeLocation = "market://details?id=com.boardplay.swdice";
			}
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLArkhamHorror()
		{
			// These items open fixed web pages regardless of the store.
			string storeLocation = "https://www.boardplay.example/en/products/arkham-horror/";
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLElderSign()
		{
			string storeLocation = "https://www.boardplay.example/en/products/elder-sign/";
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLEldritchHorror()
		{
			string storeLocation = "https://www.boardplay.example/en/products/eldritch-horror/";
			Application.OpenURL(storeLocation);
		}
		
		private void OpenURLXCOMTBG()
		{
			string storeLocation = "https://www.boardplay.example/en/products/xcom-the-board-game/";
			Application.OpenURL(storeLocation);
		}
	}
}
