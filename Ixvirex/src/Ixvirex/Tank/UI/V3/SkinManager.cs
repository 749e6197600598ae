/*
 * Fills its row of SkinButtons for one tank, passing the session's level, cash and GMoney. The row
 * is redrawn for the remembered mTankInfo whenever a tank unlock, decoration unlock or decoration
 * set event arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// This class manager tank skin in garage portal
    /// </summary>
    public class SkinManager : DecorationManager
    {
        public List<SkinButton> Buttons;
        
        public override DecorationType Type
        {
            get { return DecorationType.Skin; }
        }

        protected override void Start()
        {
            base.Start();
            Client.Instance.OnOpenLockTank += this.Instance_OnOpenLockTank;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnOpenLockTank -= this.Instance_OnOpenLockTank;
        }

        void Instance_OnOpenLockTank(bool success, string tankId, string errMsg)
        {
            if (mTankInfo != null)
            {
                Refresh(mTankInfo);
            }
        }

        public override void OnOpenLockDecoration(string itemId)
        {
            Refresh(mTankInfo);
        }

        public override void OnSetDecoration(string itemId)
        {
            Refresh(mTankInfo);
        }
                
        public void Refresh(ClientTankInfo tankInfo)
        {
            this.gameObject.SetActive(true);

            int level = Client.Instance.SessionInfo.Level;
            // Always passed as the chart argument to each skin's unlock check.
            int chart =  1;
            int cash = Client.Instance.SessionInfo.Cash;
            int gMoney = Client.Instance.SessionInfo.GMoney;
            mTankInfo = tankInfo;
            for (int i = 0; i < Buttons.Count; i++)
            {
                // A tank with a single skin hides every button. Otherwise the buttons past the
                // skin count are hidden: 3 skins on 5 buttons show buttons 0 to 2 and hide 3 and
                // 4.
                if (tankInfo.AllSkins.Count > 1 && i < tankInfo.AllSkins.Count)
                {
                    Buttons[i].Refresh(tankInfo, tankInfo.AllSkins[i], tankInfo.AllSkins[i].GetLang(), 
                        level, chart, cash, gMoney);
                }
                else
                {
                    Utility.SetActive(Buttons[i], false);
                }
            }
        }    
    }
}
