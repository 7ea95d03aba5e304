/*
 * Shows and hides a panel of StoreItem children, loading their small images on show and unloading
 * them on hide. Show activates the object, plays a click sound and starts CoroutineShow, which
 * loads every item's image and then copies each loaded asset onto a UITexture on the same object.
 * Hide deactivates the panel before unloading the images.
 */
using System.Collections;

using FENVIBEX.Common;

using UnityEngine;

namespace FENVIBEX.MoM
{
	public class MenuOtherApps : MonoBehaviour
	{
		public void Show ()
		{
			gameObject.SetActive(true);
			
			AudioController.PlaySound(SoundID.UI_Button1);
			
			StartCoroutine(CoroutineShow());
		}

		public void Hide ()
		{
			gameObject.SetActive(false);
			
			AudioController.PlaySound(SoundID.UI_Button1);

            StoreItem[] storeItems = GetComponentsInChildren<StoreItem>(true);
            if (storeItems != null)
            {
                for (int i = 0; i < storeItems.Length; i++)
                {
                    storeItems[i].SmallImage.Unload();
                }
            }
		}

		private IEnumerator CoroutineShow ()
		{
			StoreItem[] storeItemComps = GetComponentsInChildren<StoreItem>(true);

            if (storeItemComps != null)
            {
                for (int i = 0; i < storeItemComps.Length; i++)
                {
                    // Every load but the last runs as its own coroutine; only the last is yielded
                    // on before textures are assigned. For example, with 3 items, items 0 and 1
                    // start independently and item 2 is awaited.
                    if (i + 1 < storeItemComps.Length)
                    {
                        StartCoroutine(storeItemComps[i].SmallImage.LoadAsync());
                    }
                    else
                    {
                        yield return storeItemComps[i].SmallImage.LoadAsync();

                    }
                }
                // Set the texture on the storeitem.
                for (int j = 0; j < storeItemComps.Length; j++)
                {
                    UITexture tex = storeItemComps[j].GetComponent<UITexture>();
                    if (tex != null)
                    {
                        tex.mainTexture = storeItemComps[j].SmallImage.Asset;
                    }
                }
            }


		}
	}
}
