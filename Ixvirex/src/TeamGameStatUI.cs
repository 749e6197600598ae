/*
 * Shows the team result screen. The static Initial takes itself off OnGameStat, then tears down
 * the in-game view (camera target, tank UI, tanks and the input object) and opens the result
 * prefabs on a temporary NGUI panel. Awake hides the outcome marks and points the anchors at that
 * panel's camera. Start waits for the team stat, writes both team scores, picks victory, defeat or
 * draw (setting MainGame.IsVictory), and removes the result_2 and result_3 pages. WriteTeam and
 * WriteTop fill the ranked rows and the top-player panels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TeamGameStatUI : MonoBehaviour
{
	public UIAnchor[] Anchors;
	
    public GameObject m_Defeat;
    public GameObject m_Draw;
    public GameObject m_Victory;

    public UILabel m_MyTeamScore;
    public UILabel m_RivalTeamScore;

    public UILabel m_MyTeamTopName;
    public UISprite m_MyTeamTopPhoto;
    public UILabel m_MyTeamTopScore;
    public GameObject m_MyTeam1stSprite;
    public GameObject m_MyTeamAceSprite;

    public UILabel m_RivalTeamTopName;
    public UISprite m_RivalTeamTopPhoto;
    public UILabel m_RivalTeamTopScore;
    public GameObject m_RivalTeam1stSprite;
    public GameObject m_RivalTeamAceSprite;

    public GameObject m_All;
    public GameObject m_MyScoreHighLight2;
    public UIGrid m_MyTeamGridP2;
    public UIGrid m_RivalTeamGridP2;

    public GameObject m_MyScoreHighLight3;
    public UIGrid m_MyTeamGridP3;
    public UIGrid m_RivalTeamGridP3;

    public GameObject m_DividerRival;
    public static void Initial()
    {
        // Unsubscribing first means a later game-stat event does not rebuild the result screen.
        Client.Instance.OnGameStat -= TeamGameStatUI.Initial;
        // The camera is detached from any tank before the tanks are hidden.
        TankCamera.Instance.SetTank(null);
        TankCamera.Instance.SetFollow(null, 0);
        TankCamera.Instance.SetFirstView();
        Array.ForEach(TankInput.Instance.GetComponent<TankUIMgr>().UIs,
                        (ui) => { ui.enabled = false; });
        foreach (Transform a in TankInput.Instance.transform.GetChild(0))
        {
            a.gameObject.SetActive(false);
        }

        // Tanks are only deactivated, not destroyed.
        Dictionary<NetworkViewID, Tank>.ValueCollection tanks = GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks();
        foreach (Tank tank in tanks)
        {
            tank.gameObject.SetActive(false);
        }		

        TemporaryNGUI.CreateTempNGUIPanel();
        // The panel is created, then deactivated, and the result prefab is placed under its
        // camera.
        MonoSingleton<TemporaryNGUI>.Instance.gameObject.SetActive(false);

        Transform result = (Instantiate(Resources.Load("Prefab/Lobby/Result/Result_complete")) as GameObject).transform;
        result.parent = MonoSingleton<TemporaryNGUI>.Instance.NGUICamera.transform;
        result.localPosition = Vector3.zero;
        result.localScale = Vector3.one;

        DFResultCompleteUI.CreateDFResultCompleteUI();
        MonoSingleton<DFResultCompleteUI>.Instance.OpenDFResultCompleteUI();

        // The input object is destroyed last, because the steps above still read its UI components
        // and children.
        GameObject.Destroy(TankInput.Instance.gameObject);
    }

    void Awake()
    {
        this.m_Defeat.SetActive(false);
        this.m_Draw.SetActive(false);
        this.m_Victory.SetActive(false);
        // Score labels stay blank until Start has the team stat.
        this.m_MyTeamScore.text = this.m_RivalTeamScore.text = string.Empty;
        this.m_MyScoreHighLight2.SetActive(false);
        this.m_MyScoreHighLight3.SetActive(false);

        // Creates the panel when Initial has not, so the anchors below have a camera to use.
        if (MonoSingleton<TemporaryNGUI>.Instance == null)
        {
            TemporaryNGUI.CreateTempNGUIPanel();
        }
		
		foreach(UIAnchor anchor in Anchors)
		{
			anchor.uiCamera = MonoSingleton<TemporaryNGUI>.Instance.NGUICamera.camera;
		}
    }

    IEnumerator Start()
    {
        while (Client.Instance.TeamGameStat == null)
        {
            yield return null;
        }

        // 分數
        int my = 0;
        int rival = 0;
        // The entry whose key is MainGame.TeamID is this team, and every other entry is treated as
        // the rival.
        foreach (KeyValuePair<int, int> teamScore in Client.Instance.TeamGameStat.TeamScore)
        {
            if (teamScore.Key == MainGame.TeamID)
            {
                this.m_MyTeamScore.text = teamScore.Value.ToString();
                my = teamScore.Value;
            }
            else
            {
                this.m_RivalTeamScore.text = teamScore.Value.ToString();
                rival = teamScore.Value;
            }
        }
        // Equal scores are a draw, including 0 to 0 when the stat lists no teams.
        MainGame.IsVictory = false;
        if (my > rival)
        {
            this.m_Victory.SetActive(true);
            MainGame.IsVictory = true;
        }
        else if (my < rival)
        {
            this.m_Defeat.SetActive(true);
        }
        else
        {
            this.m_Draw.SetActive(true);
        }
		
        if (MonoSingleton<SoundEffectManager>.Instance != null)
        {
            SoundEffectManager.Play("Sound/Effect/winloss", Vector3.zero);
        }

        // Find returns null when a page is missing, so either page may be absent.
        Transform t2 = this.transform.Find("Anchor_Center/all/grid/result_2");
        if (t2 != null)
        {
            GameObject.Destroy(t2.gameObject);
        }
        Transform t3 = this.transform.Find("Anchor_Center/all/grid/result_3");
        if (t3 != null)
        {
            GameObject.Destroy(t3.gameObject);
        }
		
        GetComponentInChildren<UICenterOnChild2>().PanelPositionMin = -970;
		m_All.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Fills one team's rows from rank, a list of accounts from best to worst. Rank 0 fills the top
    /// panel through WriteTop, rank i above 0 also fills uiP2s[i - 1], and every ranked player
    /// fills uiP3s[i]. Rows past rank.Count are hidden, and an account missing from Details leaves
    /// its rows untouched. uiP2s must have at least uiP3s.Length - 1 entries.
    /// </summary>
    void WriteTeam(bool myTeam, int teamID, List<string> rank)
    {
        TeamGameStat stat = Client.Instance.TeamGameStat;
        GameStatPlayer[] uiP2s = myTeam ? this.m_MyTeamGridP2.GetComponentsInChildren<GameStatPlayer>() : this.m_RivalTeamGridP2.GetComponentsInChildren<GameStatPlayer>();
        // String CompareTo is culture-based, not numeric, so an object named row10 sorts before
        // row2.
        Array.Sort(uiP2s, SortByGameObjectName);

        GameStatPlayer[] uiP3s = myTeam ? this.m_MyTeamGridP3.GetComponentsInChildren<GameStatPlayer>() : this.m_RivalTeamGridP3.GetComponentsInChildren<GameStatPlayer>();
        Array.Sort(uiP3s, SortByGameObjectName);

        // [0, player count)
        for (int i = 0; i < uiP3s.Length; i++)
        {
            if (i < rank.Count)
            {
                string account = rank[i];
                if (stat.Details.ContainsKey(account) == true)
                {
                    UserGameStat userStat = stat.Details[account];
                    if (i == 0)
                    {
                        string photo = string.Empty;
                        if (Client.Instance.TeamGameStat.Photo.ContainsKey(teamID))
                        {
                            photo = Client.Instance.TeamGameStat.Photo[teamID];
                        }

                        WriteTop(myTeam, account, photo, userStat.Score);
                    }
                    else
                    {
                        uiP2s[i - 1].WriteData(account, userStat);
                        if (myTeam && account == Client.Instance.SessionInfo.Account)
                        {
                            this.m_MyScoreHighLight2.SetActive(true);
                            SetHight(this.m_MyScoreHighLight2, uiP2s[i - 1].m_PlayerName.gameObject);
                        }
                    }
                    uiP3s[i].WriteData(account, userStat);

                    if (myTeam)
                    {
                        // On my team, the rival divider and the rival grid move 50 and 85 local
                        // units below the latest row written, so the rival list follows however
                        // many of my rows are filled.
                        SetHight(this.m_DividerRival, uiP3s[i].gameObject, -50f);
                        SetHight(this.m_RivalTeamGridP3.gameObject, uiP3s[i].gameObject, -85f);

                        if (account == Client.Instance.SessionInfo.Account)
                        {
                            this.m_MyScoreHighLight3.SetActive(true);
                            SetHight(this.m_MyScoreHighLight3, uiP3s[i].m_PlayerName.gameObject);
                        }
                    }
                }
            }
            else
            {
                if (i == 0)
                {
                    this.m_RivalTeamTopName.text = string.Empty;
                    this.m_RivalTeamTopPhoto.gameObject.SetActive(false);
                    this.m_RivalTeamTopScore.text = String.Empty;
                    this.m_RivalTeam1stSprite.SetActive(false);
                    this.m_RivalTeamAceSprite.SetActive(false);
                }
                else
                {
                    uiP2s[i - 1].gameObject.SetActive(false);
                }
                uiP3s[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fills my team's or the rival's top panel. A photo of "A01" picks one profile sprite, and any
    /// other value picks the other. Because the local player's top spot has its own panel, the P2
    /// highlight is turned off for them.
    /// </summary>
    void WriteTop(bool myTeam, string account, string photo, int score)
    {
        if (myTeam)
        {
            this.m_MyTeamTopName.text = MainGame.GetName(account);
            this.m_MyTeamTopPhoto.spriteName = photo == "A01" ? "tutorial_profile_man" : "tutorial_profile_woman";
            this.m_MyTeamTopScore.text = score.ToString();
            // The ace follows the outcome that Start set: my ace on victory, the rival's on
            // defeat. On a draw both panels show the 1st mark, so Start must run before this
            // method.
            this.m_MyTeam1stSprite.SetActive(!this.m_Victory.activeSelf);
            this.m_MyTeamAceSprite.SetActive(this.m_Victory.activeSelf);
        }
        else
        {
            this.m_RivalTeamTopName.text = MainGame.GetName(account);
            this.m_RivalTeamTopPhoto.spriteName = photo == "A01" ? "tutorial_profile_man" : "tutorial_profile_woman";
            this.m_RivalTeamTopScore.text = score.ToString();
            this.m_RivalTeam1stSprite.SetActive(!this.m_Defeat.activeSelf);
            this.m_RivalTeamAceSprite.SetActive(this.m_Defeat.activeSelf);
        }

        if (account == Client.Instance.SessionInfo.Account)
        {
            this.m_MyScoreHighLight2.SetActive(false);
        }
    }

    /// <summary>
    /// Moves go to target's world y, keeping its world x and z, then shifts it by localOffset along
    /// its own local y. For example, -50 puts the divider 50 local units below the row.
    /// </summary>
    void SetHight(GameObject go, GameObject target, float localOffset = 0)
    {
        Vector3 pos = go.transform.position;
        pos.y = target.transform.position.y;
        go.transform.position = pos;
        pos = go.transform.localPosition;
        pos.y += localOffset;
        go.transform.localPosition = pos;
    }

    int SortByGameObjectName(GameStatPlayer a, GameStatPlayer b)
    {
        return a.gameObject.name.CompareTo(b.gameObject.name);
    }

    /// <summary>
    /// MyGameStatUI clears the same stats, so whichever of the two screens closes resets the data.
    /// </summary>
    void OnDestroy()
    {
        Client.Instance.ClearGameStat();
    }

}
