/*
 * Shows the daily login reward calendar and lets the player claim today's reward through the
 * server. OpenUI creates the panel from a Resources prefab if needed. It then either asks the
 * server for reward data with "login_reward_info" or, if Client already holds that data, opens the
 * panel. The Client event handlers wired in Awake open the panel once the data arrives and react
 * to the claim reply. Opening fills one DailyBonusItem per reward day and scrolls to the current
 * day. The claim button sends "login_accept_reward", and a non-null reply marks today as received,
 * stamps the day and opens the reward animation one second later.
 */
using Ixvirex.Networking;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class DailyBonusUI : MonoBehaviour, IPopPanel
    {
        private static DailyBonusUI mInstance;
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycaster m_Graphic;
        [SerializeField]
        private Button m_ReceieveBtn;
        [SerializeField]
        private Text m_ResetMessage;
        [SerializeField]
        private ScrollRect m_ScrollRect;
        [SerializeField]
        private GameObject m_ScrollPanel;
        [SerializeField]
        private GameObject m_ItemPrefab;
        [SerializeField]
        private RectTransform m_ItemListPanel;
        [SerializeField]
        private ReceieveAnimate m_ReceieveAnimate;
        private LoginRewardVO mDataInfo;
        private List<DailyBonusItem> mDailyBonusItemList = new List<DailyBonusItem>();
        /// <summary>
        /// Static flag shared with OpenDailyBonus's close step. It starts true, so the receive
        /// button stays hidden until something sets it false, and it is set true after a successful
        /// claim.
        /// </summary>
        private static bool mIsTodayGetReward = true;

        #region Property

        public static DailyBonusUI Instance
        {
            get { return mInstance; }
        }

        public static bool isTodayGetReward
        {
            get { return mIsTodayGetReward; }
            set { mIsTodayGetReward = value; }
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            mInstance = this;

            // The handlers subscribed here are removed in OnDestroy, which also clears Client's
            // login reward data, so the next OpenUI requests that data again.
            Client.Instance.OnLoginRewardInfo += Instance_OnLoginRewardInfo;
            Client.Instance.OnLoginAcceptReward += Instance_OnLoginAcceptReward;
            Client.Instance.OnLoginFialReward += Instance_OnLoginFialReward;
            m_ReceieveBtn.onClick.AddListener(OnReceieveBtnClick);
        }

        private void OnDestroy()
        {
            mInstance = null;
            Client.Instance.ClearLoginReward();
            Client.Instance.OnLoginRewardInfo -= Instance_OnLoginRewardInfo;
            Client.Instance.OnLoginAcceptReward -= Instance_OnLoginAcceptReward;
            Client.Instance.OnLoginFialReward -= Instance_OnLoginFialReward;
            m_ReceieveBtn.onClick.RemoveListener(OnReceieveBtnClick);
        }

        #endregion

        #region UI

        /// <summary>實例化UI</summary>
        private static void CreateInstance()
        {
            GameObject dailyBonusUIObj = Resources.Load(@"Prefab/Lobby3/DailyBonusUI/DailyBonusUI", typeof(GameObject)) as GameObject;
            if (dailyBonusUIObj == null)
                return;

            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null)
            {
                GameObject instan = uGUITools.AddPrefab(parent, dailyBonusUIObj);
                if (instan == null)
                { }
            }
        }
        #endregion

        #region IPopPanel

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DAILYBONUS; }
        }

        /// <summary>開啟DailyBonusUI</summary>
        public static void OpenUI()
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                Instance.CheckLoginReward();
            }
        }

        /// <summary>
        /// Opens the calendar from the DFGUI lobby (FrontPage button, SystemMenu2 at login) and
        /// returns the close step for the system menu. Opened at login (mustReceive), it will not
        /// close until today's reward has been received.
        /// </summary>
        public static System.Func<bool> OpenDailyBonus(bool mustReceive)
        {
            OpenUI();
            // The returned step refuses to close, returning false, while a login-time open still
            // has today's reward unclaimed; otherwise it closes the panel if one exists and
            // returns true.
            return () =>
            {
                if (mustReceive && !isTodayGetReward) return false;
                if (Instance != null) Instance.CloseUI();
                return true;
            };
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }
        #endregion

        /// <summary>顯示UI狀態</summary>
        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;

            if (isShow)
            {
                UpdateContent();
                MovePanelToToday();
            }
        }

        /// <summary>更新內容訊息</summary>
        private void UpdateContent()
        {
            mDataInfo = Client.Instance.LoginReward;
            // Without server data a new LoginRewardVO is used, so the texts and loops below run
            // without null checks.
            if (mDataInfo == null)
            {
                mDataInfo = new LoginRewardVO();
            }

            m_ResetMessage.text = string.Format(Localization2.Localize("inf088"), mDataInfo.ResetDay);
            Utility.SetActive(m_ReceieveBtn, !isTodayGetReward);

            // Rows are only ever added: the list grows to ItemList.Count, and rows beyond the
            // current count are hidden in the loop below.
            if (mDailyBonusItemList.Count < mDataInfo.ItemList.Count)
            {
                CreateDailyBonusItems();
            }
            int nowDay = mDataInfo.ContinuousDay;

            for (int i = 0; i < mDailyBonusItemList.Count; i++)
            {
                int day = i + 1;
                if (i < mDataInfo.ItemList.Count)
                {
                    // Days before ContinuousDay are always done, and today counts as done only
                    // after claiming. Example: ContinuousDay 3 unclaimed marks days 1 and 2 done
                    // and day 3 as today; after claiming, days 1 to 3 are done.
                    bool isGetDone = isTodayGetReward ? (nowDay >= day) : (nowDay > day);
                    bool isToday = (day == nowDay);

                    mDailyBonusItemList[i].SetRewardInfo(day, isToday, mDataInfo.ItemList[i]);
                    mDailyBonusItemList[i].SetGetDone(isGetDone);
                }
                else
                {
                    Utility.SetActive(mDailyBonusItemList[i], false);
                }
            }
        }

        /// <summary>添加DailyBonusItem物件</summary>
        private void CreateDailyBonusItems()
        {
            int addNumber = mDataInfo.ItemList.Count - mDailyBonusItemList.Count;
            for (int i = 0; i < addNumber; i++)
            {
                GameObject go = uGUITools.AddPrefab(m_ScrollPanel, m_ItemPrefab);
                DailyBonusItem item = go.GetComponent<DailyBonusItem>();
                // Rows without a DailyBonusItem component are not tracked.
                if (item != null)
                {
                    mDailyBonusItemList.Add(item);
                }
            }
        }

        /// <summary>移動ScrollPanel到當日獎勵位置</summary>
        private void MovePanelToToday()
        {
            // Forces a layout pass so m_ItemListPanel's size is current before it is read.
            Canvas.ForceUpdateCanvases();
            // Days 1 to 5 keep the content at the top.
            if (mDataInfo.ContinuousDay <= 5)
            {
                m_ScrollRect.content.anchoredPosition = Vector2.zero;
            }
            else
            {
                float itemListPanelHeight = m_ItemListPanel.sizeDelta.y;
                float itemHeight = 47f + 188f;

                int continuousDay = mDataInfo.ContinuousDay;
                // Days are grouped in fives by integer division, and each group steps 235 units.
                // The target is the group's offset plus half a step, minus half the visible panel
                // height. Example: day 12 with a 400-high panel gives 2 * 235 + 117.5 - 200 =
                // 387.5.
                float position = (continuousDay - 1) / 5 * itemHeight + (itemHeight / 2) - (itemListPanelHeight / 2);
                m_ScrollRect.content.anchoredPosition = new Vector2(0, position);
            }
        }

        private void CheckLoginReward()
        {
            if (Client.Instance.LoginReward == null)
            {
                // In this case the panel opens later, from Instance_OnLoginRewardInfo, once the
                // server has replied.
                NetworkManager.Instance.WriteSocket("login_reward_info");
            }
            else
            {
                UIPanelManager.Open(Instance, true);
            }
        }

        private void OnReceieveBtnClick()
        {
            SoundMgr.ClickSound();
            MovePanelToToday();
            // Hiding the button first keeps a second claim request from being sent while the wait
            // popup is up.
            Utility.SetActive(m_ReceieveBtn, false);
            ProcessUI.OpenUI("Wait...");
            NetworkManager.Instance.WriteSocket("login_accept_reward");
        }

        /// <summary>由Server回應可攜帶數據 & 開啟DailyBonusUI</summary>
        private void Instance_OnLoginRewardInfo()
        {
            UIPanelManager.Open(Instance, true);
        }

        /// <summary>由Server控制是否领取獎勵</summary>
        private void Instance_OnLoginAcceptReward(object obj)
        {
            ProcessUI.CloseUI();

            //Server是否允許領取
            if (obj != null)
            {
                // Any non-null reply counts as accepted; a null reply only closes the wait popup
                // and leaves the button hidden.
                isTodayGetReward = true;
                MonoSingleton<Lobby>.Instance.Info.Instance_OnLoginReward();
                int nowDay = mDataInfo.ContinuousDay;
                // If the rows don't reach today the flag is still set, but no stamp or animation
                // plays; ContinuousDay 3 uses row index 2.
                if (mDailyBonusItemList.Count < nowDay)
                {
                    return;
                }
                // Today's row is marked done with a second argument of true, unlike the
                // single-argument call in UpdateContent, and its reward data is handed to the
                // animation.
                mDailyBonusItemList[nowDay - 1].SetGetDone(true, true);
                StartCoroutine(CoShowAcceptReward(obj, mDailyBonusItemList[nowDay - 1].rewardData));
            }
        }

        private void Instance_OnLoginFialReward()
        {
        }

        /// <summary>開啟領取動畫面板</summary>
        private IEnumerator CoShowAcceptReward(object obj, LoginRewardVO.ItemVO rewardData)
        {
            //領取印章動畫
            yield return new WaitForSeconds(1f);

            // The one-second wait runs before the reward panel opens; nothing opens when the row
            // has no reward data.
            if (rewardData == null)
                yield break;
            m_ReceieveAnimate.OpenUI_ForDailyBonus(obj, rewardData);
        }
    }//Class_End
}
