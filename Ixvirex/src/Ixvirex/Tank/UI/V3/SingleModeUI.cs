using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;
using Random = UnityEngine.Random;

#if SUPPORT_GAME_ANALYTICS
using GameAnalyticsSDK;
#endif

namespace Ixvirex.Tank.UI.V3
{
    public class SingleModeUI : MonoSingleton<SingleModeUI>, IPopPanel
    {
        /// <summary>
        /// 任務面板預置路徑
        /// </summary>
        private const string MISSION_PREFAB_PATH = "Prefab/Lobby3/BattleModeUI/MissionPanel";

        /// <summary>
        /// UI是否開啟
        /// </summary>
        public bool IsOpen = false;

        /// <summary>
        /// 場景是否請求開啟UI
        /// </summary>
        public bool OpenResquest = false;

        /// <summary>
        /// UI控制用Group
        /// </summary>
        public CanvasGroup UICanvasGroup;

        /// <summary>
        /// UI物件及UI可操作的中間按鈕位置
        /// </summary>
        public Vector3 UICenterPosition;
        /// <summary>
        /// UI物件及UI可操作的右方按鈕位置
        /// </summary>
        public Vector3 UIRightPosition;
        /// <summary>
        /// UI物件及UI可操作的左方按鈕位置
        /// </summary>
        public Vector3 UILeftPosition;

        /// <summary>
        /// 是否要有UI出場動畫
        /// </summary>
        public bool ShowAnimation = true;

        /// <summary>
        /// 橢圓寬位置
        /// </summary>
        public float CircleWidth = 420;
        /// <summary>
        /// 橢圓高位置
        /// </summary>
        public float CircleHeight = 140;
        /// <summary>
        /// 橢圓深度位置
        /// </summary>
        public float CircleDepth = 700;

        /// <summary>
        /// 總共模式數量
        /// </summary>
        public int ModeCount = 0;

        /// <summary>
        /// 開放模式名稱陣列
        /// </summary>
        private string[] mIndexArr = { "0", "1", "2", "3", "4" };

        /// <summary>
        /// 模式列表
        /// </summary>
        public List<GameObject> OriginButtonList;

        /// <summary>
        /// 顯示中的模式列表
        /// </summary>
        public List<SingleModeObj> ButtonList;

        /// <summary>
        /// Rect模式列表
        /// </summary>
        public List<RectTransform> ButtonRectList;

        /// <summary>
        /// RectTransform排序暫存Rect列表
        /// </summary>
        private List<RectTransform> mButtonSortList = new List<RectTransform>();

        /// <summary>
        /// 模式物件旋轉角度
        /// </summary>
        public float AngleRect = 0;
        /// <summary>
        /// Rect旋轉基礎角度
        /// </summary>
        public float BaseAngle = 0;

        /// <summary>
        /// 目標前方物件索引
        /// </summary>
        private int mFrontIndex = 0;
        /// <summary>
        /// 目標後方一個物件索引
        /// </summary>
        private int mSecondIndex = 0;
        /// <summary>
        /// 目標後方兩個物件索引
        /// </summary>
        private int mThirdIndex = 0;

        /// <summary>
        /// 之後旋轉會參考此RectTransform
        /// </summary>
        private RectTransform mNowButtonRect;
        /// <summary>
        /// 之後旋轉會參考此模式
        /// </summary>
        private SingleModeObj mNowButtonScript;

        /// <summary>
        /// 之後旋轉會參考此模式名稱
        /// </summary>
        private string mNowButton = "Button_DeathMatchMode";

        /// <summary>
        /// 手指拖動敏感度(越大越快)
        /// </summary>
        private float mSensitivity = 5;

        /// <summary>
        /// 冷卻時間，非沒速度不會自動轉回
        /// </summary>
        private float mYVelocity;

        /// <summary>
        /// 轉動vector值
        /// </summary>
        private float mMoveValue;

        /// <summary>
        /// 轉動目標角度
        /// </summary>
        private float mMoveRect;

        /// <summary>
        /// 輔助修正左右對齊之數值
        /// </summary>
        private float mScaleNumber;

        /// <summary>
        /// 回傳說明UI Tips用文字
        /// </summary>
        [SerializeField]
        private Text m_TipsText;

        /// <summary>
        /// 模式選擇說明UI動畫1
        /// </summary>
        [SerializeField]
        private TweenVector2Property m_TweenTips1;

        /// <summary>
        /// 模式選擇說明UI動畫2
        /// </summary>
        [SerializeField]
        private TweenFloatProperty m_TweenTips2;

        /// <summary>
        /// 模式選擇出場動畫
        /// </summary>
        [SerializeField]
        private TweenComponentGroup m_BtnTweenGroup;

        /// <summary>
        /// 是否有新公告
        /// </summary>
        private bool mNewAnnounce = false;

        /// <summary>
        /// 任務面板
        /// </summary>
        private GameObject mMissionPanel;

        /// <summary>
        /// 任務是否完成
        /// </summary>
        private bool[] mMissionDone;

        /// <summary>
        /// 任務按鈕
        /// </summary>
        private Button[] mMissionBtns;

        /// <summary>
        /// 任務文字
        /// </summary>
        private Text[] mMissionLabels;

        private List<Coroutine> mRemainTimeCoroutines = new List<Coroutine>();

        /// <summary>
        /// 直接進入遊戲旗標
        /// </summary>
        private bool mDirectOpen = false;

        #region Interface

        public global::UIEnum.UI UID { get { return global::UIEnum.UI.SINGLE_MODE_UI; } }

        #endregion

        #region Override Methods

        protected override void Awake() 
        {
            base.Awake();

            Client.Instance.OnEveryDayMission += Instance_OnEveryDayMission;
            Client.Instance.OnLobbyAnnounce += Instance_OnLobbyAnnounce;
            Client.Instance.OnDriverFullCheck += Instance_OnCheckDriverNum;
            Client.Instance.OnExpBattleInfo += Instance_OnExpBattleInfo;
            Client.Instance.OnLobbyBattleOpen += Instance_OnLobbyBattleOpen;

            for (int i = 0; i < OriginButtonList.Count; i++)
            {
                var obj = OriginButtonList[i].GetComponent<SingleModeObj>();
                obj.OnDragMove += OnObjMove;
                obj.OnClickAction += OnModeClick;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Client.Instance.OnEveryDayMission -= Instance_OnEveryDayMission;
            Client.Instance.OnLobbyAnnounce -= Instance_OnLobbyAnnounce;
            Client.Instance.OnDriverFullCheck -= Instance_OnCheckDriverNum;
            Client.Instance.OnExpBattleInfo -= Instance_OnExpBattleInfo;
            Client.Instance.OnLobbyBattleOpen -= Instance_OnLobbyBattleOpen;
        }

        // Update is called once per frame
        void Update()
        {
            if (ShowAnimation || !IsOpen || mMoveRect == 0)
            {
                return;
            }

            if (mMoveRect != 0)
            {
                mMoveValue = mMoveRect / mSensitivity;

                BaseAngle = BaseAngle + mMoveValue;
            }
            else
            {
                mScaleNumber = Mathf.Round(BaseAngle / AngleRect);

                float targetEulerAngleY = mScaleNumber * AngleRect;

                BaseAngle = Mathf.SmoothDampAngle(BaseAngle, targetEulerAngleY, ref mYVelocity, Time.deltaTime);
            }

            BaseAngle = BaseAngle % 360f;
            UIRotation();
            UISort();

            if (!mNowButtonScript || !mNowButtonRect)
            {
                SetNowButton("Button_DeathMatchMode");
            }

            m_TipsText.text = Localization2.Localize(mNowButtonScript.TipsId);

            if (mNowButtonRect.anchoredPosition3D.z - UICenterPosition.z < 1)
            {
                mMoveRect = 0f;

                if (mDirectOpen)
                {
                    StartCoroutine(AutoJoinMode());
                }
            }
        }

        private IEnumerator AutoJoinMode()
        {
            yield return new WaitForSeconds(0.6f);
            ClickAction(mNowButtonScript.Id);
            mDirectOpen = false;
        }
        #endregion

        #region U_PopUp Workflow

        public void OpenPopUI(bool isPush, params object[] args)
        {
            OpenResquest = true;
            CheckGameModeState();

            if (isPush && !MonoSingleton<WaitingProcessManager>.Instance.IsProcessExecuting(WaitingProcessManager.ProcessType.TeachManager))
            {
                MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI();
            }
        }

        public void ClosePopUI()
        {
            OpenResquest = false;

            UIOpenClick(false);
            Show(false);

            mDirectOpen = false;
            mMoveRect = 0f;

            Lobby.Instance.Info.TopInfo.ShowTopInfo(TopInfoManager.TopInfoType.None);
            Lobby.Instance.Info.TopInfo.ShowRightInfo(false);

            Lobby.Instance.Info.ShowNewbieGiftpackBtn(false);
            Lobby.Instance.Info.ShowAnnounceBtn(false);
            Lobby.Instance.Info.SetLevelRewardVisible(false);

            Lobby.Instance.Info.ShowNewUserBonusBtn(false);
            Lobby.Instance.Info.ShowPettyGiftpackBtn(false);
            Lobby.Instance.SideBar.Show(false);

            LobbySceneAnimator.Instance.RootScene();
        }

        #endregion

        #region Open UI

        public static void OpenAfterRemoveAll()
        {
            UIPanelManager.OpenAfterRemoveAll(SingleModeUI.Instance, new object[0]);
        }

        public static void Open()
        {
            UIPanelManager.Open(SingleModeUI.Instance, true, new object[0]);
        }

        #endregion

        #region Loading Data

        /// <summary>
        /// 檢查目前開放模式
        /// </summary>
        private void CheckGameModeState()
        {
            NetworkManager.Instance.WriteSocket("lobby_battle_open");
        }

        /// <summary>
        /// 檢查後開啟UI
        /// </summary>
        private void UIStateSet(string[] mArr)
        {
            if (ButtonList.Count > 0)
            {
                for (int i = 0; i < ButtonList.Count; i++)
                {
                    ButtonList[i].ButtonSet(true);
                }
            }

            mIndexArr = mArr;
            ModeCount = mIndexArr.Length;

            ButtonList.Clear();
            ButtonRectList.Clear();
            mButtonSortList.Clear();
            m_TipsText.text = string.Empty;

            for (var i = 0; i < ModeCount; i++)
            {
                var childObj = OriginButtonList.Find(o => o.GetComponent<SingleModeObj>().Id.ToString() == mIndexArr[i]);
                var script = childObj.GetComponent<SingleModeObj>();
                ButtonList.Insert(i, script);

                var rect = childObj.GetComponent<RectTransform>();
                rect.SetSiblingIndex(ModeCount - i - 1);
                ButtonRectList.Insert(i, rect);
            }

            mButtonSortList.AddRange(this.ButtonRectList);
            AngleRect = 360f / ModeCount;

            mFrontIndex = ModeCount - 1 < 0 ? 0 : ModeCount - 1;
            mSecondIndex = ModeCount - 2 < 0 ? 0 : ModeCount - 2;
            mThirdIndex = ModeCount - 3 < 0 ? 0 : ModeCount - 3;

            UICanvasGroup.alpha = 0f;

            if (OpenResquest)
            {
                CheckUILockState();

                Show(true);

                mDirectOpen = false;
                mMoveRect = 0f;

                Lobby.Instance.Info.TopInfo.ShowTopInfo(TopInfoManager.TopInfoType.Rank);
                Lobby.Instance.Info.TopInfo.ShowRightInfo(true);
                Lobby.Instance.Info.ShowNewbieGiftpackBtn(true);

                Lobby.Instance.Info.ShowAnnounceBtn(mNewAnnounce);
                Lobby.Instance.Info.SetLevelRewardVisible(true);

                Lobby.Instance.Info.ShowNewUserBonusBtn(true);
                Lobby.Instance.Info.ShowPettyGiftpackBtn(true);
                Lobby.Instance.SideBar.Show(true);
                Lobby.Instance.MainMenu.Show(true);

                LobbySceneAnimator.Instance.RootScene();

                if (Lobby.Instance.ActionWhenOpenPrepareBattle != 0)
                {
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, GameMode.DeathMatchMode);
                }

                MonoSingleton<WaitingProcessManager>.Instance.StartCheck();
            }
            else
            {
                MonoSingleton<WaitingProcessManager>.Instance.SetStartCheck();
            }
        }

        #endregion

        #region 2D Rotation

        private void UIRotation()
        {
            for (int i = 0; i < ModeCount; i++)
            {
                float angle = (BaseAngle - 90 + (i) * AngleRect) * Mathf.Deg2Rad;

                ButtonRectList[i].anchoredPosition3D = new Vector3(Mathf.Cos(angle) * CircleWidth, Mathf.Sin(angle) * CircleHeight, Mathf.Sin(angle) * CircleDepth);
            }
        }

        private void UISort(int type = 0)
        {
            if (type == 1)
            {
                mButtonSortList.Sort(delegate (RectTransform a, RectTransform b) { return b.GetComponent<SingleModeObj>().BeginTargetZ.CompareTo(a.GetComponent<SingleModeObj>().BeginTargetZ); });
            }
            else
            {
                mButtonSortList.Sort(delegate (RectTransform a, RectTransform b) { return (b.anchoredPosition3D.z.CompareTo(a.anchoredPosition3D.z)); });
            }

            for (int i = 0; i < ModeCount; i++)
            {
                mButtonSortList[i].SetSiblingIndex(i);
            }

            for (int i = 0; i < ModeCount; i++)
            {
                ButtonList[i].Layer = ButtonRectList[i].GetSiblingIndex();
            }

            mNowButton = mButtonSortList[ModeCount - 1].name;
            SetNowButton(mNowButton);
        }

        private void UIOpenClick(bool open)
        {
            for (int i = 0; i < ModeCount; i++)
            {
                ButtonList[i].OpenInteractive(open);
            }
        }

        #endregion

        #region Button Click

        public static void DirectOpenDeathMatchMode()
        {
            MonoSingleton<SingleModeUI>.Instance.OnModeChose(SingleModeUI.GameMode.DeathMatchMode);
        }
        public static void DirectOpenTeamMatchMode()
        {
            MonoSingleton<SingleModeUI>.Instance.OnModeChose(SingleModeUI.GameMode.TeamMatchMode);
        }
        public static void DirectOpenTacticMode()
        {
            // The driver check's reply opens Tactics only for the current card.
            MonoSingleton<SingleModeUI>.Instance.SetNowButton("Button_TacticMode");
            MonoSingleton<SingleModeUI>.Instance.OnModeChose(SingleModeUI.GameMode.TacticMode);
        }

        public void GotoTargetMode(SingleModeUI.GameMode targetMode, bool directOpen, bool openSingleMode)
        {
            if (openSingleMode)
            {
                OpenAfterRemoveAll();
            }

            var targetModeString = string.Empty;

            switch (targetMode)
            {
                case GameMode.DeathMatchMode:
                    targetModeString = "Button_DeathMatchMode";
                    break;
                case GameMode.TeamMatchMode:
                    targetModeString = "Button_TeamMatchMode";
                    break;
                case GameMode.TacticMode:
                    targetModeString = "Button_TacticMode";
                    break;
                case GameMode.BloodyBattleMode:
                    targetModeString = "Button_BloodyBattleMode";
                    break;
                case GameMode.MutliMode:
                    targetModeString = "Button_MutliMode";
                    break;
                case GameMode.ExperienceMode:
                    targetModeString = "Button_ExperienceMode";
                    break;
            }

            var target = 0;
            for (var i = 0; i < mButtonSortList.Count; i++)
            {
                if (ButtonRectList[i].GetComponent<SingleModeObj>().Id == (int)targetMode)
                {
                    target = ButtonRectList[i].GetComponent<SingleModeObj>().PosId;
                    break;
                }
            }

            if (mNowButtonScript.Id != (int)targetMode)
            {
                SetNowButton(targetModeString);
                mDirectOpen = directOpen;
                mMoveRect = target - ModeCount / 2 > 0 ? AngleRect * (ModeCount - target) : -AngleRect * target;
            }
            else
            {
                SetNowButton(targetModeString);
                mDirectOpen = directOpen;
                if (mDirectOpen)
                {
                    StartCoroutine(AutoJoinMode());
                }
            }
        }

        private void OnModeClick(int id, string buttonName, float buttonPositionX, bool isOpen)
        {
            if (ShowAnimation)
            {
                return;
            }

            if (mDirectOpen)
            {
                return;
            }

            SetNowButton(buttonName);
            m_TweenTips1.Play();
            m_TweenTips2.Play();
            m_TipsText.text = Localization2.Localize(mNowButtonScript.TipsId);

            // The front card (the top layer) opens its mode; it is told apart by its layer, as with two modes
            // the card behind shares its x, and after a turn its z may differ from the centre's by a rounding.
            if (mNowButtonScript.Layer == ModeCount - 1)
            {
                if (!isOpen)
                {
                    mNowButtonScript.LockInfoCheck();
                    return;
                }
                ClickAction(id);
                return;
            }

            if (Convert.ToInt32(buttonPositionX) == Convert.ToInt32(UIRightPosition.x))
            {
                mMoveRect = -(360f / ButtonList.Count);
                return;
            }

            if (Convert.ToInt32(buttonPositionX) == Convert.ToInt32(UILeftPosition.x))
            {
                mMoveRect = 360f / ButtonList.Count;
                return;
            }
        }

        private void ClickAction(int index)
        {
            switch (index)
            {
                case 0:
                    OnModeChose(GameMode.DeathMatchMode);
                    break;
                case 1:
                    OnModeChose(GameMode.TeamMatchMode);
                    break;
                case 2:
                    OnModeChose(GameMode.TacticMode);
                    break;
                case 3:
                    OnModeChose(GameMode.BloodyBattleMode);
                    break;
                case 4:
                    OnModeChose(GameMode.MutliMode);
                    break;
                case 5:
                    OnModeChose(GameMode.ExperienceMode);
                    break;
            }
        }

        private void OnObjMove(float move, string nowName)
        {
            if (ShowAnimation)
            {
                return;
            }

            if (mDirectOpen)
            {
                return;
            }

            SetNowButton(nowName);
            mMoveRect = move;
        }

        private void SetNowButton(string nowButtonName)
        {
            mNowButton = nowButtonName;
            mNowButtonRect = ButtonRectList.Find(btn => btn.name == mNowButton);
            mNowButtonScript = ButtonList.Find(btn => btn.name == mNowButton);
        }

        #endregion

        #region Network

        private void Instance_OnLobbyAnnounce()
        {
            mNewAnnounce = Client.Instance.LobbyAnnounce == null ? false : true;

            if (IsOpen)
            {
                Lobby.Instance.Info.ShowAnnounceBtn(mNewAnnounce);
            }
        }

        private void Instance_OnEveryDayMission(int returnCode)
        {
            if(mMissionPanel == null)
            {
                return;
            }

            if(returnCode != 0)
            {
                RefreshMission();
            }
        }

        private void Instance_OnCheckDriverNum(int result, string msg)
        {
            if (!IsOpen)
            {
                return;
            }

            if (result == 1)
            {
                if (mNowButton == "Button_TacticMode")
                {
                    ClosePopUI();
                    StartCoroutine(GoTacticsMode());
                }
            }
            else
            {
                LobbyAlertUI.AddMessage(Localization2.Localize(msg));
            }
        }

        private void Instance_OnExpBattleInfo(bool result, Dictionary<string, object> data)
        {
            if (!IsOpen)
            {
                return;
            }

            if (result)
            {
                string[] expList = data["exp"] as string[];
                string[] vmoneyList = data["gmoney"] as string[];
                string cashCost = data["cash_cost"] as string;
                string resetNum = data["reset_num"] as string;
                string[] ecard = data["Ecard_num"] as string[];
                string[] nextModeNeed = data["open_need_num_arr"] as string[];

                ExperienceModeUI.OpenUI(expList, vmoneyList, nextModeNeed, ecard, cashCost);
            }
        }

        private void Instance_OnLobbyBattleOpen(string[] modeArr)
        {
            UIStateSet(modeArr);
        }

        private void CheckMission()
        {
            if (Lobby.Instance != null && Lobby.Instance.UITop != null && mMissionPanel == null)
            {
                mMissionPanel = uGUITools.AddPrefab(Lobby.Instance.UITop, Resources.Load(MISSION_PREFAB_PATH) as GameObject);

                var buttons = new List<Button>(mMissionPanel.GetComponentsInChildren<Button>());
                buttons.Sort((b, a) => (a.transform as RectTransform).anchoredPosition.y.CompareTo((b.transform as RectTransform).anchoredPosition.y));
                mMissionDone = new bool[buttons.Count];
                mMissionBtns = new Button[buttons.Count];
                mMissionLabels = new Text[buttons.Count];

                for (int i = 0; i < buttons.Count; i++)
                {
                    mMissionDone[i] = false;
                    mMissionBtns[i] = buttons[i];
                    mMissionLabels[i] = buttons[i].GetComponentInChildren<Text>();
                    int index = i;
                    mMissionBtns[i].onClick.AddListener(() =>
                    {
                        if (mMissionDone[index])
                        {
                            SoundEffectManager.ClickSound();
                            U_Mission.Open(2);
                        }
                    });
                }

                mMissionPanel.transform.SetAsFirstSibling();
            }
            else
            {
                mMissionPanel.SetActive(true);
            }

            NetworkManager.Instance.WriteSocket("get_day_mission_info");
        }

        #endregion

        #region Others

        /// <summary>
        /// 檢查UI模式狀態並更新該顯示文字
        /// </summary>
        public void CheckUILockState()
        {
            if (ButtonList.Count > 0)
            {
                for (int i = 0; i < ModeCount; i++)
                {
                    ButtonList[i].ButtonSet(false);
                }
            }
        }

        /// <summary>
        /// 5.1.3 以後模式的判斷不論放不放鎖都會進入了，Npc會自動導引
        /// </summary>
        private void OnModeChose(GameMode targetMode)
        {
            SoundMgr.PlaySfx2D("ui_click_effect");

            ExperienceModeUI.EXPERIENCE_MODE_CHECK = false;
            MultiRoomUI.MULTI_MODE_CHECK = false;

            switch (targetMode)
            {
                case GameMode.DeathMatchMode:
                    var log = "進入殲滅模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入殲滅模式" , log);

                    BattlePrepare.Initial(Lobby.Instance.UIRoot, targetMode);
                    TeachManager.StepEndGoNext(TeachStepId.Start_Battle);
                    break;
                case GameMode.TeamMatchMode:
                    log = "進入亂鬥模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入亂鬥模式", log);

                    BattlePrepare.Initial(Lobby.Instance.UIRoot, targetMode);
                    break;
                case GameMode.BloodyBattleMode:
                    log = "進入血戰模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入血戰模式", log);
                    BattlePrepare.Initial(Lobby.Instance.UIRoot, targetMode);
                    break;
                case GameMode.TacticMode:
                    log = "進入戰役模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入戰役模式", log);

                    NetworkManager.Instance.WriteSocket(string.Format("check_driver_bag_overflow"));
                    break;
                case GameMode.MutliMode:
                    log = "進入組隊模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入組隊模式", log);

                    BattlePrepare.Initial(Lobby.Instance.UIRoot, targetMode);
                    break;
                case GameMode.ExperienceMode:
                    log = "進入升級模式" + string.Format("=>玩家等級 : Lv.{0}", Client.Instance.SessionInfo.Level);
                    GoogleTracker.PlayModeEvent("進入升級模式", log);
                    NetworkManager.Instance.WriteSocket(string.Format("exp_battle_info"));
                    break;
                default:
                    break;
            }
        }

        IEnumerator GoTacticsMode()
        {
            UIPanelManager.Lock();

            GameObject obj = Instantiate(Resources.Load("Tactics/Prefabs/Tactics")) as GameObject;

            MonoSingleton<global::Tactics>.Instance.Modal.LoadingPanel.Show("Now Loading...", false, null, -1f);

            yield return new WaitForSeconds(0.3f);
            MonoSingleton<global::Tactics>.Instance.Begin();
        }

        public void LogFirstBattle()
        {
            if (PlayerPrefs.GetInt("first_battle_now_clicked", 0) == 0)
            {
                Platform.logEvent("game_enter", false);
                PlayerPrefs.SetInt("first_battle_now_clicked", 1);
            }
        }

        /// <summary>
        /// 模式出場動畫
        /// </summary>
        public void Show(bool show)
        {
            IsOpen = show;

            if (IsOpen)
            {
                UICanvasGroup.alpha = 1f;
                ShowAnimation = true;

                for (int i = 0; i < ModeCount; i++)
                {
                    float angle = (BaseAngle - 90 + (i) * AngleRect) * Mathf.Deg2Rad;

                    Vector3 pos = new Vector3(Mathf.Cos(angle) * CircleWidth, Mathf.Sin(angle) * CircleHeight, Mathf.Sin(angle) * CircleDepth);

                    ButtonList[i].Show(pos, i, Mathf.Sin(angle) * CircleDepth);
                }

                UISort(1);

                m_BtnTweenGroup.Play();

                m_BtnTweenGroup.TweenCompleted += AnimationHandler;
            }
            else
            {
                for (int i = 0; i < ModeCount; i++)
                {
                    ButtonList[i].Hide();
                }

                m_BtnTweenGroup.TweenCompleted -= AnimationHandler;
                UICanvasGroup.alpha = 0f;
                m_TipsText.text = string.Empty;
            }
        }

        private void AnimationHandler(TweenPlayableComponent sender)
        {
            UIRotation();
            UISort();

            UICenterPosition = mButtonSortList[mFrontIndex].anchoredPosition3D;

            UIRightPosition = mButtonSortList[mSecondIndex].anchoredPosition3D.x > 0 ? mButtonSortList[mSecondIndex].anchoredPosition3D : mButtonSortList[mThirdIndex].anchoredPosition3D;
            UILeftPosition = mButtonSortList[mThirdIndex].anchoredPosition3D.x < 0 ? mButtonSortList[mThirdIndex].anchoredPosition3D : mButtonSortList[mSecondIndex].anchoredPosition3D;

            UIOpenClick(true);
            ShowAnimation = false;
            m_TipsText.text = Localization2.Localize(mNowButtonScript.TipsId);
        }

        private void RefreshMission()
        {
            mRemainTimeCoroutines.ForEach(c => StopCoroutine(c));
            mRemainTimeCoroutines.Clear();
            var list = Client.Instance.RandomMission;
            for (var i = 0; i < mMissionLabels.Length; i++)
            {
                RefreshMissionLabel(i, mMissionLabels[i], list.Find(m => (m.Difficult == i + 1)));
            }
        }

        private void RefreshMissionLabel(int index, Text label, MissionVO mission)
        {
            mMissionDone[index] = false;

            if (mission == null)
            {
                label.text = string.Empty;
                return;
            }

            var prefixName = string.Format("<color=#00D2FF>{0}{1}</color> ", dfGuiTools.GetLang("mis001"), index + 1);

            switch ((MissionFlag)mission.Flag)
            {
                case MissionFlag.TakeRest:
                    label.text = prefixName + dfGuiTools.GetLang("mis006");
                    break;
                case MissionFlag.Progress:
                    label.text = prefixName + string.Format("{0}(<color=#00D2FF>{1}</color>/{2})", dfGuiTools.GetLang(mission.Id), mission.Num, mission.Condition);
                    break;
                case MissionFlag.Complete:
                    mMissionDone[index] = true;
                    label.text = prefixName + string.Format("{0}(<color=#00D2FF>{1}</color>)", dfGuiTools.GetLang(mission.Id), dfGuiTools.GetLang("mis004"));
                    break;
                case MissionFlag.WaitNewMission:
                    LabelCountdown(index, label, mission);
                    mRemainTimeCoroutines.Add(StartCoroutine(UpdateRemainTime(index, label, mission)));
                    break;
            }
        }

        private IEnumerator UpdateRemainTime(int index, Text label, MissionVO mission)
        {
            while (mission.Time > DateTime.Now)
            {
                LabelCountdown(index, label, mission);
                yield return new WaitForSeconds(1f);
            }

            NetworkManager.Instance.WriteSocket("get_day_mission_info");
            yield return 0;
        }

        private void LabelCountdown(int index, Text label, MissionVO mission)
        {
            label.text = string.Format("<color=#00D2FF>{0}{1}</color> {2}{3}", dfGuiTools.GetLang("mis001"), index + 1, dfGuiTools.GetLang("mis003"), CountdownLabel.GetRemainTimeString(mission.Time));
        }

        #endregion

        #region Game Mode enum

        public enum GameMode
        {
            DeathMatchMode,
            TeamMatchMode,
            TacticMode,
            BloodyBattleMode,
            MutliMode,
            ExperienceMode,
            TutorialMode,
            LootMode
        }

        #endregion
    }
}
