/*
 * Runs the lobby screen as a singleton. Awake picks V2 or V3 mode by whether the V3 Lobby
 * singleton exists, finds the respawn transform and takes the current tank from the session's
 * recent tank id. Start wires the menu buttons and Client events, whose handlers keep LobbyData
 * and mCurrentTank in step with server replies. Each menu click opens a sub-screen, shows the tank
 * in a matching TankInfoUI mode, hides the lobby tweens and records View. BackBtn_Click, also
 * reached through OnBackClick, closes whichever sub-screen is showing and steps back toward the
 * front page. Many steps run only when IsLobbyV2 is true, so Awake must finish before Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Networking;

/// <summary>
/// Lobby v2 's main logic, combined with 
/// 1. <see cref="TankInfoUI"/> for updating tank & drivers on figure, and go back to default state
/// 2. <see cref="SysMenu2"/> for system & user menu
/// 2. Main Menu buttons for open difference UIs
/// Need to reference from Software prefab 
/// </summary>
/// <remarks>
/// The prefab <para/>
/// Panel 
/// [RootPanel]
/// - CameraRotaterPanel
/// - ProfilePanel
/// - LobbyPanel
///   - Tank Info Panel (check <see cref="TankInfoUI"/>)
///   - SysMenu
///   - Menu Panel (check <see cref="Menu"/>)
/// - UserInteractivePanel (should put it at behind the LobbyPanel)
/// - PopupPanel
/// - Model
/// </remarks>
[NullCheckable]
public class Lobby2 : MonoSingleton<Lobby2>, IBackClickHandler
{
    /// <summary>
    /// Panel references assigned in the inspector; Serializable so Unity stores this nested class
    /// as part of the Lobby2 component.
    /// </summary>
    [Serializable]
    public class LobbyPanels
    {
        public dfPanel RootPanel;
        public dfPanel LobbyPanel;
        public dfPanel UserInteractivePanel;
        public dfSprite UserInteractivePanelOverlay;
        public dfButton UserInteractivePanelCloseBtn;
        public dfPanel PopupPanel;
        public dfPanel ResultCompletePanel;
        public dfPanel MissionHintPanel;
        public dfButton MissionHintBtn;
    }

    /// <summary>
    /// Main menu buttons and their hint sprites; the hints are toggled in Start, RefreshDriverHint
    /// and the upgrade and weapon clicks.
    /// </summary>
    [Serializable]
    public class MainMenu
    {
        public dfControl Control;

        public dfButton GarageBtn;
        public dfButton UpgradeBtn;
        public dfButton PaintDecalBtn;
        public dfButton PaintingBtn;
        public dfButton DecalsBtn;
        public dfButton WeaponBtn;
        public dfButton DriverBtn;

        public dfSprite GarageHint;
        public dfSprite UpgradeHint;
        public dfSprite PaintingHint;
        public dfSprite DecalsHint;
        public dfSprite WeaponHint;
        public dfSprite DriverHint;
        public dfLabel DriverHintNumber;
    }

    /// <summary>
    /// Click handlers assign Garage, Upgrade and Subweapon; BackBtn_Click sets HIERARCHY_2 after
    /// closing a sub-screen and HIERARCHY_1 after hiding the lobby tweens.
    /// </summary>
    public enum LobbyView
    {
        HIERARCHY_1 = 0,
        HIERARCHY_2 = 1,
        Garage = 2,
        Upgrade = 3,
        Decal = 4,
        Paint = 5,
        Subweapon = 6,
    }

    public const string TUTORIAL_BUY_TANK_ID = "90001";
    /// <summary>
    /// The bracketed forms are label markup that embeds a sprite in text, while GOLD_COIN and
    /// TANK_COIN hold the bare sprite names.
    /// </summary>
    public const string TANK_COIN_SPRITE = "[sprite lobby_Tcoin]";
    public const string GOLD_COIN_SPRITE = "[sprite lobby_goldcoin]";
    public const string RECRUIT_COIN_ICON_SPRITE = "[sprite icon_recruit]";
    public const string GOLD_COIN = "lobby_goldcoin";
    public const string TANK_COIN = "lobby_Tcoin";
    public const string ORANGE_BTN = "btn_use";
    public const string YELLOW_BTN = "btn_buy";
    public const string BLUE_BTN = "btn_default";
    public const string RED_BTN = "btn_warning";
    public const string GRAY_BTN = "btn_disabled";

    /// <summary>
    /// The component is reached through MonoSingleton&lt;Lobby2&gt;.Instance, not by construction.
    /// </summary>
    private Lobby2() { }

    /// <summary>
    /// Can be null when no tank in LobbyData.AllTankInfo matches the requested id.
    /// </summary>
    public ClientTankInfo CurrentTank { get { return mCurrentTank; } }

    public Lobby2.LobbyPanels Panels;
    public MainMenu Menu;

    /// <summary>
    /// Found in the scene at Awake rather than saved in the prefab; stays null when no respawn
    /// object exists.
    /// </summary>
    [NonSerialized]
    public Transform Reborn;

    public TankInfoUI TankInfoUI;
    public SystemMenu2 SysMenu2;
    public Garage2 Garage;
    public Upgrade2 Upgrade;
    public DecalPaint2 DecalPaint;
    public SubWeapon2 SubWeapon;
    public Driver2 Driver;
    public SubWeaponSelector SubWeaponSelector;
    public SingleMode SingleMode;
    public Ixvirex.Tank.UI.FriendRoom.FriendRoom FriendRoom;

    public dfButton BattleNowBtn;
    public dfButton TeamBattleBtn;

    public dfButton BackBtn;
    public dfButton ProfileBtn;

    public dfButton RepairBtn;
    public dfLabel RepairCostLabel;

    public dfSprite AddDriverSprite;
    public dfPanel SelectDriverBtn;

    public dfPanel DefaultFigure;
    public LoadDriverFigure DriverFigure;
    public dfLabel DriverCount;
    public LogoutDialog LogoutDialog;

    /// <summary>
    /// Overwritten in Awake, so this default only matters before Awake runs.
    /// </summary>
    public bool IsLobbyV2 = true;
    public bool IsTutorial;

    /// <summary>
    /// The lobby's own panel tweens; Tweens[0].CurrentStateIsShow stands for the whole group in
    /// BackBtn_Click, so the list must not be empty.
    /// </summary>
    public List<Lobby2TweenPosition> Tweens;
    public Lobby2TweenPosition BackPanelTween;

    public Lobby2TweenPosition ProfilePanelTween;
    public Lobby2TweenPosition HuntEnergyTween;
    public Lobby2TweenPosition CoinTween;

    public LobbyView View;

    ClientTankInfo mCurrentTank;

    public UIWaitingOpenManager WaitingOpenManager;

    /// <summary>
    /// This should be changed while login
    /// </summary>
    private bool AllDriversIsValid;

    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        //it should be false originally, but magic to have it true, so it needs to set false when awake
        SelectDriverBtn.IsVisible = false;

        // V2 mode holds exactly when no V3 Lobby singleton exists; in V3 mode the respawn object
        // comes from the V3 Reborn singleton instead of a tag search.
        IsLobbyV2 = MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance == null;

        GameObject reborn = IsLobbyV2
            ? GameObject.FindGameObjectWithTag("Respawn")
            : MonoSingleton<Ixvirex.Tank.UI.V3.Reborn>.Instance.RebornGO;
        // Unity's object truth test also fails for a destroyed object, leaving Reborn null.
        if (reborn)
        {
            Reborn = reborn.transform;
        }

        // Find returns null on no match, which is why the handlers below null-check mCurrentTank
        // before comparing ids.
        mCurrentTank = LobbyData.AllTankInfo.Find(t => t.Id == Client.Instance.SessionInfo.RecentTankId);
    }
    public void ShowMissionHintPanel()
    {
        Panels.MissionHintPanel.IsVisible = true;
    }
    private void Start()
    {

        // Hints are set before any click can open a sub-screen; the upgrade hints show when
        // UpgradeHelper reports a finished upgrade.
        DriverCount.Text = string.Empty;
        Menu.UpgradeHint.IsVisible = UpgradeHelper.HasTankUpgradeDone();
        Menu.WeaponHint.IsVisible = UpgradeHelper.HasSubWeaponUpgradeDone();
        RefreshDriverHint();

        if (IsLobbyV2)
        {
            IsTutorial = Client.Instance.SessionStatusCode == 3;
            if (IsTutorial)
            {
                // Builds a JSON-style array, e.g. nickname A and country B give new_role
                // ["A","B"].
                NetworkManager.Instance.WriteSocket(string.Format("new_role [\"{0}\",\"{1}\"]",
                    Client.Instance.SessionInfo.Nickname, Client.Instance.SessionInfo.Country));


                Action callOpenMissionHintPanel = () =>
                    {
                        ShowMissionHintPanel();
                    };

                // The hint panel is queued under typeof(Lobby2) in the waiting manager instead of
                // being shown at once.
                KeyValuePair<Type, Action> hintPanel = new KeyValuePair<Type, Action>(typeof(Lobby2), callOpenMissionHintPanel);

                UIWaitingOpenManager.AddWaitingUI(hintPanel);
            }
            // Runs in V2 mode whether or not the tutorial queued a panel.
            WaitingOpenManager.SetStartCheck();
        }
        else
        {
            // The camera is initialized before the tank is shown and set to orbit afterwards.
            CameraMgr.Initialize();
            ShowTank(true);
            CameraMgr.SetOrbitMode();
        }

        // do not wait for IsLoaded to make sure back button always work
        if (IsLobbyV2)
        {
            // Back and profile buttons are wired only in V2 mode; in V3 mode back is reached
            // through OnBackClick.
            BackBtn.Click += BackBtn_Click;
            ProfileBtn.Click += ProfileBtn_Click;
        }

        Menu.GarageBtn.Click += GarageBtn_Click;
        Menu.UpgradeBtn.Click += UpgradeBtn_Click;
        Menu.PaintDecalBtn.Click += PaintDecalBtn_Click;
        Menu.WeaponBtn.Click += WeaponBtn_Click;
        Menu.DriverBtn.Click += DriverBtn_Click;

        if (IsLobbyV2)
        {
            BattleNowBtn.Click += BattleNowBtn_Click;
            TeamBattleBtn.Click += TeamBattleBtn_Click;
        }

        RepairBtn.Click += RepairBtn_Click;
        SelectDriverBtn.Click += SelectDriverBtn_Click;

        // These handlers keep LobbyData and mCurrentTank in step with server replies.
        Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
        Client.Instance.PreOpenLockDecoration += Instance_PreOpenLockDecoration;
        Client.Instance.PreSetDecoration += Instance_PreSetDecoration;
        Client.Instance.OnSetTankDesignate += Instance_OnSetTankDesignate;
        Client.Instance.OnAutoJoin += Instance_OnAutoJoin;
        Client.Instance.OnEveryDayMission += Instance_OnEveryDayMission;
        Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
        Client.Instance.OnSetDriverDesignate += Instance_OnSetDriverDesignate;
        Client.Instance.OnSellDriver += Instance_OnSellDriver;
        Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;

        if (IsLobbyV2)
        {
            // The button is disabled before the request goes out, so a second click cannot send
            // another request while the reply is pending.
            Panels.MissionHintBtn.Click += (dfControl s, dfMouseEventArgs args) =>
            {
                SoundMgr.ClickSound();
                Panels.MissionHintBtn.IsEnabled = false;
                NetworkManager.Instance.WriteSocket("get_day_mission_info");
            };
        }

        // socket 斷線
        if (MainGame.IsNotJudgeReconnect)
        {
            // The flag is cleared first so the reconnect prompt appears only once; confirming
            // calls AutoJoinGame(-99), and the null second action makes cancel do nothing.
            MainGame.IsNotJudgeReconnect = false;
            CheckBoxUI.OpenCheckBox(string.Empty, dfGuiTools.GetLang("inf106")
                , () =>
                {
                    Client.Instance.AutoJoinGame(-99);
                }
                , null);
            // Relabels the dialog's two buttons after it has been opened.
            CheckBoxUI.ChangeBtnText(dfGuiTools.GetLang("btn066"), dfGuiTools.GetLang("btn002"));
        }
    }

    /// <summary>
    /// On success the current tank becomes the designated one; it turns null if that id is not in
    /// AllTankInfo.
    /// </summary>
    void Instance_OnSetTankDesignate(bool success, string tankId, string errMsg)
    {
        if (success)
        {
            // update driver for current tank
            mCurrentTank = LobbyData.AllTankInfo.Find(t => t.Id == tankId);
            UpdateDriverFigure();
        }
    }

    /// <summary>
    /// Only a reply about the current tank refreshes the figure; the null check covers a session
    /// with no matching tank.
    /// </summary>
    void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo tankInfo)
    {
        if (success)
        {
            if (mCurrentTank != null && mCurrentTank.Id == tankInfo.Id)
            {
                UpdateDriverFigure();
            }
        }
    }

    /// <summary>
    /// Only return code 1 marks the driver list complete; other codes leave the flag unchanged.
    /// </summary>
    void Instance_OnGetDriverAllInfo(int returnCode, Dictionary<string, object> arg2, string arg3)
    {
        if (returnCode == 1)
        {
            AllDriversIsValid = true;
        }
    }

    void Instance_OnSellDriver(bool success, List<string> serialId)
    {
        if (success)
        {
            UpdateDriverFigure();
        }
    }

    /// <summary>
    /// Any reply removes the visible hint panel; after Destroy, Unity's overloaded null comparison
    /// makes later calls skip it.
    /// </summary>
    void Instance_OnEveryDayMission(int returnCode)
    {
        if (Panels.MissionHintPanel != null && Panels.MissionHintPanel.IsVisible)
        {
            Destroy(Panels.MissionHintPanel.gameObject);
        }
    }

    /// <summary>
    /// Reacts only to code 1 for the current tank.
    /// </summary>
    void Instance_OnSetDriverDesignate(int retureCode, string tankId, List<string> drivers, string errMsg)
    {
        if (retureCode == 1)
        {
            if (mCurrentTank != null && tankId == mCurrentTank.Id)
            {
                UpdateDriverFigure();
            }
        }
    }

    /// <summary>
    /// A money update can change the recruitment count shown by the driver hint.
    /// </summary>
    void Instance_OnUpdateMoney()
    {
        RefreshDriverHint();
    }

    /// <summary>
    /// forceUpdate is passed through to TankInfoUI; Start's V3 branch forces it.
    /// </summary>
    public void ShowTank(bool forceUpdate = false)
    {
        TankInfoUI.ShowTank(mCurrentTank, TankInfoUI.Mode.Lobby, forceUpdate);
    }


    void UpdateDriverFigure()
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
        Client.Instance.PreOpenLockDecoration -= Instance_PreOpenLockDecoration;
        Client.Instance.PreSetDecoration -= Instance_PreSetDecoration;
        Client.Instance.OnSetTankDesignate -= Instance_OnSetTankDesignate;
        Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
        Client.Instance.OnBroadcast -= Instance_OnBroadcast;
        Client.Instance.OnEveryDayMission -= Instance_OnEveryDayMission;
        Client.Instance.OnSetDriverDesignate -= Instance_OnSetDriverDesignate;
        Client.Instance.OnSellDriver -= Instance_OnSellDriver;
        Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
    }

    /// <summary>
    /// Only skins are handled: every tank whose AllSkins lists the item gets it as owned, and a
    /// duplicate entry in one tank's list triggers AddOwnedSkin twice.
    /// </summary>
    void Instance_PreOpenLockDecoration(int decorationType, string itemId)
    {
        DecorationType type = (DecorationType)decorationType;
        switch (type)
        {
            case DecorationType.Skin:
                foreach (ClientTankInfo tank in LobbyData.AllTankInfo)
                {
                    foreach (string skin in tank.AllSkins)
                    {
                        if (skin == itemId)
                        {
                            tank.AddOwnedSkin(itemId);
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// An unknown tank id is ignored.
    /// </summary>
    void Instance_PreSetDecoration(string tankId, int decorationType, string itemId)
    {
        ClientTankInfo tank = LobbyData.AllTankInfo.Find(t => t.Id == tankId);
        if (tank != null)
        {
            tank.SetDecoration((DecorationType)decorationType, itemId);
        }
    }

    /// <summary>
    /// Only result 0 raises an alert, and only when a message exists; its first entry is passed as
    /// the error key.
    /// </summary>
    void Instance_OnAutoJoin(int result, params string[] msg)
    {
        if (result == 0)
        {
            if (msg != null && msg.Length > 0)
            {
                LobbyAlert.AddSocketError(msg[0]);
            }
        }
    }

    void Instance_OnBroadcast(string title, string[] msg)
    {
        AnnounceMarquee.ShowAnnounceMarquee(title, false, msg);
    }
    #endregion MonoBehaviour

    #region Button Callback

    /// <summary>
    /// Sub-screens are checked in a fixed order and each one that is showing is closed and removed
    /// from BackClickHandler. A driver screen that refuses TryClose ends the method early, leaving
    /// the lobby untouched. Then one of three steps runs: lobby tweens showing are hidden (V2
    /// restores the front page, V3 goes home), a V2 front page already showing switches the scene,
    /// otherwise the lobby tweens are shown again.
    /// </summary>
    public void BackBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        //reset driver open for default when back from driver view
        CameraMgr.SetOrbitMode();

        // Resets the tank display to Lobby mode before closing, so the Garage, Upgrade or Decal
        // display mode does not persist.
        TankInfoUI.ShowTank(mCurrentTank, TankInfoUI.Mode.Lobby);

        // Each sub-screen's first tween stands for its shown state.
        if (Garage.Tweens[0].CurrentStateIsShow)
        {
            BackClickHandler.Remove(Garage);
            Garage.Tweens.ForEach(t => t.Hide(false));
            View = LobbyView.HIERARCHY_2;
        }

        if (Upgrade.Tweens[0].CurrentStateIsShow)
        {
            BackClickHandler.Remove(Upgrade);
            Upgrade.Tweens.ForEach(t => t.Hide(false));
            View = LobbyView.HIERARCHY_2;

            // revert scene
            if (!IsLobbyV2)
            {
                // In V3 mode closing the upgrade screen also returns the scene animation to the
                // garage.
                MonoSingleton<Ixvirex.Tank.UI.V3.LobbySceneAnimator>.Instance.GarageScene();
            }
        }

        if (DecalPaint.Tweens[0].CurrentStateIsShow)
        {
            BackClickHandler.Remove(DecalPaint);
            DecalPaint.RevertDecoration();
            DecalPaint.Tweens.ForEach(t => t.Hide(false));
            View = LobbyView.HIERARCHY_2;
        }

        if (SubWeapon.Control.IsVisible)
        {
            SubWeapon.Control.IsVisible = false;
            BackClickHandler.Remove(SubWeapon);
            View = LobbyView.HIERARCHY_2;
        }

        if (SubWeaponSelector.Control.IsVisible)
        {
            SubWeaponSelector.Control.IsVisible = false;
            BackClickHandler.Remove(SubWeaponSelector);
            View = LobbyView.HIERARCHY_2;
        }

        if (Driver.Control.IsVisible)
        {
            // TryClose may refuse; returning here keeps the driver screen and the rest of the
            // lobby as they are.
            if (Driver.TryClose())
            {
                Driver.Control.IsVisible = false;
                BackClickHandler.Remove(Driver);
                View = LobbyView.HIERARCHY_2;
            }
            else
            {
                return;
            }
        }

        if (IsLobbyV2)
        {
            ProfilePanelTween.Show(false);
        }

        // Lobby tweens showing means this back press leaves the lobby for the top hierarchy.
        if (Tweens[0].CurrentStateIsShow)
        {
            BackClickHandler.Remove(this);

            Tweens.ForEach(t => t.Hide(false));
            if (IsLobbyV2)
            {
                BackPanelTween.Hide(false);
                MonoSingleton<FrontPage>.Instance.Tweens.ForEach(t => t.Show(false));
                MonoSingleton<FrontPageCamera>.Instance.SwitchScene(true);
            }
            View = LobbyView.HIERARCHY_1;
            TankInfoUI.HideTank();

            if (!IsLobbyV2)
            {
                BackClickHandler.GoingHome();
            }
        }
        else if (IsLobbyV2 && MonoSingleton<FrontPage>.Instance.Tweens[0].CurrentStateIsShow)
        {
            MonoSingleton<FrontPageCamera>.Instance.SwitchScene(true);
            TankInfoUI.HideTank();
            CoinTween.Show();
        }
        else
        {
            if (IsLobbyV2)
            {
                SysMenu2.SubMenuPanelTweenPos.Show(false);
                CoinTween.Show();
            }
            // Reached when the lobby tweens are hidden and no front page is showing, so the lobby
            // panels come back.
            Tweens.ForEach(t => t.Show(false));
        }
    }

    /// <summary>
    /// The value PersonalInfoUI.Open returns is registered as the close callback of the user
    /// interactive panel.
    /// </summary>
    public void ProfileBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        SysMenu2.OpenUserInteractivePanel(true);
        SysMenu2.SetCloseCallback(PersonalInfoUI.Open(true));
    }

    public void GarageBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B3");

        SoundMgr.ClickSound();

        // Same pattern as the other menu clicks: open the sub-screen, switch the tank display
        // mode, hide the V2 side panels, hide the lobby tweens and record View.
        Garage.Open(false);
        TankInfoUI.ShowTank(mCurrentTank, TankInfoUI.Mode.Garage);
        if (IsLobbyV2)
        {
            SysMenu2.SubMenuPanelTweenPos.Hide(false);
            ProfilePanelTween.Hide(false);
        }
        Tweens.ForEach(t => t.Hide(false));
        View = LobbyView.Garage;
    }

    /// <summary>
    /// Upgrade button from hierarchy 1 panel.
    /// </summary>
    public void UpgradeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B4");

        SoundMgr.ClickSound();

        Upgrade.Open(mCurrentTank, TankComponent.None);
        TankInfoUI.ShowTank(mCurrentTank, TankInfoUI.Mode.Upgrade);
        if (IsLobbyV2)
        {
            SysMenu2.SubMenuPanelTweenPos.Hide(false);
            ProfilePanelTween.Hide(false);
        }
        Tweens.ForEach(t => t.Hide(false));
        View = LobbyView.Upgrade;

        // A tank upgrade whose finish time is before local now clears the hint and shows the
        // completion dialog when the screen opens.
        StrengthInfo strInfo;
        if (UpgradeHelper.TryGetTankStrengthInfo(out strInfo) && strInfo.FinishTime < DateTime.Now)
        {
            Menu.UpgradeHint.IsVisible = false;
            MonoSingleton<FinishUpgradeDialog>.Instance.TankUpgradeComplete(strInfo.Id, strInfo.Type, strInfo.Level);
        }
    }

    public void PaintDecalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B9");

        SoundMgr.ClickSound();

        int unlockLevel;
        // A non-null control, a real click, leads to decals; a null control chooses the skin and
        // painting path. Nothing opens when CheckUnlock returns false.
        var decor = control != null ? AchievementLink.Link.Decal : AchievementLink.Link.Skin;
        if (Ixvirex.Tank.UI.V3.CheckUIUnlock.CheckUnlock(decor, out unlockLevel, true))
        {
            var type = control != null ? DecorationType.Image : DecorationType.Skin;
            var mode = control != null ? TankInfoUI.Mode.Decal : TankInfoUI.Mode.Painting;
            DecalPaint.Open(mCurrentTank, type);
            TankInfoUI.ShowTank(mCurrentTank, mode, false);
            if (IsLobbyV2)
            {
                SysMenu2.SubMenuPanelTweenPos.Hide(false);
                ProfilePanelTween.Hide(false);
            }
            Tweens.ForEach(t => t.Hide(false));
        }
    }

    public void WeaponBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B11");

        SoundMgr.ClickSound();

        // The sub-weapon screen hides the tank info panel instead of switching its display mode.
        SubWeapon.Open(LobbyData.AllSubWeapons);
        TankInfoUI.TweenPos.Hide();
        if (IsLobbyV2)
        {
            SysMenu2.SubMenuPanelTweenPos.Hide(false);
            ProfilePanelTween.Hide(false);
        }
        Tweens.ForEach(t => t.Hide(false));
        View = LobbyView.Subweapon;

        StrengthInfo strInfo;
        // Same completion check as the tank upgrade, using the sub-weapon strength info.
        if (UpgradeHelper.TryGetSubWeaponStrengthInfo(out strInfo) && strInfo.FinishTime < DateTime.Now)
        {
            Menu.WeaponHint.IsVisible = false;
            MonoSingleton<FinishUpgradeDialog>.Instance.SubWeaponUpgradeComplete(strInfo.Id, strInfo.Level);
        }
    }

    public void DriverBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OpenDriverPortal(Ixvirex.Tank.UI.V3.DriverPortalEntry.List);
    }

    /// <summary>Opens the driver portal on the given tab.</summary>
    void OpenDriverPortal(Ixvirex.Tank.UI.V3.DriverPortalEntry entry)
    {
        SoundMgr.ClickSound();

        TankInfoUI.TweenPos.Hide();
        if (IsLobbyV2)
        {
            SysMenu2.SubMenuPanelTweenPos.Hide(false);
            SysMenu2.CloseUserInteractive();
            ProfilePanelTween.Hide(false);
        }
        Tweens.ForEach(t => t.Hide(false));
        Driver.OpenPortal(entry);
    }

    /// <summary>
    /// Called from Lobby2SubWeaponButton; unlike the menu clicks it leaves View and the tank info
    /// panel as they are.
    /// </summary>
    public void SubWeaponSelector_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B2");

        SoundMgr.ClickSound();

        SubWeaponSelector.Open(LobbyData.AllSubWeapons, false);
        Tweens.ForEach(t => t.Hide(false));
    }

    #endregion Button Callback

    #region Cannot get from PortalUI, alert display

    public void BattleNowBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B1");

        SoundMgr.ClickSound();

        // A driver count over capacity raises an alert and blocks entering battle.
        if (DriverExceed())
        {
            return;
        }

        SingleMode.Open();
        BattleUI();
    }

    void TeamBattleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B21");

        SoundMgr.ClickSound();

        if (DriverExceed())
        {
            return;
        }

        FriendRoom.Open();
        BattleUI();
    }

    /// <summary>
    /// Clears the lobby, tank info and coin bar before a battle screen.
    /// </summary>
    public void BattleUI()
    {
        TankInfoUI.TweenPos.Hide(false);
        CoinTween.Hide(false);
        Tweens.ForEach(t => t.Hide(false));
    }

    void RepairBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // The repair request is sent only when TankInfoUI holds a tank.
        if (TankInfoUI.CurrentTank != null)
        {
            NetworkManager.Instance.WriteSocket("tank_repair [\"" + TankInfoUI.CurrentTank + "\"]");
        }
        else
        {

        }
    }

    void SelectDriverBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        if (TankInfoUI.CurrentTank != null)
        {
            Driver.SelectTankDriversBtn_Click();
        }
        else
        {

        }
    }

    /// <summary>
    /// Compares the driver count with DriverSpace, e.g. 12 drivers and space 10 exceed, raise alert
    /// 10062 and return true; before the full list arrives the login count is used instead.
    /// </summary>
    public bool DriverExceed()
    {
        bool exceed = false;
        if (AllDriversIsValid)
        {
            exceed = LobbyData.AllDrivers.Count > Client.Instance.SessionInfo.DriverSpace;
        }
        else
        {
            exceed = Client.Instance.SessionInfo.DriverNumOnLogin > Client.Instance.SessionInfo.DriverSpace;
        }

        if (exceed)
        {
            LobbyAlert.AddSocketError("10062");
            return true;
        }
        return false;
    }

    void RefreshDriverHint()
    {
        // Shown only in V2 mode with at least 10 recruitment; the number is recruitment divided by
        // 10, capped at 99, e.g. 25 shows 2, 1500 shows 99, and 9 hides the hint with text 0.
        Menu.DriverHint.IsVisible = IsLobbyV2 && (Client.Instance.SessionInfo.Recruitment >= 10);
        Menu.DriverHintNumber.Text = Mathf.Min(Client.Instance.SessionInfo.Recruitment / 10, 99).ToString();
    }

    #endregion Cannot get from PortalUI, alert display


    #region Others

    /// <summary>
    /// Reset socket update flag for UI to get new item
    /// </summary>
    public void ResetSocketUpdateFlag()
    {
        // Marks the cached driver, sub-weapon and tank data as needing a refresh.
        LobbyData.isDriverNeedRefresh = true;
        LobbyData.isSubWeaponNeedRefresh = true;
        LobbyData.isTankNeedRefresh = true;

        DecalPaint.ResetSocketUpdateFlag();
    }
    #endregion Others

    #region IBackClickHandler implementation

    /// <summary>
    /// Returns false, leaving the press unhandled, while the profile creation UI exists; otherwise
    /// runs the back button logic and reports it handled.
    /// </summary>
    public bool OnBackClick()
    {
        if (MonoSingleton<dfCreateProfileUI>.Instance != null)
        {
            return false;
        }
        BackBtn_Click(null, null);
        return true;
    }

    #endregion

    #region static utility
    /// <summary>
    /// Falls back to the first tank when no id matches; an empty list makes the indexer throw.
    /// </summary>
    public static ClientTankInfo GetTank(string id)
    {
        var tank = LobbyData.AllTankInfo.Find(t => t.Id == id);
        if (tank != null)
        {
            return tank;
        }

        return LobbyData.AllTankInfo[0];
    }

    /// <summary>
    /// Does nothing when no Lobby2 instance exists.
    /// </summary>
    public static void UserInteractivePanelCloseBtnShow(bool visible)
    {
        if (MonoSingleton<Lobby2>.Instance != null)
        {
            MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanelCloseBtn.IsVisible = visible;
        }
    }
    #endregion

    #region Action
    /// <summary>
    /// Reads the pending action stored on the V3 Lobby singleton, so it needs that instance;
    /// unlisted actions show the lobby tweens and advance teaching step 201. The action is reset to
    /// 0 afterwards so it runs once.
    /// </summary>
    public void ActionWhenOpenGarage()
    {
        switch ((AchievementLink.Link)MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance.ActionWhenOpenGarage)
        {
            case AchievementLink.Link.Garage:
                GarageBtn_Click(null, null);
                break;

            case AchievementLink.Link.TankUpgrade:
                UpgradeBtn_Click(null, null);
                break;

            case AchievementLink.Link.Weapon:
                WeaponBtn_Click(null, null);
                break;

            case AchievementLink.Link.DriverList:
                OpenDriverPortal(Ixvirex.Tank.UI.V3.DriverPortalEntry.List);
                break;

            case AchievementLink.Link.DriverUpgrade:
                OpenDriverPortal(Ixvirex.Tank.UI.V3.DriverPortalEntry.Upgrade);
                break;

            default:
                Tweens.ForEach(t => t.Show(false));
                Ixvirex.Tank.UI.V3.TeachManager.StepEndGoNext(201);
                break;
        }
        MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance.ActionWhenOpenGarage = 0;
    }

    /// <summary>
    /// 要在 snyc 完 tank 資訊後呼叫
    ///  
    /// 主要是花費大錢買 tank 回來後, 沒有自動設定為使用, 導致 lobby 3D 還是原本的戰車
    /// ReSync 來決定 show 哪台戰車
    /// </summary>
    public void ReSyncCurrentTank()
    {
        // Looks the tank up again from RecentTankId and redraws it in Lobby mode.
        mCurrentTank = LobbyData.AllTankInfo.Find(t => t.Id == Client.Instance.SessionInfo.RecentTankId);
        TankInfoUI.ShowTank(mCurrentTank, TankInfoUI.Mode.Lobby);
    }
    #endregion
}
