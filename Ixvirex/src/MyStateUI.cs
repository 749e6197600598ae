/*
 * Fills a profile stats panel from a SessionInfoUI snapshot: level ring, flag, badge, battle
 * counters, play time, ranks, top scores, support weapon icons and a grid of driver cards.
 * OpenMyInfoUI takes the signed-in session's own snapshot and hides the update-time label.
 * OpenOtherInfoUI takes Client.Instance.SessionInfoUI and shows that label. Client callbacks
 * subscribed in Start and removed in OnDestroy redraw parts of the panel when name and flag,
 * support weapons or garage tank data change. Driver cards are pooled in mDriverList and reused on
 * each refresh.
 */
using Ixvirex.Networking;
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class MyStateUI : MonoBehaviour
{

    [SerializeField]
    private dfPanel m_SelfPanel;

    [SerializeField]
    private dfRadialSprite m_LvSp;
    [SerializeField]
    private dfSprite m_FlagSp;
    [SerializeField]
    private dfSprite m_BadgeSp;

    [SerializeField]
    private dfLabel m_LvLabel;
    [SerializeField]
    private dfLabel m_NicknameLabel;
    [SerializeField]
    private dfLabel m_BadgeLabel;
    [SerializeField]
    private dfLabel m_TotalScoreLabel;
    [SerializeField]
    private dfLabel m_WinLabel;
    [SerializeField]
    private dfLabel m_LoseLabel;
    [SerializeField]
    private dfLabel m_DestroyLabel;
    [SerializeField]
    private dfLabel m_DeathLabel;
    [SerializeField]
    private dfLabel m_FistBloodLabel;
    [SerializeField]
    private dfLabel m_RevengeLabel;
    [SerializeField]
    private dfLabel m_AssistLabel;
    [SerializeField]
    private dfLabel m_TimeLabel;

    [SerializeField]
    private dfLabel m_Rank1;
    [SerializeField]
    private dfLabel m_Rank2;
    [SerializeField]
    private dfLabel m_Rank3;
    [SerializeField]
    private dfLabel m_Rank4;
    [SerializeField]
    private dfLabel m_WorldRank;
    [SerializeField]
    private dfLabel m_PerformanceHighScore;

    [SerializeField]
    private dfLabel m_TankName;
    [SerializeField]
    private dfTextureSprite m_TankSprite;

    [SerializeField]
    private List<dfTextureSprite> m_SupWeaponIconList;

    [SerializeField]
    private dfLabel m_DestroyTopScore;
    [SerializeField]
    private dfLabel m_MeleeTopScore;

    [SerializeField]
    private dfLabel m_UpdateInfoTime;

    [SerializeField]
    private dfPanel m_DriverPanel;
    [SerializeField]
    private dfPanelFlowLayout mFlowLayout;
    [SerializeField]
    private GameObject m_DriverInfoPrefab;

    private SessionInfoUI mUIInfo;

    /// <summary>
    /// Pool of driver cards instantiated under m_DriverPanel; a card whose IsOpen is false is taken
    /// as free by RefreshDriverList.
    /// </summary>
    public List<DriverSimpleInfo> mDriverList;

    private void Awake()
    {
        mDriverList = new List<DriverSimpleInfo>();
        m_SelfPanel.IsVisibleChanged += OnVisibleChanged;
    }

    // Use this for initialization
    void Start()
    {
        Client.Instance.OnSetGun2Designate += OnSetGun2Designate;
        Client.Instance.OnUpdateNameAndFlag += OnUpdateNameAndFlag;
        Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
    }

    private void OnDestroy()
    {
        Client.Instance.OnSetGun2Designate -= OnSetGun2Designate;
        Client.Instance.OnUpdateNameAndFlag -= OnUpdateNameAndFlag;
        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
    }

    public void OpenMyInfoUI()
    {
        PersonalInfoUI.Instance.TabstripBar(true);
        // mUIInfo must be set before SetInfoUI and RefreshDriverList, since both read it.
        mUIInfo = Client.Instance.SessionInfo.InfoUI;
        SetInfoUI();
        // With no drivers on the lobby's current tank, the server is asked for the recent tank's
        // data and the cards are redrawn in Instance_OnGetGarageTankNumber. Otherwise the current
        // tank's drivers replace the DesignateDrivers that SetInfoUI drew.
        if (Lobby2.Instance.CurrentTank.Drivers.Count == 0) {
            var recentTankId = Client.Instance.SessionInfo.RecentTankId;
            // For a tank id A1 this sends get_garage_tank_number ["A1"].
            NetworkManager.Instance.WriteSocket(string.Format("get_garage_tank_number [\"{0}\"]", recentTankId));
        }
        else {
            RefreshDriverList(Lobby2.Instance.CurrentTank.Drivers);
        }
        m_UpdateInfoTime.Hide();
    }

    public void OpenOtherInfoUI()
    {
        PersonalInfoUI.Instance.TabstripBar(false);
        mUIInfo = Client.Instance.SessionInfoUI;
        SetInfoUI();
        m_UpdateInfoTime.Show();
    }

    private void OnVisibleChanged(dfControl control, bool value)
    {
    }

    void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo tankInfo) {
        if (success) {
            RefreshDriverList(tankInfo.Drivers);
        }
    }

    void OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
    {
        if (success)
        {
            // A successful name or flag change reloads the own-profile view, which also resets
            // mUIInfo to the player's own snapshot.
            OpenMyInfoUI();
        }
    }

    void OnSetGun2Designate(bool success, string[] subIds, string errMsg)
    {
        if (success)
        {
            // Redraws from the signed-in session's RecentGun2Id, whichever snapshot mUIInfo
            // currently holds.
            var tEquipList = Client.Instance.SessionInfo.RecentGun2Id;
            RefreshGun2DesignateUI(tEquipList);
        }
    }


    /// <summary>
    /// A snapshot with Level 0 is treated as not loaded, and every field keeps its previous
    /// content.
    /// </summary>
    void SetInfoUI()
    {
        // Check
        if (mUIInfo.Level == 0)
            return;

        m_LvLabel.Text = mUIInfo.Level.ToString();
        // The ring is only updated when both values are nonzero, which avoids dividing by zero;
        // 300 of 1200 gives a fill of 0.25. A zero value leaves the previous fill in place.
        if (mUIInfo.CurrentExp != 0 && mUIInfo.NextLevelExp != 0)
        {
            m_LvSp.FillAmount = (float)mUIInfo.CurrentExp / (float)mUIInfo.NextLevelExp;
        }
        FlagTools.SetFlag(m_FlagSp, mUIInfo.Country);
        m_TankName.Text = dfGuiTools.GetLang(mUIInfo.RecentTankId);
        Ixvirex.CommonTools.AddIconTexture(m_TankSprite, mUIInfo.RecentTankId, Vector2.one * 160f);

        m_NicknameLabel.Text = mUIInfo.LegionTag + mUIInfo.Nickname;
        m_TotalScoreLabel.Text = mUIInfo.TotalScore.ToString();
        m_WinLabel.Text = mUIInfo.Win.ToString();
        m_LoseLabel.Text = mUIInfo.Lose.ToString();
        m_DestroyLabel.Text = mUIInfo.DestroyNum.ToString();
        m_DeathLabel.Text = mUIInfo.DeathNum.ToString();
        m_FistBloodLabel.Text = mUIInfo.FirstBloodNum.ToString();
        m_RevengeLabel.Text = mUIInfo.RevengeNum.ToString();
        m_AssistLabel.Text = mUIInfo.AssistNum.ToString();
        // PlayTime is split as minutes into hours and minutes; 135 gives Floor(2.25) = 2 and 135 %
        // 60 = 15, shown as "2H15M".
        m_TimeLabel.Text = Mathf.Floor(mUIInfo.PlayTime / 60f).ToString() + "H" + mUIInfo.PlayTime % 60 + "M";
        m_BadgeSp.SpriteName = Ixvirex.CommonTools.GetBadgeIcon(mUIInfo.Level, "");
        m_BadgeLabel.Text = Ixvirex.CommonTools.GetBadgeLang(mUIInfo.Level);

        RefreshGun2DesignateUI(mUIInfo.RecentGun2Id);
        m_Rank1.Text = RankText(mUIInfo.RankL1Num);
        m_Rank2.Text = RankText(mUIInfo.RankL2Num);
        m_Rank3.Text = RankText(mUIInfo.RankL3Num);
        m_Rank4.Text = RankText(mUIInfo.RankL4Num);
        m_WorldRank.Text = RankText(mUIInfo.WorldMaxNum);
        m_DestroyTopScore.Text = mUIInfo.DestoryTopScore.ToString();
        m_MeleeTopScore.Text = mUIInfo.MeleeTopScore.ToString();
        // The timestamp format starts with a space, separating it from the rak025 prefix.
        m_UpdateInfoTime.Text = dfGuiTools.GetLang("rak025") + mUIInfo.InfoUpdateTimer.ToString(" M/d H:mm");

        RefreshDriverList(mUIInfo.DesignateDrivers);
    }

    /// <summary>
    /// Every pooled card is hidden and marked not open first. Then one card per driver slot of the
    /// tank from mUIInfo.RecentTankId is taken from the free pool or instantiated from the prefab.
    /// With DriverNum 3 and two drivers, the third card is refreshed with null.
    /// </summary>
    private void RefreshDriverList(List<Driver> drivers)
    {
        // The garage reply can arrive before either Open method has set mUIInfo.
        if (mUIInfo == null) {
            return;
        }
        for (int i = 0; i < mDriverList.Count; i++)
        {
            mDriverList[i].ThisPanel.Hide();
            mDriverList[i].IsOpen = false;
        }
        var tankData = GameDataDownloader.TankData[mUIInfo.RecentTankId];
        for (int i = 0; i < tankData.DriverNum; i++)
        {
            var info = mDriverList.Find(d => !d.IsOpen);
            if (info == null)
            {
                info = m_DriverPanel.AddPrefab(m_DriverInfoPrefab).GetComponent<DriverSimpleInfo>();
                mDriverList.Add(info);
            }
            Driver driver = drivers.Count > i ? drivers[i] : null;
            if (driver != null) {
                // The card's GameObject is renamed to the driver id; a card refreshed with null
                // keeps its earlier name.
                info.name = driver.Id;
            }
            info.Refresh(driver);
        }

        // Re-runs the flow layout so new and refreshed cards are positioned.
        mFlowLayout.PerformLayout();
    }

    private void RefreshGun2DesignateUI(List<string> list)
    {
        for (int i = 0; i < m_SupWeaponIconList.Count; i++)
        {
            // A slot counts as filled only if the list reaches that index and the id isn't "0";
            // with ["g1", "0"] and three slots, only the first icon shows.
            bool hasVaule = (list.Count > i && list[i] != "0");
            if (hasVaule)
                Ixvirex.CommonTools.AddIconTexture(m_SupWeaponIconList[i], list[i] + "_s", Vector2.one * 72);
            m_SupWeaponIconList[i].IsVisible = hasVaule;
        }
    }

    private string RankText(int i)
    {
        // A rank of 0 shows the rak021 text instead of a number.
        return (i == 0) ? dfGuiTools.GetLang("rak021") : i.ToString();
    }
}
