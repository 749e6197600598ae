/*
 * Fills a profile page either from the player's own session data or from another player's loaded
 * data, using one layout for both. OpenMyInfoUI or OpenOtherInfoUI picks the source into mUIInfo,
 * and SetInfoUI copies it into the widgets. RefreshDriverList and RefreshGun2DesignateUI then draw
 * the pooled driver slots and the weapon icons. Client events subscribed in Start redraw parts of
 * the page when a name/flag change, a Gun2 designation or a garage driver query comes back from
 * the server. OnDestroy removes the same three handlers, so both lists must stay paired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    using Driver = global::Driver;
    /// <summary>
    /// 這個介面有兩種個情況一個是進入自己的詳細資料畫面
    /// 另一個是查看別人的詳細資料
    /// 為了重用所以共用此畫面
    /// </summary>
    [NullCheckable]
    public class MyStateUI2 : UGUIContainer, IUGUIVisibleNotify
    {
        [AutoReference]
        public Image RankBar;
        [AutoReference]
        public Text RankText;
        [AutoReference]
        public Image Flag;
        [AutoReference]
        public Text NickNameText;
        [AutoReference]
        public Image BadgeIcon;
        [AutoReference]
        public Text BadgeNameText;
        [AutoReference]
        public Text ScoreText;
        [AutoReference]
        public Text UpdateTimeText;
        [AutoReference]
        public Text TankName;
        [AutoReference]
        public RawImage TankIcon;
        [AutoReference]
        public RectTransform DriverListPanel;
        public GameObject DriverInfoPrefab;
        [AutoReference]
        public Text WinText;
        [AutoReference]
        public Text FirstBloodText;
        [AutoReference]
        public Text LoseText;
        [AutoReference]
        public Text RevengeText;
        [AutoReference]
        public Text DestroyText;
        [AutoReference]
        public Text AssistText;
        [AutoReference]
        public Text DeathText;
        [AutoReference]
        public Text TimeText;
        [AutoReference]
        public Text DestoryTopText;
        [AutoReference]
        public Text MeleeTopText;
        [AutoReference("Text - Rank1")]
        public Text TextRank1;
        [AutoReference("Text - Rank2")]
        public Text TextRank2;
        [AutoReference("Text - Rank3")]
        public Text TextRank3;
        [AutoReference("Text - Rank4")]
        public Text TextRank4;
        [AutoReference]
        public Text WorldRankText;
        /// <summary>
        /// One icon per weapon slot, filled in list order by RefreshGun2DesignateUI; its count sets
        /// how many designations can show.
        /// </summary>
        public List<RawImage> WeaponIconList = new List<RawImage>();
        /// <summary>
        /// The data currently shown; it stays null until one of the Open methods runs, which
        /// RefreshDriverList checks before drawing.
        /// </summary>
        private SessionInfoUI mUIInfo;
        /// <summary>
        /// Pool of driver slot widgets created from DriverInfoPrefab; entries are hidden and reused
        /// rather than destroyed.
        /// </summary>
        private List<U_DriverSimpleInfo> mDriverList;


        protected override void Awake()
        {
            base.Awake();
            mDriverList = new List<U_DriverSimpleInfo>();
        }

        void Start()
        {
            Client.Instance.OnSetGun2Designate += OnSetGun2Designate;
            Client.Instance.OnUpdateNameAndFlag += OnUpdateNameAndFlag;
            Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
        }

        void OnDestroy()
        {
            Client.Instance.OnSetGun2Designate -= OnSetGun2Designate;
            Client.Instance.OnUpdateNameAndFlag -= OnUpdateNameAndFlag;
            Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
        }

        /// <summary>
        /// U_PersonalInfoUI calls this when its tabs switch, passing true only for tab 0.
        /// </summary>
        public void OnVisible(bool isVisible)
        {
            IsVisible = isVisible;
        }

        /// <summary>
        /// mUIInfo is set before SetInfoUI reads it. The garage query at the end asks for the
        /// current tank's drivers, and its reply redraws the slots that SetInfoUI first drew from
        /// DesignateDrivers.
        /// </summary>
        public void OpenMyInfoUI()
        {
            // 先設定我的身份是玩家
            U_PersonalInfoUI.Instance.TabButtonVisble(true);

            // 抓取我的資訊
            mUIInfo = Client.Instance.SessionInfo.InfoUI;

            // 設定UI文字
            SetInfoUI();

            // 抓取自己當前坦克的駕駛員資訊
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_garage_tank_number [\"" + Client.Instance.SessionInfo.RecentTankId + "\"]");

            // 隱藏 "資料更新時間"
            Utility.SetActive(UpdateTimeText, false);
        }

        /// <summary>
        /// Reads Client.Instance.SessionInfoUI, so that object must already hold the other player's
        /// data; no driver query is sent, and the drivers shown come from its DesignateDrivers.
        /// </summary>
        public void OpenOtherInfoUI()
        {
            // 抓取別人的資訊
            mUIInfo = Client.Instance.SessionInfoUI;

            // 設定UI文字
            SetInfoUI();

            // 顯示 "資料更新時間"
            Utility.SetActive(UpdateTimeText, true);

        }

        /// <summary>
        /// Answer to get_garage_tank_number; on failure the slots drawn by SetInfoUI are left as
        /// they are.
        /// </summary>
        private void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo tankInfo)
        {
            if (success)
            {
                RefreshDriverList(tankInfo.Drivers);
            }
        }

        /// <summary>
        /// After a successful name or flag change, the whole own-profile page is rebuilt from
        /// session data, which also sends the driver query again.
        /// </summary>
        void OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
        {
            if (success)
            {
                // 更新國旗顯示
                OpenMyInfoUI();
            }
        }

        /// <summary>
        /// Redraws from SessionInfo.RecentGun2Id; subIds is not read here.
        /// </summary>
        void OnSetGun2Designate(bool success, string[] subIds, string errMsg)
        {
            if (success)
            {
                List<String> ids = Client.Instance.SessionInfo.RecentGun2Id;
                RefreshGun2DesignateUI(ids);
            }
        }

        /// <summary>
        /// 設定要顯示的資訊
        /// </summary>
        private void SetInfoUI()
        {
            // 如果當下的等級是 0 表示尚未成為玩家，則跳開此程序
            if (mUIInfo.Level == 0)
                return;

            // 等級
            RankText.text = mUIInfo.Level.ToString();

            // 升級需要的經驗值(計算)
            if (mUIInfo.CurrentExp != 0 && mUIInfo.NextLevelExp != 0)
            {
                // Both values are cast so the division keeps its fraction: 300 of 1200 gives a
                // fill of 0.25. When either value is 0, the bar keeps its previous fill.
                RankBar.fillAmount = (float)mUIInfo.CurrentExp / (float)mUIInfo.NextLevelExp;
            }

            // 國籍
            UGUISpriteTool.ChangerSprite(Flag, mUIInfo.Country + ".png");

            // 名稱
            TankName.text = dfGuiTools.GetLang(mUIInfo.RecentTankId);

            // 坦克Icon
            uGUITools.UGuiLoadingIcon(TankIcon, mUIInfo.RecentTankId, Vector2.one * 160);

            // 名稱
            NickNameText.text = mUIInfo.LegionTag + mUIInfo.Nickname;

            // 劃分的點數
            ScoreText.text = mUIInfo.TotalScore.ToString();

            // 勝利次數
            WinText.text = mUIInfo.Win.ToString();

            // 失敗次數
            LoseText.text = mUIInfo.Lose.ToString();

            // 摧毀敵方坦克達成次數
            DestroyText.text = mUIInfo.DestroyNum.ToString();

            // 死亡次數
            DeathText.text = mUIInfo.DeathNum.ToString();

            // 第一滴血次數
            FirstBloodText.text = mUIInfo.FirstBloodNum.ToString();

            // 復仇次數
            RevengeText.text = mUIInfo.RevengeNum.ToString();

            // 協助摧毀敵方坦克次數
            AssistText.text = mUIInfo.AssistNum.ToString();

            // 遊玩時間
            TimeText.text = Mathf.Floor(mUIInfo.PlayTime / 60f).ToString() + "H" + (mUIInfo.PlayTime % 60) + "M";

            // 設定會員狀態
            UGUISpriteTool.ChangerSprite(BadgeIcon, CommonTools.GetBadgeIcon(mUIInfo.Level, string.Empty) + ".png");

            // 設定會員文字
            BadgeNameText.text = CommonTools.GetBadgeLang(mUIInfo.Level);

            // 設定Gun2 Designate UI
            RefreshGun2DesignateUI(mUIInfo.RecentGun2Id);

            // 世界排名文字
            TextRank1.text = Localization2.GetLang("rak021");
            TextRank2.text = Localization2.GetLang("rak021");
            TextRank3.text = Localization2.GetLang("rak021");
            TextRank4.text = Localization2.GetLang("rak021");
            // GetRankText turns a WorldMaxNum of 0 into the same localized text as the captions,
            // and any other value into its digits, so 57 shows "57".
            WorldRankText.text = GetRankText(mUIInfo.WorldMaxNum);

            // 摧毀最高積分
            DestoryTopText.text = mUIInfo.DestoryTopScore.ToString();

            // 肉搏最高積分
            MeleeTopText.text = mUIInfo.MeleeTopScore.ToString();

            // 設定資料更新時間
            UpdateTimeText.text = dfGuiTools.GetLang("rak025") + mUIInfo.InfoUpdateTimer.ToString(" M/d H:mm");

            // 設定駕駛員資料
            RefreshDriverList(mUIInfo.DesignateDrivers);
        }

        /// <summary>
        /// 設定 "副駕駛" 資料
        /// </summary>
        private void RefreshDriverList(List<Driver> drivers)
        {
            // With no data source chosen yet, there is no tank id to look up the slot count, so
            // nothing is drawn.
            if (mUIInfo == null)
            {
                return;
            }

            // Every pooled slot is hidden and released first, so slots left over from a tank with
            // more drivers stay hidden.
            for (int i = 0; i < mDriverList.Count; i++)
            {
                Utility.SetActive(mDriverList[i].Container, false);
                mDriverList[i].IsOpen = false;
            }

            // The slot count comes from the tank's DriverNum in GameDataDownloader.TankData, not
            // from drivers.Count. With DriverNum 3 and one driver, slot 0 shows that driver and
            // slots 1 and 2 show as empty.
            for (int i = 0; i < GameDataDownloader.TankData[mUIInfo.RecentTankId].DriverNum; i++)
            {
                // Refresh sets IsOpen, so each pass takes a different released slot; a new one is
                // instantiated only when every pooled slot is in use.
                U_DriverSimpleInfo driverInfo = mDriverList.Find(d => d.IsOpen == false);
                if (driverInfo == null)
                {
                    driverInfo = uGUITools.AddPrefab(DriverListPanel.gameObject, DriverInfoPrefab).GetComponent<U_DriverSimpleInfo>();
                    mDriverList.Add(driverInfo);
                }

                // Indexes past the end of drivers become null, which Refresh draws as an empty
                // slot.
                Driver driver = drivers.Count > i ? drivers[i] : null;
                if (driver != null)
                {
                    // The slot object is renamed to the driver id; empty slots keep whatever name
                    // they had.
                    driverInfo.name = driver.Id;
                }
                driverInfo.transform.localScale = Vector3.one;
                driverInfo.Refresh(driver);
            }

        }

        /// <summary>
        /// 設定副沖資料
        /// </summary>
        private void RefreshGun2DesignateUI(List<String> list)
        {
            // Slot i shows list[i] as a 72-pixel icon loaded under the id with "_s" appended.
            // Slots past the end of list, or holding "0", are hidden. With two ids, the second
            // being "0", and three icons, only the first icon shows.
            for (int i = 0; i < WeaponIconList.Count; i++)
            {
                if ((list.Count > i) && (list[i] != "0"))
                {
                    WeaponIconList[i].enabled = true;
                    uGUITools.UGuiLoadingIcon(WeaponIconList[i], list[i] + "_s", Vector2.one * 72);
                }
                else
                {
                    WeaponIconList[i].enabled = false;
                }
            }
        }

        private string GetRankText(int i)
        {
            if (i == 0)
                return Localization2.GetLang("rak021");

            return i.ToString();
        }
    }
}
