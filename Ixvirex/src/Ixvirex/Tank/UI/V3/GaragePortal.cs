/*
 * Runs the garage lobby panel, a singleton popup that shows the player's selected owned tank and
 * links to the garage, upgrade, sub-weapon and driver windows. Initial loads the prefab once,
 * places it on top and opens it. Open either asks the server for fresh tank data or selects a tank
 * at once. Server replies come back through Client events subscribed in Start, and most of them
 * are ignored unless RootCanvasGroup is fully visible. OpenPopUI and ClosePopUI set up and tear
 * down the shared 3D garage scene, camera and TankInfoUI. HasChildWindow decides whether closing
 * keeps that scene for a child window.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class GaragePortal : MonoSingleton<GaragePortal>, IPopPanel
    {
        /// <summary>
        /// Resources path of the panel prefab, loaded by Initial only when no instance exists yet.
        /// </summary>
        const string PREFAB = "Prefab/Lobby3/GaragePortal";

        [SerializeField]
        CanvasGroup RootCanvasGroup;

        [SerializeField]
        Button RepairBtn;

        [SerializeField]
        Text RepairCost;

        [SerializeField]
        Button LeftArrow, RightArrow;

        [SerializeField]
        Button GarageBtn, UpgradeBtn, SubWeaponBtn, DriverBtn;

        [SerializeField]
        Image GarageHint, UpgradeHint, SubWeaponHint, DriverHint;

        [SerializeField]
        CanvasGroup TankCanUpgradeHint, SubWeaponCanUpgradeHint;

        /// <summary>
        /// Tweens hidden together in the default branch of ActionWhenOpenGarage.
        /// </summary>
        public List<TweenRectTransformAnchoredPosition> Tweens;

        /// <summary>
        /// Relies on the added prefab setting Instance before the next line reads it. TankInfoUI is
        /// created at this panel's sibling index after it has been moved to last, so the two share
        /// the same place in the hierarchy.
        /// </summary>
        public static void Initial(RectTransform parent)
        {
            if (Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }
            Instance.transform.SetAsLastSibling();

            TankInfoUI.Initial(parent, GaragePortal.Instance.transform.GetSiblingIndex());
            GaragePortal.Instance.Open();
        }

        #region Mono methods

        public bool HasChildWindow { get; set; }

        /// <summary>
        /// Hides the repair button and both can-upgrade hints until server data or
        /// UpdateUpgradeHint turns them on.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            RepairBtn.SetActive(false);
            TankCanUpgradeHint.alpha = 0f;
            SubWeaponCanUpgradeHint.alpha = 0f;
            SubWeaponBtn.tag = "SubWeaponBtn";
        }

        /// <summary>
        /// Each of the eight Client subscriptions here is removed in OnDestroy, so a handler added
        /// here must also be removed there.
        /// </summary>
        void Start()
        {
            RepairBtn.onClick.AddListener(RepairBtn_Click);
            LeftArrow.onClick.AddListener(LeftArrow_Click);
            RightArrow.onClick.AddListener(RightArrow_Click);
            GarageBtn.onClick.AddListener(GarageBtn_Click);
            UpgradeBtn.onClick.AddListener(UpgradeBtn_Click);
            SubWeaponBtn.onClick.AddListener(SubWeaponBtn_Click);
            DriverBtn.onClick.AddListener(() => DriverBtn_Click(DriverPortalEntry.List));
            Client.Instance.OnTankRepair += Instance_OnTankRepair;
            Client.Instance.OnTankOwnInfo += Instance_OnTankOwnInfo;
            Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
            Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
            Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
            Client.Instance.OnNextStrengthenPrompt += UpdateUpgradeHint;
            Client.Instance.OnUpdateMoney += UpdateUpgradeHint;
        }

        /// <summary>
        /// Hides the repair button only if the repaired tank is still the one TankInfoUI shows; a
        /// reply for another tank changes nothing.
        /// </summary>
        void Instance_OnTankRepair(bool success, string tankId, string errMsg)
        {
            if (success)
            {
                ClientTankInfo t = TankInfoUI.Instance.CurrentTank;
                if (t != null && t.Id == tankId)
                {
                    RepairBtn.SetActive(false);
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// Once fresh ownership data arrives after the get_tank_own_info request sent by Open,
        /// re-selects the current tank, but only while the panel is visible.
        /// </summary>
        void Instance_OnTankOwnInfo(bool success, Dictionary<string, object> owned, object[] discounts, string errMsg)
        {
            if (RootCanvasGroup.alpha != 1f) return;
            if (success)
            {
                ChooseTank(0);
            }
            else
            {

            }
        }

        /// <summary>
        /// On success this also runs any pending achievement action. Repair button state and cost
        /// come from the LobbyData entry matching the given tank's Id, not from the passed object.
        /// </summary>
        void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo socketTankInfo)
        {
            if (RootCanvasGroup.alpha != 1f) return;
            if (success)
            {
                ActionWhenOpenGarage();
            }
            ClientTankInfo t = LobbyData.AllTankInfo.Find(f => f.Id == socketTankInfo.Id);
            if (t != null)
            {
                RepairBtn.SetActive(t.RepairFlag);
                RepairCost.text = t.RepairCost.ToString();
            }
        }

        /// <summary>
        /// Plain upgrade completion is treated like a successful paid completion so both show the
        /// same hint.
        /// </summary>
        void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
        {
            Instance_OnFinishStrengthenByCash(true, tankOrSubId, part, level);
        }

        /// <summary>
        /// Sub-weapon completions light SubWeaponHint. Turret, hull, track and gun completions
        /// light UpgradeHint. None and any other value leave both hints alone.
        /// </summary>
        void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg = null, double cost = 0)
        {
            if (!success) return;
            switch ((TankComponent)tankComponent)
            {
                case TankComponent.SubWeapon:
                    SubWeaponHint.SetActive(true);
                    break;
                case TankComponent.None:
                    break;
                case TankComponent.Turret:
                case TankComponent.Hull:
                case TankComponent.Track:
                case TankComponent.Gun:
                    UpgradeHint.SetActive(true);
                    break;
                default:
                    break;
            }
        }

        void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg = null)
        {
            UpdateUpgradeHint();
        }

        /// <summary>
        /// Shows or hides the can-upgrade badges through alpha rather than SetActive, using the
        /// session's combined "can upgrade and has coin" flags.
        /// </summary>
        void UpdateUpgradeHint()
        {
            TankCanUpgradeHint.alpha = Client.Instance.SessionInfo.CanAndHaveCoinToUpgradeTank ? 1 : 0;
            SubWeaponCanUpgradeHint.alpha = Client.Instance.SessionInfo.CanAndHaveCoinToUpgradeSubWeapon ? 1 : 0;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnTankRepair -= Instance_OnTankRepair;
            Client.Instance.OnTankOwnInfo -= Instance_OnTankOwnInfo;
            Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
            Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
            Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
            Client.Instance.OnNextStrengthenPrompt -= UpdateUpgradeHint;
            Client.Instance.OnUpdateMoney -= UpdateUpgradeHint;
        }

        #endregion

        #region Package

        /// <summary>
        /// With stale tank data, selection waits for the OnTankOwnInfo reply. Otherwise
        /// ChooseTank(0) and the pending action run now.
        /// </summary>
        public void Open()
        {
            UIPanelManager.OpenAfterRemoveAll(this);
            if (LobbyData.isTankNeedRefresh)
            {
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_tank_own_info");
            }
            else
            {
                ChooseTank(0);
                ActionWhenOpenGarage();
            }
        }

        #endregion

        /// <summary>
        /// Sends the repair command for the shown tank, with its Id wrapped in a JSON-style array.
        /// The reply is handled by Instance_OnTankRepair.
        /// </summary>
        void RepairBtn_Click()
        {
            if (TankInfoUI.Instance.CurrentTank != null)
            {
                SoundMgr.ClickSound();
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("tank_repair [\"" + TankInfoUI.Instance.CurrentTank.Id + "\"]");
            }
        }

        void LeftArrow_Click()
        {
            SoundMgr.ClickSound();
            ChooseTank(-1);
        }

        void RightArrow_Click()
        {
            SoundMgr.ClickSound();
            ChooseTank(1);
        }

        /// <summary>
        /// Steps through owned tanks only, starting from the session's recent tank. For example,
        /// with owned [A, B, C], recent B and offset -1, the index becomes 0: A is designated on
        /// the server, shown, and gets the left arrow hidden and the right arrow shown. An
        /// out-of-range index, including -1 when the recent tank is not owned, selects nothing but
        /// still updates the arrows.
        /// </summary>
        void ChooseTank(int indexOffset)
        {
            List<ClientTankInfo> tankList = LobbyData.AllTankInfo.FindAll(f => f.Owned);
            int chooseIndex = tankList.FindIndex(f => f.Id == Client.Instance.SessionInfo.RecentTankId);
            chooseIndex += indexOffset;

            if (chooseIndex > -1 && chooseIndex < tankList.Count)
            {
                ClientTankInfo t = tankList[chooseIndex];
                // The server is told of a new designated tank only when the choice actually
                // changes.
                if (Client.Instance.SessionInfo.RecentTankId != t.Id)
                {
                    Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("set_tank_designate [\"{0}\"]", t.Id));
                }
                TankInfoUI.Instance.UpdateAndShowTank(t.Id, TankInfoUI.Mode.Garage);
                // When the tank needs no refresh, its cached data is applied at once by reusing
                // the server-reply handler.
                if (t.NeedRefresh == false)
                {
                    Instance_OnGetGarageTankNumber(true, t);
                }
            }
            LeftArrow.image.enabled = chooseIndex > 0;
            RightArrow.image.enabled = chooseIndex < tankList.Count - 1;
        }

        void GarageBtn_Click()
        {
            UIPushNumber.Log("B3");
            SoundMgr.ClickSound();
            // Marks a child window so ClosePopUI keeps the garage scene and camera while the child
            // is open.
            HasChildWindow = true;
            Garage.Initial(Lobby.Instance.UIRoot);
        }

        void UpgradeBtn_Click()
        {
            SoundMgr.ClickSound();
            HasChildWindow = true;
            // Opens the upgrade window for the recent tank with no component preselected.
            Upgrade.Initial(Lobby.Instance.UIRoot, LobbyData.AllTankInfo.Find(f => f.Id == Client.Instance.SessionInfo.RecentTankId), TankComponent.None);

            StrengthInfo tankStrengthInfo;
            // An upgrade whose finish time has passed is reported through the completion dialog,
            // and its hint is cleared.
            if (UpgradeHelper.TryGetTankStrengthInfo(out tankStrengthInfo) && tankStrengthInfo.FinishTime < System.DateTime.Now)
            {
                this.UpgradeHint.SetActive(false);
                FinishUpgradeDialog.TankUpgradeComplete(tankStrengthInfo.Id, tankStrengthInfo.Type, tankStrengthInfo.Level);
            }
        }

        void SubWeaponBtn_Click()
        {
            SoundMgr.ClickSound();
            HasChildWindow = true;
            SubWeaponUI.OpenUI();

            StrengthInfo subWeaponStrengthInfo;
            if (UpgradeHelper.TryGetSubWeaponStrengthInfo(out subWeaponStrengthInfo) && subWeaponStrengthInfo.FinishTime < System.DateTime.Now)
            {
                this.SubWeaponHint.SetActive(false);
                FinishUpgradeDialog.SubWeaponUpgradeComplete(subWeaponStrengthInfo.Id, subWeaponStrengthInfo.Level);
            }
        }

        void DriverBtn_Click(DriverPortalEntry entry = DriverPortalEntry.List)
        {
            UIPushNumber.Log("B11");
            SoundMgr.ClickSound();
            HasChildWindow = true;
            DriverPortal.Initial(Lobby.Instance.UITop, entry);
        }

        #region Achievement

        /// <summary>
        /// Runs a one-shot action stored on Lobby (for example, from an achievement link), opening
        /// the matching child window. Resetting the stored value to 0 makes later calls take the
        /// default branch, which hides the tweens and ends teaching step 201.
        /// </summary>
        public void ActionWhenOpenGarage()
        {
            switch ((AchievementLink.Link)Lobby.Instance.ActionWhenOpenGarage)
            {
                case AchievementLink.Link.Garage:
                    GarageBtn_Click();
                    break;
                case AchievementLink.Link.TankUpgrade:
                    UpgradeBtn_Click();
                    break;
                case AchievementLink.Link.Weapon:
                    SubWeaponBtn_Click();
                    break;
                case AchievementLink.Link.DriverList:
                    DriverBtn_Click(DriverPortalEntry.List);
                    break;
                case AchievementLink.Link.DriverUpgrade:
                    DriverBtn_Click(DriverPortalEntry.Upgrade);
                    break;
                default:
                    Tweens.ForEach(t => t.Show(false));
                    TeachManager.StepEndGoNext(201);
                    break;
            }
            Lobby.Instance.ActionWhenOpenGarage = 0;
        }

        #endregion

        #region IPopPanel

        public UIEnum.UI UID { get { return global::UIEnum.UI.GARAGE_PORTAL; } }

        /// <summary>
        /// Resets HasChildWindow because any child is gone once this panel is shown again. The
        /// panel then becomes visible and clickable, which lets the alpha-gated server handlers
        /// respond.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            HasChildWindow = false;
            UpdateUpgradeHint();
            RootCanvasGroup.alpha = 1f;
            RootCanvasGroup.blocksRaycasts = true;
            Lobby.Instance.Info.ShowHomeBtn(true);
            Lobby.Instance.SideBar.Show(false);
            LobbySceneAnimator.Instance.GarageScene();
            TankInfoUI.Instance.Show(true);
            TankInfoUI.Instance.UpdateAndShowTank(Client.Instance.SessionInfo.RecentTankId, TankInfoUI.Mode.Garage);
            UGuiCamOrbit.Instance.gameObject.SetActive(true);
            // If the orbit camera is not ready yet, camera setup waits one frame in
            // DelayInitialCameraMgr.
            if (UGuiCamOrbit.Instance.IsInitialized)
            {
                CameraMgr.SetOrbitModeUGui();
            }
            else
            {
                StartCoroutine(DelayInitialCameraMgr());
            }
            // Completion hints reflect upgrades already finished while the panel was closed.
            UpgradeHint.SetActive(UpgradeHelper.HasTankUpgradeDone());
            SubWeaponHint.SetActive(UpgradeHelper.HasSubWeaponUpgradeDone());
            transform.SetAsLastSibling();
        }

        /// <summary>
        /// Yields one frame before initializing CameraMgr and switching it to UGui orbit mode.
        /// </summary>
        System.Collections.IEnumerator DelayInitialCameraMgr()
        {
            yield return null;
            CameraMgr.Initialize();
            CameraMgr.SetOrbitModeUGui();
        }

        /// <summary>
        /// The panel is always hidden and made non-clickable. The scene, camera, side bar and tank
        /// are restored to the lobby only when no child window opened from here.
        /// </summary>
        public void ClosePopUI()
        {
            RootCanvasGroup.alpha = 0f;
            RootCanvasGroup.blocksRaycasts = false;
            if (!HasChildWindow)
            {
                CameraMgr.SetNull();
                TankInfoUI.Instance.Show(false);
                UGuiCamOrbit.Instance.gameObject.SetActive(false);
                Lobby.Instance.SideBar.Show(true);
                Lobby.Instance.Info.ShowHomeBtn(false);
                LobbySceneAnimator.Instance.RootScene();
                TankInfoUI.Instance.HideTank();
            }
        }

        #endregion
    }
}
