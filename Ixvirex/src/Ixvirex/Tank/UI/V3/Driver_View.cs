/*
 * Pops up one driver's portrait, name, star rank and frame for a given driver id. Open creates the
 * view on first use by adding its prefab to the recruit flow's detail container, then opens it
 * through UIPanelManager. OpenPopUI receives the id back, builds a Driver from it, and Refresh
 * draws it. WaitForHide lets a coroutine open the view and wait until ClosePopUI clears IsVisible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI.Driver;
using UnityEngine.Events;

namespace Ixvirex.Tank.UI.V3
{
    public class Driver_View : UGUISingleton<Driver_View>, IPopPanel
    {
        private const string PATH = "UGUIPrefab/UI/U_DriverView";
        public uGUILoadDriverFigure UGUILoadDriverFigure;
        public Image Frame_Star;
        public Image Frame_BG;
        public Image DriverEmpty;
        public Text NameLabel;

        public RectTransform StarList;

        public static void Open(string id)
        {
            if (Instance == null)
            {
                RecruitFlowMgrUGUI.Instance.DriverDetailContainer.AddPrefab(Resources.Load<GameObject>(PATH));
            }

            UIPanelManager.Open(Instance, false, id);
        }

        #region IPopPanel

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.DRIVER_VIEW;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            this.IsVisible = true;
            // The id travels as the first open argument; a non-string argument becomes null.
            string id = args[0] as string;
            
            // Only the id carries data here; Refresh reads just Id and Element from this driver.
            this.Refresh(new global::Driver("0", id, 0, 0, 0, 0, 0, 0, 0, null, false));
        }

        public void Refresh(global::Driver driver)
        {
            if(driver != null)
            {
                this.NameLabel.text = Localization2.Localize(driver.Id);
                
                // Without an Element, the portrait is swapped for the empty image and an error is
                // logged; the name is already set by then.
                if (driver.Element != null)
                {
                    Utility.SetActive(UGUILoadDriverFigure, true);
                    Utility.SetActive(this.DriverEmpty, false);

                    this.StarList.SetStar(driver.Element.Rank);
                    this.Frame_Star.SetDriverFrame_Star(driver.Element.Rank);
                    this.Frame_BG.SetDriverFrame_StarBG(driver.Element.Rank);
                    
                    UGUILoadDriverFigure.LoadFigure(driver.Id, new Vector2(500f, 640f), null);
                }
                else
                {
                    Utility.SetActive(UGUILoadDriverFigure, false);
                    Utility.SetActive(this.DriverEmpty, true);
                    
                    Debug.LogError("Driver Element Is Null ID : " + driver.Id);
                }
            }
        }

        public void ClosePopUI()
        {
            this.IsVisible = false;
        }
        #endregion IPopPanel

        public static IEnumerator WaitForHide(string id)
        {
            Open(id);
            // Yields once per frame until the panel is hidden.
            while (Instance.IsVisible)
                yield return null;
        }
    }
}
