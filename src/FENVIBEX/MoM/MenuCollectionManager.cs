/*
 * Switches between three collection submenus, keeping at most one visible: HideAll deactivates
 * them all, then ShowCollectionMenu or ShowMenu activates one. HideAll uses all three fields
 * without null checks, so each must be assigned.
 */
using UnityEngine;
using FENVIBEX.Common;

namespace FENVIBEX.MoM
{
    public class MenuCollectionManager : MonoBehaviour
    {
        public GameObject MainMenu;
        public GameObject Edition2ndMenu;
        public GameObject Edition1stMenu;

        public void ShowCollectionMenu()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            gameObject.SetActive(true);
            HideAll();
            MainMenu.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            AudioController.PlaySound(SoundID.UI_Button1);
        }

        /// <summary>
        /// A null menu leaves every submenu hidden and plays no sound.
        /// </summary>
        public void ShowMenu(GameObject menu)
        {
            HideAll();
            if (menu != null)
            {
                AudioController.PlaySound(SoundID.UI_Button1);
                menu.SetActive(true);
            }
        }

        public void HideAll()
        {
            MainMenu.SetActive(false);
            Edition2ndMenu.SetActive(false);
            Edition1stMenu.SetActive(false);
        }
    }
}
