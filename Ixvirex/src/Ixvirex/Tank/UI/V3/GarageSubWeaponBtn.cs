/*
 * Drives one sub-weapon slot button in the garage. Clicking it opens the sub-weapon selector with
 * every sub-weapon in LobbyData. Refresh shows the icon for one entry of a sub-weapon list, or an
 * empty placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class GarageSubWeaponBtn : MonoBehaviour
    {
        public Button SubWeaponBtn;
        public RawImage SubweaponImage;
        public GameObject EmptyObject;

        void Start()
        {
            SubWeaponBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                SubWeaponSelectorUI.OpenUI(LobbyData.AllSubWeapons);
            });
        }

        /// <summary>
        /// A slot counts as filled only when index is inside the list and its entry is not "0". The
        /// icon name is the entry with "_s" appended.
        /// </summary>
        public void Refresh(System.Collections.Generic.List<string> subWeapons, int index, Vector2 size)
        {
            bool hasSubWeapon = index > -1 && index < subWeapons.Count && subWeapons[index] != "0";
            if (hasSubWeapon)
            {
                uGUITools.UGuiLoadingIcon(SubweaponImage, subWeapons[index] + "_s", size);
                EmptyObject.SetActive(false);
            }
            else
            {
                SubweaponImage.enabled = false;
                EmptyObject.SetActive(true);
            }
        }
    }
}
