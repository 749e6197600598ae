/*
 * Drives the in-battle HUD. Initial reads the current game mode from Client, localizes the titles
 * and picks which panels show: team base bars for BloodyBattle, per-side score panels for Destroy
 * and Melee, or the experience-mode panel instead when Client reports exp mode. Once Initial has
 * run, Update refreshes the countdown while the game runs and sets the signal lights from the
 * worse of two ping readings. Other code pushes scores, the rival's rank and base HP through
 * SetTeamScore, SetBattleScoreUI and TeamUnderAttackWarning. In BloodyBattle the blood-warning
 * event of U_BattleMsgManager is subscribed, and OnDestroy removes that handler.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 遊戲資訊UI，顯示目前遊戲血條、位置等遊戲進度資訊
/// </summary>
public class U_GameInfoUI : UGUISingleton<U_GameInfoUI>, I_BattleUIBase
{
    #region Key
    /// <summary>戰鬥隊伍標題</summary>
    private const string MY_TEAM = "btl004";

    /// <summary>戰鬥隊伍標題</summary>
    private const string ENEMY_TEAM = "btl005";

    /// <summary>戰鬥分數標題</summary>
    private const string MY_SCORE = "rak013";

    /// <summary>第一名圖案</summary>
    private const string RANK_ICON1ST = "icon_1st";

    /// <summary>第二名圖案</summary>
    private const string RANK_ICON2ND = "icon_2nd";
    #endregion

    #region Parameter
    /// <summary>團體基地狀態，三色(地遊雷RTS)/五色(戰鬥)</summary>
    public TeamHPUI TeamUI;

    /// <summary>我方遊戲資訊</summary>
    public InfoUI MyGameInfo;

    /// <summary>對方遊戲資訊</summary>
    public InfoUI OtherGameInfo;

    /// <summary>遊戲時間</summary>
    public TimerUI GameTimeUI;

    /// <summary>房間代號文字</summary>
    public Text BattleSession;

    /// <summary>網路狀態燈號</summary>
    public Image[] SignalLights;

    /// <summary>體驗模式UI</summary>
    [SerializeField]
    private U_ExpModeUIMgr ExpModeUI = null;

    /// <summary>錄影中紅點，預設隱藏</summary>
    public Image RECIcon;

    /// <summary>
    /// Set only by Initial; until then Update skips both the timer and the signal lights, so
    /// nothing runs before the mode-specific setup.
    /// </summary>
    private bool OnInitialFinish;

    /// <summary>初始化我方隊伍HP</summary>
    private bool mStartMyTeamHPFinish = false;

    /// <summary>初始化敵方隊伍HP</summary>
    private bool mStartEnemyTeamHPFinish = false;
    #endregion

    #region Public Method
    /// <summary>
    ///     做遊戲初始狀態設定
    /// </summary>
    public void Initial()
    {
        // Set first so the next Update starts refreshing the timer and signal lights.
        OnInitialFinish = true;
        // Both rank icons start hidden. This must come before SetUIStat, because Melee re-enables
        // the rival's icon there and SetBattleScoreUI later toggles ours.
        MyGameInfo.RankIcon.enabled = false;
        OtherGameInfo.RankIcon.enabled = false;
        var mode = Client.Instance.InGameMode;
        SetUIStat(mode);
        SetBattleInfoUI(mode);
    }
    #endregion

    #region Override Method

    /// <summary>
    ///     初始化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // Cleared so the first HP report for each side goes through the bar's Initial instead of
        // SetNowHP.
        mStartEnemyTeamHPFinish = mStartMyTeamHPFinish = false;
        // Hidden until Start checks the recording state.
        RECIcon.enabled = false;
    }

    /// <summary>
    ///     開始偵測是否正在錄影，顯示房間號碼
    /// </summary>
    private System.Collections.IEnumerator Start()
    {
        // The scene id is shown as the room code; a null or empty id becomes an empty label.
        BattleSession.text = string.IsNullOrEmpty(Client.Instance.SceneGid) ? string.Empty : Client.Instance.SceneGid;
        // Checked once at start; the icon does not follow later changes to the recording flag.
        CheckIsRecording();

        // Yields one frame at a time until MainGame.TeamID differs from -1, the same value
        // TeamUnderAttackWarning treats as having no own team yet.
        while (MainGame.TeamID == -1)
            yield return null;
    }

    /// <summary>
    ///     註銷
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The manager singleton is checked first because it may already be gone when this object
        // is destroyed; removing a handler that was never added has no effect.
        if (MonoSingleton<U_BattleMsgManager>.Instance != null)
            MonoSingleton<U_BattleMsgManager>.Instance.OnBloodWarning -= Instance_OnBloodWarning;
    }

    /// <summary>
    ///     更新遊戲時間與即時顯示網路狀態
    /// </summary>
    private void Update()
    {
        //更新本場比賽進行時間
        if (MainGame.GameStarted && OnInitialFinish)
            GameTimeUI.UpdateTimer();

        //更新狀態燈號
        if (OnInitialFinish)
            SignalShow();
    }
    #endregion

    #region Event
    /// <summary>
    ///     設定遊戲資訊顯示條，團體列賽or玩家個人對抗賽
    /// </summary>
    [ContextMenu("設定UI")]
    private void SetBattleInfoUI(GameMode mode)
    {
        // Modes other than these three leave the panels as they were set up in the scene.
        switch (mode)
        {
            case GameMode.Destroy:
            case GameMode.Melee:
                // In exp mode the exp panel replaces both per-side info panels; otherwise the
                // per-side panels show. The team base bars are hidden in both cases.
                ExpModeUI.ObjectEnable = Client.Instance.IsExpMode;
                TeamUI.Container.ObjectEnable = false;
                MyGameInfo.Container.ObjectEnable = !ExpModeUI.ObjectEnable;
                OtherGameInfo.Container.ObjectEnable = !ExpModeUI.ObjectEnable;
                MyGameInfo.Container.ObjectEnable = !ExpModeUI.ObjectEnable;
                OtherGameInfo.Container.ObjectEnable = !ExpModeUI.ObjectEnable;
                break;

            case GameMode.BloodyBattle:
                // Plays the tween that brings the team bars into view, while every per-side panel
                // and the exp panel stay hidden.
                TeamUI.TweenPos.Play();
                TeamUI.Container.ObjectEnable = true;
                MyGameInfo.Container.ObjectEnable = false;
                OtherGameInfo.Container.ObjectEnable = false;
                MyGameInfo.Container.ObjectEnable = false;
                OtherGameInfo.Container.ObjectEnable = false;
                ExpModeUI.ObjectEnable = false;
                break;
        }
    }

    /// <summary>
    ///     設定標題語系
    /// </summary>
    private void SetUIStat(GameMode mode)
    {
        switch (mode)
        {
            case GameMode.Destroy:
                // Destroy titles both panels as teams. Melee titles only ours as a score and shows
                // the rival's rank icon, because SetBattleScoreUI later writes the rival's
                // nickname into that title.
                MyGameInfo.SetTitle(Localization2.Localize(MY_TEAM));
                OtherGameInfo.SetTitle(Localization2.Localize(ENEMY_TEAM));
                break;

            case GameMode.Melee:
                MyGameInfo.SetTitle(Localization2.Localize(MY_SCORE));
                OtherGameInfo.RankIcon.enabled = true;
                break;
            case GameMode.BloodyBattle:
                TeamUI.MyTeamUI.TitleLabel.text = Localization2.Localize(MY_TEAM);
                TeamUI.EnemyTeamUI.TitleLabel.text = Localization2.Localize(ENEMY_TEAM);
                // Only BloodyBattle listens for blood warnings; OnDestroy removes this handler.
                MonoSingleton<U_BattleMsgManager>.Instance.OnBloodWarning += Instance_OnBloodWarning;
                break;
        }
    }

    /// <summary>
    ///     血量過低警告
    /// </summary>
    /// <param name="isSameTeam"></param>
    private void Instance_OnBloodWarning(bool isSameTeam)
    {
        // A warning for our own team flashes our bar; any other team flashes the enemy bar.
        if (isSameTeam)
            TeamUI.MyTeamUI.HpWarning();
        else
            TeamUI.EnemyTeamUI.HpWarning();
    }

    /// <summary>
    ///     顯示目前網路連線狀態
    /// </summary>
    private void SignalShow()
    {
        // Ping to the first legacy Network connection, or 0 when there is none.
        int pingtime1 = Network.connections != null && Network.connections.Length > 0
            ? Network.GetLastPing(Network.connections[0])
            : 0;
        int pingtime2 = (int)NetworkManager.Instance.PingTime;
        // Takes the larger of the two pings, so the worse reading decides the lights.
        int ping = pingtime1 > pingtime2 ? pingtime1 : pingtime2;
        int strength = 0;
        // Maps ping to a strength from 4 down to 0 in 100 ms steps, for example 250 gives 2 and
        // 401 gives 0.
        if (ping <= 100)
            strength = 4;
        else if (ping <= 200)
            strength = 3;
        else if (ping <= 300)
            strength = 2;
        else if (ping <= 400)
            strength = 1;
        else
            strength = 0;

        // Light i is lit when strength ≥ i, so light 0 stays lit even at strength 0. At 250 ms
        // (strength 2) lights 0 to 2 show red and the rest are off; strength 3 or 4 turns the lit
        // ones green.
        for (int i = 0; i < SignalLights.Length; i++)
        {
            SignalLights[i].enabled = strength >= i ? true : false;
            SignalLights[i].color = strength <= 2 ? Color.red : new Color(0.392156869f, 1, 0);
        }
    }

    /// <summary>
    ///     設定隊伍分數
    /// </summary>
    public void SetTeamScore(int team, int score)
    {
        // Our team's score goes to both the team bar and our info panel.
        if (team == MainGame.TeamID)
        {
            TeamUI.MyTeamUI.SetScore(score);
            MyGameInfo.SetScore(score);
        }
        else if (Client.Instance.InGameMode != GameMode.Melee)
        {
            // Skipped in Melee, where the rival panel shows a single player's score set by
            // SetBattleScoreUI.
            TeamUI.EnemyTeamUI.SetScore(score);
            OtherGameInfo.SetScore(score);
        }
    }

    /// <summary>
    ///     玩家設定玩家分數
    /// </summary>
    public void SetBattleScoreUI(string nikeName, int score, int rank)
    {
        // The rival panel's title is replaced with the player's nickname.
        OtherGameInfo.SetTitle(nikeName);
        OtherGameInfo.SetScore(score);

        //第一名與第二
        if (rank == 1)
        {
            // Rank is the rival's: at 1 the rival gets the first-place icon and ours is hidden,
            // otherwise the rival is second and ours first.
            UGUISpriteTool.ChangerSprite(OtherGameInfo.RankIcon, RANK_ICON1ST);
            MyGameInfo.RankIcon.enabled = false;
        }
        else
        {
            UGUISpriteTool.ChangerSprite(OtherGameInfo.RankIcon, RANK_ICON2ND);
            MyGameInfo.RankIcon.enabled = true;
            UGUISpriteTool.ChangerSprite(MyGameInfo.RankIcon, RANK_ICON1ST);
        }
    }

    /// <summary>
    ///     基地UI更新血量
    /// </summary>
    public void TeamUnderAttackWarning(int teamID, int hp, int max)
    {
        // While our team id is still -1, team 0 fills the "my" bar and team 1 fills the enemy bar.
        // Only their starting values are set: no SetNowHP call and no stored HP.
        if (MainGame.TeamID == -1)
        {
            // Only stops re-initializing once both sides are done. A repeated report for one side
            // before the other side arrives calls Initial again with the new values.
            if (!mStartMyTeamHPFinish || !mStartEnemyTeamHPFinish)
                if (teamID == 0)
                {
                    mStartMyTeamHPFinish = true;
                    TeamUI.MyTeamUI.Initial(hp, max);
                }
                else if (teamID == 1)
                {
                    mStartEnemyTeamHPFinish = true;
                    TeamUI.EnemyTeamUI.Initial(hp, max);
                }

            // Returning here leaves MyTeamHP and EnemyTeamHP untouched until a team id exists.
            return;
        }

        //是我方基地被打時
        if (teamID == MainGame.TeamID)
        {
            // The first report sets the bar's maximum; later reports only move the current HP, so
            // any later change in max is ignored.
            if (!mStartMyTeamHPFinish)
            {
                mStartMyTeamHPFinish = true;
                TeamUI.MyTeamUI.Initial(hp, max);
            }
            else
                TeamUI.MyTeamUI.SetNowHP(hp);

            // The stored HP always follows the latest report, whether it initialized the bar or
            // updated it.
            TeamUI.MyTeamHP = hp;
        }
        else
        {
            if (!mStartEnemyTeamHPFinish)
            {
                mStartEnemyTeamHPFinish = true;
                TeamUI.EnemyTeamUI.Initial(hp, max);
            }
            else
                TeamUI.EnemyTeamUI.SetNowHP(hp);

            TeamUI.EnemyTeamHP = hp;
        }
    }

    /// <summary>
    ///     判斷目前是否有正在錄影
    /// </summary>
    private void CheckIsRecording()
    {
        RECIcon.enabled = RecordVideoMgr.IsRecord;
    }
    #endregion

    #region Nested Object
    /// <summary>
    ///     遊戲狀態
    /// </summary>
    [System.Serializable]
    public class InfoUI
    {
        /// <summary>遊戲狀態容器</summary>
        public UGUIContainer Container;

        /// <summary>分數</summary>
        public Text ScoreText;

        /// <summary>標題</summary>
        public Text TitleText;

        /// <summary>名次圖示</summary>
        public Image RankIcon;

        /// <summary>(Crush)基地耐力條</summary>
        public Image BaseEnergyImage;

        /// <summary>
        ///     設定分數
        /// </summary>
        public void SetScore(int score)
        {
            ScoreText.text = score.ToString();
        }

        /// <summary>
        ///     設定標題
        /// </summary>
        public void SetTitle(string msg)
        {
            TitleText.text = msg;
        }

        /// <summary>
        ///     (Crush)設定基地血量
        /// </summary>
        public void SetBaseHpRatio(float value)
        {
            // Image.fillAmount is clamped to 0–1, so the value is expected as a ratio of current
            // to maximum HP.
            BaseEnergyImage.fillAmount = value;
        }
    }

    /// <summary>
    ///     團體HPUI資訊
    /// </summary>
    [System.Serializable]
    public class TeamHPUI
    {
        /// <summary>隊伍HP容器</summary>
        public UGUIContainer Container;

        /// <summary>我方隊伍UI血條</summary>
        public U_TeamHPUILayout MyTeamUI;

        /// <summary>敵方隊伍UI血條</summary>
        public U_TeamHPUILayout EnemyTeamUI;

        /// <summary>顯示/隱藏標題血條動畫</summary>
        public DaikonForge.Tween.Components.TweenVector3Property TweenPos;

        /// <summary>我方隊伍血量</summary>
        public int MyTeamHP;

        /// <summary>敵方隊伍血量</summary>
        public int EnemyTeamHP;
    }

    /// <summary>
    ///     遊戲時間UI
    /// </summary>
    [System.Serializable]
    public class TimerUI
    {
        /// <summary>遊戲倒數文字</summary>
        public Text TimeText;

        /// <summary>
        ///     更新遊戲時間
        /// </summary>
        public void UpdateTimer()
        {
            // Remaining whole seconds until MainGame.FinishTime, measured on the real-time clock
            // and truncated. Negative results are clamped to 0 so the display stops at 00:00.
            int time = (int)(MainGame.FinishTime - Time.realtimeSinceStartup);
            time = Mathf.Max(0, time);
            System.TimeSpan timespan = System.TimeSpan.FromSeconds(time);
            // Only the minute and second parts are shown, so hours drop out. For example 125 s
            // shows "02:05", and 3725 s (1 h 2 min 5 s) also shows "02:05".
            TimeText.text = string.Format("{0:00}:{1:00}", timespan.Minutes, timespan.Seconds);
        }
    }
    #endregion
}
