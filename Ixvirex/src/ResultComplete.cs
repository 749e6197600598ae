/*
 * Runs the end-of-match result screen as a singleton. A static entry point picks a result kind,
 * either from the game mode or as the leave case, and then Open hides in-game menus, refuses a
 * second result on the same instance and starts the matching animation chain. On the team path a
 * background tween plays, and one second after it ends the score panel and continue button slide
 * in. A continue click then slides in the personal score box, and when that finishes, coroutines
 * count up rewards, robbed items and the EXP bar. Stats, account and session status code are
 * copied from Client into fields read by later handlers, and the status code value 2 decides which
 * buttons appear. A successful room leave or the done/upgrade buttons load the transition scene
 * and may show a full-screen ad capped per day, and destruction unsubscribes events and clears the
 * client's game stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 遊戲結算畫面
/// </summary> 
[NullCheckable]
public class ResultComplete : MonoSingleton<ResultComplete>, IPopBackClickHandler
{
    #region  影片分享開啟用

    /// <summary>
    /// Video buttons whose visibility Awake sets from RecordVideoMgr; OnShareNotify hides ShareBtn
    /// again once a share is reported.
    /// </summary>
    public dfButton ShareBtn;
    public dfButton WatchBtn;
    #endregion

    /// <summary>
    /// Used only in bloody battle when a team's HP has reached zero; the result panel stays hidden
    /// until its KO animation completes.
    /// </summary>
    public U_BattleKOShow BattleKOShowControl;

    //前置路徑
    private const string RESULT_SCOREBOX_PATH = "Prefab/ResultComplete/Result_Complete";
    /// <summary>
    /// Row prefab loaded once in Awake and instantiated by AddMyPerformance into
    /// MyPerformancePanel, one row per nonzero stat.
    /// </summary>
    private const string RESULT_ITEM_PATH     = "Prefab/ResultComplete/ResultItem";

    /// <summary>
    /// 結算版面主面板
    /// </summary>
    public dfPanel RootPanel;

    /// <summary>
    /// 完成按鈕
    /// </summary>    
    public dfSprite DoneBtn;

    /// <summary>
    /// 繼續按鈕
    /// </summary>    
    public dfSprite ContinueBtn;

    /// <summary>
    /// 升級按鈕
    /// </summary>    
    public dfSprite UpgradeBtn;

    /// <summary>
    /// 再戰一次按鈕
    /// </summary>    
    public dfSprite BattleAgainBtn;


    /// <summary>
    /// 團隊對戰結果字图
    /// </summary>
    public dfSprite ResultMsgSprite;

    /// <summary>
    /// 戰績面板 顯示隊伍裡 必殺 殺人數 復仇數 之類
    /// </summary>    
    public dfControl MyPerformancePanel;

    /// <summary>
    /// 等級
    /// </summary>    
    public dfLabel LevelLabel;

    /// <summary>
    /// 我的分數面板
    /// </summary>    
    public dfPanel ScorePanel;

    /// <summary>
    /// 升級面板
    /// </summary>
    public dfPanel LevelUpPanel;

    /// <summary>
    /// 個人戰績面板
    /// </summary>    
    public dfPanel UserScorePanel;


    /// <summary>
    /// 掠奪面板
    /// </summary>
    public dfPanel RewardRobPanel;


    /// <summary>
    /// Tutorial arrows for new players: the battle-again arrow appears below level 3, the upgrade
    /// arrow when the level-up data reports level 3.
    /// </summary>
    public dfSprite BattleAgainTutorialArrow;
    public dfSprite UpgradeTutorialArrow;

    //跳過取經驗 sikp
    public bool SKIP = false;

    /// <summary>
    /// 完成按鈕動態
    /// </summary>
    public dfTweenVector3 TweenPos_DoneBtn;

    /// <summary>
    /// 繼續按鈕動態
    /// </summary>
    public dfTweenVector3 TweenPos_ConinueBtn;

    /// <summary>
    /// 升級按鈕動態
    /// </summary>
    public dfTweenVector3 TweenPos_UpgradeBtn;

    /// <summary>
    /// 再戰一次按鈕動態
    /// </summary>
    public dfTweenVector3 TweenPos_BattleAgainBtn;


    /// <summary>
    /// 個人成績框動態
    /// </summary>        
    public dfTweenVector3 TweenPos_UserScoreBox;

    /// <summary>
    /// 得分面板框動態
    /// </summary>
    public dfTweenVector3 TweenPos_ScorePanelBox;
    
    /// <summary>
    /// BackGroundStart plays first and its completion schedules the team panel; BackGroundFinal
    /// plays when that panel opens, or directly on the leave result.
    /// </summary>
    public dfTweenVector2 TweenSize_BackGroundStart;
    public dfTweenVector2 TweenSize_BackGroundFinal;
    /// <summary>
    /// Its end size is set in TeamScoreUI from the chosen result sprite's pixel size, before
    /// ShowTeamGameStat plays it.
    /// </summary>
    public dfTweenVector2 TweenSize_ResultLabelSprite;

    /// <summary>
    /// Plays together with the personal score box each time ShowUserScorePanel runs.
    /// </summary>
    public dfTweenFloat TweenFloat_ConinueBtn;

    /// <summary>
    /// 戰鬥再一次箭頭動態
    /// </summary>
    public dfTweenVector3 TweenPos_BattleAgainTutorialArrow;

    /// <summary>
    /// 升級箭頭動態
    /// </summary>
    public dfTweenVector3 TweenPos_UpgradeTutorialArrow;

    /// <summary>
    /// 自己隊伍的分數
    /// </summary>    
    public dfLabel MScore;

    /// <summary>
    /// 敵方隊伍分數
    /// </summary>    
    public dfLabel EScore;

    /// <summary>
    /// 個人總分
    /// </summary>    
    public dfLabel TotalScore;

    /// <summary>
    /// 分數之間的符號
    /// </summary>
    public dfLabel ColonLabel;
        
    /// <summary>
    /// EXP條
    /// </summary>    
    public dfSlider EXPSlider;

    /// <summary>
    /// 本次戰鬥獲得EXP
    /// </summary>    
    public dfLabel GetEXPLabel;
    /// <summary>
    /// Bonus labels are shown only for a positive bonus and then counted up by ShowAddEffect.
    /// </summary>
    public dfLabel GetEXPBonusLabel;
    public dfLabel GetLegionBonusTitle;
    public dfLabel GetLegionBonusLabel;


    /// <summary>
    /// 本次戰鬥獲得金幣
    /// </summary>    
    public dfLabel GetCoinLabel;
    /// <summary>
    /// Shown only when the bonus money is above zero.
    /// </summary>
    public dfLabel GetCoinBonusLabel;

    /// <summary>
    /// 掠奪項目父物件
    /// </summary>    
    public dfPanel RobItemPanel;

    /// <summary>
    /// 掠奪獲得功勳
    /// </summary>    
    public dfSprite RobMeritIcon;
    /// <summary>
    /// Each rob icon and label pair is shown only for a positive amount by ShowRobEffect, and the
    /// visible ones are then laid out side by side by SetWidth.
    /// </summary>
    public dfLabel RobMeritLabel;

    /// <summary>
    /// 掠奪獲得GOLD
    /// </summary>
    public dfSprite RobGlodIcon;
    public dfLabel RobGoldLabel;

    /// <summary>
    /// 掠奪獲得MONEY     
    /// </summary>
    public dfSprite RobCoinIcon;
    public dfLabel RobCoinLabel;

    //新加掠奪 燃料  
    public dfSprite RobFuelIcon;
    public dfLabel RobFuelLabel;

    /// <summary>
    /// 搶劫次數
    /// </summary>    
    public dfLabel RobNumLabel;

    /// <summary>
    /// 遊戲結算形態
    /// </summary>
    private enum ResultType {
        /// <summary>
        /// 未結算
        /// </summary>
        None = 0,
        /// <summary>
        /// 團隊戰結算_ENTER KEY
        /// </summary>
        TeamResult,
        /// <summary>
        /// 小結算(ESC KEY LEAVE)_Server回傳
        /// </summary>
        LeaveResult,
        /// <summary>
        /// 亂鬥結算_Server回傳
        /// </summary>
        MeleeResult,
        /// <summary>
        /// 鮮血戰場結算
        /// </summary>
        TeamBloodResult,
    }


    #region 伺服器傳來的資訊

    //NETWORK
    /// <summary>
    /// 是否顯示會員按鈕
    /// </summary>
    private bool mIsShowUserBoxBtn = false;

    /// <summary>
    /// 發送掉線請求的index
    /// </summary>
    private int mSessionStatusCode;

    /// <summary>
    /// 帳號
    /// </summary>
    private string mAccount;

    /// <summary>
    /// 團隊戰鬥資訊
    /// </summary>
    private TeamGameStat mTeamData;

    /// <summary>
    /// 個人戰鬥資訊
    /// </summary>
    private UserGameStat mUserData;

    #endregion


    /// <summary>
    /// 顯示過一次結算
    /// </summary>
    private bool ShowComplete = false;

    /// <summary>
    /// 完成一次結算用 讓完成按鈕能顯示
    /// </summary>
    private bool IsDoneRunComplete = false;



    /// <summary>
    /// 如果顯示升級
    /// </summary>
    private bool mShowLevelUp = false;

    /// <summary>
    /// 在UNITY裡面選擇要顯示哪種結算畫面
    /// </summary>
    [SerializeField]
    private ResultType mDebugResultType = ResultType.None;

    /// <summary>
    /// 現在應該顯示的結算Type
    /// </summary>
    private static ResultType mResultType = ResultType.None;

    /// <summary>
    /// 就戰績集合
    /// </summary>
    private GameObject mPerformanceItem;

    /// <summary>
    /// One looping sound shared by all count-up coroutines: each pauses it when it finishes and any
    /// one still running restarts it. Null when sound is off or the clip is missing.
    /// </summary>
    private AudioSource mAddSound;

    /// <summary>
    /// 關閉事件
    /// </summary>
    private System.Func<bool> mCloseCallBack;

    /// <summary>
    /// 掠奪次數
    /// </summary>
    private int mRobNum;

    /// <summary>
    /// Rank sprite names indexed by rank minus one, so only ranks 1 to 6 have a sprite.
    /// </summary>
    private string[] RANKICON = new string[]{      
            "resault_1st",       
            "resault_2nd",       
            "resault_3rd",       
            "resault_4th",       
            "resault_5th",       
            "resault_6th",       
    };

    /// <summary>
    /// 亂鬥中自己的名次
    /// </summary>
    private int mMyRankNum = -1;
               

    /// <summary>
    /// 介面只有個人結算，並且數量不明 顯示個人資訊就好
    /// </summary>
    [ContextMenu("顯示大結算")]
    public static void OpenGameTeamStatUI()
    {
        // Modes other than these three leave mResultType at whatever it held before, because the
        // field is static and outlives the instance.
        switch (MainGame.InGameMode)
        {
            case GameMode.Destroy:           
                mResultType = ResultType.TeamResult;
                break;
            case GameMode.Melee:
                mResultType = ResultType.MeleeResult;
                break;
            case GameMode.BloodyBattle:
                mResultType = ResultType.TeamBloodResult;
                break;
        }
        GoogleTracker.LogScreen("遊戲大結算");
        // The notify handler is attached only on this team path, after Open, and OnDestroy removes
        // it.
        Open();
        //開啟後監聽並顯示訊息
        Client.Instance.OnTankNotify += MonoSingleton<ResultComplete>.Instance.TankNotifyHandler;
    }

    /// <summary>
    /// 顯示個人結算
    /// </summary>
    [ContextMenu("顯示小結算")]
    public static void OpenGameStatUI()
    {
        // The leave result does not listen for tank notifications.
        mResultType = ResultType.LeaveResult;
        GoogleTracker.LogScreen("遊戲小結算");
        Open();
    }

    /// <summary>
    /// 實體化
    /// </summary>
    private static void Create()
    {
    }

    /// <summary>
    /// 開啟遊戲結算
    /// </summary>
    private static void Open()
    {
        //防止有推播服無法接收與下一個SERVER離開自動連線造成的問題
        NetworkFoo.DisconnectNetworkByClient();

        //先關掉暫停選單
        if (GamePauseUI.Instance != null)
        {
            // The pause menu is hidden so it cannot sit over the result screen.
            GamePauseUI.Instance.SelfPanel.Hide();
        }
        //關閉遊戲內訊息
        BattleInfoInGame.Instance.ClosePanel();
        //關閉遊戲輸入介面       
        if (ResultComplete.Instance == null)
        {
            // Create is called when no instance exists yet.
            Create();
        }
        // Only the first result per instance is shown: a second call logs an error and returns
        // without touching state. Awake resets the flag.
        if (ResultComplete.Instance.ShowComplete)
        {
            //收到了兩次結算
            Debug.LogError("顯示過兩次結算 正常是不應該這樣 如果看到這段 就要問SERVER了");
            return;
        }
        if (ResultComplete.Instance == null)
        {
            return;
        }
        // Resetting IsDoneRunComplete lets the done button tween play once more for this result.
        ResultComplete.Instance.ShowComplete = true;
        ResultComplete.Instance.IsDoneRunComplete = false;
        switch (mResultType)
        {           
            case ResultType.TeamResult:
            case ResultType.MeleeResult:
                ResultComplete.Instance.ShowTeamGameStat();
                break;
            case ResultType.LeaveResult:                
                // Only the leave result registers with PopManager2, so a back press reaches
                // OnBackClick and destroys the screen.
                PopManager2.Register(ResultComplete.Instance.GetComponent<dfControl>(),ResultComplete.Instance);               
                ResultComplete.Instance.ShowGameStat();
                break;
            case ResultType.TeamBloodResult:
                // If either team's HP is zero or less, the root panel is hidden while the KO
                // animation plays, and its completion opens the team result. Otherwise the team
                // result opens at once.
                if (GameInfoUI.Instance && (GameInfoUI.Instance.TeamUI.EnemyTeamHP<=0 || GameInfoUI.Instance.TeamUI.MyTeamHP<=0))
                {
                    ResultComplete.Instance.RootPanel.Hide();
                    ResultComplete.Instance.BattleKOShowControl.PlayKOAnimation();
                    ResultComplete.Instance.BattleKOShowControl.OnComplete += () => ResultComplete.Instance.BattleKO_TweenCompleted(null);
                }
                else
                {
                    ResultComplete.Instance.ShowTeamGameStat();
                }
                break;
        }
        // Copied after dispatch: ShowTeamGameStat reads Client directly, and ShowTeamGameStatPanel
        // runs at least a second later, so the status code it compares with 2 is already set.
        ResultComplete.Instance.AddGameTeamStat();

    }

    /// <summary>
    /// 顯示大結算
    /// </summary>
    public void ShowTeamGameStat()
    {
        // CloseAllTankInputUI has an empty body.
        CloseAllTankInputUI();
        RootPanel.Show();
        ScorePanel.IsEnabled = true;
        ScorePanel.IsVisible = true;
      
        //關閉介面操作    
        if (EasyTouch.instance)
        {
            // Touch input is switched off while the result screen is up.
            EasyTouch.SetEnabled(false);
        }
        // Must run before the tweens, because it sets TweenSize_ResultLabelSprite's end size from
        // the chosen sprite.
        TeamScoreUI();      
        // The handler removes itself when it runs, so the one-second delayed panel is scheduled
        // once per play.
        TweenSize_BackGroundStart.TweenCompleted += TweenSize_BackGroundStart_TweenCompleted;
        TweenSize_BackGroundStart.Play();   
        TweenSize_ResultLabelSprite.Play();
    }

    /// <summary>
    /// 顯示小結算
    /// </summary>
    public void ShowGameStat()
    {
        ShowUserScorePanel();
    }

    /// <summary>
    /// 把大結算的資訊更新
    /// </summary>
    public void AddGameTeamStat()
    {
        mTeamData = Client.Instance.TeamGameStat;
        mAccount = Client.Instance.SessionInfo.Account;
        mSessionStatusCode = Client.Instance.SessionStatusCode;
    }

    /// <summary>
    /// 初始化
    /// </summary>        
    protected override void Awake()
    {
        // The base Awake sets up the singleton before the fields below are initialized.
        base.Awake();

        //初始化分數
        MScore.Text = "0";
        EScore.Text = "0";
        ShowComplete = false;

        //NETWORK
        //收到會員狀態來更新按鈕含顯示
        Client.Instance.OnSessionStatus += TeamGameStatBtnShow;
        // Session status events decide which closing buttons appear, and a leave-room reply with
        // result 1 goes to the transition scene. OnDestroy removes both handlers.
        Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;

        //掛載分數條目
        mPerformanceItem = Resources.Load(RESULT_ITEM_PATH) as GameObject;

        //按鈕觸發事件
        DoneBtn.Click += DoneBtn_Click;
        // Upgrade and done both lead out through GoToGargae and destroy this object; continue
        // opens the personal score box.
        ContinueBtn.Click += ContinueBtn_Click;
        UpgradeBtn.Click += UpgradeBtn_Click;
        BattleAgainBtn.Click += BattleAgainBtn_Click;

        // A finished share hides the share button.
        RecordVideoMgr.ShareNotify += OnShareNotify;

        var isVisible = RecordVideoMgr.IsButtonVisible;
        this.WatchBtn.IsVisible = isVisible;
        // Share is offered only when the video buttons are visible and nothing has been shared
        // yet. Click handlers are attached only to buttons visible at this point.
        this.ShareBtn.IsVisible = isVisible && !RecordVideoMgr.IsShare;

        if (this.WatchBtn.IsVisible)
        {
            this.WatchBtn.Click += this.WatchBtn_Click;
        }
        
        if (this.ShareBtn.IsVisible)
        {
            this.ShareBtn.Click += this.ShareBtn_Click;
        }

        //按鈕動態後觸發事件
        TweenPos_UpgradeBtn.TweenCompleted += TweenPos_UpgradeBtn_TweenCompleted;
        // When the buttons finish sliding in, their handlers may show the tutorial arrows.
        TweenPos_BattleAgainBtn.TweenCompleted += TweenPos_BattleAgainBtn_TweenCompleted;
    }

    /// <summary>
    /// 初始化數字
    /// </summary>
    private void Start()
    {
       
        //朋友對戰時 不要顯示再戰一次按鈕
        BattleAgainBtn.IsVisible = !ClientObserver.IsFriendRoomMatch;
        //NETWORK           
        mTeamData = Client.Instance.TeamGameStat;
        // Personal stats are copied only here. They are null in the leave-menu case, which makes
        // UIData skip its rows.
        mUserData = Client.Instance.MyGameStat;
        mAccount = Client.Instance.SessionInfo.Account;
       
		// Clicking the overlay or close button of the shared interaction panel goes to
		// CloseBtn_Click, which checks the announcement's close callback.
		if (TankUIMgr.Instance != null) 
        {			
			TankUIMgr.Instance.UserInterActive.OverlaySprite.Click += CloseBtn_Click;
			TankUIMgr.Instance.UserInterActive.CloseBtn.Click += CloseBtn_Click;
		}
       
        // Fills the score text, rob count and performance rows once, before any effect coroutine
        // runs.
        UIData();
    }
                   
    /// <summary>
    /// Destroying the object runs OnDestroy, which unsubscribes every handler and unregisters from
    /// PopManager2.
    /// </summary>
    public bool OnBackClick() {
        Destroy(this.gameObject);
        return false;
    }

    /// <summary>
    /// 解構 保險句
    /// </summary>
    protected override void OnDestroy()
    {
        // Every event this instance attached is detached here, so a destroyed screen receives no
        // more callbacks.
        base.OnDestroy();
        Client.Instance.OnTankNotify -= this.TankNotifyHandler;
        Client.Instance.OnSessionStatus -= TeamGameStatBtnShow;
        Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
        Client.Instance.OnUserGameStat -= OpenGameStatUI;
        Client.Instance.OnGameStat -= OpenGameTeamStatUI;
        
		if (TankUIMgr.Instance != null) 
        {			
			TankUIMgr.Instance.UserInterActive.OverlaySprite.Click -= CloseBtn_Click;
			TankUIMgr.Instance.UserInterActive.CloseBtn.Click -= CloseBtn_Click;
		}

        RecordVideoMgr.ShareNotify -= OnShareNotify;

        //記得要清除一次 會報錯
        Client.Instance.ClearGameStat();
        // Unregisters the back-press handler added for the leave result.
        PopManager2.Remove(this);
    }

    private void BattleKO_TweenCompleted(dfTweenPlayableBase sender)    
    {
        // Setting OnComplete to null drops every attached handler, so a later KO completion cannot
        // reopen the result.
        BattleKOShowControl.OnComplete = null;

        ShowTeamGameStat();        
    }

    #region 影片分享開啟用

    private void OnShareNotify()
    {
        this.ShareBtn.Hide();
    }

    #endregion

    private void MeleeScoreUI()
    {
        // Rank minus one is the index, so mMyRankNum must be between 1 and 6 here.
        ResultMsgSprite.SpriteName = RANKICON[mMyRankNum - 1];
    }

    /// <summary>
    /// 大結算UI顯示
    /// </summary>
    private void TeamScoreUI()
    {
        // Without team stats the scores keep the "0" set in Awake and the result sprite is left
        // unchanged.
        if (Client.Instance == null || Client.Instance.TeamGameStat == null)
        {
            return;
        }

        int friendlyTeamScore = 0;
        int enemyTeamScore = 0;
        //取得分數
        foreach (KeyValuePair<int, int> pair in Client.Instance.TeamGameStat.TeamScore)
        {
            
            // The entry whose key is our TeamID is the friendly score. Every other key overwrites
            // the enemy score, so with several enemy teams the last one iterated is shown.
            if (pair.Key == MainGame.TeamID)
            {
                // In bloody battle the shown scores are each team's remaining HP from GameInfoUI,
                // not the server's score values.
                if (MainGame.InGameMode == GameMode.BloodyBattle && GameInfoUI.Instance)
                    friendlyTeamScore = GameInfoUI.Instance.TeamUI.MyTeamHP;
                else
                    friendlyTeamScore = pair.Value;
                MScore.Text = friendlyTeamScore.ToString();
            }
            else
            {
                if (MainGame.InGameMode == GameMode.BloodyBattle && GameInfoUI.Instance)
                    enemyTeamScore = GameInfoUI.Instance.TeamUI.EnemyTeamHP;
                else
                    enemyTeamScore = pair.Value;
                EScore.Text = enemyTeamScore.ToString();
            }
        }

        //顯示結算訊息

        switch (mResultType)
        {
            case ResultType.TeamResult:
            case ResultType.TeamBloodResult:
                ColonLabel.IsVisible = MScore.IsVisible = EScore.IsVisible = true;
                // A draw counts as a win for the tutorial while the sprite still shows a draw; for
                // example, 3 to 3 gives Win true and "resault_draw".
                BeginnerTutorial.Win = friendlyTeamScore >= enemyTeamScore;
                if (friendlyTeamScore > enemyTeamScore)
                    ResultMsgSprite.SpriteName = "resault_victory";
                else if (friendlyTeamScore < enemyTeamScore)
                    ResultMsgSprite.SpriteName = "resault_defeat";
                else
                    ResultMsgSprite.SpriteName = "resault_draw";
                break;
            case ResultType.MeleeResult:
                ColonLabel.IsVisible = MScore.IsVisible = EScore.IsVisible = false;
                // The rank comes from the first entry whose nickname equals the local tank's
                // player name. With no match, mMyRankNum keeps its previous value, starting at -1.
                for (var i = 0; i < BattleInfoBase.TotalList.Count; i++) 
                {
                    if ((MainGame.RefTank != null) && (BattleInfoBase.TotalList[i].Nickname == MainGame.RefTank.PlayerName))
                    {
                        mMyRankNum = BattleInfoBase.TotalList[i].Rank;
                        break;
                    }
                }
                // Ranks outside 1 to 6 leave the sprite unchanged, and only rank 1 counts as a
                // win.
                if (mMyRankNum >= 1 && mMyRankNum <= RANKICON.Length)
                    ResultMsgSprite.SpriteName = RANKICON[mMyRankNum - 1];
                BeginnerTutorial.Win = (mMyRankNum == 1);
                break;
        }
        TweenSize_ResultLabelSprite.EndValue = ResultMsgSprite.SpriteInfo.sizeInPixels;

    }

    /// <summary>
    /// 小結算顯示數字
    /// </summary>
    private void UIData()
    {
        //LeaveMenu情境不用個人資訊UI
        if (mUserData == null)
        {
            return;
        }
        TotalScore.Text = mUserData.Score.ToString();

        // Localized format string filled with the rob count.
        RobNumLabel.Text = string.Format(dfGuiTools.GetLang("inf019"), mUserData.HaveRob);
             
        // AddMyPerformance skips zero values, so only nonzero stats get a row, and the rows appear
        // in this order.
        AddMyPerformance(dfGuiTools.GetLang("inf010"), mUserData.KillCount);
        AddMyPerformance(dfGuiTools.GetLang("inf012"), mUserData.FirstBloodPointCount);
        AddMyPerformance(dfGuiTools.GetLang("inf013"), mUserData.RevengeCount);
        AddMyPerformance(dfGuiTools.GetLang("inf014"), mUserData.AssistCount);
        AddMyPerformance(dfGuiTools.GetLang("inf015"), mUserData.RobScore);
        AddMyPerformance(dfGuiTools.GetLang("inf055"), mUserData.SpKillCount);
    
        
    }

    /// <summary>
    /// 結算分數開跑
    /// </summary>
    private void RunEffectUI()
    {
        // The loop sound starts before the count-ups, and their coroutines pause and restart it.
        mAddSound = PlayLoopAudio("Sound/Effect/exp_gain_new");

        // Counts the rob items with a positive amount; ShowRobEffect increments it.
        mRobNum = 0;

        // The order of these calls is the order of the controls inside RobItemPanel only if the
        // panel's children match it; SetWidth lays out by child order.
        ShowRobEffect(RobCoinIcon, RobCoinLabel, mUserData.GRobMoney);
        ShowRobEffect(RobMeritIcon, RobMeritLabel, mUserData.RobScore);
        ShowRobEffect(RobFuelIcon, RobFuelLabel, mUserData.GFuel);
        ShowRobEffect(RobGlodIcon, RobGoldLabel, mUserData.GGold);

        //bonus金幣顯示
        GetCoinBonusLabel.IsVisible = mUserData.GBonusMoney > 0;
        // Bonus money is counted up only when it is above zero.
        if (GetCoinBonusLabel.IsVisible)
        {
            StartCoroutine(ShowAddEffect(GetCoinBonusLabel, mUserData.GBonusMoney));
        }

        // EXP bonus is counted up only when it is above zero.
        GetEXPBonusLabel.IsVisible = (mUserData.ExpBonus > 0);
        if (GetEXPBonusLabel.IsVisible)
        {
            StartCoroutine(ShowAddEffect(GetEXPBonusLabel, mUserData.ExpBonus));
        }

        GetLegionBonusTitle.IsVisible = (mUserData.LegionExpBonus > 0);
        if (GetLegionBonusLabel.IsVisible)
        {
            // Places the legion bonus value just right of its title, at the title's width plus 1
            // pixel.
            GetLegionBonusLabel.RelativePosition = new Vector2(GetLegionBonusTitle.Width + 1, 0);
            StartCoroutine(ShowAddEffect(GetLegionBonusLabel, mUserData.LegionExpBonus, true));
        }

        //等級EXP顯示
        StartCoroutine(ShowAddEffect(GetCoinLabel, mUserData.GMoney, true));
        // Coin and EXP gains always count up with a leading plus sign.
        StartCoroutine(ShowAddEffect(GetEXPLabel, mUserData.ExpGain, true));
        // Runs the EXP bar from the old level through each level gained.
        StartCoroutine(ShowAddRaito(EXPSlider, mUserData.OldLevel, mUserData.Exp));
        // Runs after ShowRobEffect has set visibility, so the layout covers only the rob items
        // that are shown.
        SetWidth();
    }

    /// <summary>
    /// 設定不影響排版其他的文字位置
    /// </summary>
    private void SetWidth()
    {
        // With no children, there is nothing to lay out and the panel size is left as it is.
        if (RobItemPanel.Controls.Count == 0)
        {
            return;
        }

        // The panel width uses the first child's width for every item, while positions use each
        // item's own width. For example, three visible children 80 wide give a width of 120 × 3 −
        // 40 = 320 and positions 0, 120 and 240.
        float offset = 40f;
        //控制項的第一個的WIDTH + 間格
        float orgin = RobItemPanel.Controls[0].Size.x + offset;
        int n = 0;
        int count = 0;
        for (int i = 0; i < RobItemPanel.Controls.Count; i++)
        {
            if (RobItemPanel.Controls[i].IsVisible)
            {
                count++;
            }
        }

        //設定父物件大小
        RobItemPanel.Size = new Vector2(orgin * count - offset, 100);

        for (int i = 0; i < RobItemPanel.Controls.Count; i++)
        {
            dfControl ctrl = RobItemPanel.Controls[i];
            if (ctrl.IsVisible)
            {
                // n counts only visible children, so hidden ones leave no gap.
                float moveX = (ctrl.Size.x + offset) * n;
                ctrl.RelativePosition = new Vector3(moveX, 0);
                n++;
            }

        }
    }

    /// <summary>
    /// 掠奪數字
    /// </summary>
    /// <param name="icon">圖片</param>
    /// <param name="label">文字添加</param>
    /// <param name="num">數字</param>
    private void ShowRobEffect(dfSprite icon, dfLabel label, int num)
    {
        // Zero or negative amounts hide both the icon and the label.
        if (num > 0)
        {
            mRobNum++;
            icon.Show();
            label.Show();
            StartCoroutine(ShowAddEffect(label, num, true));
        }
        else
        {
            icon.Hide();
            label.Hide();
        }
    }

    /// <summary>
    /// 增加自己的戰績表
    /// </summary>
    /// <param name="str"></param>
    /// <param name="i"></param>
    private void AddMyPerformance(string str, int i)
    {
        // Zero stats get no row; any other value, negative too, gets one.
        if (i == 0) return;
        // If the prefab failed to load, no row is added.
        if (mPerformanceItem)
        {
            dfControl obj = MyPerformancePanel.AddPrefab(mPerformanceItem);
            // The prefab must carry a ResultItem component for WriteLabel to work.
            ResultItem item = obj.gameObject.GetComponent<ResultItem>();
            item.WriteLabel(str, i.ToString());
        }
    }

    //NETWORK
    /// <summary>
    /// 小結算按鈕，來判斷要顯示哪個按鈕
    /// </summary>
    /// <param name="result"></param>
    /// <param name="messages"></param>
    private void TeamGameStatBtnShow(int result, params string[] messages)
    {
        // The decision uses the status code stored by AddGameTeamStat, not the event's result.
        // Code 2 plays the done button once, and any other code releases ShowUserBoxBtn's wait.
        if (mSessionStatusCode == 2)
        {
            if (!IsDoneRunComplete)
            {
                IsDoneRunComplete = true;
                TweenPos_DoneBtn.Play();
            }
        }
        else
        {
            mIsShowUserBoxBtn = true;
        }
    }

    /// <summary>
    /// 小結算顯示完成按鈕
    /// </summary>
    private void DoneBtnShow()
    {
        // Shares IsDoneRunComplete with TeamGameStatBtnShow, so the done tween plays at most once
        // per Open.
        if (!IsDoneRunComplete)
        {
            IsDoneRunComplete = true;
            TweenPos_DoneBtn.Play();
        }
    }

    /// <summary>
    /// 開啟大結算選單
    /// </summary>
    private void ShowTeamGameStatPanel()
    {
        // Called by name through Invoke one second after the background start tween.
        TweenPos_ScorePanelBox.Play();
        TweenSize_BackGroundFinal.Play();
        // The continue button slides in only when the status code is not 2.
        if (mSessionStatusCode != 2)
        {
            //小結算時不用 大結算時用
            TweenPos_ConinueBtn.Play();
        }

        //顯示褪場布幕
        BattleInfoInGame.FadeIn();

        //顯示最佳畫面
        if (mUserData.IsBestScore)
        {
            // Relies on mUserData from Start being non-null.
            BattleInfoInGame.PlayBestScore();
        }

    }

    /// <summary>
    /// 開啟個人戰績選單
    /// </summary>
    private void ShowUserScorePanel()
    {
        // The handler is added on every call, and ContinueBtn_Click can call this repeatedly; each
        // added handler runs again when the tween completes.
        TweenPos_UserScoreBox.TweenCompleted += TweenPos_UserScoreBox_TweenCompleted;
        TweenPos_UserScoreBox.Play();
        TweenFloat_ConinueBtn.Play();

        //小結算觸發(ESC)
        if (mResultType == ResultType.LeaveResult)
        {
            // On the team path the final background size is played earlier, by
            // ShowTeamGameStatPanel.
            TweenSize_BackGroundFinal.Play();
        }
    }

    /// <summary>
    /// 關閉殘影&所有控制UI
    /// </summary>
    private void CloseAllTankInputUI()
    {
    }

    /// <summary>
    /// loopingAudio
    /// </summary>
    /// <param name="clipPath">sound路勁</param>
    /// <returns>Audi</returns>
    private AudioSource PlayLoopAudio(string clipPath)
    {
        // Returns null when sound is off or the clip is not found; callers check for null before
        // using it.
        if (!Option.SoundEnable)
        {
            return null;
        }
        var clip = Resources.Load(clipPath) as AudioClip;
        if (clip == null)
        {
            return null;
        }
        // Reuses the AudioSource on this object if there is one, so repeated calls replace its
        // clip rather than stacking sources.
        var audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        audioSource.clip = clip;
        audioSource.loop = true;
        audioSource.Play();
        return audioSource;
    }

    private void GoToGargae()
    {
        // The scene load is requested first; the ad bookkeeping below runs in the same call.
        SceneMgr.LoadLevel("Transition");
        //叫用一次 廣告服 和 lobby2的蓋過來                 
        int runtimeIntAdCount = PlayerPrefs.GetInt("interstitial_ad_count", 0);
        // Current time in Unix seconds, used for a 24-hour ad window.
        int now = Ixvirex.Utility.GetUnixTime(System.DateTime.Now);
        // A missing timestamp defaults to now and is stored, starting the window at the first
        // visit.
        int runtimeIntAdTime = PlayerPrefs.GetInt("interstitial_ad_time", now);
        if (!PlayerPrefs.HasKey("interstitial_ad_time"))
        {
            PlayerPrefs.SetInt("interstitial_ad_time", now);
        }
        // Once more than 86400 seconds have passed since the stored time, the window restarts and
        // the count resets. For example, stored 1000 and now 87401 resets, because 87401 > 87400.
        if (now > (runtimeIntAdTime + 24 * 60 * 60))
        {
            PlayerPrefs.SetInt("interstitial_ad_time", now);
            //並把計數歸零
            runtimeIntAdCount = 0;
        }                       
        // An ad is tried only at player level 5 or above and fewer than 3 times per window. The
        // count is incremented and saved even when the ad object is not found.
        if (Client.Instance.SessionInfo.Level >= 5 && runtimeIntAdCount < 3)
        {
            runtimeIntAdCount = runtimeIntAdCount + 1;             
            // Looks up the ad object by its root-level name.
            GameObject ad = GameObject.Find("/TapjoyPlugin");
            if (ad != null)
            {
                ad.GetComponent<AdManager>().ShowAd(MainGame.AdFullHandle, true);
            }
            PlayerPrefs.SetInt("interstitial_ad_count", runtimeIntAdCount);
        }
    }

    private void TankNotifyHandler(AnnounceVO announce)
    {
        // Keeps the close callback returned by DfAnnounceUI.Open so CloseBtn_Click can ask it
        // before hiding the panel.
        MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel.Show();
        mCloseCallBack = DfAnnounceUI.Open(announce);
    }

    private void CloseUserInterActivePanel()
    {
        MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel.Hide();

    }

    private void TweenPos_BattleAgainBtn_TweenCompleted(dfTweenPlayableBase sender)
    {
        // The tutorial arrow is shown only below level 3.
        if (Client.Instance.SessionInfo.Level < 3)
        {
            BattleAgainTutorialArrow.IsVisible = true;
            TweenPos_BattleAgainTutorialArrow.Play();
        }

    }

    private void TweenPos_UpgradeBtn_TweenCompleted(dfTweenPlayableBase sender)
    {
        // The leave result is skipped, since the upgrade button path there does not use it.
        if (mResultType != ResultType.LeaveResult)
        {
            if (mUserData.LevelUpdata.Lv == 3)
            {
                UpgradeTutorialArrow.IsVisible = true;
                TweenPos_UpgradeTutorialArrow.Play();
            }
        }

    }

    /// <summary>
    /// 再BATTLE一次按鈕
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void BattleAgainBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Rejoins using the stored "GAME_MODE" preference, with 0 as the default.
        Client.Instance.AutoJoinGame(AccountPrefs.GetInt("GAME_MODE", 0));
        UIPushNumber.Log("B1");
    }

    /// <summary>
    /// 離開房間後,處理 註1s有問題
    /// </summary>
    /// <param name="result"></param>
    /// <param name="messages"></param>
    private void Instance_OnLeaveRoom(int result, params string[] messages)
    {
        // Only result 1 leaves for the transition scene; other results do nothing here.
        if (result == 1)
        {
            //返回成功
            GoToGargae();
        }
    }

    /// <summary>
    /// 升級&返回BUTTON
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void UpgradeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Scene change and ad check first, then this screen destroys itself, which runs OnDestroy.
        GoToGargae();
        Destroy(this.gameObject);
        
    }

    /// <summary>
    /// 完成前面再一次會戰績BUTTON
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void ContinueBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        ShowUserScorePanel();
        // Fades out the curtain that ShowTeamGameStatPanel faded in.
        BattleInfoInGame.FadeOut();
    }

    /// <summary>
    /// 完成BUTTON
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void DoneBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {

        // Either way, done goes through UpgradeBtn_Click.
        if (Lobby2.Instance == null)
        {
            UpgradeBtn_Click(control, mouseEvent);
        }
        else
        {
            UpgradeBtn_Click(control, mouseEvent);
        }
    }

    /// <summary>
    /// 關閉按鈕
    /// </summary>
    /// <param name="control"></param>
    /// <param name="mouseEvent"></param>
    private void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The cast to object compares the reference with null directly. The panel closes when no
        // callback is stored or the callback returns true; false keeps it open.
        if ( ((object)this.mCloseCallBack == null) || this.mCloseCallBack())
        {
            this.CloseUserInterActivePanel();
        }
    }

    #region 影片分享開啟用

    private void WatchBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RecordVideoMgr.PlayLastRecording();
    }

    private void ShareBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        RecordVideoMgr.ShareVideo();
    }

    #endregion

    /// <summary>
    /// 個人戰績回呼事件
    /// </summary>
    /// <param name="sender"></param>
    private void TweenPos_UserScoreBox_TweenCompleted(dfTweenPlayableBase sender)
    {
        //小結算觸發(ESC)
        if (mResultType == ResultType.LeaveResult)
        {
            // The leave result shows the done button at once. The team result waits for the
            // session status in ShowUserBoxBtn. RunEffectUI then needs mUserData to be non-null.
            DoneBtnShow();
        }
        else
        {
            StartCoroutine(ShowUserBoxBtn());
        }
        RunEffectUI();
    }

    /// <summary>
    /// 一開始打開的回呼事件
    /// </summary>
    /// <param name="sender"></param>
    private void TweenSize_BackGroundStart_TweenCompleted(dfTweenPlayableBase sender)
    {       
        // Detached so that a later play of this tween does not schedule the panel again.
        TweenSize_BackGroundStart.TweenCompleted -= TweenSize_BackGroundStart_TweenCompleted;
        // Invoke finds the method by its name string, so renaming ShowTeamGameStatPanel would stop
        // it being called without any compile error.
        Invoke("ShowTeamGameStatPanel", 1.0f);
    }

    /// <summary>
    /// 等級EXP進度條
    /// </summary>
    /// <param name="slider">進度條</param>
    /// <param name="level">目前等級</param>
    /// <param name="expPair">EXP目前含升等</param>
    /// <returns></returns>
    private IEnumerator ShowAddRaito(dfSlider slider, int level, int[,] expPair)
    {
        // Each row is one level: column 0 is the EXP reached and column 1 is that level's total.
        // The first row is the current level and each later row is a level gained.
        int pairCount = expPair.GetLength(0);
        mShowLevelUp = false;
        //依序跑每個等級的EXP長度(最後一個等級長度不完整)
        for (int i = 0; i < pairCount; i++)
        {
            int target = expPair[i, 0];
            int total = expPair[i, 1];
            if (i != 0)
            {
                level += 1;
                mShowLevelUp = true;
            }
            LevelLabel.Text = level.ToString();

            float ratio = 0f;
            // Percentage of the level filled, clamped to 0 to 100.
            float targetRatio = Mathf.Clamp01((float)target / total) * 100;
            // The step is targetRatio × pairCount / 30, so each row takes about 30 / pairCount
            // ticks. For example, two rows and a 50% target step by about 3.33 for about 15 ticks.
            float addRatio = targetRatio / (30f / pairCount);
            while (ratio < targetRatio)
            {
                // SKIP, or reaching level 30, jumps straight to the final value of the row.
                if (SKIP || level == 30)
                {
                    break;
                }
                slider.Value = ratio;
                ratio += addRatio;
                yield return new WaitForSeconds(0.01f);
            }
            slider.Value = targetRatio;
        }

        if (mShowLevelUp)
        {
            // The level-up screen opens once, after all rows, and only if at least one level was
            // gained.
            LevelUpUIMgr.Open(mUserData.LevelUpdata);
        }
    }

    /// <summary>
    /// 中間數字遞增過場
    /// </summary>
    /// <param name="label"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    private IEnumerator ShowAddEffect(dfLabel label, int i,bool showadd = false)
    {
        // Negative values skip the count-up and leave the text unchanged, but still pause the
        // sound.
        if (i >= 0)
        {
            float n = 0f;
            // Steps of ceil(i / 24) take about 24 ticks. For example, i = 100 steps by 5 through 0
            // to 95 (20 ticks), and then "100" is written.
            float add = Mathf.Ceil(i / 24f);
            while (n < i)
            {
                if (SKIP)
                {
                    break;
                }
                label.Text = showadd ? "+" : string.Empty;
                // "N0" prints whole numbers with the current culture's group separators.
                label.Text += n.ToString("N0");
                yield return new WaitForSeconds(0.01f);
                n += add;
                // Restarts the shared sound if another coroutine paused it when it finished.
                if (mAddSound != null && !mAddSound.isPlaying)
                {
                    mAddSound.Play();
                }

            }
            label.Text = showadd ? "+" : string.Empty;
            label.Text += i.ToString("N0");
        }
        if (mAddSound != null)
        {
            // Pauses when this count ends, even if other counts are still running; they restart it
            // on their next tick.
            mAddSound.Pause();
        }
    }

    /// <summary>
    /// 會員按鈕(DONE/再戰一次)溫馨動態
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowUserBoxBtn()
    {
        // Polls every 0.2 seconds until TeamGameStatBtnShow sees a status code other than 2; until
        // then the upgrade and battle-again buttons stay hidden.
        while (!mIsShowUserBoxBtn)
        {
            yield return new WaitForSeconds(0.2f);
        }

        TweenPos_UpgradeBtn.Play();
        TweenPos_BattleAgainBtn.Play();
    }
}
