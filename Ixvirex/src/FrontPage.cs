/*
 * Drives the lobby's front page. On Start it wires its button handlers, subscribes to lobby
 * announcements and sets the VIP and milestone indicators. It then either shows the front-page
 * scene or jumps straight into the battle-preparation view, depending on the static ShowFrontPage
 * flag, which it clears afterwards. Most buttons open a panel through Lobby2's SysMenu2 and
 * register the value returned by that panel's opener as the close callback. Announcement and
 * content-unlock popups are queued through UIWaitingOpenManager rather than opened directly. Back
 * presses come here through BackClickHandler until the battle-preparation path registers Lobby2
 * instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.Leaderboard;
using Ixvirex.Tank.UI.V3;

[NullCheckable]
public class FrontPage : MonoSingleton<FrontPage>, IBackClickHandler
{
	/// <summary>
	/// Static, so its value outlives any one FrontPage. Start reads it and then sets it false, so
	/// later Starts skip the front page unless other code sets it true again.
	/// </summary>
	public static bool ShowFrontPage = true;
	/// <summary>
	/// Consumed once by PreparBattleBtn_Click: when true, the garage is opened instead of showing
	/// Lobby2's tweens, and the flag is reset.
	/// </summary>
	public static bool ShowGarage;

    /// <summary>
    /// Not serialized; Awake fills it from this GameObject's own dfControl.
    /// </summary>
    [NonSerialized] public dfControl Container;
    public dfControl CameraCollider;
    public dfButton FreeCoinBtn;
    public dfPanel AnnounceBtn;
    public dfButton VipInfoBtn;
    public dfButton LeaderboardBtn;
    public dfSprite LeaderboardHint;
    public dfButton PersonalInfoBtn;
    public dfButton IAPBtn;
    public dfButton ContactBtn;
    public dfButton LegionBtn;
    public dfButton DailyBonusBtn;
    public dfButton PreparBattleBtn;
    /// <summary>
    /// LegionBtn_Click reads Tweens[0] to decide whether the page is currently shown, so the list
    /// must not be empty.
    /// </summary>
    public List<Lobby2TweenPosition> Tweens;

    protected override void Awake()
    {
        base.Awake();
        Container = GetComponent<dfControl>();
        // Stays hidden until OnSocketLobbyAnnounce finds a non-null announcement.
        AnnounceBtn.IsVisible = false;
        LeaderboardHint.IsVisible = false;
		// Registered in Awake; PreparBattleBtn_Click later hands back handling to Lobby2.
		BackClickHandler.Register(this);
    }

	void Start()
	{
		CameraCollider.Click += CameraCollider_Click;
	    FreeCoinBtn.Click += FreeCoinBtn_Click;
	    AnnounceBtn.Click += AnnounceBtn_Click;
        VipInfoBtn.Click += VipInfoBtn_Click;
        LeaderboardBtn.Click += LeaderboardBtn_Click;
        PersonalInfoBtn.Click += PersonalInfoBtn_Click;
	    IAPBtn.Click += IAPBtn_Click;
	    ContactBtn.Click += ContactBtn_Click;
        LegionBtn.Click += LegionBtn_Click;
        DailyBonusBtn.Click += DailyBonusBtn_Click;
	    PreparBattleBtn.Click += PreparBattleBtn_Click;

        Client.Instance.OnLobbyAnnounce += OnSocketLobbyAnnounce;
        
        // The expiry is converted to local time and compared with the local clock, so the VIP
        // button shows only while the expiry is still in the future.
        var vipEnd = Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime();
        VipInfoBtn.IsVisible = vipEnd > System.DateTime.Now;
        // Milestone
        LeaderboardHint.IsVisible = Client.Instance.SessionInfo.MilestoneReward == 1;
        
        // A null control marks a programmatic entry: no click sound, the tweens receive true, and
        // the mini-rank leaderboard notification is skipped.
        if (ShowFrontPage == false)
        {
        	PreparBattleBtn_Click(null, null);
        }
        else
        {
	        Lobby2.Instance.View = Lobby2.LobbyView.HIERARCHY_1;
	        FrontPageCamera.Instance.SwitchScene(true);
        }
		ShowFrontPage = false;
	}

    /// <summary>
    /// Casts a ray from UpgradeCamera through the click position, up to 50 units. A hit on a
    /// FrontPageBanner collider opens that banner full size. It does nothing if CameraMgr or its
    /// UpgradeCamera is missing.
    /// </summary>
    private void CameraCollider_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (CameraMgr.Instance == null || CameraMgr.Instance.UpgradeCamera == null) return;
        var ray = CameraMgr.Instance.UpgradeCamera.ScreenPointToRay(mouseEvent.Position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 50f))
        {
            var banner = hit.collider.GetComponent<FrontPageBanner>();
            if (banner != null)
            {
                banner.LoadFullSizeBanner();
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribes so Client stops calling into a destroyed page.
        Client.Instance.OnLobbyAnnounce -= OnSocketLobbyAnnounce;
    }

    /// <summary>
    /// Re-reads Client.Instance.LobbyAnnounce on each event, and null hides the button. The
    /// new-item light is lit only for announcements that are new and not force-shown. Force-shown
    /// ones are queued for opening instead, except during the tutorial.
    /// </summary>
    void OnSocketLobbyAnnounce()
    {
        var a = Client.Instance.LobbyAnnounce;
        AnnounceBtn.IsVisible = (a != null);
        AnnounceButtonState(a != null && a.ForceShow == false && a.IsNew);
        if (a != null && a.ForceShow && Lobby2.Instance.IsTutorial == false)
        {
            OpenAnnounceUI();
        }
    }

    void AnnounceButtonState(bool isNew)
    {
        // Looks up the child by the name "EventLight", so that child must exist under AnnounceBtn.
        AnnounceBtn.Find("EventLight").IsVisible = isNew;
    }

	public void FreeCoinBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
        UIPushNumber.Log("B19");
		Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
	}

    void AnnounceBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        OpenAnnounceUI();
    }

    void VipInfoBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
		SoundMgr.ClickSound();
        var sysMenu = Lobby2.Instance.SysMenu2;
        sysMenu.OpenUserInteractivePanel(true);
        // The value VipUI.Open returns becomes SysMenu2's close callback, and CloseUserInteractive
        // is handed to VipUI.Open as well.
        sysMenu.SetCloseCallback(VipUI.Open(Lobby2.Instance.Panels.UserInteractivePanel, sysMenu.CloseUserInteractive));
    }

	public void LeaderboardBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
        // A click from LeaderboardBtn logs "B17". Any other control, including null from a direct
        // call, logs "B18".
        if (control == LeaderboardBtn)
        {
            UIPushNumber.Log("B17");
        }
        else
        {
            UIPushNumber.Log("B18");
        }
		SoundMgr.ClickSound();
        Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
        Lobby2.Instance.SysMenu2.SetCloseCallback(Leaderboard.Initial(Lobby2.Instance.Panels.UserInteractivePanel));
	}

	void PersonalInfoBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		// Plays no click sound itself and forwards to Lobby2's profile handler with null
		// arguments.
		Lobby2.Instance.ProfileBtn_Click(null,null);
	}

	void IAPBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
		Lobby2.Instance.SysMenu2.OpenIapUI();
	}

	void ContactBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
		Platform.showServicePage(Client.Instance.SessionKey);
	}

	public void LegionBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();
        // The first tween's state stands for the whole page. If it is shown, the page is hidden
        // through Show(false). Otherwise Lobby2's tank info, submenu, profile, tweens, hunt energy
        // and coin tweens are hidden.
        if (Tweens[0].CurrentStateIsShow)
        {
            Show(false);
        }
        else
        {
            var lobby = Lobby2.Instance;
            lobby.TankInfoUI.TweenPos.Hide(false);
            lobby.SysMenu2.SubMenuPanelTweenPos.Hide(false);
            lobby.ProfilePanelTween.Hide(false);
            lobby.Tweens.ForEach(t => {
                t.Hide(false);
            });
            lobby.HuntEnergyTween.Hide(false);
            lobby.CoinTween.Hide(false);
        }
	}

    public void DailyBonusBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
        Lobby2.Instance.SysMenu2.SetCloseCallback(DailyBonusUI.OpenDailyBonus(false));
    }

    /// <summary>
    /// Besides the Container's visibility, it drives Lobby2's profile, coin, hunt-energy and
    /// submenu tweens, always passing true to Show or Hide.
    /// </summary>
    public void Show(bool s)
    {
        Container.IsVisible = s;
        var lobby = Lobby2.Instance;
        if (s)
        {
            lobby.ProfilePanelTween.Show(true);
            lobby.CoinTween.Show(true);
            lobby.HuntEnergyTween.Show(true);
            lobby.CoinTween.Show(true);
            lobby.SysMenu2.SubMenuPanelTweenPos.Show(true);
        }
        else
        {
            lobby.ProfilePanelTween.Hide(true);
            lobby.CoinTween.Hide(true);
            lobby.HuntEnergyTween.Hide(true);
            lobby.CoinTween.Hide(true);
            lobby.SysMenu2.SubMenuPanelTweenPos.Hide(true);
        }
    }

    void PreparBattleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (control != null)
		    SoundMgr.ClickSound();
        // Starts the camera move to the garage before the view changes. The garage objects
        // themselves follow later, in FrontPageCamera.DelaySwitchToGarage.
        FrontPageCamera.Instance.SwitchScene(false);
        Lobby2.Instance.View = Lobby2.LobbyView.HIERARCHY_2;
        // From here on back presses go to Lobby2 rather than to this page.
        BackClickHandler.Register(Lobby2.Instance);
        Tweens.ForEach(t => {
            // Passes true only for the programmatic call from Start, which has a null control.
            t.Hide(control == null);
        });

        if (ShowGarage)
        {
            ShowGarage = false;
            Lobby2.Instance.GarageBtn_Click(null, null);
        } 
        else
        {
            Lobby2.Instance.Tweens.ForEach(t => {
                t.Show(control == null);
            });
        }
        Lobby2.Instance.BackPanelTween.Show(control == null);
        // Both checks run on every entry into battle preparation, clicked or programmatic.
        CheckLevelUp();
        CheckBeginnerTutorial();
        // Shown only for real clicks. GroupData is cleared afterwards, so the notification appears
        // once per group data.
        if (control != null && MiniRank.Instance.GroupData != null)
        {
            Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
            Lobby2.Instance.SysMenu2.SetCloseCallback(
                LeaderboardNotification.Initial((GroupLeaderboardData)MiniRank.Instance.GroupData, Lobby2.Instance.Panels.UserInteractivePanel));
            MiniRank.Instance.GroupData = null;
        }
    }

    void OpenAnnounceUI()
    {
        // The lambda reads Client.Instance.LobbyAnnounce when the queue runs it, not when it is
        // queued, so it shows the latest announcement.
        Action openAction = () => {
            AnnounceButtonState(false);
            DfAnnounceUI.Open(Client.Instance.LobbyAnnounce);
        };
        var actionPair = new KeyValuePair<System.Type, Action>(typeof(DfAnnounceUI), openAction);
        UIWaitingOpenManager.AddWaitingUI(actionPair);
    }

	/// <summary>
	/// Always returns false. While the create-profile UI exists it does nothing. A visible full
	/// banner gets a simulated click, which destroys it. Otherwise the logout dialog opens.
	/// </summary>
	public bool OnBackClick()
	{
		if (dfCreateProfileUI.Instance != null)
			return false;
        if (FrontPageFullBanner.Instance != null && FrontPageFullBanner.Instance.Container.IsVisible)
        {
            FrontPageFullBanner.Instance.Container.DoClick();
            return false;
        }
		SoundMgr.ClickSound();
		Lobby2.Instance.LogoutDialog.Show(true);
		return false;
	}

    void CheckLevelUp()
    {
        if (Ixvirex.Tank.UI.V3.ContentUnlockUI.CheckShowContentUnlock() == true)
        {
            // preLevel and currentLevel are captured now, before the pref is overwritten below.
            // Example: stored 4 and current 6 queues Open(4, 6) and stores 6.
            int preLevel = AccountPrefs.GetInt("CheckUnlockLevel", 0);
            int currentLevel = Client.Instance.SessionInfo.Level;
            Action openAction = () => {
                ContentUnlockUI.Open(preLevel, currentLevel);
            };
            var actionPair = new KeyValuePair<System.Type, Action>(typeof(ContentUnlockUI), openAction);
            UIWaitingOpenManager.AddWaitingUI(actionPair);
        }
        // Runs whether or not the unlock UI was queued, so the same level range is never reported
        // twice.
        AccountPrefs.SetInt("CheckUnlockLevel", Client.Instance.SessionInfo.Level);
    }

    void CheckBeginnerTutorial()
    {
        // Attaches a BeginnerTutorial to this GameObject and runs its checks at once.
        gameObject.AddComponent<BeginnerTutorial>().CheckAllTutorial();
    }
}
