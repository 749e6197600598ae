/*
 * Runs the pre-battle lobby panel: it shows the chosen game mode and the designated tank's repair
 * state, drivers, sub-weapons, paint and decal, and lets the player step through owned tanks.
 * Initial creates the singleton from a prefab when needed, stores the game mode and calls Open,
 * which either asks the server for tank info or fills the panel from cached LobbyData. Server
 * replies arrive through Client events that are subscribed in Awake and removed in OnDestroy. Some
 * of these handlers ignore replies while the panel's canvas group is hidden. Pressing battle sends
 * a driver bag check, and a passing reply joins a match or opens the multi-mode panel, depending
 * on the stored mode.
 */
using Ixvirex.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class BattlePrepare : MonoSingleton<BattlePrepare>, IPopPanel
    {
        /// <summary>
        /// Resources path that Initial loads only when no instance exists yet.
        /// </summary>
        const string PREFAB = "Prefab/Lobby3/BattlePrepare";

        public CanvasGroup RootCanvasGroup;
        public Text GameModeText;

        public Button RepairBtn;
        public Text RepairCost;
        public Button EarnMoneyBtn;

        public Button PowerUpBtn;

        /// <summary>
        /// Size passed to every driver button refresh; sub-weapon and decal/paint icons have their
        /// own sizes below.
        /// </summary>
        Vector2 DRIVER_IMAGE_SIZE = new Vector2(60, 70);
        public Button LeftArrow;
        public Button RightArrow;
        /// <summary>
        /// Driver slots. Awake hides all of them, and UpdateDriverFigure later shows only as many
        /// as the current tank's DriverNum.
        /// </summary>
        public List<GarageDriverBtn> DriverBtns;

        public List<GarageSubWeaponBtn> SubWeaponBtns;
        Vector2 SUBWEAPON_IMAGE_SIZE = new Vector2(85, 85);

        public RawImage PaintImage;
        public RawImage DecalImage;
        Vector2 DECAL_PAINT_IMAGE_SIZE = new Vector2(85, 85);
        public Button PaintBtn;
        public Button DecalBtn;

        public Button BattleBtn;
        public Text BattleBtnText;
        public EventTrigger BattleBtnEventTrigger;

        public List<TweenRectTransformAnchoredPosition> Tweens;

        /// <summary>
        /// Null until Open, a tank-info reply or ChooseTank finds a tank. Handlers that compare
        /// tank ids read it.
        /// </summary>
        ClientTankInfo mCurrentTank;
        /// <summary>
        /// Mode from the most recent Initial call. OnCheckDriverNum reads it to decide which match
        /// to join.
        /// </summary>
        SingleModeUI.GameMode mGameMode;

        BattlePrepare() { }

        /// <summary>
        /// The mode and its label are set before Open, so a driver check that starts from this
        /// opening uses the new mode. The line after AddPrefab reads Instance, so the added prefab
        /// must have set it while being instantiated.
        /// </summary>
        public static void Initial(RectTransform parent, SingleModeUI.GameMode gameMode)
        {
            if (Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>(PREFAB));
            }

            Instance.transform.SetAsLastSibling();
            // TankInfoUI is placed at this panel's sibling index right after the panel moves to
            // the end, so the two stay next to each other in draw order.
            TankInfoUI.Initial(parent, Instance.transform.GetSiblingIndex());

            Instance.mGameMode = gameMode;
            Instance.GameModeText.text = GetGameModeText(gameMode);

            Instance.Open();
        }

        public ClientTankInfo CurrentTank
        {
            get { return mCurrentTank; }
        }

        public bool HasChildWindow { get; set; }

        protected override void Awake()
        {
            base.Awake();

            // Stays hidden until a garage tank reply reports RepairFlag for the shown tank.
            Utility.SetActive(RepairBtn, false);
            for (int i = 0; i < DriverBtns.Count; i++)
            {
                Utility.SetActive(DriverBtns[i], false);
            }

            Client.Instance.OnTankOwnInfo += Instance_OnTankOwnInfo;
            Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
            Client.Instance.OnTankRepair += Instance_OnTankRepair;
            Client.Instance.OnSetDriverDesignate += Instance_OnSetDriverDesignate;
            Client.Instance.OnSetGun2Designate += Instance_OnSetGun2Designate;
            Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
            Client.Instance.OnDriverFullCheck += Instance_OnCheckDriverNum;

            // The tag is assigned at runtime rather than in the prefab.
            BattleBtn.tag = "GarageBattleBtn";
        }

        private void Start()
        {
            RepairBtn.onClick.AddListener(RepairBtn_Click);
            EarnMoneyBtn.onClick.AddListener(EarnMoneyBtn_Click);

            PowerUpBtn.onClick.AddListener(PowerUpBtn_Click);

            LeftArrow.onClick.AddListener(LeftArrow_Click);
            RightArrow.onClick.AddListener(RightArrow_Click);

            BattleBtn.onClick.AddListener(BattleBtn_Click);
            // Adds press feedback for the label; the click itself is handled by the listener
            // above.
            BattleBtnPressListener();

            // Decal Paint Btn only Open(not changing UGuiCam)
            DecalBtn.onClick.AddListener(() => OpenDecal(CurrentTank, true));
            PaintBtn.onClick.AddListener(() => OpenPaint(CurrentTank, true));
        }

        private void BattleBtnPressListener()
        {
            // On pointer down the label drops 4 units; the second entry resets it on PointerUp,
            // even though its variable is named pointerExit.
            var pointerDown = new EventTrigger.Entry();
            pointerDown.eventID = EventTriggerType.PointerDown;
            pointerDown.callback.AddListener((eventData) =>
            {
                (BattleBtnText.transform as RectTransform).anchoredPosition = new Vector2(0, -4);
            });
            BattleBtnEventTrigger.delegates.Add(pointerDown);
            var pointerExit = new EventTrigger.Entry();
            pointerExit.eventID = EventTriggerType.PointerUp;
            pointerExit.callback.AddListener((eventData) =>
            {
                (BattleBtnText.transform as RectTransform).anchoredPosition = Vector2.zero;
            });
            BattleBtnEventTrigger.delegates.Add(pointerExit);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes exactly the handlers added in Awake, so a destroyed panel no longer receives
            // Client events.
            Client.Instance.OnTankOwnInfo -= Instance_OnTankOwnInfo;
            Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
            Client.Instance.OnTankRepair -= Instance_OnTankRepair;
            Client.Instance.OnSetDriverDesignate -= Instance_OnSetDriverDesignate;
            Client.Instance.OnSetGun2Designate -= Instance_OnSetGun2Designate;
            Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
            Client.Instance.OnDriverFullCheck -= Instance_OnCheckDriverNum;
        }

        public void Open()
        {
            UIPanelManager.Open(this);

            UpdateSubWeaponImage();

            Lobby.Instance.MainMenu.Show(false);

            // With the refresh flag set, the cached list is skipped and the tank is chosen when
            // Instance_OnTankOwnInfo handles the reply. Otherwise the recent tank is looked up
            // locally at once.
            if (LobbyData.isTankNeedRefresh)
            {
                NetworkManager.Instance.WriteSocket("get_tank_own_info");
            }
            else
            {
                mCurrentTank = LobbyData.AllTankInfo.Find(t => t.Id == Client.Instance.SessionInfo.RecentTankId);

                if (mCurrentTank != null)
                {
                    // An offset of 0 re-selects the recent tank itself and refreshes the arrows
                    // and the 3D tank.
                    ChooseTank(0);

                    // 打開Prepare Battle時根據ActiontWhenOpen會直接開啟菜單（when go to Prepare Battle）
                    ActionWhenOpenPrepareBattle(mCurrentTank);
                }
            }
        }

        #region Socket
        void Instance_OnTankOwnInfo(bool success, Dictionary<string, object> owned, object[] discounts, string errMsg)
        {
            // 是否為背景不相干的socket
            if (RootCanvasGroup.alpha != 1)
            {
                return;
            }

            if (success)
            {
                // Unlike Open, this path does not run ActionWhenOpenPrepareBattle directly. It
                // runs only if ChooseTank reaches the garage handler.
                mCurrentTank = LobbyData.AllTankInfo.Find(t => t.Id == Client.Instance.SessionInfo.RecentTankId);

                if (mCurrentTank != null)
                {
                    ChooseTank(0);
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// 出戰前界面取得座車資訊
        /// </summary>
        void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo socketTankInfo)
        {
            // 是否為背景不相干的socket
            if (RootCanvasGroup.alpha != 1)
            {
                return;
            }

            // The panel keeps the LobbyData entry with the same id, not the object passed in. An
            // id missing from the list leaves the panel unchanged.
            ClientTankInfo info = LobbyData.AllTankInfo.Find(t => t.Id == socketTankInfo.Id);
            if (info != null)
            {
                mCurrentTank = info;

                // The repair button follows the tank's flag, so switching to an undamaged tank
                // hides it again.
                Utility.SetActive(RepairBtn, info.RepairFlag);
                RepairCost.text = info.RepairCost.ToString();
                uGUITools.UGuiLoadingIcon(DecalImage, TankInfoUI.GetTextureIdFromDecorationId(mCurrentTank, DecorationType.Decals), DECAL_PAINT_IMAGE_SIZE);
                uGUITools.UGuiLoadingIcon(PaintImage, TankInfoUI.GetTextureIdFromDecorationId(mCurrentTank, DecorationType.Paint), DECAL_PAINT_IMAGE_SIZE);
                UpdateDriverFigure();

                // 打開Prepare Battle時根據ActiontWhenOpen會直接開啟DecalPaint UI（when go to Tank3D）
                ActionWhenOpenPrepareBattle(info);
            }
        }

        /// <summary>
        /// 座車修理
        /// </summary>
        void Instance_OnTankRepair(bool success, string tankId, string errMsg)
        {
            if (success)
            {
                // A repair reply for another tank leaves the button as it is.
                if (CurrentTank != null &&
                    CurrentTank.Id == tankId)
                {
                    Utility.SetActive(RepairBtn, false);
                }
            }
            else
            {
            }
        }

        void Instance_OnSetDriverDesignate(int retureCode, string tankId, List<string> drivers, string errMsg)
        {
            // CurrentTank is null before a tank is chosen or when the recent tank id is not in the
            // tank list; a reply then is ignored.
            if (retureCode == 1 && CurrentTank != null &&
                tankId == CurrentTank.Id)
            {
                UpdateDriverFigure();
            }
        }

        void Instance_OnSetGun2Designate(bool success, string[] subIds, string errMsg)
        {
            // Refreshes from the session's recent sub-weapon id whether or not the request
            // succeeded.
            UpdateSubWeaponImage();
        }

        void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
        {
            if (success && tankId == mCurrentTank.Id)
            {
                // Only the slot named by the reply is reloaded; Skin and unknown types change
                // nothing on this panel.
                switch ((DecorationType)decorationType)
                {
                    case DecorationType.Paint:
                        uGUITools.UGuiLoadingIcon(PaintImage, TankInfoUI.GetTextureIdFromDecorationId(mCurrentTank, DecorationType.Paint), DECAL_PAINT_IMAGE_SIZE);
                        break;
                    case DecorationType.Decals:
                        uGUITools.UGuiLoadingIcon(DecalImage, TankInfoUI.GetTextureIdFromDecorationId(mCurrentTank, DecorationType.Decals), DECAL_PAINT_IMAGE_SIZE);
                        break;
                    case DecorationType.Skin:
                        break;
                    default:
                        break;
                }
            }
        }

        void Instance_OnCheckDriverNum(int result, string msg)
        {
            // Re-enables the button that BattleBtn_Click disabled, whether the check passed or
            // failed and whether the panel is still open, so a failed check can be retried.
            BattleBtn.interactable = true;

            // blocksRaycasts is false while the panel is closed. A driver check reply arriving
            // then does not start a match.
            if (!RootCanvasGroup.blocksRaycasts)
            {
                return;
            }

            if (result == 1)
            {
                SoundMgr.ClickMainMenuSound();

                // Death match, team match and bloody battle pass the enum's own integer value as
                // the mode, while Experience always passes 1.
                switch (mGameMode)
                {
                    // Logic for any kind of join game 
                    case SingleModeUI.GameMode.DeathMatchMode:
                    case SingleModeUI.GameMode.TeamMatchMode:
                    case SingleModeUI.GameMode.BloodyBattleMode:
                        Client.Instance.AutoJoinGame((int)mGameMode);
                        SingleModeUI.Instance.LogFirstBattle();
                        break;

                    case SingleModeUI.GameMode.MutliMode:
                        // Set before the child panel opens, so ClosePopUI skips its HideTank call;
                        // the tank is hidden directly on the next line.
                        HasChildWindow = true;
                        TankInfoUI.Instance.HideTank();
                        UIPanelManager.Open(MultiModeUI.Instance, true);
                        break;

                    case SingleModeUI.GameMode.ExperienceMode:
                        Client.Instance.AutoJoinGame(1);
                        SingleModeUI.Instance.LogFirstBattle();
                        break;

                    // Tutorial and unlisted modes only play the sound.
                    case SingleModeUI.GameMode.TutorialMode:
                    default:
                        break;
                }
            }
            else
            {
                // A failed check shows the server's message after localizing it.
                LobbyAlertUI.AddMessage(Localization2.Localize(msg));
            }
        }
        #endregion

        #region uGUI Handler
        private void RepairBtn_Click()
        {
            // Uses TankInfoUI's current tank rather than this panel's. The command has the form
            // tank_repair ["id"].
            if (TankInfoUI.Instance.CurrentTank != null)
            {
                SoundMgr.ClickSound();

                NetworkManager.Instance.WriteSocket("tank_repair [\"" + TankInfoUI.Instance.CurrentTank.Id + "\"]");
            }
        }

        private void EarnMoneyBtn_Click()
        {
            SoundMgr.ClickSound();

            MakeMoneyTipUI.OpenUI();
        }

        void PowerUpBtn_Click()
        {
            SoundMgr.ClickSound();

            PowerUpTipUI.OpenUI();
        }

        private void LeftArrow_Click()
        {
            SoundMgr.ClickSound();

            ChooseTank(-1);
        }

        private void RightArrow_Click()
        {
            SoundMgr.ClickSound();

            ChooseTank(1);
        }

        /// <summary>
        /// Steps through owned tanks relative to the recent tank. Example: owned A, B, C with B
        /// recent (index 1) and offset -1 gives index 0, so A is chosen and set_tank_designate is
        /// sent; the left arrow image hides (0 &gt; 0 is false) and the right one shows (0 &lt; 2).
        /// If the recent tank is not owned, FindIndex returns -1, so offset 0 selects nothing and
        /// offset 1 selects the first owned tank.
        /// </summary>
        void ChooseTank(int indexOffset)
        {
            List<ClientTankInfo> tanks = LobbyData.AllTankInfo.FindAll(t => t.Owned);
            int index = tanks.FindIndex(t => t.Id == Client.Instance.SessionInfo.RecentTankId);
            index += indexOffset;

            if (index > -1 && index < tanks.Count)
            {
                mCurrentTank = tanks[index];

                // 同座車不socket
                if (Client.Instance.SessionInfo.RecentTankId != mCurrentTank.Id)
                {
                    NetworkManager.Instance.WriteSocket(string.Format("set_tank_designate [\"{0}\"]", mCurrentTank.Id));
                }

                TankInfoUI.Instance.UpdateAndShowTank(mCurrentTank.Id, TankInfoUI.Mode.Garage);

                // 無new_garage_tank_info需重新由tank_info_mem取得tankInfo
                if (!mCurrentTank.NeedRefresh)
                {
                    Instance_OnGetGarageTankNumber(true, mCurrentTank);
                }
            }

            // Only the arrow images are toggled, and the buttons still take clicks. An
            // out-of-range index then selects nothing, but it still recomputes the arrows.
            LeftArrow.image.enabled = (index > 0);
            RightArrow.image.enabled = (index < tanks.Count - 1);
        }

        private void BattleBtn_Click()
        {
            SoundMgr.ClickSound();

            // Stays disabled until Instance_OnCheckDriverNum handles the reply, which blocks
            // repeated checks.
            BattleBtn.interactable = false;
            NetworkManager.Instance.WriteSocket(string.Format("check_driver_bag_overflow"));

            GoogleTracker.MainMenuLogEvent("開戰");
            TeachManager.StepEndGoNext(410);
        }

        void UpdateSubWeaponImage()
        {
            for (int i = 0; i < SubWeaponBtns.Count; i++)
            {
                // Every slot gets the same recent sub-weapon id plus its own index, from which the
                // button draws its image.
                SubWeaponBtns[i].Refresh(Client.Instance.SessionInfo.RecentGun2Id, i, SUBWEAPON_IMAGE_SIZE);
            }
        }

        void UpdateDriverFigure()
        {
            for (int i = 0; i < DriverBtns.Count; i++)
            {
                // With DriverNum 2 and four buttons, slots 0 and 1 are shown and slots 2 and 3 are
                // hidden, though all four are refreshed.
                Utility.SetActive(DriverBtns[i], i < CurrentTank.DriverNum);
                DriverBtns[i].Refresh(CurrentTank.Drivers, i, DRIVER_IMAGE_SIZE);
            }
        }

        /// <summary>
        /// Runs the action that Lobby left pending, opening the panel without a click sound, then
        /// clears the value so the action runs only once.
        /// </summary>
        public void ActionWhenOpenPrepareBattle(ClientTankInfo tankInfo)
        {
            switch ((AchievementLink.Link)Lobby.Instance.ActionWhenOpenPrepareBattle)
            {
                case AchievementLink.Link.Decal: OpenDecal(tankInfo, false); break;
                case AchievementLink.Link.Paint: OpenPaint(tankInfo, false); break;
                case AchievementLink.Link.DriverEquip: SelectTankDriversUI.OpenUI(); break;
                default: break;
            }

            Lobby.Instance.ActionWhenOpenPrepareBattle = 0;
        }

        public void OpenDecal(ClientTankInfo tankInfo, bool playSFX)
        {
            if (playSFX) SoundMgr.ClickSound();

            //Open new UI(Decal/Paint)
            DecalPaint.Initial(Lobby.Instance.UITop, tankInfo, DecorationType.Decals);
        }

        public void OpenPaint(ClientTankInfo tankInfo, bool playSFX)
        {
            if (playSFX) SoundMgr.ClickSound();

            DecalPaint.Initial(Lobby.Instance.UITop, tankInfo, DecorationType.Paint);
        }

        /// <summary>
        /// Marks driver, sub-weapon and tank data stale, so the next Open requests tank info from
        /// the server instead of using the cache. DecalPaint flags are reset only if that panel
        /// exists.
        /// </summary>
        public static void ResetSocketUpdateFlag()
        {
            LobbyData.isDriverNeedRefresh = true;
            LobbyData.isSubWeaponNeedRefresh = true;
            LobbyData.isTankNeedRefresh = true;

            if (DecalPaint.Instance != null)
            {
                DecalPaint.Instance.ResetSocketUpdateFlag();
            }
        }
        #endregion

        public UIEnum.UI UID { get { return UIEnum.UI.BATTLE_PREPARE; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            HasChildWindow = false;

            // Restores the alpha and raycast state that the socket handlers check before acting.
            RootCanvasGroup.alpha = 1;
            RootCanvasGroup.blocksRaycasts = true;

            Lobby.Instance.Info.ShowHomeBtn(true);
            Lobby.Instance.SideBar.Show(false);

            LobbySceneAnimator.Instance.GarageScene();

            TankInfoUI.Instance.Show(true);

            UGuiCamOrbit.Instance.gameObject.SetActive(true);
            // An uninitialized orbit camera is set up one frame later by DelayInitialCameraMgr
            // instead of being used now.
            if (UGuiCamOrbit.Instance.IsInitialized)
            {
                CameraMgr.SetOrbitModeUGui();
            }
            else
            {
                StartCoroutine(DelayInitialCameraMgr());
            }

            // Re-selecting the current tank refreshes the panel and the 3D tank after a child
            // window closes.
            if (mCurrentTank != null)
            {
                ChooseTank(0);
            }
        }

        IEnumerator DelayInitialCameraMgr()
        {
            // Waits one frame after the orbit object is activated before initializing the camera
            // manager.
            yield return null;
            CameraMgr.Initialize();
            CameraMgr.SetOrbitModeUGui();
        }

        public void ClosePopUI()
        {
            // From here on the socket handlers that check alpha or blocksRaycasts ignore replies.
            RootCanvasGroup.alpha = 0;
            RootCanvasGroup.blocksRaycasts = false;

            CameraMgr.SetNull();

            TankInfoUI.Instance.Show(false);

            UGuiCamOrbit.Instance.gameObject.SetActive(false);

            // The 3D tank stays visible when a child window such as MultiModeUI has taken over.
            if (!HasChildWindow)
            {
                TankInfoUI.Instance.HideTank();
            }
        }



        /// <summary>
        /// Modes without an entry, including Tutorial, get an empty label.
        /// </summary>
        static string GetGameModeText(SingleModeUI.GameMode gameMode)
        {
            switch (gameMode)
            {
                case SingleModeUI.GameMode.DeathMatchMode: return Localization2.GetLang("mod001");
                case SingleModeUI.GameMode.TeamMatchMode: return Localization2.GetLang("mod002");
                case SingleModeUI.GameMode.BloodyBattleMode: return Localization2.GetLang("mod006");
                case SingleModeUI.GameMode.MutliMode: return Localization2.GetLang("btn055");
                case SingleModeUI.GameMode.ExperienceMode: return Localization2.GetLang("mod014");
                default: return string.Empty;
            }
        }
    }
}
