/*
 * Runs the end-of-battle result screen. Open fills in the mode title and team scores, then picks
 * victory, defeat, draw or a placement badge and slides in the continue or done button. Continue
 * opens tab 1, Done and Quit load the Transition scene and destroy this screen, and Battle Again
 * asks the client to rejoin the stored mode. ShowTabButton reveals the tabs and exit buttons,
 * while OnTabCallback slides tab contents in and out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;

public class U_NewResultComplete : UGUISingleton<U_NewResultComplete>
{
    #region【巨集】

    [SerializeField]
    private GameObject m_Victory;

    [SerializeField]
    private GameObject m_Defeat;

    [SerializeField]
    private GameObject m_Draw;

    [SerializeField]
    private GameObject m_Score;

    [SerializeField]
    private List<GameObject> m_No;

    [SerializeField]
    private Text m_GameModeTitle;

    [SerializeField]
    private Tab m_Tab;

    [SerializeField]
    private TabButton m_DetailBtn;

    [SerializeField]
    private TabButton m_RankBtn;

    [SerializeField]
    private TabButton m_StatsBtn;

    [SerializeField]
    private CanvasGroup m_TabPanel;

    [SerializeField]
    private U_Result_DetailPanel m_DetailPanel;

    [SerializeField]
    private U_Result_RankPanel m_RankPanel;

    [SerializeField]
    private U_Result_StatsPanel m_StatsPanel;

    [SerializeField]
    private Text m_EnemyTeamScore;

    [SerializeField]
    private Text m_MyTeamScore;

    /// <summary>
    /// Anchored positions for panel slides: centered, or 2000 units off to either side.
    /// </summary>
    private Vector2 PanelTweenCenter = Vector2.zero;
    private Vector2 PanelTweenLeft = new Vector2(-2000, 0);
    private Vector2 PanelTweenRight = new Vector2(2000, 0);

    /// <summary>
    /// Set by LootGameTutorial when the tutorial manager raises OnNextStep after Open subscribed
    /// it; QuitBattleBtn_Click then calls TutorialFinal.
    /// </summary>
    private bool mLootGameTutorialFinal;

    /// <summary>
    /// True when Open was asked only for stats. Open then skips scores and badges, and
    /// ShowTabButton shows only the done button.
    /// </summary>
    private bool mIsOnlyStatusPage;

    [SerializeField]
    private Button m_DoneBtn;

    [SerializeField]
    private Button m_ContinueBtn;

    [SerializeField]
    private Button m_QuitBattleBtn;

    [SerializeField]
    private Button m_BattleAgainBtn;

    [SerializeField]
    private TweenVector2Property m_TweenPos_DoneBtn;

    [SerializeField]
    private TweenVector2Property m_TweenPos_ConinueBtn;

    [SerializeField]
    private TweenVector2Property m_TweenPos_QuitBtn;

    [SerializeField]
    private TweenVector2Property m_TweenPos_BattleAgainBtn;

    [SerializeField]
    private Button m_BattleScoreInfoBtn;

    [SerializeField]
    private BattleScoreInfoPanel m_BattleScoreInfoPanel;

    /// <summary>
    /// Content of the tab currently shown; it stays null until the first tab callback.
    /// </summary>
    private RectTransform mSelectPanel;

    protected override void Awake()
    {
        base.Awake();

        m_DoneBtn.onClick.AddListener(DoneBtn_Click);
        m_ContinueBtn.onClick.AddListener(ContinueBtn_Click);
        m_QuitBattleBtn.onClick.AddListener(QuitBattleBtn_Click);
        m_BattleAgainBtn.onClick.AddListener(BattleAgainBtn_Click);
        m_BattleScoreInfoBtn.onClick.AddListener(OnBattleScoreInfoClick);
        m_Tab.OnTabCallback += OnTabCallback;
    }

    void OnTabCallback(TabButton tabBtn)
    {
        var targetTween = tabBtn.content.GetComponent<TweenVector2Property>();
        // New content enters from the right when the previous panel was the rank panel; otherwise,
        // including the first call, it enters from the left.
        targetTween.StartValue = mSelectPanel == m_RankPanel.RectTrans ? PanelTweenRight : PanelTweenLeft;
        targetTween.EndValue = PanelTweenCenter;
        targetTween.Duration = 0.25f;
        targetTween.Play();

        if (mSelectPanel !=  null)
        {
            var selectPanelTween = mSelectPanel.GetComponent<TweenVector2Property>();
            mSelectPanel.GetComponent<UGUIContainer>().Show();
            selectPanelTween.StartValue = PanelTweenCenter;
            // The implicit bool of m_RankPanel is true while it exists, so an outgoing rank panel
            // then leaves to the left and any other panel leaves to the right, the opposite side
            // from the incoming one.
            selectPanelTween.EndValue = (mSelectPanel == m_RankPanel.RectTrans) == (bool)m_RankPanel ? PanelTweenLeft : PanelTweenRight;
            selectPanelTween.Duration = 0.25f;
            selectPanelTween.Play();
        }

        mSelectPanel = tabBtn.content;
    }

    #endregion

    #region【方法】

    /// <summary>
    /// IsVisible is read from Instance without a null check, so an instance must exist.
    /// </summary>
    public static bool isOpen
    {
        get { return UGUISingleton<U_NewResultComplete>.Instance.IsVisible; }
    }

    private void QuitBattleBtn_Click()
    {
        SoundMgr.ClickSound();
        if (mLootGameTutorialFinal)
        {
            U_BattleTutorialManager.TutorialFinal();
        }
        GoToGargae();
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// 繼續
    /// </summary>
    private void ContinueBtn_Click()
    {
        SoundMgr.ClickSound();
        // Hides the continue button and fades the in-game battle info, then opens tab 1 and
        // refreshes the stats panel through OpenTabContent.
        uGUITools.SetActive(m_ContinueBtn, false);
        U_BattleInfoInGame.FadeOut();

        UGUISingleton<U_NewResultComplete>.Instance.OpenTabContent(1);
    }

    private void GoToGargae()
    {
        SceneMgr.LoadLevel("Transition");
    }

    /// <summary>
    /// 完成
    /// </summary>
    private void DoneBtn_Click()
    {
        // Takes the same exit path as Quit, including finishing a flagged tutorial.
        SoundMgr.ClickSound();
        QuitBattleBtn_Click();
    }

    private void LootGameTutorial()
    {
        mLootGameTutorialFinal = true;
    }

    private void BattleAgainBtn_Click()
    {
        SoundMgr.ClickSound();
        // A missing GAME_MODE counts as 0; mode 2 or any other unlisted value logs no event but
        // still rejoins with that mode.
        switch (AccountPrefs.GetInt("GAME_MODE", 0))
        {
            case 0:
                GoogleTracker.PlayModeEvent("再玩一局=>殲滅模式", string.Empty);
                break;
            case 1:
                GoogleTracker.PlayModeEvent("再玩一局=>亂鬥模式", string.Empty);
                break;
            case 3:
                GoogleTracker.PlayModeEvent("再玩一局=>血戰模式", string.Empty);
                break;
        }
        Client.Instance.AutoJoinGame(AccountPrefs.GetInt("GAME_MODE", 0));
    }

    /// <summary>
    /// 開啟對戰結果
    /// </summary>
    public void Open(U_ResultComplete.ResultType mResultType, bool isUserGameStat = false)
    {
        m_GameModeTitle.text = ModeManager.GetModeTitle();

        mIsOnlyStatusPage = isUserGameStat;

        Show();

        // The tab panel starts transparent and ignores clicks until ShowTabButton makes it
        // visible.
        ShowTabPanel(false);

        if (BattleTutorialPanel.isOpen)
        {
            BattleTutorialPanel.Instance.ShowUI(false, false);
        }

        // Stats-only view: opens tab 1, refreshes the stats and returns before any score, badge or
        // button setup.
        if (mIsOnlyStatusPage)
        {
            m_Tab.Open(1, false);
            m_StatsPanel.RefreshUI();
            return;
        }

        // Without a client or team stats the rest of Open is skipped, so no badge or button tween
        // is touched.
        if (Client.Instance != null && Client.Instance.TeamGameStat != null)
        {
            if (MainGame.InGameMode == GameMode.Melee)
            {
                UGUISingleton<U_BattleInfoBase>.Instance.UpdateNow(false);
            }
            else
            {
                UGUISingleton<U_BattleInfoBase>.Instance.UpdateNow(false);
            }

            m_RankPanel.SortData(U_Result_RankPanel.SortType.Rank);
            m_DetailPanel.SortData(U_Result_DetailPanel.SortType.TeamName);
            int MyTeamScore = 0;
            int EnemyTeamScore = 0;
            // The entry matching MainGame.TeamID sets the own score, and every other entry
            // overwrites the enemy score, so the last non-own team wins. Bloody battle and loot
            // game use the team HP from the game info UI when it exists, instead of the reported
            // score.
            foreach (var p in Client.Instance.TeamGameStat.TeamScore)
            {
                if (p.Key == MainGame.TeamID)
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && UGUISingleton<U_GameInfoUI>.Instance != null)
                    {
                        MyTeamScore = UGUISingleton<U_GameInfoUI>.Instance.TeamUI.MyTeamHP;
                    }
                    else if (MainGame.InGameMode == GameMode.LootGame && UGUISingleton<U_GameInfoUI>.Instance != null)
                    {
                        MyTeamScore = UGUISingleton<U_GameInfoUI>.Instance.TeamUI.MyTeamHP;
                    }
                    else
                    {
                        MyTeamScore = p.Value;
                    }
                    m_MyTeamScore.text = MyTeamScore.ToString();
                }
                else
                {
                    if (MainGame.InGameMode == GameMode.BloodyBattle && UGUISingleton<U_GameInfoUI>.Instance != null)
                    {
                        EnemyTeamScore = UGUISingleton<U_GameInfoUI>.Instance.TeamUI.EnemyTeamHP;
                    }
                    else if (MainGame.InGameMode == GameMode.LootGame && UGUISingleton<U_GameInfoUI>.Instance != null)
                    {
                        EnemyTeamScore = UGUISingleton<U_GameInfoUI>.Instance.TeamUI.EnemyTeamHP;
                    }
                    else
                    {
                        EnemyTeamScore = p.Value;
                    }
                    m_EnemyTeamScore.text = EnemyTeamScore.ToString();
                }
            }

            switch (mResultType)
            {
                case U_ResultComplete.ResultType.TeamResult:
                case U_ResultComplete.ResultType.TeamBloodResult:
                case U_ResultComplete.ResultType.LootGame:
                    // isDefeat holds the win test. Loot game wins when the enemy value is 0 or
                    // lower, and the other team modes win on a strictly higher own score. So 5 to
                    // 5 is a draw, while loot game with enemy HP 3 is a defeat whatever the own
                    // score is, meaning loot game never draws.
                    var isDefeat = mResultType == U_ResultComplete.ResultType.LootGame ? EnemyTeamScore <= 0 : (MyTeamScore > EnemyTeamScore ? true : false);
                    if (isDefeat)
                    {
                        //結果是贏
                        m_Victory.SetActive(true);
                    }
                    else
                    {
                        if (MyTeamScore < EnemyTeamScore || (mResultType == U_ResultComplete.ResultType.LootGame && EnemyTeamScore > 0))
                        {
                            m_Defeat.SetActive(true);
                        }
                        else
                        {
                            m_Draw.SetActive(true);
                        }
                    }
                    m_Score.SetActive(true);
                    break;
                case U_ResultComplete.ResultType.MeleeResult:
                    // Melee shows m_No[i] for the player's position in TotalList, matched by
                    // nickname against RefTank's player name. If nothing matches, no badge is
                    // shown; m_No must reach the matched index.
                    for (var i = 0; i < U_BattleInfoBase.TotalList.Count; i++)
                    {
                        if (MainGame.RefTank != null && U_BattleInfoBase.TotalList[i].Nickname == MainGame.RefTank.PlayerName)
                        {
                            m_No[i].SetActive(true);
                            break;
                        }
                    }
                    break;
            }

            // The tutorial hook is added only while the per-account save key is still 0 or unset.
            if (PlayerPrefs.GetInt("SaveTutorialLootGameBattle" + Client.Instance.SessionInfo.Account, 0) == 0)
            {
                U_BattleTutorialManager.OnNextStep += LootGameTutorial;
            }

            // Session status 2 slides in the done button; any other status slides in the continue
            // button.
            if (Client.Instance.SessionStatusCode == 2)
            {
                m_TweenPos_DoneBtn.Play();
            }
            else
            {
                m_TweenPos_ConinueBtn.Play();
            }
        }
    }

    public void OpenTabContent(int page)
    {
        m_Tab.Open(page, false);
        m_StatsPanel.RefreshUI();
    }

    public void ShowTabButton()
    {
        // A stats-only view gets just the done button. Otherwise the tab panel becomes usable and
        // the quit button slides in, with battle again added only when the team stats allow it, so
        // TeamGameStat must exist in that case.
        if (mIsOnlyStatusPage)
        {
            m_TweenPos_DoneBtn.Play();
        }
        else
        {
            ShowTabPanel(true);
            m_TweenPos_QuitBtn.Play();
            if (Client.Instance.TeamGameStat.ShowBattleAgain == true)
            {
                m_TweenPos_BattleAgainBtn.Play();
            }
        }
    }

    private void ShowTabPanel(bool visible)
    {
        // Alpha, interactable and raycast blocking change together, so a hidden panel neither
        // shows nor catches clicks.
        m_TabPanel.alpha = visible ? 1 : 0;
        m_TabPanel.interactable = visible;
        m_TabPanel.blocksRaycasts = visible;
    }

    private void OnBattleScoreInfoClick()
    {
        SoundMgr.ClickSound();
        m_BattleScoreInfoPanel.OpenUI();
    }
    #endregion
}
