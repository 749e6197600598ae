/*
 * Drives the new-player login reward panel. Server data arrives through the static SetReward,
 * which keeps the raw dictionary and pulls the day, flag and gift ids into static fields, so it
 * works before any panel exists. When the panel manager opens the panel, ShowUI reloads those
 * fields, fills or reuses one cell per gift id and enables the countdown, play or claim control
 * for the current state. A claim sends the current day, and the reply either plays the receive
 * animation or, during the tutorial, the cell's done tween. AlarmPush schedules seven local
 * reminders per day and state.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class NewUserBonusUI : MonoSingleton<NewUserBonusUI>, IPopPanel
    {
        private const string PREFAB_PATH = "Prefab/Lobby3/NewUserBonusUI/NewUserBonusUI";
        private const string ITEM_PREFAB_PATH = "Prefab/Lobby3/NewUserBonusUI/NewUserBonusItem";

        //每日登入獎勵字典檔
        public static Dictionary<string, object> RewardData = new Dictionary<string, object>();

        //每日獎勵ID清單
        private static List<object> mRewardIdList = new List<object>();

        //獎勵狀態紀錄, 用來通知鍵設置
        private static string mRewardStateRecord = string.Empty;

        //剩餘領取時間, 供倒數計時
        private static int mRemainTime;

        //設置每日獎勵通知鍵
        private static Dictionary<int, string[]> mAlarmDict = new Dictionary<int, string[]>();

        //目前登入天數
        private static int mDayIndex;

        //每日登入獎勵狀態 : 0 : 尚未開啟 1 : 可遊玩 2 : 可領取 3 : 已滿7天顯示完成介面
        public static int DayState = 0;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Button m_MainOverlay;

        [SerializeField]
        private Button m_CloseBtn;

        [SerializeField]
        private Button m_DirectPlayBtn;

        [SerializeField]
        private Button m_ReceieveRewardBtn;

        [SerializeField]
        private Text m_MissionCompleteTxt;

        [SerializeField]
        private TimerScript m_Timer;

        [SerializeField]
        private GameObject m_ScrollContainer;

        [SerializeField]
        private ReceieveAnimate m_ReceieveAnimate;

        /// <summary>
        /// Cells created so far, in display order. They are kept across opens and reused by
        /// position.
        /// </summary>
        private List<NewUserBonusItem> mRewardItemList = new List<NewUserBonusItem>();

        /// <summary>
        /// The current day's reward, set at the end of ShowUI and given to the receive animation
        /// after a successful claim.
        /// </summary>
        private InboxElement TodayData;

        /// <summary>
        /// True only when data is present and its flag is 1 or 2, the states where the play or
        /// claim button is offered.
        /// </summary>
        public static bool IsShowNotify
        {
            get
            {
                bool rt = false;
                if (RewardData.Count > 0)
                {
                    rt = (Utility.GetIntValue(RewardData, "flag", 0) == 1 || Utility.GetIntValue(RewardData, "flag", 0) == 2) ? true : false;
                }
                return rt;
            }
        }

        /// <summary>
        /// True whenever any reward data is stored, whatever its flag.
        /// </summary>
        public static bool IsShowBtn
        {
            get
            {
                bool rt = false;
                if (RewardData.Count > 0)
                {
                    rt = true;
                }
                return rt;
            }
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.NEWUSER_BONUS_UI;
            }
        }

        /// <summary>
        /// The canvas is shown first, but in state 3 the grid is not rebuilt, no tutorial step
        /// advances and no tracking event is sent.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            if (DayState == 3)
            {
                return;
            }
            ShowUI();
            // Tutorial steps advance as 501 on open, 502 on the claim reply and 503 on close.
            TeachManager.StepEndGoNext(501);
            GoogleTracker.NewUserLoginLogEvent(GAActionGet(1), GALabelGet(DayState));
            GoogleTracker.LogScreen("戰鬥簽到畫面");
        }

        /// <summary>
        /// Mirrors OpenPopUI: state 3 only hides the canvas. Otherwise the countdown is stopped so
        /// its end callback does not fire while the panel is closed.
        /// </summary>
        public void ClosePopUI()
        {
            IsVisible = false;
            if (DayState == 3)
            {
                return;
            }
            m_Timer.StopTime();
            TeachManager.StepEndGoNext(503);
            GoogleTracker.NewUserLoginLogEvent(GAActionGet(0), GALabelGet(DayState));
        }

        /// <summary>
        /// Instantiates the panel prefab under the lobby's top layer. The second null check tells
        /// whether the new object registered itself as the singleton. Nothing is created when the
        /// lobby or its top layer is missing.
        /// </summary>
        private static void InstanceUI()
        {
            if (MonoSingleton<NewUserBonusUI>.Instance == null)
            {
                if (MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null)
                {
                    var go = uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, Resources.Load(PREFAB_PATH) as GameObject);
                }
                else
                {
                    Debug.LogError("LobbyCanvas is Null Not Create");
                    return;
                }

                if (MonoSingleton<NewUserBonusUI>.Instance == null)
                {
                    Debug.LogError("Prefab/Lobby3/NewUserBonusUI/NewUserBonusUILoading Is Null");
                }
            }
        }

        /// <summary>
        /// Visibility lives entirely in the canvas group: alpha, interactability and raycast
        /// blocking change together. A hidden panel stays in the hierarchy, so its cells survive
        /// for reuse.
        /// </summary>
        bool IsVisible
        {
            get { return MonoSingleton<NewUserBonusUI>.Instance.m_CanvasGroup != null && MonoSingleton<NewUserBonusUI>.Instance.m_CanvasGroup.alpha > 0.0f; }
            set
            {
                MonoSingleton<NewUserBonusUI>.Instance.m_CanvasGroup.alpha = value ? 1.0f : 0.0f;
                MonoSingleton<NewUserBonusUI>.Instance.m_CanvasGroup.interactable = value;
                MonoSingleton<NewUserBonusUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
            }
        }

        /// <summary>
        /// Subscribes to the claim reply and wires the buttons. The overlay closes without the
        /// click sound that the close button plays. The panel starts hidden until the panel manager
        /// opens it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Client.Instance.OnNewRoleLoginRewardGet += Instance_OnNewRoleRewardGet;
            m_CloseBtn.onClick.AddListener(BtnCloseUI);
            m_MainOverlay.onClick.AddListener(CloseUI);
            m_DirectPlayBtn.onClick.AddListener(DirectPlay);
            m_ReceieveRewardBtn.onClick.AddListener(ReceieveReward);
            IsVisible = false;
        }

        /// <summary>
        /// Clears the static reward data, gift ids, alarm table, remaining time, day and state, so
        /// a later instance starts in state 0 with no data until SetReward runs again.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            RewardData.Clear();
            mRewardIdList.Clear();
            mAlarmDict.Clear();
            mRemainTime = 0;
            mDayIndex = 0;
            DayState = 0;

            Client.Instance.OnNewRoleLoginRewardGet -= Instance_OnNewRoleRewardGet;
        }

        /// <summary>
        /// Creates the panel on first use, then lets the panel manager open it, which calls
        /// OpenPopUI.
        /// </summary>
        public static void OpenUI()
        {
            if (MonoSingleton<NewUserBonusUI>.Instance == null)
            {
                InstanceUI();
            }

            UIPanelManager.Open(MonoSingleton<NewUserBonusUI>.Instance);
        }

        private void BtnCloseUI()
        {
            SoundMgr.ClickSound();
            CloseUI();
        }

        private void CloseUI()
        {
            UIPanelManager.Close(MonoSingleton<NewUserBonusUI>.Instance);
        }

        #region BTN Event
        /// <summary>
        /// Opens death match mode directly and logs action 3 with the current state.
        /// </summary>
        private void DirectPlay()
        {
            SingleModeUI.DirectOpenDeathMatchMode();
            GoogleTracker.NewUserLoginLogEvent(GAActionGet(3), GALabelGet(DayState));
        }

        /// <summary>
        /// Requests the gift for the current one-based day; on day 3 the message is
        /// new_role_login_gift_get ["3"]. The reply arrives through Instance_OnNewRoleRewardGet.
        /// </summary>
        private void ReceieveReward()
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("new_role_login_gift_get [\"{0}\"]", mDayIndex));
            GoogleTracker.NewUserLoginLogEvent(GAActionGet(2), GALabelGet(DayState));
        }

        /// <summary>
        /// Maps action codes 0 to 3 to tracking action names; any other code yields an empty
        /// string.
        /// </summary>
        private string GAActionGet(int action)
        {
            string rt = string.Empty;
            switch (action)
            {
                case 0: rt = "[關閉戰鬥簽到UI]"; break;
                case 1: rt = "[打開戰鬥簽到UI]"; break;
                case 2: rt = "[領取戰鬥簽到獎勵]"; break;
                case 3: rt = "[馬上玩]"; break;
            }
            return rt;
        }

        /// <summary>
        /// States 0 to 2 map to tracking labels; any other state, including 3, yields an empty
        /// string.
        /// </summary>
        private string GALabelGet(int dayState)
        {
            string rt = string.Empty;
            switch (DayState)
            {
                case 0: rt = "未達簽到時間"; break;
                case 1: rt = "已達簽到時間，可以馬上玩"; break;
                case 2: rt = "已簽到，可以領取獎勵"; break;
            }
            return rt;
        }

        #endregion

        /// <summary>
        /// Puts the panel into a neutral state, with the countdown stopped and both action buttons
        /// hidden and disabled, then reloads the time, day, gift ids and state from RewardData.
        /// ShowUI then enables only what the current state needs. The remaining time is read only
        /// here, not in SetReward.
        /// </summary>
        private void SetUIandVar()
        {
            m_Timer.StopTime();
            Utility.SetActive(m_DirectPlayBtn, false);
            m_DirectPlayBtn.interactable = false;
            Utility.SetActive(m_ReceieveRewardBtn, false);
            m_ReceieveRewardBtn.interactable = false;
            mRemainTime = Utility.GetIntValue(RewardData, "update_time", 0);
            mDayIndex = Utility.GetIntValue(RewardData, "day", 0);
            mRewardIdList = Utility.GetListValue(RewardData, "gift", null);
            DayState = Utility.GetIntValue(RewardData, "flag", 0);
        }

        private void ShowUI()
        {
            if (GameDataDownloader.InboxData == null)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf155"));
                return;
            }

            SetUIandVar();

            //建立獎勵格式
            for (int i = 0; i < mRewardIdList.Count; i++)
            {
                // Cells are reused by position, and new ones are created only past the current
                // count. Cells beyond a shorter list are left as they were.
                NewUserBonusItem item = null;

                if (i < mRewardItemList.Count)
                {
                    item = mRewardItemList[i];
                }
                else
                {
                    GameObject prefab = Resources.Load(ITEM_PREFAB_PATH, typeof(GameObject)) as GameObject;
                    if (prefab == null)
                    {
                        // If the item prefab cannot load, the rest of ShowUI is skipped as well,
                        // so no button is enabled and TodayData stays null.
                        return;
                    }
                    var go = uGUITools.AddPrefab(m_ScrollContainer, prefab);
                    item = go.GetComponent<NewUserBonusItem>();
                    mRewardItemList.Add(item);
                }

                // The day index is passed as today, and each cell compares its Index + 1 with it
                // to choose its frame and done mark.
                item.ShowRewardItem(i, mDayIndex, mRewardIdList[i].ToString());
            }

            // State 0 starts the countdown only for a positive remaining time. State 3 and any
            // unknown value leave both buttons hidden.
            switch (DayState)
            {
                case 0:
                    if (mRemainTime > 0)
                    {
                        m_Timer.StartTime(mRemainTime);
                    }
                    break;
                case 1:
                    Utility.SetActive(m_DirectPlayBtn, true);
                    m_DirectPlayBtn.interactable = true;
                    break;
                case 2:
                    Utility.SetActive(m_ReceieveRewardBtn, true);
                    m_ReceieveRewardBtn.interactable = true;
                    break;
            }

            TodayData = null;
            try
            {
                // The day is one-based, so day 3 reads the gift id at position 2. A day of 0 or
                // one beyond the list throws; the alert is shown and TodayData stays null.
                GameDataDownloader.InboxData.TryGetValue(mRewardIdList[mDayIndex - 1].ToString(), out TodayData);
            }
            catch (System.Exception)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf155"));
            }
        }

        /// <summary>
        /// Each table entry holds delay, alarm key and reward name in that order. The delay string
        /// is parsed to an int and passed with the account and the ntf010 text.
        /// </summary>
        private static void AlarmSet(int index)
        {
            Platform.setItemAlarm(int.Parse(mAlarmDict[index][0]), Client.Instance.SessionInfo.Account, mAlarmDict[index][1], mAlarmDict[index][2], Localization2.Localize("ntf010"));
        }

        /// <summary>
        /// 999 requests the generic reminder text. Other values are one-based days, looked up the
        /// same way as in ShowUI. Untimed rewards are named by icon key: the two coin icons get a
        /// name with their count, the two box icons get fixed names, and any other icon gives an
        /// empty name. Timed rewards format itemTime into the icon's localized name.
        /// </summary>
        private static string RewardName(int index)
        {
            string rt = string.Empty;
            if (index == 999)
            {
                rt = Localization2.Localize("ntf011");
            }
            else
            {
                InboxElement data = null;
                GameDataDownloader.InboxData.TryGetValue(mRewardIdList[index - 1].ToString(), out data);
                string itemRewardNum = Utility.ConvertToString(data.Num, string.Empty);
                int itemTime = Utility.ConvertToInt16(data.Time, 0);
                if (itemTime == -1)
                {
                    switch (data.BigIcon)
                    {
                        case "goldcoin_b":
                            rt = Localization2.Localize("inf047") + "X " + data.Num;
                            break;
                        case "Tcoin_b":
                            rt = Localization2.Localize("inf048") + "X " + data.Num;
                            break;
                        case "goldsbox_b":
                            rt = Localization2.Localize("sign025");
                            break;
                        case "4starbox_b":
                            rt = Localization2.Localize("sign026");
                            break;
                    }
                }
                else
                {
                    string tempCont = "(" + Localization2.Localize("inf096") + ")";
                    rt = string.Format(Localization2.Localize(data.BigIcon) + tempCont, itemTime);
                }
            }
            return rt;
        }

        /// <summary>
        /// Cancels by the seven keys that AlarmPush assigns.
        /// </summary>
        private static void RemoveAllAlarm()
        {
            Platform.cancelItemAlarm("Alarm001");
            Platform.cancelItemAlarm("Alarm002");
            Platform.cancelItemAlarm("Alarm003");
            Platform.cancelItemAlarm("Alarm004");
            Platform.cancelItemAlarm("Alarm005");
            Platform.cancelItemAlarm("Alarm006");
            Platform.cancelItemAlarm("Alarm007");
        }

        #region Logic Method

        /// <summary>
        /// On success the claim button is hidden at once. On day 8 the completion text is shown,
        /// the state becomes 3 so later opens skip the grid, and every reminder is cancelled.
        /// Outside the tutorial the receive animation shows today's reward. During the tutorial the
        /// day's cell plays its done tween directly. On failure, errMsg is used as a localization
        /// key. Step 502 advances on both outcomes.
        /// </summary>
        private void Instance_OnNewRoleRewardGet(bool success, string errMsg)
        {
            if (success == true)
            {
                m_ReceieveRewardBtn.interactable = false;
                Utility.SetActive(m_ReceieveRewardBtn, false);
                if (mDayIndex == 8)
                {
                    Utility.SetActive(m_MissionCompleteTxt, true);
                    DayState = 3;
                    RemoveAllAlarm();
                }

                if (TeachManager.Guideing == false)
                {
                    m_ReceieveAnimate.OpenUI_NewUserBonus(TodayData);
                }
                else
                {
                    RefreshDataAfterGetReward();
                }

            }
            else
            {
                LobbyAlertUI.AddMessage(Localization2.Localize(errMsg));
            }
            TeachManager.StepEndGoNext(502);
        }

        /// <summary>
        /// Keeps the dictionary object itself as RewardData and reads only day, flag and gift ids;
        /// the remaining time is read later by SetUIandVar.
        /// </summary>
        public static void SetReward(Dictionary<string, object> objsList)
        {
            RewardData = objsList;
            mDayIndex = Utility.GetIntValue(RewardData, "day", 0);
            DayState = Utility.GetIntValue(RewardData, "flag", 0);
            mRewardIdList = Utility.GetListValue(RewardData, "gift", null);
        }

        public void RefreshUI()
        {
            ShowUI();
        }

        //看完動畫後 進行資料 refresh
        public void RefreshDataAfterGetReward()
        {
            // Finds the cell whose one-based day equals the current day (day 3 matches Index 2).
            // Its done tween then ends by asking the lobby to recheck the reward.
            NewUserBonusItem item = mRewardItemList.Find((NewUserBonusItem a) => { return (a.Index + 1 == mDayIndex); });
            item.ShowRewardGet();
        }

        public static void AlarmPush(int type)
        {
            // The record is stored per account as day and state joined by an underscore, e.g.
            // "3_2". When it matches the current values, nothing is rescheduled.
            string temp = PlayerPrefs.GetString(Client.Instance.SessionInfo.Account + "_BonusStateRecord");
            if (temp.Length > 0)
            {
                string[] stateAry = temp.Split('_');
                if (stateAry[0] == mDayIndex.ToString() && stateAry[1] == DayState.ToString())
                {
                    return;
                }
            }

            //先清掉舊通知 在重新設置通知
            if (mAlarmDict.Count > 0)
            {
                RemoveAllAlarm();
            }

            // Type 0 fills all seven entries with the generic text. Any other type names the
            // current day's reward in every entry. Delays step by 86400, from 86400 to 604800.
            if (type == 0)
            {
                mAlarmDict[0] = new string[3] { "86400", "Alarm001", RewardName(999) };
                mAlarmDict[1] = new string[3] { "172800", "Alarm002", RewardName(999) };
                mAlarmDict[2] = new string[3] { "259200", "Alarm003", RewardName(999) };
                mAlarmDict[3] = new string[3] { "345600", "Alarm004", RewardName(999) };
                mAlarmDict[4] = new string[3] { "432000", "Alarm005", RewardName(999) };
                mAlarmDict[5] = new string[3] { "518400", "Alarm006", RewardName(999) };
                mAlarmDict[6] = new string[3] { "604800", "Alarm007", RewardName(999) };
            }
            else
            {
                // At day 8 nothing is scheduled and the record is not saved, though the earlier
                // alarms were already cancelled above if the table was non-empty.
                if (mDayIndex == 8)
                {
                    return;
                }
                mAlarmDict[0] = new string[3] { "86400", "Alarm001", RewardName(mDayIndex) };
                mAlarmDict[1] = new string[3] { "172800", "Alarm002", RewardName(mDayIndex) };
                mAlarmDict[2] = new string[3] { "259200", "Alarm003", RewardName(mDayIndex) };
                mAlarmDict[3] = new string[3] { "345600", "Alarm004", RewardName(mDayIndex) };
                mAlarmDict[4] = new string[3] { "432000", "Alarm005", RewardName(mDayIndex) };
                mAlarmDict[5] = new string[3] { "518400", "Alarm006", RewardName(mDayIndex) };
                mAlarmDict[6] = new string[3] { "604800", "Alarm007", RewardName(mDayIndex) };
            }

            // The record is saved before the alarms are set, so a later call with the same day and
            // state returns early.
            mRewardStateRecord = string.Format("{0}_{1}", mDayIndex, DayState);
            PlayerPrefs.SetString(Client.Instance.SessionInfo.Account + "_BonusStateRecord", mRewardStateRecord);

            // The table always holds the seven keys 0 to 6, so this sets seven alarms.
            for (int i = 0; i < mAlarmDict.Count; i++)
            {
                AlarmSet(i);
            }
        }
        #endregion

    }  //class NewUserBonusUI
}
