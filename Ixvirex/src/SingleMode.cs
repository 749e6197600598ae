/*
 * A menu panel that sends the player into one of several game modes. Start fills the level-limit
 * labels, wires each button and mission label once, and subscribes to the client's random-mission
 * event. Open registers for back clicks, shows the container, hides every tweened button and
 * restarts a coroutine that reveals them in turn, then asks the server for a random daily mission.
 * Mode buttons play a click sound and either join a game through the client or load the tactics
 * prefab, after a level check where one applies. Closing always goes through OnBackClick, which
 * hides the panel and returns control to the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;

using UnityEngine;

public class SingleMode : MonoSingleton<SingleMode>, IBackClickHandler
{
	public dfControl Container;

	public dfButton CloseBtn;
	public dfButton DeathMatchBtn;
	public dfButton TeamMatchBtn;
	public dfButton TacticBtn;
	public dfButton BloodyBattleBtn;

	public dfLabel TacticLevelLabel;
	public dfLabel BloodyBattleLevelLabel;

	public List<dfTweenVector3> BtnTweens;

	public dfLabel[] MissionLabels;

	/// <summary>
	/// One flag per mission label, matched by index; all start false, and only a true entry makes
	/// that label's click do anything.
	/// </summary>
	private bool[] MissionDone;

	/// <summary>
	/// Once set, later tactics clicks return early, so GoTacticsMode starts at most once per
	/// instance.
	/// </summary>
	private bool mEnteredTactics = false;

	private Coroutine mFadeInCoroutine;

	void Start()
	{
		TacticLevelLabel.Text = string.Format(dfGuiTools.GetLang("mod007"), Client.Instance.SessionInfo.TacticLevelLimit);
		BloodyBattleLevelLabel.Text = string.Format(dfGuiTools.GetLang("mod008"), Client.Instance.SessionInfo.BloodyBattleLevelLimit);
		
		MissionDone = new bool[MissionLabels.Length];
		for(int i = 0; i < MissionLabels.Length; i++) {
			MissionDone[i] = false;
			// Copies i so each lambda keeps its own index; capturing the shared loop variable
			// would make every handler read the final value of i.
			var idx = i;
			MissionLabels[i].Click += (c, a) => {
				if(MissionDone[idx]) {
					SoundMgr.ClickSound();
					// Closes the panel before requesting the mission info.
					CloseBtn_Click(null, null);
					NetworkManager.Instance.WriteSocket("get_day_mission_info");
				}
			};
		}
		
		CloseBtn.Click += CloseBtn_Click;
		DeathMatchBtn.Click += DeathMatchBtn_Click;
		TeamMatchBtn.Click += TeamMatchBtn_Click;
		TacticBtn.Click += TacticBtn_Click;
		BloodyBattleBtn.Click += BloodyBattleBtn_Click;

		Container.IsVisibleChanged += Container_IsVisibleChanged;
		Client.Instance.OnRandomMission += Instance_OnRandomMission;
	}
	
	protected override void OnDestroy() {
		base.OnDestroy();
		// Removes the handler so the client no longer calls into a destroyed panel.
		Client.Instance.OnRandomMission -= Instance_OnRandomMission;
	}

	public void Open()
	{
		BackClickHandler.Register(this);
		
		Container.IsVisible = true;
		BtnTweens.ForEach(t => {
			// Resets and hides each tween target so FadeInButtons replays from the start.
			t.Reset();
			((dfControl)(object)t.Target.Component).IsVisible = false;
		});

		// Stops any running fade so a quick reopen does not run two fades over the same buttons.
		if(mFadeInCoroutine != null) this.StopCoroutine(mFadeInCoroutine);
		mFadeInCoroutine = this.StartCoroutine(FadeInButtons());
		
		NetworkManager.Instance.WriteSocket("get_random_day_mission");
		
		RefreshMission();
	}

	private void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		OnBackClick();
	}

	private void DeathMatchBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();

		Client.Instance.AutoJoinGame(1);
		
		LogFirstBattle();
	}

	private void TeamMatchBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();

		Client.Instance.AutoJoinGame(0);
		
		LogFirstBattle();
	}

	private void TacticBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();

		// Only a level strictly below the limit is blocked: with a limit of 10, level 9 sees the
		// alert and level 10 passes.
		if (Client.Instance.SessionInfo.Level < Client.Instance.SessionInfo.TacticLevelLimit)
		{
			LobbyAlert.AddMessage(string.Format(dfGuiTools.GetLang("inf139"), Client.Instance.SessionInfo.TacticLevelLimit));
			return;
		}

		if (mEnteredTactics)
		{
			return;
		}
		mEnteredTactics = true;

		StartCoroutine(GoTacticsMode());
	}

	private IEnumerator GoTacticsMode()
	{
		GameObject obj = GameObject.Instantiate(Resources.Load("Tactics/Prefabs/Tactics")) as GameObject;

		// The Tactics singleton comes from the prefab instantiated above; Begin runs 0.3 seconds
		// after the loading panel is shown.
		MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Show("Now Loading...", false, null, -1f);

		yield return new WaitForSeconds(0.3f);

		MonoSingleton<Tactics>.Instance.Begin();
	}

	private void BloodyBattleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
	{
		SoundMgr.ClickSound();

		if (Client.Instance.SessionInfo.Level < Client.Instance.SessionInfo.BloodyBattleLevelLimit)
		{
			LobbyAlert.AddMessage(string.Format(dfGuiTools.GetLang("inf140"), Client.Instance.SessionInfo.BloodyBattleLevelLimit));
			return;
		}

		Client.Instance.AutoJoinGame(3);
		
		LogFirstBattle();
	}
	
	private void LogFirstBattle() {
		// Logs only on the first call per device: the stored flag moves from 0 to 1, and every
		// later call reads 1 and skips.
		if(PlayerPrefs.GetInt("first_battle_now_clicked", 0) == 0) {
			Platform.logEvent("game_enter", false);
			PlayerPrefs.SetInt("first_battle_now_clicked", 1);
		}
	}

	private IEnumerator FadeInButtons()
	{
		// Reveals buttons in list order, 0.1 seconds apart, so with four tweens the last starts
		// 0.3 seconds after the first.
		for (int i = 0; i < BtnTweens.Count; i++)
		{
			((dfControl)(object)BtnTweens[i].Target.Component).IsVisible = true;
			BtnTweens[i].Play();
			yield return new WaitForSeconds(0.1f);
		}
	}

	private void Container_IsVisibleChanged(dfControl control, bool value)
	{
		// Only becoming visible triggers a refresh; hiding does not.
		if(value) RefreshMission();
	}

	/// <summary>
	/// Unregisters from back-click handling, so back presses no longer reach this panel until Open
	/// registers it again.
	/// </summary>
	public bool OnBackClick()
	{
		Container.IsVisible = false;
		MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);
		BackClickHandler.Remove(this);
		return true;
	}

	private void Instance_OnRandomMission() {
		RefreshMission();
	}

	private void RefreshMission() {
	}
}
