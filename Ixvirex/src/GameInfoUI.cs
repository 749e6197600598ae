/*
 * Drives the in-battle HUD. Initial picks the panel titles and which panels show for the current
 * game mode; until it has run, Update does nothing, and afterwards Update refreshes the countdown
 * timer (once the game has started) and the signal lights each frame. Other code reaches the
 * component through the static Instance, which is set in Awake and cleared in OnDestroy. It pushes
 * scores, base hits, team HP and floating messages into the matching panel. The team HP bars are
 * initialised by their first report and updated by later ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameInfoUI : TankUIBase {

	/// <summary>
	/// The first three are keys looked up through dfGuiTools.GetLang for panel titles; the two icon
	/// constants are sprite names assigned to RankIcon.
	/// </summary>
	private const string MY_TEAM = "btl004";
	private const string ENEMY_TEAM = "btl005";
	private const string MY_SCORE = "rak013";
	private const string RANK_ICON1ST = "icon_1st";
	private const string RANK_ICON2ND ="icon_2nd";
	/// <summary>
	/// Instance.
	/// </summary>
	public static GameInfoUI Instance;

	[System.Serializable]
	public class InfoUI
	{
		public dfPanel ThisPanel;
		public dfLabel ScoreLabel;
		public dfLabel TitleLabel;
		public dfSprite RankIcon;
		public dfSprite BaseWarningSprite;
		public dfSprite BaseEnergySprite;

		public void SetScore(int score)
		{
			ScoreLabel.Text = score.ToString();
		}

		public void SetTitle(string msg)
		{
			TitleLabel.Text = msg;
		}

		public void SetBaseHpRatio(float value)
		{
			BaseEnergySprite.FillAmount = value;
		}
	}

	[System.Serializable]
	public class TeamHPUI
	{
		public dfPanel ThisPanel;
		public TeamHPUILayout MyTeamUI;
		public TeamHPUILayout EnemyTeamUI;
		public dfTweenVector3 TweenPos;
		public int MyTeamHP;
		public int EnemyTeamHP;
	}

	[System.Serializable]
	public class TimerUI
	{
		public dfLabel MMLabel;
		public dfLabel MLabel;
		public dfLabel SSLabel;
		public dfLabel SLabel;

		public void UpdateTimer()
		{
			// Seconds left until MainGame.FinishTime, clamped at zero, are split into four digits.
			// For example, 754 seconds gives MM=(12/10)%6=1, M=12%10=2, SS=(34/10)%6=3 and S=4,
			// which shows 12:34.
			int time = (int)(MainGame.FinishTime - Time.realtimeSinceStartup);
			time = Mathf.Max(0, time);
			int MM = ((time / 60) / 10) % 6;
            int M = ((time / 60) % 10);
            int SS = ((time % 60) / 10) % 6;
            int S = (time % 60) % 10;
			
			MMLabel.Text = MM.ToString();
			MLabel.Text = M.ToString();
			SSLabel.Text = SS.ToString();
			SLabel.Text = S.ToString();
		}
	}

	/// <summary>
	/// The battle session.
	/// </summary>
	public dfLabel BattleSession;

	public InfoUI MyGameInfo;
	public InfoUI OtherGameInfo;
	public TimerUI GameTimeUI;
	public TeamHPUI TeamUI;
	public dfSprite[] SignalLights;

	public dfControl MsgLabelLocate;
	public MyMsgLabel MsgLabel;
	public List<MyMsgLabel> MsgLabelList;

	public dfSprite RECIcon;

	/// <summary>
	/// Gates Update until Initial has run, so the timer and signal lights stay untouched before the
	/// HUD is configured.
	/// </summary>
	private bool OnInitialFinish = false;

	public int MaxMsgNum = 10;

	public Transform TurretTransIcon;
	public Transform BodyTransIcon;

	/// <summary>
	/// Both rank icons are hidden first, so that SetUIStat can show the opponent's icon again in
	/// Melee.
	/// </summary>
	public override void Initial()
	{
		OnInitialFinish = true;

		MyGameInfo.RankIcon.Hide();
		OtherGameInfo.RankIcon.Hide();

		GameMode mode = MainGame.InGameMode;
		SetUIStat(mode);
		SetBattleInfoUI(mode);
	}

	/// <summary>
	/// Record whether each team's HP bar has had its first Initial call. Until it has,
	/// TeamUnderAttackWarning initialises the bar rather than updating it.
	/// </summary>
	private bool mStartMyTeamHPFinish;
	private bool mStartEnemyTeamHPFinish;

	void Awake()
	{
		Instance = this;
		mStartEnemyTeamHPFinish = mStartMyTeamHPFinish = false;
		RECIcon.Hide();
	}

	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Destroy and Melee use the two InfoUI panels with scores. BloodyBattle plays the TeamUI tween
	/// and shows the team HP panel instead. Any other mode leaves the panels as they are.
	/// </summary>
	[ContextMenu("設定UI")]
	void SetBattleInfoUI(GameMode mode)
	{
		switch(mode)
		{
		case GameMode.Destroy:
		case GameMode.Melee:
			TeamUI.ThisPanel.Hide();
			MyGameInfo.ThisPanel.Show();
			OtherGameInfo.ThisPanel.Show();
			MyGameInfo.ScoreLabel.Show();
			OtherGameInfo.ScoreLabel.Show();
			break;
		case GameMode.BloodyBattle:
			TeamUI.TweenPos.Play();
			TeamUI.ThisPanel.Show();
			MyGameInfo.ScoreLabel.Hide();
			OtherGameInfo.ScoreLabel.Hide();

            MyGameInfo.ThisPanel.Hide();
            OtherGameInfo.ThisPanel.Hide();
            break;
		}
	}

	void SetUIStat(GameMode mode)
	{
		switch(mode)
		{
		case GameMode.Destroy:
			MyGameInfo.SetTitle(dfGuiTools.GetLang(MY_TEAM));
			OtherGameInfo.SetTitle(dfGuiTools.GetLang(ENEMY_TEAM));
			break;
		case GameMode.Melee:
			MyGameInfo.SetTitle(dfGuiTools.GetLang(MY_SCORE));
			OtherGameInfo.RankIcon.Show();
			break;
		case GameMode.BloodyBattle:
			TeamUI.MyTeamUI.TitleLabel.Text = dfGuiTools.GetLang(MY_TEAM);
			TeamUI.EnemyTeamUI.TitleLabel.Text = dfGuiTools.GetLang(ENEMY_TEAM);

			// Only in BloodyBattle does the HUD listen for blood warnings, flashing the HP bar of
			// the team reported by the event.
			MonoSingleton<BattleUIMsg>.Instance.OnBloodWarning += Instance_OnBloodWarning;
			break;
		}
	}

	/// <summary>
	/// A base was hit: its team's panel shows the base energy left and shows the warning sprite
	/// for two seconds.
	/// </summary>
	public void BaseUnderAttackWarning(int teamID, float hpRatio)
	{
		// Only the local TeamID selects MyGameInfo; every other team id goes to OtherGameInfo.
		InfoUI info = teamID == MainGame.TeamID ? MyGameInfo : OtherGameInfo;
		info.SetBaseHpRatio(hpRatio);
		info.BaseWarningSprite.Show();
		// Each hit starts its own two-second coroutine, and whichever finishes first hides the
		// sprite.
		StartCoroutine(HideBaseWarning(info.BaseWarningSprite));
	}

	IEnumerator HideBaseWarning(dfSprite warning)
	{
		yield return new WaitForSeconds(2f);
		warning.Hide();
	}

	void Instance_OnBloodWarning (bool isSameTeam)
	{
		if(isSameTeam)
		{
			TeamUI.MyTeamUI.HpWarning();
		}
		else
		{
			TeamUI.EnemyTeamUI.HpWarning();
		}
	}

    void Update()
	{
		if(MainGame.GameStarted && OnInitialFinish)
		{
			GameTimeUI.UpdateTimer();
        }

		if(OnInitialFinish)
		{
			SignalShow();
		}
	}

	/// <summary>
	/// Each icon is reset to identity before rotating, so the angles do not accumulate. The body
	/// icon turns by camera yaw minus tank yaw, and the turret icon by tank yaw minus main-gun yaw.
	/// </summary>
	void TankTransIcon()
	{
		if(MainGame.RefTank != null)
		{
			BodyTransIcon.localRotation = Quaternion.identity;
			BodyTransIcon.Rotate(Vector3.forward, (TankCamera.Instance.Trans.rotation.eulerAngles.y - MainGame.RefTank.Trans.rotation.eulerAngles.y), Space.Self);
			TurretTransIcon.localRotation = Quaternion.identity;
			TurretTransIcon.Rotate(Vector3.forward, (MainGame.RefTank.Trans.rotation.eulerAngles.y - MainGame.RefTank.FireMainGunTrans.rotation.eulerAngles.y), Space.Self);
		}
	}

	void SignalShow()
	{
		// Uses the last ping to the first connection, or 0 if there are no connections. The larger
		// of this and the NetworkManager ping is then used.
		int ClientPingTime = Network.connections != null && Network.connections.Length > 0 ? Network.GetLastPing( Network.connections[0] ) : 0;
		int MyPingTime = (int)Ixvirex.Networking.NetworkManager.Instance.PingTime;

		int ping = ClientPingTime > MyPingTime ? ClientPingTime : MyPingTime;

		int num = 0;

		// A ping of 100 or less gives 4; each further 100 ms drops one level, down to 0 above 400.
		// For example, 250 gives 2.
		if(ping <= 100)
		{
			num = 4;
		}
		else if(ping <= 200)
		{
			num = 3;
		}
		else if(ping <= 300)
		{
			num = 2;
		}
		else if(ping <= 400)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}

		for(int i = 0; i < SignalLights.Length; i++)
		{
			// A light is enabled while num >= i, so index 0 stays on even at num 0. With num 2,
			// lights 0 to 2 are on and red; from num 3 upward they use the green colour.
			SignalLights[i].enabled = num >= i ? true : false;
			SignalLights[i].Color = (num <= 2 ? Color.red : new Color(100f / 255, 1, 0));
		}
	}

	public void SetTeamScore(int team, int score)
	{
		if(team == MainGame.TeamID)
		{
			TeamUI.MyTeamUI.SetScore(score);
			MyGameInfo.SetScore(score);
		}
		else
		{
			// The check reads Client.Instance.InGameMode. In Melee the opponent panel is filled by
			// SetBattleScoreUI instead.
			if(Client.Instance.InGameMode != GameMode.Melee)
			{
				TeamUI.EnemyTeamUI.SetScore(score);
				OtherGameInfo.SetScore(score);
			}
		}
	}
	/// <summary>
	/// Sets the battle score UI.
	/// </summary>
	public void SetBattleScoreUI(string nikeName, int score, int rank)
	{
		OtherGameInfo.SetTitle(nikeName);
		OtherGameInfo.SetScore(score);

		// With rank 1, the opponent panel gets the first-place icon and the own icon is hidden.
		// With any other rank, the opponent gets second place and the own panel shows the
		// first-place icon.
		if(rank == 1)
		{
			OtherGameInfo.RankIcon.SpriteName = RANK_ICON1ST;
			MyGameInfo.RankIcon.Hide();
		}
		else
		{
			OtherGameInfo.RankIcon.SpriteName = RANK_ICON2ND;
			MyGameInfo.RankIcon.Show();
			MyGameInfo.RankIcon.SpriteName = RANK_ICON1ST;
        }
	}
								   
	public void MyMsgShow(string msg, Color color)
	{
		MyMsgLabel ml = null;

		// Reuses the first disabled label. If every label is enabled, a new one is instantiated
		// from the MsgLabel prefab under MsgLabelLocate and added to the pool.
		for(int i = 0; i < MsgLabelList.Count; i++)
		{
			if(!MsgLabelList[i].enabled)
			{
				ml = MsgLabelList[i];
				break;
			}
		}

		if(ml == null)
		{
			GameObject go = MsgLabelLocate.AddPrefab((MsgLabel.gameObject)).gameObject;
			ml = go.GetComponent<MyMsgLabel>();
			MsgLabelList.Add(ml);
		}

		ml.DFLabel.Text = msg;
		ml.DFLabel.Color = color;

		ml.Run();
	}

	public void TeamUnderAttackWarning(int teamID, int hp, int max)
	{
		// With TeamID -1, ids 0 and 1 map directly to the my and enemy bars. Until both are set,
		// each report re-initialises its bar; after that, reports are ignored and no HP is stored.
		if(MainGame.TeamID == -1)
		{
			if(!mStartMyTeamHPFinish || !mStartEnemyTeamHPFinish)
			{
				if(teamID == 0)
				{
					mStartMyTeamHPFinish = true;
					TeamUI.MyTeamUI.Initial(hp, max);
				}
				else if(teamID == 1)
				{
					mStartEnemyTeamHPFinish = true;
					TeamUI.EnemyTeamUI.Initial(hp, max);
				}
			}

			return;
		}

		if(teamID == MainGame.TeamID)
		{
			// Only the first report calls Initial with max; later ones just move the bar with
			// SetNowHP.
			if(!mStartMyTeamHPFinish)
			{
				mStartMyTeamHPFinish = true;
				TeamUI.MyTeamUI.Initial(hp, max);
			}
			else
			{
				TeamUI.MyTeamUI.SetNowHP(hp);
			}

			TeamUI.MyTeamHP = hp;
		}
		else
		{
			if(!mStartEnemyTeamHPFinish)
			{
				mStartEnemyTeamHPFinish = true;
				TeamUI.EnemyTeamUI.Initial(hp, max);
			}
			else
			{
				TeamUI.EnemyTeamUI.SetNowHP(hp);
			}

			TeamUI.EnemyTeamHP = hp;
		}
	}

	/// <summary>
	/// Checks the is recording.
	/// </summary>
	void CheckIsRecording()
	{
		// The icon's visibility is read once, from Start.
		RECIcon.IsVisible = RecordVideoMgr.IsRecord;
	}

	IEnumerator Start() {

		// Shows the SceneGid, or an empty label when there is none. The loop then only waits,
		// frame by frame, until a TeamID is assigned.
		BattleSession.Text = string.IsNullOrEmpty(Client.Instance.SceneGid) ? string.Empty : Client.Instance.SceneGid;

		CheckIsRecording();
		while (MainGame.TeamID == -1) {
			yield return null;
		}
	}
}
