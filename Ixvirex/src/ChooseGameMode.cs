/*
 * Runs the game-mode selection window and its list of daily mission labels. Open registers the
 * window for back handling, shows the panel, asks the server for the random day missions and
 * redraws the labels at once from Client.Instance.RandomMission. The labels are redrawn again
 * whenever the panel becomes visible and whenever the client raises OnRandomMission. Label slot i
 * shows the mission whose Difficult equals i + 1, and clicking a completed one closes the window
 * and requests mission info. The single and team buttons auto-join a game, the friend button swaps
 * the panel for FriendRoom, and OnBackClick defers to FriendRoom while it is active.
 */
using Ixvirex.Networking;
using Ixvirex.Tank.UI.FriendRoom;
using UnityEngine;

public class ChooseGameMode : MonoSingleton<ChooseGameMode>, IBackClickHandler
{
    /// <summary>
    /// 模式選項視窗
    /// </summary>
    public dfControl Container;
    /// <summary>
    /// 模式選項視窗
    /// </summary>
    public dfControl ChooseGameModePanel;
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    public dfButton CloseBtn;
    /// <summary>
    /// 單人按鈕
    /// </summary>
    public dfButton SingleBtn;
    /// <summary>
    /// 多人按鈕
    /// </summary>
    public dfButton TeamBtn;
    /// <summary>
    /// 好友房按鈕
    /// </summary>
    public dfButton FriendBtn;
    /// <summary>
    /// 每日任務列表
    /// </summary>
    public dfLabel[] MissionLabels;
    public FriendRoom FriendRoom;

    /// <summary>
    /// Parallel to MissionLabels and sized in Start; RefreshMissionLabel sets a slot true only when
    /// it is drawing a Complete mission.
    /// </summary>
    bool[] MissionDone;

    void Start()
    {
        MissionDone = new bool[MissionLabels.Length];
        for (int i = 0; i < MissionLabels.Length; ++i)
        {
            MissionDone[i] = false;
            // Copy of i so each click handler keeps its own slot; capturing the loop variable
            // itself would give every handler the final value of i.
            int index = i;
            MissionLabels[i].Click += (c, a) =>
            {
                // Clicks act only on a slot showing a completed mission; every other state ignores
                // them.
                if (MissionDone[index])
                {
                    SoundEffectManager.ClickSound();
                    // The null arguments are unused because CloseBtn_Click only forwards to
                    // OnBackClick.
                    CloseBtn_Click(null, null);
                    NetworkManager.Instance.WriteSocket("get_day_mission_info");
                }
            };
        }
        CloseBtn.Click += CloseBtn_Click;
        SingleBtn.Click += SingleBtn_Click;
        TeamBtn.Click += TeamBtn_Click;
        FriendBtn.Click += FriendBtn_Click;
        ChooseGameModePanel.IsVisibleChanged += ChooseGameModePanel_IsVisibleChanged;
        // Paired with the removal in OnDestroy so the client event does not keep this component
        // alive.
        Client.Instance.OnRandomMission += Instance_OnRandomMission;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnRandomMission -= Instance_OnRandomMission;
    }

    /// <summary>
    /// 關閉視窗
    /// </summary>
    private void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        OnBackClick();
    }

    /// <summary>
    /// 單人模式
    /// </summary>
    private void SingleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundEffectManager.ClickSound();
        UnityEngine.Debug.Log("SingleBtn_Click");

        // Single mode passes 1 to AutoJoinGame and team mode passes 0.
        Client.Instance.AutoJoinGame(1);

        LogFirstBattle();
    }

    /// <summary>
    /// 多人模式
    /// </summary>
    private void TeamBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundEffectManager.ClickSound();
        UnityEngine.Debug.Log("TeamBtn_Click");

        Client.Instance.AutoJoinGame(0);

        LogFirstBattle();
    }

    /// <summary>
    /// 好友模式
    /// </summary>
    private void FriendBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        UIPushNumber.Log("B21");

        SoundEffectManager.ClickSound();

        ChooseGameModePanel.IsVisible = false;
        FriendRoom.Open();
    }

    /// <summary>
    /// ChooseGameModePanel可視性改變
    /// </summary>
    private void ChooseGameModePanel_IsVisibleChanged(dfControl control, bool value)
    {
        if (value)
        {
            RefreshMission();
        }
    }

    /// <summary>
    /// 接到server回應
    /// </summary>
    void Instance_OnRandomMission()
    {
        RefreshMission();
    }

    private void LogFirstBattle()
    {
        // The PlayerPrefs flag makes the game_enter event fire only on the first click of either
        // battle button, kept across sessions.
        if(PlayerPrefs.GetInt("first_battle_now_clicked", 0) == 0)
        {
            Platform.logEvent("game_enter", false);
            PlayerPrefs.SetInt("first_battle_now_clicked", 1);
        }
    }

    /// <summary>
    /// 打開ChooseGameMode UI
    /// </summary>
    public void Open()
    {
        // Stays registered until OnBackClick actually closes the window.
        BackClickHandler.Register(this);

        Container.IsVisible = true;
        ChooseGameModePanel.IsVisible = true;
        FriendRoom.Container.IsVisible = false;

        // The request goes out, then RefreshMission draws the cached missions right away, so the
        // labels are not empty while the reply is pending.
        NetworkManager.Instance.WriteSocket("get_random_day_mission");
        RefreshMission();
    }

    /// <summary>
    /// 更新MissionList
    /// </summary>
    void RefreshMission()
    {
        // Stops countdown coroutines from the previous redraw so old timers neither overwrite
        // labels nor send duplicate requests; this stops every coroutine on this component.
        StopAllCoroutines();

        var missions = Client.Instance.RandomMission;

        for (int i = 0; i < MissionLabels.Length; ++i)
        {
            // Slot 0 shows the difficulty 1 mission, slot 1 difficulty 2, and so on; when Find
            // returns null the label is cleared.
            RefreshMissionLabel(i, MissionLabels[i],
                missions.Find(m => m.Difficult == i + 1));
        }
    }

    /// <summary>
    /// 更新任務單獨Label
    /// </summary>
    void RefreshMissionLabel(int index, dfLabel label, MissionVO mission)
    {
        // Reset before every redraw so a slot stays clickable only while its mission is Complete.
        MissionDone[index] = false;

        if (mission == null)
        {
            label.Text = string.Empty;
            return;
        }

        // The prefix is the coloured mis001 text plus the 1-based slot number, e.g. slot index 2
        // shows 3.
        var prefix = string.Format("[color #00D2FF]{0}{1}[/color] ", 
			dfGuiTools.GetLang("mis001"),
            (index + 1));

        // Flag values outside these four cases leave the label text as it was.
        switch ((MissionFlag)mission.Flag)
        {
            case MissionFlag.TakeRest:
                label.Text = prefix + dfGuiTools.GetLang("mis006");
                break;
            case MissionFlag.Progress:
                label.Text = prefix + string.Format("{0}([color #00D2FF]{1}[/color]/{2})", 
                    dfGuiTools.GetLang(mission.Id), mission.Num, mission.Condition);
                break;
            case MissionFlag.Complete:
                MissionDone[index] = true;
                label.Text = prefix + string.Format("{0}([color #00D2FF]{1}[/color])", 
                    dfGuiTools.GetLang(mission.Id), dfGuiTools.GetLang("mis004"));
                break;
            case MissionFlag.WaitNewMission:
                // Writes the countdown immediately so the label is filled during the first second,
                // before the coroutine's next tick.
                LabelCountdown(index, label, mission);
                StartCoroutine(UpdateRemainTime(index, label, mission));
                break;
        }
    }

    /// <summary>
    /// 重複更新剩餘時間
    /// </summary>
    System.Collections.IEnumerator UpdateRemainTime(int index, dfLabel label, MissionVO mission)
    {
        // Rewrites the label once a second until mission.Time passes in local time, then asks the
        // server for a new random mission set.
        while (mission.Time > System.DateTime.Now)
        {
            LabelCountdown(index, label, mission);
            yield return new UnityEngine.WaitForSeconds(1.0f);
        }
        NetworkManager.Instance.WriteSocket("get_random_day_mission");
        yield return 0;
    }

    /// <summary>
    /// 倒數秒數
    /// </summary>
    void LabelCountdown(int index, dfLabel label, MissionVO mission)
    {
        label.Text = string.Format("[color #00D2FF]{0}{1}[/color] {2}{3}",
			dfGuiTools.GetLang("mis001"),
                index + 1,
				dfGuiTools.GetLang("mis003"),
                CountdownLabel.GetRemainTimeString(mission.Time));
    }

    public bool OnBackClick()
    {
        // While the friend room is open, back goes to it and returns false, so this window stays
        // open and registered.
        if (FriendRoom.IsActive)
        {
            FriendRoom.OnBackClick();
            return false;
        }

        // Otherwise the window hides, the lobby runs its own back action and the handler
        // unregisters.
        Container.IsVisible = false;
        MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);

        BackClickHandler.Remove(this);
        return true;
    }
}
