/*
 * Runs the end-of-battle result screen as a singleton. The static OpenGameTeamStatUI and
 * OpenGameStatUI set the shared mResultType, then Open hides other battle UI, shows this screen
 * once, starts the matching animation and stores a copy of the client's stats. Buttons then appear
 * through a chain of tween-completed callbacks and client session events. The score tween shows
 * the Continue button, Continue plays the performance panel tween, and the ShowUserBoxBtn
 * coroutine waits for a session status before showing Quit and Again. Awake subscribes the event
 * handlers and OnDestroy removes them and clears the client's game stat.
 */
#define SUPPORT_GAME_ANALYTICS

using DaikonForge.Tween.Components;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ixvirex;
using UnityEngine.UI;
using JsonFx.Json;

/// <summary>
/// 離開/過關 結算畫面
/// </summary>
[NullCheckable]
public class U_ResultComplete : UGUISingleton<U_ResultComplete>, IPopBackClickHandler {

    /// <summary>
    /// Chooses which flow Open runs; the Open switch handles TeamResult, MeleeResult, LeaveResult
    /// and TeamBloodResult, and any other value only shows the screen and stores the stats.
    /// </summary>
    public enum ResultType
    {
        None,
        TeamResult,
        LeaveResult,
        MeleeResult,
        TeamBloodResult,
        LootGame,
    }

    [AutoReference]
    public Button DoneBtn;
    [AutoReference]
    public Button ContinueBtn;
    [AutoReference]
    public Button QuitBattleBtn;
    [AutoReference]
    public Button BattleAgainBtn;
    [AutoReference]
    public Image ResultMsgImage;
    public RectTransform BattleInfoPanel;
    public RectTransform BattleInfoContent;
    public UGUIContainer LevelUpPanel;
    [AutoReference]
    public Image AgainTutorialArrow;
    [AutoReference]
    public Image QuitTutorialArrow;
    public bool SKIP = false;

    public U_MyPerformancePanel MyPerformancePanel;
    public Text ColonText;
    public Text MScoreText;
    public Text EScoreText;
    public TweenVector2Property TweenPos_DoneBtn;
    public TweenVector2Property TweenPos_ConinueBtn;
    public TweenVector2Property TweenPos_QuitBtn;
    public TweenVector2Property TweenPos_BattleAgainBtn;
    public TweenVector2Property TweenGroup_MyPerformance;
    public TweenComponentGroup TweenGroup_ScoreShow;
    public TweenVector2Property TweenSize_BackGround;
    public TweenVector2Property TweenPos_AgainTutorialArrow;
    public TweenVector2Property TweenPos_QuitTutorialArrow;
    public Button ShareBtn;
    public Button WatchBtn;

    public U_BattleKOShow BattleKOShowControl;

    /// <summary>
    /// Indexed by rank minus one, so rank 1 maps to index 0 and rank 6 to index 5.
    /// </summary>
    private string[] RANKICON = new string[] { "resault_1st", "resault_2nd", "resault_3rd", "resault_4th", "resault_5th", "resault_6th" };
    private const string RESULT_SCOREBOX_PATH = "Prefab/ResultComplete/Result_Complete";
    private const string RESULT_ITEM_PATH = "Prefab/ResultComplete/ResultItem";

    /// <summary>
    /// Set by Open and reset only in Awake, so a second Open on the same instance is rejected.
    /// </summary>
    private bool ShowComplete = false;
    /// <summary>
    /// Makes the Done button tween play at most once per Open, whichever of TeamGameStatBtnShow or
    /// DoneBtnShow reaches it first.
    /// </summary>
    private bool IsDoneRunComplete = false;

    [SerializeField]
    private ResultType mDebugResultType;
    /// <summary>
    /// Static so the static entry points can set it before Open reads it through the singleton.
    /// </summary>
    private static ResultType mResultType;
    /// <summary>
    /// Set by TeamGameStatBtnShow when the stored status code is not 2; the ShowUserBoxBtn
    /// coroutine waits for it.
    /// </summary>
    private bool mIsShowUserBoxBtn = false;
    private int mSessionStatusCode;
    private string mAccount;
    private UserGameStat mUserGameData;
    /// <summary>
    /// Returned by DfAnnounceUI.Open; CloseBtn_Click hides the interactive panel only when this is
    /// null or returns true.
    /// </summary>
    private Func<bool> mCloseCallBack;
    /// <summary>
    /// Stays -1 when no entry in the battle list matches the player's nickname.
    /// </summary>
    int mMyRankNum = -1;

    /// <summary>
    /// True only in the BattleUI scene, where ShowUserBoxBtn stops waiting for a session status
    /// after one frame.
    /// </summary>
    bool mRunInDebug
    {
        get
        {
            return Application.loadedLevelName == "BattleUI";
        }
    }

    /// <summary>
    /// Maps Destroy, Melee and BloodyBattle to their result types; any other mode keeps the
    /// previous mResultType. The tank-notify handler is added after Open returns.
    /// </summary>
    [ContextMenu("顯示大結算")]
    public static void OpenGameTeamStatUI()
    {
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
            default:
                break;
        }
        GoogleTracker.LogScreen("遊戲大結算");
        Open();
        Client.Instance.OnTankNotify += UGUISingleton<U_ResultComplete>.Instance.TankNotifyHandler;
    }

    /// <summary>
    /// Always uses the LeaveResult flow, the personal performance panel without team scores.
    /// </summary>
    [ContextMenu("顯示小結算")]
    public static void OpenGameStatUI()
    {
        mResultType = ResultType.LeaveResult;
        GoogleTracker.LogScreen("遊戲小結算");
        Open();
    }

    /// <summary>
    /// Hides other battle UI before checking the instance, so those steps run even when this screen
    /// does not exist.
    /// </summary>
    private static void Open()
    {
        if (Network.isClient)
            Network.Disconnect();

        if (U_GamePauseUI.Instance != null)
            U_GamePauseUI.Instance.Hide();

        UGUISingleton<U_BattleInfoInGame>.Instance.ClosePanel();

        if (UGUISingleton<U_ResultComplete>.Instance == null)
            return;

        // A second call logs an error and returns without showing the screen again.
        if (UGUISingleton<U_ResultComplete>.Instance.ShowComplete)
        {
            Debug.LogError("顯示過兩次結算 正常是不應該這樣 如果看到這段 就要問SERVER了");
            return;
        }

        UGUISingleton<U_ResultComplete>.Instance.Show();
        UGUISingleton<U_ResultComplete>.Instance.ShowComplete = true;
        UGUISingleton<U_ResultComplete>.Instance.IsDoneRunComplete = false;

        switch (mResultType)
        {
            case U_ResultComplete.ResultType.TeamResult:
            case U_ResultComplete.ResultType.MeleeResult:
                UGUISingleton<U_ResultComplete>.Instance.ShowTeamGameStat();
                break;
            case U_ResultComplete.ResultType.LeaveResult:
                UGUISingleton<U_ResultComplete>.Instance.ShowGameStat();
                break;
            case U_ResultComplete.ResultType.TeamBloodResult:
                // When either team's HP has reached zero, the KO animation plays first and
                // ShowTeamGameStat runs from its OnComplete event; otherwise the scores show at
                // once.
                if (U_GameInfoUI.Instance != null && (U_GameInfoUI.Instance.TeamUI.EnemyTeamHP <= 0 || U_GameInfoUI.Instance.TeamUI.MyTeamHP <= 0))
                {
                    UGUISingleton<U_ResultComplete>.Instance.BattleKOShowControl.OnComplete += UGUISingleton<U_ResultComplete>.Instance.ShowTeamGameStat;
                    UGUISingleton<U_ResultComplete>.Instance.BattleKOShowControl.PlayKOAnimation();

                }
                else
                {
                    UGUISingleton<U_ResultComplete>.Instance.ShowTeamGameStat();
                }
                break;
            default:
                break;
        }

        // Runs after the animations start; the tween-completed handlers later read
        // mSessionStatusCode and mUserGameData from this copy.
        UGUISingleton<U_ResultComplete>.Instance.AddGameTeamStat();
    }

    /// <summary> 團隊戰表現 - 出現戰鬥結果 </summary> 
    public void ShowTeamGameStat()
    {
        // Tank controls are hidden before the score tween, whose completion shows the Continue
        // button.
        CloseAllTankInputUI();
        TeamScoreUI();

        TweenGroup_ScoreShow.Play();
    }

    /// <summary> 個人表現 </summary> 
    public void ShowGameStat()
    {
        // The background resize tween runs first; when it completes, the performance panel tween
        // starts 0.3 seconds later.
        TweenGroup_MyPerformance.StartDelay = 0.3f;
        TweenSize_BackGround.TweenCompleted += (e) =>
        {
            ShowUserScorePanel();
        };
        TweenSize_BackGround.Play();
    }

    /// <summary>
    /// Copies the account, the player's game stat and the session status code from the client. The
    /// session code decides between the Done button and the Quit/Again buttons.
    /// </summary>
    public void AddGameTeamStat()
    {
        mAccount = Client.Instance.SessionInfo.Account;
        mUserGameData = Client.Instance.MyGameStat;
        mSessionStatusCode = Client.Instance.SessionStatusCode;
    }

    /// <summary>
    /// Scores start at "0" until TeamScoreUI fills them. Watch and Share get click listeners only
    /// if they are active here, and Share is active only when recording buttons are visible and the
    /// video is not yet shared.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        MScoreText.text = "0";
        EScoreText.text = "0";

        ShowComplete = false;
        Client.Instance.OnSessionStatus += TeamGameStatBtnShow;
        Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
        TweenGroup_ScoreShow.TweenCompleted += TweenGroup_ScoreShow_TweenCompleted;
        DoneBtn.onClick.AddListener(DoneBtn_Click);
        ContinueBtn.onClick.AddListener(ContinueBtn_Click);
        QuitBattleBtn.onClick.AddListener(QuitBattleBtn_Click);
        BattleAgainBtn.onClick.AddListener(BattleAgainBtn_Click);

        RecordVideoMgr.ShareNotify += OnShareNotify;

        bool showButton = RecordVideoMgr.IsButtonVisible;
        WatchBtn.SetActive(showButton);
        ShareBtn.SetActive(showButton && !RecordVideoMgr.IsShare);

        if (WatchBtn.IsActive())
        {
            WatchBtn.onClick.AddListener(WatchBtn_Click);
        }
        if (ShareBtn.IsActive())
        {
            ShareBtn.onClick.AddListener(ShareBtn_Click);
        }

        // The Quit button tween ends in the quit tutorial arrow check, and the Again button tween
        // ends in the level-based arrow check.
        TweenPos_QuitBtn.TweenCompleted += this.TweenPos_UpgradeBtn_TweenCompleted;
        TweenPos_BattleAgainBtn.TweenCompleted += this.TweenPos_BattleAgainBtn_TweenCompleted;
    }

    void Start()
    {
        // Hides the Again button in friend-room matches.
        BattleAgainBtn.SetActive(!ClientObserver.IsFriendRoomMatch);
        mAccount = Client.Instance.SessionInfo.Account;
    }

    #region IPopBackClickHandler Members

    /// <summary>
    /// Back closes the result screen by destroying it and returns false.
    /// </summary>
    public bool OnBackClick()
    {
        Destroy(gameObject);
        return false;
    }

    #endregion

    /// <summary>
    /// Removes the client and recorder handlers, clears the client's game stat and removes this
    /// screen from PopManager2.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnTankNotify -= TankNotifyHandler;
        Client.Instance.OnSessionStatus -= TeamGameStatBtnShow;
        Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
        Client.Instance.OnUserGameStat -= OpenGameStatUI;
        Client.Instance.OnGameStat -= OpenGameTeamStatUI;
        RecordVideoMgr.ShareNotify -= OnShareNotify;

        Client.Instance.ClearGameStat();

        PopManager2.Remove(this);
    }

    /// <summary>
    /// Hides Share once the recorder reports that the video was shared.
    /// </summary>
    private void OnShareNotify()
    {
        ShareBtn.SetActive(false);
    }

    /// <summary> 團隊戰形式為ICON 僅有Melee </summary>
    private void MeleeScoreUI()
    {
        UGUISpriteTool.ChangerSprite(ResultMsgImage, RANKICON[mMyRankNum - 1]);
        ResultMsgImage.SetNativeSize();
    }

    /// <summary>
    /// Each TeamScore key equal to the player's team sets my score; any other key sets the enemy
    /// score. In BloodyBattle the scores come from the team HP in U_GameInfoUI instead. Example: 5
    /// against 3 picks the victory image, 3 against 3 the draw image.
    /// </summary>
    private void TeamScoreUI()
    {
        if (Client.Instance != null && Client.Instance.TeamGameStat != null)
        {
            int MyScore = 0;
            int EnemyScore = 0;

            foreach (var item in Client.Instance.TeamGameStat.TeamScore)
            {
                if (item.Key == MainGame.TeamID)
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null)
                        MyScore = U_GameInfoUI.Instance.TeamUI.MyTeamHP;
                    else
                        MyScore = item.Value;

                    MScoreText.text = MyScore.ToString();
                }
                else
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && U_GameInfoUI.Instance != null)
                        EnemyScore = U_GameInfoUI.Instance.TeamUI.EnemyTeamHP;
                    else
                        EnemyScore = item.Value;

                    EScoreText.text = EnemyScore.ToString();
                }
            }

            int i;
            switch (mResultType)
            {
                case ResultType.TeamResult:
                case ResultType.TeamBloodResult:
                    ColonText.enabled = MScoreText.enabled = EScoreText.enabled = true;
                    // A draw also counts as a win for the beginner tutorial.
                    BeginnerTutorial.Win = MyScore >= EnemyScore;
                    if (MyScore > EnemyScore)
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_victory");
                    }
                    else if (MyScore < EnemyScore)
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_defeat");
                    }
                    else
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, "resault_draw");
                    }
                    ResultMsgImage.SetNativeSize();
                    break;
                case ResultType.MeleeResult:
                    ColonText.enabled = MScoreText.enabled = EScoreText.enabled = false;

                    // Finds the player's rank by matching nicknames; rank 2 gives RANKICON[1]. A
                    // rank outside 1 to RANKICON.Length leaves the image unchanged, and only rank
                    // 1 counts as a win.
                    for (i = 0; i < U_BattleInfoBase.TotalList.Count; i++)
                    {
                        if (MainGame.RefTank != null && U_BattleInfoBase.TotalList[i].Nickname == MainGame.RefTank.PlayerName)
                        {
                            mMyRankNum = U_BattleInfoBase.TotalList[i].Rank;
                            break;
                        }
                    }
                    if (mMyRankNum >= 1 && mMyRankNum <= RANKICON.Length)
                    {
                        UGUISpriteTool.ChangerSprite(ResultMsgImage, RANKICON[mMyRankNum - 1]);
                        ResultMsgImage.SetNativeSize();
                    }
                    BeginnerTutorial.Win = mMyRankNum == 1;
                    break;
            }
        }
    }

    /// <summary>
    /// Handles session status using the stored mSessionStatusCode, not the result argument. Code 2
    /// plays the Done button once; any other code lets ShowUserBoxBtn show Quit and Again.
    /// </summary>
    private void TeamGameStatBtnShow(int result, params string[] messages)
    {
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

    void DoneBtnShow()
    {
        if (!IsDoneRunComplete)
        {
            IsDoneRunComplete = true;
            TweenPos_DoneBtn.Play();
        }
    }

    /// <summary>
    /// Adds the completion handler again on each call, so it runs once more per earlier call.
    /// </summary>
    private void ShowUserScorePanel()
    {
        TweenGroup_MyPerformance.TweenCompleted += this.TweenPos_MyPerformance_TweenCompleted;
        TweenGroup_MyPerformance.Play();
    }

    /// <summary>
    /// Deactivates every child of the tank input UI except those whose name contains "OhterPanel".
    /// </summary>
    private void CloseAllTankInputUI()
    {
        if (U_TankInput.Instance != null)
        {
            for (int i = 0; i < U_TankInput.Instance.transform.childCount; i++)
            {
                if (U_TankInput.Instance.transform.GetChild(i).name.Contains("OhterPanel"))
                    continue;

                U_TankInput.Instance.transform.GetChild(i).SetActive(false);
            }
        }
    }

    /// <summary>
    /// Loads the Transition scene, then limits interstitial ads to 3 per 24-hour window for players
    /// at level 5 or above. Example: a window starts at time T; at T + 90000 seconds, which is over
    /// 86400, the window restarts and the count returns to 0. The count is stored even when the
    /// Tapjoy object is not found.
    /// </summary>
    void GoToGargae()
    {
        SceneMgr.LoadLevel("Transition");

        int Count = PlayerPrefs.GetInt("interstitial_ad_count", 0);
        int currentNameIndex = Ixvirex.Utility.GetUnixTime(DateTime.Now);
        int gameObjectCreatedTime = PlayerPrefs.GetInt("interstitial_ad_time", currentNameIndex);
        if (!PlayerPrefs.HasKey("interstitial_ad_time"))
            PlayerPrefs.SetInt("interstitial_ad_time", currentNameIndex);

        if (currentNameIndex > gameObjectCreatedTime + 1 * 24 * 60 * 60)
        {
            PlayerPrefs.SetInt("interstitial_ad_time", currentNameIndex);
            Count = 0;
        }

        if (Client.Instance.SessionInfo.Level >= 5 && Count < 3)
        {
            Count += 1;

            var TapjoyPlugin = GameObject.Find("/TapjoyPlugin");
            if (TapjoyPlugin != null)
            {
                TapjoyPlugin.GetComponent<AdManager>().ShowAd(MainGame.AdFullHandle, true);
            }
            PlayerPrefs.SetInt("interstitial_ad_count", Count);
        }
    }

    /// <summary>
    /// Shows the interactive panel with the announcement and keeps its close callback for
    /// CloseBtn_Click.
    /// </summary>
    void TankNotifyHandler(AnnounceVO announce)
    {
        MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel.Show();
        mCloseCallBack = DfAnnounceUI.Open(announce);
    }

    void CloseUserInterActivePanel()
    {
        MonoSingleton<TankUIMgr>.Instance.UserInterActive.ThisPanel.Hide();
    }

    /// <summary>
    /// Points at the Again button only for players below level 3.
    /// </summary>
    private void TweenPos_BattleAgainBtn_TweenCompleted(TweenPlayableComponent sender)
    {
        if (Client.Instance.SessionInfo.Level < 3)
        {
            AgainTutorialArrow.enabled = true;
            TweenPos_AgainTutorialArrow.Play();
        }
    }

    /// <summary>
    /// Points at the Quit button when the stored level-up data shows level 3, except in the
    /// LeaveResult flow.
    /// </summary>
    private void TweenPos_UpgradeBtn_TweenCompleted(TweenPlayableComponent sender)
    {
        if (mResultType != ResultType.LeaveResult && mUserGameData.LevelUpdata.Lv == 3)
        {
            QuitTutorialArrow.enabled = true;
            TweenPos_QuitTutorialArrow.Play();
        }
    }

    private void BattleAgainBtn_Click()
    {
        // Rejoins using the game mode stored in AccountPrefs, or 0 if none is stored.
        Client.Instance.AutoJoinGame(AccountPrefs.GetInt("GAME_MODE", 0));
        UIPushNumber.Log("B1");
    }

    /// <summary>
    /// Only result 1 from the leave-room event goes on to the Transition scene.
    /// </summary>
    private void Instance_OnLeaveRoom(int result, params string[] messages)
    {
        if (result == 1)
        {
            GoToGargae();
        }
    }

    /// <summary>
    /// Goes to the Transition scene, which may show an ad, and destroys this screen.
    /// </summary>
    private void QuitBattleBtn_Click()
    {
        GoToGargae();

        Destroy(gameObject);
    }

    /// <summary>
    /// Swaps the Continue button for the performance panel and fades the battle info out.
    /// </summary>
    private void ContinueBtn_Click()
    {
        ContinueBtn.SetActive(false);
        ShowUserScorePanel();
        U_BattleInfoInGame.FadeOut();
    }

    private void DoneBtn_Click()
    {
        QuitBattleBtn_Click();
    }

    private void CloseBtn_Click()
    {
        if (mCloseCallBack == null || mCloseCallBack())
        {
            CloseUserInterActivePanel();
        }
    }

    void WatchBtn_Click()
    {
        RecordVideoMgr.PlayLastRecording();
    }

    void ShareBtn_Click()
    {
        RecordVideoMgr.ShareVideo();
    }

    /// <summary>
    /// LeaveResult shows the Done button; other flows wait in ShowUserBoxBtn for the Quit and Again
    /// buttons. The panel is refreshed from the client's current stat.
    /// </summary>
    private void TweenPos_MyPerformance_TweenCompleted(TweenPlayableComponent sender)
    {
        if (mResultType == ResultType.LeaveResult)
        {
            DoneBtnShow();
        }
        else
        {
            StartCoroutine(ShowUserBoxBtn());
        }
        MyPerformancePanel.RefreshUIData(Client.Instance.MyGameStat);
    }

    /// <summary>
    /// Detaches itself so this runs once. Continue appears unless the status code is 2, and the
    /// best-score effect plays only when the client reports a best score.
    /// </summary>
    private void TweenGroup_ScoreShow_TweenCompleted(TweenPlayableComponent sender)
    {
        TweenGroup_ScoreShow.TweenCompleted -= TweenGroup_ScoreShow_TweenCompleted;

        if (mSessionStatusCode != 2 && TweenPos_ConinueBtn!=null)
        {
            TweenPos_ConinueBtn.Play();
        }
        U_BattleInfoInGame.FadeIn();

        if (Client.Instance != null && Client.Instance.MyGameStat != null && Client.Instance.MyGameStat.IsBestScore)
        {
            U_BattleInfoInGame.PlayBestScore();
        }
    }

    /// <summary>
    /// Checks the flag once per frame and then shows Quit; Again also appears when the team stat
    /// allows it.
    /// </summary>
    IEnumerator ShowUserBoxBtn()
    {
        while (!mIsShowUserBoxBtn)
        {
            yield return null;

            if (mRunInDebug)
            {
                mIsShowUserBoxBtn = true;
            }
        }

        TweenPos_QuitBtn.Play();

        if (Client.Instance.TeamGameStat.ShowBattleAgain)
        {
            TweenPos_BattleAgainBtn.Play();
        }
    }
}
