/*
 * Runs the lobby top bar: it shows the player's name, flag, level rank, experience, currencies and
 * notification badges, and sends each button click to the panel it opens. Awake caches the
 * animator trigger hashes and a one-second wait. Start then wires every button, subscribes to
 * Client.Instance events, starts the magnet refill loop and fills the bar once from the current
 * session. OnDestroy removes those subscriptions. mMoneyInfoOpen is shared by the money-info
 * button, the lost-focus listener and the magnet plus button, while the gift-pack methods combine
 * the public IsShow flags with whether SingleModeUI is open.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class Info : MonoBehaviour {
        #region --- Private Fields ---

        [SerializeField]
        private UGUISpriteScriptable FlagRank;

        [SerializeField]
        public Button HomeBtn;

        [SerializeField]
        private Image ExpBar;

        [SerializeField]
        private Text Level;

        [SerializeField]
        private Button ProfileBtn1;

        [SerializeField]
        private Button ProfileBtn2;

        [SerializeField]
        private Image Flag;

        [SerializeField]
        private Image Rank;

        [SerializeField]
        private Text Name;

        [SerializeField]
        private LostFocusExtension LostFocusEx;

        [SerializeField]
        private Text Gold;

        [SerializeField]
        private Text TankCoin;

        [SerializeField]
        private Text Magnet;

        [SerializeField]
        private Text Fuel;

        [SerializeField]
        private Text Recruitment;

        [SerializeField]
        private Text DriverScore;

        [SerializeField]
        private Image MagnetBar;

        [SerializeField]
        private Image FuelBar;

        [SerializeField]
        private Button MoreMoneyBtn;

        [SerializeField]
        private Button MoneyInfoBtn;

        [SerializeField] private Button AnnounceBtn;
        [SerializeField] private Button MissionBtn;

        [SerializeField]
        private Button RewardBtn;

        [SerializeField]
        private Image RewardNotify;

        [SerializeField] private Button DailyBonusBtn;
        [SerializeField] private Button NewsBtn;

        [SerializeField] private Button MagnetPlusBtn;

        [SerializeField] private Button FuelPlusBtn;
        [SerializeField] private Button VipBonusBtn;

        [SerializeField] private Button NewbieGiftpackBtn;


        [SerializeField] private Button PettyGiftpackBtn;

        [SerializeField] private Button NewUserBonusBtn;

        [SerializeField] private Button LevelRewardBtn;

        [SerializeField] private Image MissionNotification;

        [SerializeField] private Image DailyBonusNotify;

        [SerializeField] private Image NewUserBonusNotify;

        [SerializeField] private Image LevelRewardNotify;


        [SerializeField] private CountdownText VipBonusCountdown;

        [SerializeField] private CountdownText PettyGiftpackCountdown;

        [SerializeField]
        private CanvasGroup PettyGiftpackBtnVisible;

        [SerializeField]
        public DriverFilterBtn DriverFilterBtn;

        [SerializeField]
        private Animator HomeBtnAnimator;

        [SerializeField]
        private Animator MoneyInfoAnimator;

        [SerializeField]
        private Lobby2TweenRotation MoneyInfoArrowTween;

        [SerializeField]
        private DaikonForge.Tween.Components.TweenComponentGroup m_NewBtnTween;

        [SerializeField]
        private MarqueeText m_PettyGiftpackText = null;

        [SerializeField]
        private MarqueeText m_LevelRewardText = null;

        [SerializeField]
        private MarqueeText m_NewUserBonusText = null;

        [SerializeField]
        private MarqueeText m_NewbieGiftpackText = null;

        /// <summary>
        /// TopInfo exposes this serialized reference read-only; the field itself is only assigned
        /// in the Inspector.
        /// </summary>
        [SerializeField]
        private TopInfoManager m_TopInfo = null;
        public TopInfoManager TopInfo
        {
            get { return m_TopInfo; }
        }

        /// <summary>
        /// These flags are set by outside code and act as a master gate: the Show methods for each
        /// gift pack display the button only when its flag is true. The petty flag is also cleared
        /// here when its countdown ends.
        /// </summary>
        public bool IsShowNewbieGiftpackBtn;
        public bool IsShowPettyGiftpackBtn;

        #endregion

        #region --- Private Methods ---
        /// <summary>
        /// Both hashes stay 0 until Awake runs; AnimatorShow reads them, so it must not be called
        /// before Awake.
        /// </summary>
        private int mStartHash;
        private int mEndHash;
        /// <summary>
        /// True while the money info panel is open; the lost-focus listener reads it to decide
        /// whether it needs to close the panel.
        /// </summary>
        private bool mMoneyInfoOpen;




        /// <summary>
        /// A single WaitForSeconds instance is reused by every iteration of UpdateBars instead of
        /// creating a new one each second.
        /// </summary>
        WaitForSeconds mOneSecond;

        public bool InOldLobbyGarage { get; set; }

        /// <summary>
        /// Unity runs Awake before Start, so the hashes and the wait object are ready before Start
        /// launches UpdateBars or any click can animate.
        /// </summary>
        void Awake()
        {
            InOldLobbyGarage = false;

            mOneSecond = new WaitForSeconds(1.0f);
            mStartHash = Animator.StringToHash("startTrigger");
            mEndHash = Animator.StringToHash("endTrigger");
        }

        void Start()
        {
            HomeBtn.onClick.AddListener(HomeBtn_Click);
            ProfileBtn1.onClick.AddListener(ProfileBtn_Click);
            ProfileBtn2.onClick.AddListener(ProfileBtn_Click);
            MoreMoneyBtn.onClick.AddListener(MoreMoneyBtn_Click);
            MoneyInfoBtn.onClick.AddListener(MoneyInfoBtn_Click);
            AnnounceBtn.onClick.AddListener(AnnounceBtn_Click);
            MissionBtn.onClick.AddListener(MissionBtn_Click);
            RewardBtn.onClick.AddListener(RewardBtn_Click);
            DailyBonusBtn.onClick.AddListener(DailyBonusBtn_Click);
            NewsBtn.onClick.AddListener(NewsBtn_Click);
            VipBonusBtn.onClick.AddListener(VipBonusBtn_Click);

            MagnetPlusBtn.onClick.AddListener(MagnetPlusBtn_Click);
            FuelPlusBtn.onClick.AddListener(FuelPlusBtn_Click);

            NewbieGiftpackBtn.onClick.AddListener(NewbieGiftpackBtn_Click);
            PettyGiftpackBtn.onClick.AddListener(PettyGiftpackBtn_Click);
            NewUserBonusBtn.onClick.AddListener(NewUserBonusBtn_Click);
            LevelRewardBtn.onClick.AddListener(LevelRewardBtn_Click);

            // The panel is closed only when it is open. This avoids sending a needless end trigger
            // and the tutorial step call that ShowMoneyInfo makes on every call.
            LostFocusEx.onLostFocus.AddListener(() =>
            {
                if (mMoneyInfoOpen)
                {
                    mMoneyInfoOpen = false;
                    ShowMoneyInfo(mMoneyInfoOpen);
                }
            });

            // Each += here has a matching -= in OnDestroy, so a destroyed bar is not left attached
            // to the client's events.
            Client.Instance.OnUpdateNameAndFlag += Instance_OnUpdateNameAndFlag;
            Client.Instance.OnSessionStatus += Instance_OnSessionStatus;
            Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
            Client.Instance.OnCurrentRob += Instance_OnCurrentRob;
            Client.Instance.OnCurrentVipExpire += Instance_OnCurrentVipExpire;

            // If the login reward arrived before this Start, its event has already fired, so the
            // handler runs directly. Otherwise it waits for the event. OnDestroy removes the
            // handler in both cases; in C#, removing a delegate that was never added does nothing.
            if (Client.Instance.LoginReward == null)
                Client.Instance.OnLoginReward += Instance_OnLoginReward;
            else
                Instance_OnLoginReward();

            StartCoroutine(UpdateBars());
            // Passing result 1 fills the bar from the SessionInfo already held, without waiting
            // for the next server status event.
            Instance_OnSessionStatus(1, null);
        }

        void OnDestroy()
        {
            Client.Instance.OnUpdateNameAndFlag -= Instance_OnUpdateNameAndFlag;
            Client.Instance.OnSessionStatus -= Instance_OnSessionStatus;
            Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
            Client.Instance.OnLoginReward -= Instance_OnLoginReward;
            Client.Instance.OnCurrentRob -= Instance_OnCurrentRob;
            Client.Instance.OnCurrentVipExpire -= Instance_OnCurrentVipExpire;
        }

        public void HomeBtn_Click()
        {
            SoundMgr.ClickSound();

            // InOldLobbyGarage is only set by outside code; Awake resets it to false, so the
            // panel-manager branch is the default.
            if (InOldLobbyGarage)
            {
                if (BackClickHandler.Instance != null)
                {
                    // Same as pressing Android's "back" key
                    BackClickHandler.Instance.BackClick();
                }
            }
            else
            {
                // 引導任務中，HomeBtn_Click會破UIPanelManager.Lock製造意外
                if (TeachManager.Guideing == false)
                {
                    UIPanelManager.UnLock();
                }

                // The last panel is closed even during the guide. The guide then moves on through
                // step 1.
                UIPanelManager.CloseLast();
                if (TeachManager.Guideing)
                {
                    TeachManager.StepEndGoNext(1);
                }
            }
        }

        private void ProfileBtn_Click()
        {
            SoundMgr.ClickSound();

            U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.Mystate);
        }

        private void MoreMoneyBtn_Click()
        {
            SoundMgr.ClickSound();
            IapManagerUGUI.Open();
        }

        private void MoneyInfoBtn_Click()
        {
            SoundMgr.ClickSound();
            // Each click flips the state, so clicking twice opens and then closes the panel.
            mMoneyInfoOpen = !mMoneyInfoOpen;
            ShowMoneyInfo(mMoneyInfoOpen);
        }

        private void AnnounceBtn_Click()
        {
            SoundMgr.ClickSound();
            AnnounceUI.OpenUI(Client.Instance.LobbyAnnounce);
        }

        private void MissionBtn_Click()
        {
            SoundMgr.ClickSound(); 
            U_Mission.Open(0);
            GoogleTracker.MainMenuLogEvent("任務");
        }

        private void RewardBtn_Click()
        {
            SoundMgr.ClickSound();
            InboxLogic.OpenUI();
        }

        private void DailyBonusBtn_Click()
        {
            SoundMgr.ClickSound();

            DailyBonusUI.OpenUI();
        }


        private void NewsBtn_Click()
        {
            SoundMgr.ClickSound();
            NewAnnounceUI.OpenUI();
        }

        private void VipBonusBtn_Click()
        {
            SoundMgr.ClickSound();
            VipUI.OpenUI();
        }

        void MagnetPlusBtn_Click()
        {
            SoundMgr.ClickSound();


            // This forces the money info closed before the supplement panel opens. It sends the
            // end trigger and the 601 tutorial step even when the panel was already closed.
            mMoneyInfoOpen = false;
            ShowMoneyInfo(mMoneyInfoOpen);
            SupplementUI.OpenUI(SupplementUI.SupplementType.Magnet);
        }

        void FuelPlusBtn_Click()
        {
            SoundMgr.ClickSound();
            // No panel is opened here; the click only plays the sound and writes a log line.
            Debug.Log("FuelPlusBtn_Click");
        }

        //通用性禮包 
        private void NewbieGiftpackBtn_Click()
        {
            SoundMgr.ClickSound();
            FirstStoreRewardUI.OpenUI();
        }
        private void PettyGiftpackBtn_Click()
        {
            SoundMgr.ClickSound();
            NewbiePettyGiftUI.OpenUI(false);
        }
        void NewUserBonusBtn_Click()
        {
            SoundMgr.ClickSound();

            //斷線重連後會繼續呼叫此function, 在點擊的時後才做登入獎勵判斷
            Lobby.Instance.CheckNewUserLoginReward(); 

            NewUserBonusUI.OpenUI();
        }
        private void LevelRewardBtn_Click()
        {
            SoundMgr.ClickSound();
            NewbieLevelRewardUI.OpenUI();
        }

        /// <summary>
        /// Shows or hides the whole top bar (the loot game covers it) through a CanvasGroup, so the
        /// buttons keep their own shown or hidden state and the countdowns keep running.
        /// </summary>
        public void ShowUI(bool show)
        {
            // A CanvasGroup is added on the first call if none exists, and later calls reuse it.
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group == null) group = gameObject.AddComponent<CanvasGroup>();
            group.alpha = show ? 1 : 0;
            group.interactable = show;
            group.blocksRaycasts = show;
        }

        public void ShowHomeBtn(bool show)
        {
            AnimatorShow(HomeBtnAnimator, show);
        }

        public void ShowAnnounceBtn(bool isShow)
        {
            //副本活動與戰鬥中不顯示
            Utility.SetActive(AnnounceBtn, SingleModeUI.Instance.IsOpen && isShow);
        }
        /// <summary>
        /// Result by case: when the petty pack flag is true, the request is forced to false, so the
        /// newbie button is hidden and its text is not set. Otherwise the button appears only when
        /// its own flag, the request and SingleModeUI.IsOpen are all true.
        /// </summary>
        public void ShowNewbieGiftpackBtn(bool isShow)
        {
            //如果贈送禮包在顯示, 強制關閉新用戶禮包顯示
            if (IsShowPettyGiftpackBtn)
                isShow = false;

            if (IsShowNewbieGiftpackBtn && isShow && SingleModeUI.Instance.IsOpen)
            {
                Utility.SetActive(NewbieGiftpackBtn, true);
            }
            else
            {
                Utility.SetActive(NewbieGiftpackBtn, false);
            }

            // The label is set whenever the adjusted request is true, even if the flag or mode
            // kept the button hidden.
            if(isShow)
                m_NewbieGiftpackText.SetText(Localization2.Localize("gif135"));
        }
        /// <summary>
        /// This button is hidden through its CanvasGroup rather than deactivated, so its GameObject
        /// stays active. It is shown only when the flag, the request and SingleModeUI.IsOpen are
        /// all true.
        /// </summary>
        public void ShowPettyGiftpackBtn(bool isShow)
        {
            bool start = IsShowPettyGiftpackBtn && isShow && SingleModeUI.Instance.IsOpen;
            PettyGiftpackBtnVisible.alpha = start ? 1 : 0;
            PettyGiftpackBtnVisible.interactable = start ;
            PettyGiftpackBtnVisible.blocksRaycasts = start ;
            if (isShow)
                m_PettyGiftpackText.SetText(Localization2.Localize("iap155"));
        }

        /// <summary>
        /// remainTime goes straight to the countdown component. When that countdown ends,
        /// OnPettyGiftpackCountdownEnd swaps the petty pack out for the newbie pack.
        /// </summary>
        public void SetPettyGiftpackTime(int remainTime)
        {
            PettyGiftpackCountdown.Countdown(remainTime, OnPettyGiftpackCountdownEnd);
        }

        /// <summary>
        /// The order matters: the petty flag is cleared first, so the ShowNewbieGiftpackBtn call
        /// that follows no longer forces the newbie button off. That button still depends on its
        /// own flag and on the mode.
        /// </summary>
        void OnPettyGiftpackCountdownEnd()
        {
            IsShowPettyGiftpackBtn = false;
            ShowPettyGiftpackBtn(false);

            ShowNewbieGiftpackBtn(true);
        }

        /// <summary>
        /// A missing SingleModeUI instance counts as not being in normal mode. The badge ignores
        /// isLobby and mode, so it can be enabled while the button itself is inactive.
        /// </summary>
        public void SetLevelRewardVisible(bool isLobby)
        {
            bool isNormalMode = SingleModeUI.Instance != null ? SingleModeUI.Instance.IsOpen : false;
            bool isActivity = NewbieLevelRewardUI.isShowLobbyIcon;
            bool isNotifyOrOpen = NewbieLevelRewardUI.isShowNotify;
            Utility.SetActive(LevelRewardBtn, isNormalMode && isLobby && isActivity );
            LevelRewardNotify.enabled = isActivity && isNotifyOrOpen;

            if (isLobby)
            {
                m_LevelRewardText.SetText(Localization2.Localize("btn103"));
            }
        }

        /// <summary>
        /// The button needs normal mode, the request and NewUserBonusUI.IsShowBtn together. The
        /// badge needs only the request and IsShowNotify.
        /// </summary>
        public void ShowNewUserBonusBtn(bool isShow)
        {
            bool isNormalMode = SingleModeUI.Instance != null ? SingleModeUI.Instance.IsOpen : false;
            bool notify = NewUserBonusUI.IsShowNotify;
            bool isbtn = NewUserBonusUI.IsShowBtn;
            Utility.SetActive(NewUserBonusBtn, isNormalMode && isShow && isbtn);
            NewUserBonusNotify.enabled = isShow && notify ;

            if (isShow)
            {
                m_NewUserBonusText.SetText(Localization2.Localize("sign001"));
            }
        }

        /// <summary>
        /// Every call, open or close, reports tutorial step 601. That includes calls from the
        /// lost-focus listener and from the magnet plus button.
        /// </summary>
        public void ShowMoneyInfo(bool show)
        {
            AnimatorShow(MoneyInfoAnimator, show);
            if (show)
            {
                MoneyInfoArrowTween.Show();
            }
            else
            {
                MoneyInfoArrowTween.Hide();
            }
            TeachManager.StepEndGoNext(601);
        }

        public void SetRewardNotify(bool isShow)
        {
            RewardNotify.enabled = isShow;
        }

        /// <summary>
        /// Both triggers are reset first so that a trigger set earlier but not yet consumed cannot
        /// fire after the new one. For example, after a quick open-then-close only the end trigger
        /// remains set.
        /// </summary>
        private void AnimatorShow(Animator animator, bool show)
        {
            animator.ResetTrigger(mStartHash);
            animator.ResetTrigger(mEndHash);
            if (show)
            {
                animator.SetTrigger(mStartHash);
            }
            else
            {
                animator.SetTrigger(mEndHash);
            }
        }

        /// <summary>
        /// The fill is the elapsed share of one recovery period. With 30 seconds since
        /// RobLastUpdate and RobRecoverTime 120, the fill is 0.25. At or above RobMax it shows 0.
        /// Unity clamps fillAmount to the range 0–1. The loop runs until the coroutine is stopped
        /// with this object.
        /// </summary>
        IEnumerator UpdateBars()
        {
            while (true)
            {
                MagnetBar.fillAmount = Client.Instance.SessionInfo.Rob >= Client.Instance.SessionInfo.RobMax ? 0 : (float)(DateTime.Now - Client.Instance.SessionInfo.RobLastUpdate).TotalSeconds / (float)Client.Instance.SessionInfo.RobRecoverTime;
                yield return mOneSecond;
            }
        }

        void Instance_OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
        {
            if (success)
            {
                Name.text = nickName;
                Flag.sprite = FlagRank.GetSpritePNG(flag, "OT");
            }
        }

        void Instance_OnSessionStatus(int result, params string[] messages)
        {
            if (result == 1)
            {
                SessionInfo session = Client.Instance.SessionInfo;

                Level.text = session.Level.ToString();
                // This guards against dividing by zero. With NextLevelExp 0, the bar keeps its
                // previous fill. With 250 of 1000 experience, the fill is 0.25.
                if (session.NextLevelExp != 0)
                {
                    ExpBar.fillAmount = (float)session.CurrentExp / session.NextLevelExp;
                }

                Flag.sprite = FlagRank.GetSpritePNG(session.Country, "OT");
                // The level is padded to two digits, so level 7 asks for "lv_07" and level 12 asks
                // for "lv_12".
                Rank.sprite = FlagRank.GetSpritePNG("lv_" + session.Level.ToString("00"), "lv_01");
                Name.text = session.Nickname;

                // Money and VIP state are refreshed through their own handlers, so a status update
                // and a later money or VIP event produce the same display.
                Instance_OnUpdateMoney();
                Instance_OnCurrentVipExpire(Client.Instance.SessionInfo.VipExpire);
            }
        }

        void Instance_OnUpdateMoney()
        {
            SessionInfo session = Client.Instance.SessionInfo;

            // N0 adds group separators and drops decimals using the current culture; in en-US,
            // 1234567 becomes "1,234,567".
            Gold.text = session.Cash.ToString("N0");
            TankCoin.text = session.GMoney.ToString("N0");
            Magnet.text = string.Format("{0:N0}/{1:N0}", session.Rob, session.RobMax);
            Fuel.text = session.Fuel.ToString("N0");

            Recruitment.text = session.Recruitment.ToString("N0");
            DriverScore.text = session.DriverScore.ToString("N0");
        }

        /// <summary>
        /// Only the magnet count text changes here; the magnet bar is refreshed separately by the
        /// UpdateBars loop.
        /// </summary>
        void Instance_OnCurrentRob()
        {
            Magnet.text = string.Format("{0:N0}/{1:N0}", Client.Instance.SessionInfo.Rob, Client.Instance.SessionInfo.RobMax);
        }

        void Instance_OnCurrentVipExpire(int unixTimeStamp)
        {
            // The timestamp is converted to local time before it is compared with DateTime.Now. A
            // past or current end time hides the VIP button and starts no countdown; a future one
            // shows the button and counts down to it.
            DateTime endTime = Utility.GetDateTime(unixTimeStamp).ToLocalTime();
            Utility.SetActive(VipBonusBtn, (endTime > DateTime.Now));
            if (endTime > DateTime.Now)
            {
                VipBonusCountdown.Countdown(endTime);
            }
        }

        public void SetMissionNotification(bool s)
        {
            Utility.SetActive(MissionNotification, s);
        }

        /// <summary>
        /// This handler is public, so outside code can refresh the badge. The badge stays visible
        /// while DailyBonusUI reports that today's reward has not been taken.
        /// </summary>
        public void Instance_OnLoginReward()
        {
            DailyBonusNotify.enabled = DailyBonusUI.isTodayGetReward == false;  
        }
        #endregion
    }
}
