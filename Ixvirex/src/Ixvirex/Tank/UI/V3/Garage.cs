/*
 * A single garage panel lists every tank in LobbyData.AllTankInfo as scroll buttons. Initial
 * creates the panel from its prefab when none exists and asks UIPanelManager to open it.
 * OpenPopUI, the IPopPanel entry point, either requests fresh tank ownership data from the server
 * or builds the buttons at once. Selecting a button centres it and passes the tank through
 * ShowTank to TankInfoUI, SkinManager and AssignButton, remembering it in mTankInfo. Client events
 * for repair, designation and garage tank number then update icons or re-show the remembered tank.
 */
using System;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class Garage : ScrollItemManager<TankScrollButton>, IPopPanel
    {
        private const string PREFAB = "Prefab/Lobby3/Garage";

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. Initial only loads the prefab while this is null,
        /// so a second garage is not added while one exists.
        /// </summary>
        public static Garage Instance = null;

        public CanvasGroup RootCanvasGroup;
        public UGUISpriteScriptable Atlas;
        public SkinManager SkinManager;
        public TankAssignButton AssignButton;        

        /// <summary>
        /// The tank last passed to ShowTank. The garage tank number handler compares against it to
        /// decide whether to redraw.
        /// </summary>
        private ClientTankInfo mTankInfo;
        private StoreItemScrollButton mSelected = null;

        public static void Initial(RectTransform parent)
        {
            if (Instance == null)
            {
                parent.AddPrefab(Resources.Load<GameObject>(PREFAB));
            }
            UIPanelManager.Open(Instance, true);
        }

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        void Start()
        {
            // Each subscription here is removed in OnDestroy, so a destroyed panel stops receiving
            // client callbacks.
            Client.Instance.OnTankRepair += this.Instance_OnTankRepair;
            Client.Instance.OnSetTankDesignate += this.Instance_OnSetTankDesignate;
            Client.Instance.OnGetGarageTankNumber += this.Instance_OnGetGarageTankNumber;
        }

        void OnDestroy()
        {
            Instance = null;

            Client.Instance.OnTankRepair -= this.Instance_OnTankRepair;
            Client.Instance.OnSetTankDesignate -= this.Instance_OnSetTankDesignate;
            Client.Instance.OnGetGarageTankNumber -= this.Instance_OnGetGarageTankNumber;
        }

        void Instance_OnTankRepair(bool success, string tankId, string errMsg)
        {
            if (success)
            {
                // List.Find gives null when no button has this tank id, so a repair of an unlisted
                // tank changes nothing.
                TankScrollButton btn = Buttons.Find(b => b.Id == tankId);
                if (btn != null)
                {
                    Utility.SetActive(btn.RepairIcon, false);
                }
            }
        }

        void Instance_OnSetTankDesignate(bool success, string tankId, string errMsg)
        {
            if (success)
            {                
                // Turns the in-use icon on only for the button whose Id matches the newly
                // designated tank and off on all the others.
                Buttons.ForEach(b => Utility.SetActive(b.IsUseIcon, b.Id == tankId));
            }
        }

        void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo obj)
        {
            // Redraws only when the reply concerns the tank now shown and the panel is visible, so
            // replies for other tanks or a hidden garage are ignored.
            if (success && mTankInfo != null && 
                obj.Id == mTankInfo.Id && gameObject.activeInHierarchy)
            {
                ShowTank(mTankInfo);
            }            
        }

        private void GenerateButtons()
        {
            // One button is created per entry in AllTankInfo, and FillFunction receives the
            // matching list index.
            SetButtons(FillFunction, SelectedFunction, LobbyData.AllTankInfo.Count);
            Canvas.ForceUpdateCanvases();//change size
            // Selects the tank the session last used. When no button matches, nothing is selected
            // and the detail views keep what they showed before.
            mSelected = Buttons.Find(b => b.Id == Client.Instance.SessionInfo.RecentTankId);
            if (mSelected != null)
            {
                mSelected.Button_Click(false);
            }
        }

        private void FillFunction(StoreItemScrollButton btn, int index)
        {
            ClientTankInfo tankInfo = LobbyData.AllTankInfo[index];

            btn.Id = tankInfo.Id;
            btn.MainLabel.text = tankInfo.Id.GetLang();
            btn.MainTexture.UGuiLoadingIcon(tankInfo.Id, Vector3.one * 130f);            
                        
            // An owned tank is always Normal. An unowned tank is locked unless IsUnlock passes for
            // the player's level, with 1 as the second argument.
            if (!tankInfo.Owned && !tankInfo.IsUnlock(Client.Instance.SessionInfo.Level, 1))
            {
                btn.Status = StoreItemScrollButton.ButtonStatus.Lock;
            }
            else
            {
                btn.Status = StoreItemScrollButton.ButtonStatus.Normal;
            }
            Utility.SetActive(btn.LockIcon, btn.Status == StoreItemScrollButton.ButtonStatus.Lock);
            Utility.SetActive(btn.IsUseIcon, tankInfo.Id == Client.Instance.SessionInfo.RecentTankId);
            Utility.SetActive(btn.RepairIcon, tankInfo.RepairFlag);
            Utility.SetActive(btn.UpgradIcon, false);
            // The discount badge and label appear only for unowned tanks that carry discount info.
            if(tankInfo.DiscountInfo == null || tankInfo.Owned)
            {
                Utility.SetActive(btn.DiscountSprite, false);
                Utility.SetActive(btn.DiscountLabel, false);
            }
            else
            {
                Utility.SetActive(btn.DiscountSprite, true);
                Utility.SetActive(btn.DiscountLabel, true);
                btn.DiscountLabel.text = tankInfo.DiscountInfo.DiscountOffText;
            }
            btn.Selected(false);
        }

        private void SelectedFunction(StoreItemScrollButton btn, bool isUserClick)
        {
            // The click sound and UIPushNumber log happen only for user clicks, not for the
            // automatic selection made when buttons are generated.
            if(isUserClick)
            {
                UIPushNumber.Log(btn.Id);
                SoundMgr.ClickSound();
            }
            ScrollRect.MoveToCenter(btn.transform as RectTransform);
            mSelected = btn;

            // btn.Index indexes AllTankInfo, so the buttons must stay in the same order as that
            // list.
            ShowTank(LobbyData.AllTankInfo[btn.Index]);
        }

        private void ShowTank(ClientTankInfo tankInfo)
        {
            // mTankInfo is stored first so later events refer to this tank. AssignButton is told
            // whether this tank is the session's current one.
            mTankInfo = tankInfo;            
            TankInfoUI.Instance.UpdateAndShowTank(mTankInfo.Id, TankInfoUI.Mode.Garage);
            SkinManager.Refresh(mTankInfo);
            AssignButton.Refresh(mTankInfo, mTankInfo.Id == Client.Instance.SessionInfo.RecentTankId);
        }

        #region PopUI
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.GARAGE; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            gameObject.SetActive(true);
            GaragePortal.Instance.Tweens.ForEach(t => t.Hide(false));
            
            bool forceRefreash = false;
            // The optional first argument forces a server refresh. A value that is not a bool
            // throws a cast exception here, which is swallowed and leaves the flag false.
            if (args != null && args.Length > 0)
            {
                try
                {
                    forceRefreash = (bool)args[0];
                }
                catch { }
            }

            if (LobbyData.isTankNeedRefresh || forceRefreash)
            {
                // In this branch buttons are not generated here; only the ownership request is
                // sent.
                NetworkManager.Instance.WriteSocket("get_tank_own_info");
            }
            else
            {
                GenerateButtons();
            }

        }

        public void ClosePopUI()
        {
            // Reverses OpenPopUI: shows the portal tweens again, clears HasChildWindow, and points
            // TankInfoUI back at the session's recent tank so the preview does not stay on a
            // browsed tank.
            gameObject.SetActive(false);
            GaragePortal.Instance.Tweens.ForEach(t => t.Show(false));
            GaragePortal.Instance.HasChildWindow = false;
            TankInfoUI.Instance.UpdateAndShowTank(Client.Instance.SessionInfo.RecentTankId, TankInfoUI.Mode.Garage);
        }
        
        #endregion
    }
}
