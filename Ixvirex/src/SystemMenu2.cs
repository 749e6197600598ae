/*
 * Drives the lobby's top bar: level, flag, rank and name, energy, currencies, mission, reward and
 * chat hints, and a collapsible sub menu. In the V2 lobby, meaning no legacy Lobby instance
 * exists, Start fills these from the session and subscribes to Client events that keep them
 * current, and Update redraws the energy refill bar every frame. The bar also manages the shared
 * user-interactive panel. Its open methods show the panel and store the close callback returned by
 * the UI they open. CloseUserInteractive asks that callback before hiding the panel and then tells
 * the waiting-UI queue that a UI closed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Ixvirex;
using Ixvirex.Tank.UI.V3;
using Ixvirex.Networking;

[NullCheckable]
public class SystemMenu2 : MonoBehaviour
{
    // 左上角人物资讯
    public dfRadialSprite LevelBar;
    public dfLabel Level;
    public dfSprite Flag;
    public dfSprite Rank;
    public dfLabel NickName;

    // 左上角第二案力工具
    public dfButton MissionBtn;
    public dfSprite MissionHint;
    public dfButton RewardBtn;
    public dfSprite RewardHint;

    // 右上角资源
    public dfRadialSprite EnergyBar;
    public dfLabel Energy;
    public dfSprite EnergyHint;     // 体力按钮上的提示
    public dfButton MoreEnergyBtn;
    public dfLabel Gold;
    public dfLabel TankCoin;
    public dfButton MoreGoldBtn;

    // 右上角系统工具
    public dfButton SettingBtn;
    public dfButton FBPageBtn;
    public dfButton ChatBtn;
    public dfSprite ChatHint;
    public dfLabel VersionLabel;
    
    public dfButton SubMenuBtn;
    public dfSprite SubMenuHint;
    public Lobby2TweenPosition SubMenuPanelTweenPos;
    public Lobby2TweenPosition SubMenuTweenPos;
    public Lobby2TweenRotation SubMenuTweenRot;

    /// <summary>
    /// Callback returned by the UI currently shown in the interactive panel; CloseUserInteractive
    /// hides the panel only when this is null or returns true, and then clears it.
    /// </summary>
    private Func<bool> mCloseCallback;
    /// <summary>
    /// Set in Awake to true when no legacy Lobby instance exists; most setup, subscriptions and
    /// per-frame updates run only when it is true.
    /// </summary>
    private bool IsLobbyV2 = true;
    // Use this for initialization
    private void Awake()
    {
        // The Unity null check skips this step when no energy hint is assigned.
        if (EnergyHint)
            EnergyHint.IsVisible = false;

        IsLobbyV2 = Lobby.Instance == null;
    }
    void Start()
    {
        if (IsLobbyV2)
        {
            SessionInfo sessionInfo = Client.Instance.SessionInfo;
            // Avoids dividing by zero: a zero next-level requirement shows a full bar, otherwise
            // 300 of 1200 exp gives 0.25.
            if (sessionInfo.NextLevelExp == 0)
            {
                LevelBar.FillAmount = 1;
            }
            else
            {
                LevelBar.FillAmount = ((float)sessionInfo.CurrentExp / (float)sessionInfo.NextLevelExp);
            }

            Level.Text = sessionInfo.Level.ToString();
            FlagTools.SetFlag(Flag, sessionInfo.Country);

            string lvImg = "lv_" + sessionInfo.Level.ToString("00");
            // Level 7 looks for sprite lv_07, and levels with no sprite in the atlas fall back to
            // lv_40.
            Rank.SpriteName = (Rank.Atlas[lvImg] == null) ? "lv_40" : lvImg;

            NickName.Text = sessionInfo.Nickname;

            RefreshSubMenuHint();

            VersionLabel.Text = "Ver " + Platform.getAppVersion();

            // Called once directly to show the current energy before the event subscription below.
            Instance_OnCurrentRob();

            Gold.Text = sessionInfo.Cash.ToString("N0");
            TankCoin.Text = sessionInfo.GMoney.ToString("N0");
        }
        // 事件订阅
        //=========================================

        // 第一次创角色 + 改名字 = 相同 callback
        if (IsLobbyV2)
        {
            Client.Instance.OnNewRole += Instance_UpdateNameAndCountry;
            Client.Instance.OnUpdateNameAndFlag += Instance_UpdateNameAndCountry;

            Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
            Client.Instance.OnCurrentRob += Instance_OnCurrentRob;

            Client.Instance.OnRefreshMissionStatus += RefreshSubMenuHint;

            Client.Instance.OnRankPlayerInfo += OpenPlayerStatUI;

            // If the login reward arrived before this Start, it is queued now rather than waiting
            // for an event that has already fired.
            if (Client.Instance.LoginReward != null)
            {
                Instance_OnLoginReward();
            }
            else
            {
                Client.Instance.OnLoginReward += Instance_OnLoginReward;
            }

            SubMenuBtn.Click += (dfControl c, dfMouseEventArgs args) =>
            {
                // Toggles from the tween's current state, while losing focus always collapses the
                // menu.
                SubMenuShow(!SubMenuTweenPos.CurrentStateIsShow);
            };

            SubMenuBtn.LeaveFocus += (dfControl c, dfFocusEventArgs args) =>
            {
                SubMenuShow(false);
            };


            MissionBtn.Click += MissionBtn_Click;
            RewardBtn.Click += RewardBtn_Click;

            MoreEnergyBtn.Click += MoreEnergyBtn_Click;
            MoreGoldBtn.Click += MoreGoldBtn_Click;

            SettingBtn.Click += SettingBtn_Click;
            FBPageBtn.Click += FBPageBtn_Click;
            ChatBtn.Click += ChatBtn_Click;
        }

        // These panel hooks are made in both lobby versions.
        Lobby2.Instance.Panels.UserInteractivePanelOverlay.Click += UserInteractivePanelCloseBtn_Click;
        Lobby2.Instance.Panels.UserInteractivePanelCloseBtn.Click += UserInteractivePanelCloseBtn_Click;

        Lobby2.Instance.Panels.UserInteractivePanel.ControlAdded += UserInteractivePanel_ControlAdded;


        if (IsLobbyV2)
        {
            Client.Instance.OnEveryDayMission += Instance_OnEveryDayMission;
            Client.Instance.OnRandomMission += Instance_OnRandomMission;
            Client.Instance.OnAchievement += RreshAchievementUI;
            Client.Instance.OnActivityInfo += Instance_OnActivityInfo;
        }
    }

    /// <summary>
    /// Unsubscribes everything Start may have added; removing a handler that was never added leaves
    /// a C# event unchanged.
    /// </summary>
    private void OnDestroy()
    {
        Client.Instance.OnNewRole -= Instance_UpdateNameAndCountry;
        Client.Instance.OnUpdateNameAndFlag -= Instance_UpdateNameAndCountry;
        Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
        Client.Instance.OnCurrentRob -= Instance_OnCurrentRob;

        Client.Instance.OnLoginReward -= Instance_OnLoginReward;
        Client.Instance.OnRefreshMissionStatus -= RefreshSubMenuHint;
        Client.Instance.OnRankPlayerInfo -= OpenPlayerStatUI;

        Client.Instance.OnEveryDayMission -= Instance_OnEveryDayMission;
        Client.Instance.OnRandomMission -= Instance_OnRandomMission;
        Client.Instance.OnAchievement -= RreshAchievementUI;
        Client.Instance.OnActivityInfo -= Instance_OnActivityInfo;
    }

    // Update is called once per frame
    private void Update()
    {
        if (IsLobbyV2)
        {
            // Shows progress toward the next energy point. Full or over-full energy shows zero;
            // otherwise the seconds since the last recovery are divided by the recovery time, so
            // 90 s of a 180 s recovery gives 0.5.
            EnergyBar.FillAmount = Client.Instance.SessionInfo.Rob >= Client.Instance.SessionInfo.RobMax ? 0 : (float)(DateTime.Now - Client.Instance.SessionInfo.RobLastUpdate).TotalSeconds / Client.Instance.SessionInfo.RobRecoverTime;
        }
    }

    private void Instance_OnCurrentRob()
    {
        Energy.Text = Client.Instance.SessionInfo.Rob.ToString();
    }

    private void Instance_UpdateNameAndCountry(bool success, string nickName, string country, string errMsg)
    {
        if (success)
        {
            NickName.Text = nickName;
            FlagTools.SetFlag(Flag, country);
        }
    }

    private void Instance_OnUpdateMoney()
    {
        Gold.Text = Client.Instance.SessionInfo.Cash.ToString("N0");
        TankCoin.Text = Client.Instance.SessionInfo.GMoney.ToString("N0");
    }

    public void SubMenuShow(bool s)
    {
        if (s)
        {
            SubMenuTweenPos.Show(false);
            SubMenuTweenRot.Show(false);
        }
        else
        {
            SubMenuTweenPos.Hide(false);
            SubMenuTweenRot.Hide(false);
        }
    }

    /// <summary>
    /// The sub menu badge lights when rewards wait or any chat hint is on; the mission hint lights
    /// only its own button.
    /// </summary>
    public void RefreshSubMenuHint()
    {
        MissionHint.IsVisible = Client.Instance.SessionInfo.IsMissionHint;
        RewardHint.IsVisible = Client.Instance.SessionInfo.BoxFlag;

        ChatHint.IsVisible = ChatManager.Instance.LegionHint.IsVisible || ChatManager.Instance.WorldHint.IsVisible || ChatManager.Instance.InviteHint.IsVisible;
        SubMenuHint.IsVisible = Client.Instance.SessionInfo.BoxFlag || ChatHint.IsVisible;
    }

    private void ChatBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Keeps the chat's close callback so the shared close path asks it first, and Use marks
        // the click as handled.
        mCloseCallback = ChatManager.Open(0, true);
        mouseEvent.Use();
    }

    private void MissionBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {

        UIPushNumber.Log("B15");
        SoundMgr.ClickSound();

        // 每次都向服务端请求任务资讯，因为活动任务会动态送
        NetworkManager.Instance.WriteSocket("get_day_mission_info");
    }

    private void RewardBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B14");
        SoundMgr.ClickSound();

        // Opens the panel with its close button before the inbox, whose returned callback becomes
        // the close check.
        OpenUserInteractivePanel(true);
        mCloseCallback = InboxLogic.Open();
    }

    private void MoreEnergyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
    }

    private void MoreGoldBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B12");
        SoundMgr.ClickSound();
        OpenIapUI();
    }

    private void SettingBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B16");
        SoundMgr.ClickSound();
        OpenSettingUI();
    }

    private void FBPageBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B20");
        SoundMgr.ClickSound();
        // Reports the click to the server before opening the page.
        NetworkManager.Instance.WriteSocket("user_click_fb_button");
        IxvirexInvite.ShowFacebookPage("YOUR_FACEBOOK_PAGE_ID", "https://www.facebook.com/example-page");
    }

    private void UserInteractivePanelCloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        CloseUserInteractive();
    }

    /// <summary>
    /// Server answer to get_day_mission_info: opens the interactive panel with its close button,
    /// and on return code 2 also requests activity info.
    /// </summary>
    private void Instance_OnEveryDayMission(int returnCode)
    {
        int type = Lobby2.Instance.IsTutorial ? 1 : 2;
        OpenUserInteractivePanel();

        // 由于任务会送活动任务，所以要再请求活动资讯
        if (returnCode == 2)
        {
            NetworkManager.Instance.WriteSocket("get_activity_info");
        }
    }

    private void Instance_OnActivityInfo()
    {

    }

    private void Instance_OnRandomMission()
    {

    }

    private void RreshAchievementUI()
    {

    }

    /// <summary>
    /// Queues the daily bonus under its type in UIWaitingOpenManager instead of opening it. When
    /// the queue runs it, the panel opens with its close button hidden and disabled, and the bonus
    /// UI's close callback is stored.
    /// </summary>
    private void Instance_OnLoginReward()
    {
        // 「签到」可能会被游戏中的 ex : 「任务/成就」打断
        // 所以要排入UI队列，在lebby 按下返回后才开启
        // 如果「签到」是战斗后才出现的话，则不用考虑后续的UI插入或打断
        System.Action openLoginUI = () =>
        {
            OpenUserInteractivePanel(false);
            mCloseCallback = DailyBonusUI.OpenDailyBonus(true);
        };

        KeyValuePair<Type, Action> waitingOpenUI = new KeyValuePair<Type, Action>(typeof(DailyBonusUI), openLoginUI);
        // 类比成 CacheUIList
        UIWaitingOpenManager.AddWaitingUI(waitingOpenUI);
    }

    private void OpenPlayerStatUI()
    {
        PersonalInfoUI.Open(false);
    }

    /// <summary>
    /// Keeps the close button above each newly added child unless the create-profile UI is showing.
    /// </summary>
    private void UserInteractivePanel_ControlAdded(dfControl container, dfControl child)
    {
        if (dfCreateProfileUI.Instance == null || !dfCreateProfileUI.Instance.MainPanel.IsVisible)
        {
            Lobby2.Instance.Panels.UserInteractivePanelCloseBtn.BringToFront();
        }
    }

    // 打开UserInteractivePanel
    public void OpenUserInteractivePanel(bool closeBtn = true)
    {
        Lobby2.Instance.Panels.UserInteractivePanel.Show();
        dfButton closeBtnRef = Lobby2.Instance.Panels.UserInteractivePanelCloseBtn;
        if (closeBtn)
        {
            closeBtnRef.Show();
            closeBtnRef.BringToFront();
            closeBtnRef.Enable();
        }
        else
        {
            closeBtnRef.Hide();
            closeBtnRef.Disable();
        }
    }

    /// <summary>
    /// The panel hides when the callback is null or returns true and stays open when it returns
    /// false. The waiting queue is notified whenever a queued UI is marked as opening, whether or
    /// not the panel closed.
    /// </summary>
    public void CloseUserInteractive()
    {
        if (mCloseCallback == null || mCloseCallback())
        {
            Lobby2.Instance.Panels.UserInteractivePanel.Hide();
            mCloseCallback = null;
        }

        if (Lobby2.Instance.WaitingOpenManager.isUIOpenning )
        {
            UIWaitingOpenManager.OnCloseUI();
        }
    }

    /// <summary>
    /// Lets UIs opened into the panel elsewhere supply their own close check.
    /// </summary>
    public void SetCloseCallback(Func<bool> closeCallback)
    {
        this.mCloseCallback = closeCallback;
    }

    /// <summary>
    /// Only opens the panel and leaves mCloseCallback as it was.
    /// </summary>
    public void OpenIapUI()
    {
        OpenUserInteractivePanel();
    }

    public void OpenSettingUI()
    {
        OpenUserInteractivePanel();
        // The option UI is built inside the interactive panel and returns the close check.
        mCloseCallback = OptionUI2.OpenOption(Lobby2.Instance.Panels.UserInteractivePanel);
    }

    /// <summary>
    /// These helpers forward to Lobby2 button handlers with null arguments, and paint and decal
    /// share one handler.
    /// </summary>
    public void OpenGarage()
    {
        Lobby2.Instance.GarageBtn_Click(null, null);
    }

    public void OpenUpgrade()
    {
        Lobby2.Instance.UpgradeBtn_Click(null, null);
    }
    public void OpenPaint()
    {
        Lobby2.Instance.PaintDecalBtn_Click(null, null);
    }

    public void OpenDecal()
    {
        Lobby2.Instance.PaintDecalBtn_Click(null, null);
    }

    public void OpenSubWeapon()
    {
        Lobby2.Instance.WeaponBtn_Click(null, null);
    }

    public void BattleNow()
    {
        Lobby2.Instance.BattleNowBtn_Click(null, null);
    }
}
