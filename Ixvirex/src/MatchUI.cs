/*
 * Shows the matchmaking overlay, loading its prefab when no instance exists. It can also download
 * game asset folders before auto-joining. Both entry points fade the overlay in, which resets
 * progress and the retry count, and pick a random tip. Client events drive its life: a successful
 * leave hides it. A join-info error retries every two seconds up to five times and then gives up.
 * FadeOut staggers the panel tweens and sets Ready once they finish.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI.MatchUI;

public class MatchUI : MonoSingleton<MatchUI>, IPopBackClickHandler {
	const string PREFAB_PATH = "Prefab/Lobby/MatchUI";
	const int RECONNECT_MAX_NUM = 5;
	const float RECONNECT_TIMER = 2.0f;

	public dfControl Control;
	public dfButton CloseBtn;

	public Banner Banner;
	public dfProgressBar MainProgressBar;
	public dfProgressBar SubProgressBar;
	public dfLabel DownloadingAssetsLabel;
	public dfLabel PercentageLabel;
	public dfLabel TipLabel;

	public dfTweenFloat TweenOverlayOpacity;
	public MatchUITween TweenBanner;
	public MatchUITween TweenProgress;
	public MatchUITween TweenTips;

	bool mFadeOutComplete = false;
	int mReconnectNum = 0;

	public static void DownloadGameAssetsAndAutoJoin() {
		// The code that follows relies on Instance being set as soon as the prefab is
		// instantiated.
		if (MatchUI.Instance == null) {
			UnityEngine.Object.Instantiate((GameObject)Resources.Load<GameObject>(PREFAB_PATH));
		}
		MatchUI.Instance.FadeIn();
		if(Lobby2.Instance != null)
			PopManager2.Register(MatchUI.Instance.Control, MatchUI.Instance);
        
		string[] tips = new string[] { "tip004", "tip005", "tip006", "tip007", "tip008"};
		MatchUI.Instance.TipLabel.Text = dfGuiTools.GetLang(tips[UnityEngine.Random.Range(0, tips.Length)]);

		// The download runs on the overlay itself, so destroying the overlay stops it.
		MatchUI.Instance.StartCoroutine(MatchUI.Instance.CoLoadGameAssets());
	}

    public static void Initial(int autoJoinArg)
    {
        if (MatchUI.Instance == null)
        {
            UnityEngine.Object.Instantiate((GameObject)Resources.Load<GameObject>(PREFAB_PATH));
        }
        MatchUI.Instance.FadeIn();
        // With argument 2 the close button is hidden and no back-press registration happens, so
        // the player cannot cancel.
        if (autoJoinArg == 2)
        {
            MatchUI.Instance.CloseBtn.IsVisible = false;
        }
        else
        {
			// Logs a screen view for analytics.
			GoogleTracker.LogScreen ("配桌畫面");
			if(Lobby2.Instance != null)
				PopManager2.Register(MatchUI.Instance.Control, MatchUI.Instance);
        }

		string[] tips = new string[] { "tip004", "tip005", "tip006", "tip007", "tip008" };
		MatchUI.Instance.TipLabel.Text = dfGuiTools.GetLang(tips[UnityEngine.Random.Range(0, tips.Length)]);
    }

	/// <summary>
	/// True only after CoFadeOut has finished. Another FadeIn or a successful leave clears it.
	/// </summary>
	public bool Ready {
		get {
			return mFadeOutComplete;
		}
	}

	public bool IsLobbyScene {
		get {
			return UnityEngine.Application.loadedLevelName == "NewLobby";
		}
	}

	protected override void Awake() {
		base.Awake();
	}

	void Start() {
		CloseBtn.Click += CloseBtn_Click;

		Client.Instance.OnJudgeReady += Instance_OnJudgeReady;
		Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
		Client.Instance.OnJoinGameInfoError += Instance_OnJoinGameInfoError;
		Client.Instance.OnToLobby += Instance_OnLeaveRoom;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Client.Instance.OnJudgeReady -= Instance_OnJudgeReady;
		Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
		Client.Instance.OnJoinGameInfoError -= Instance_OnJoinGameInfoError;
		Client.Instance.OnToLobby -= Instance_OnLeaveRoom;
		PopManager2.Remove(this);
	}

	/// <summary>
	/// Loads each folder in turn, showing its progress on the sub bar. With 2 folders, the main bar
	/// reads 0.5 and "(1/2)" after the first and 1.0 and "(2/2)" after the second. Auto-join starts
	/// only after all folders load.
	/// </summary>
	IEnumerator CoLoadGameAssets() {
		AssetLoader.AssetFolder[] gameAssets = new AssetLoader.AssetFolder[]{ AssetLoader.AssetFolder.NewEffect, AssetLoader.AssetFolder.SceneItem };
		int total = gameAssets.Length;

		DownloadingAssetsLabel.IsVisible = true;
		PercentageLabel.IsVisible = true;
		PercentageLabel.Text = string.Format("({0}/{1})", 0, total);

		for (int i = 0; i < gameAssets.Length; ++i) {
			var unit = AssetLoader.Instance.Load(gameAssets[i], gameAssets[i].ToString());

			while (!unit.IsDone) {
				SubProgressBar.Value = unit.Progress;
				yield return 0;
			}

			if (MatchUI.Instance != null) {
				int progress = 0+i+1;
				SubProgressBar.Value = 1;
				MainProgressBar.Value = (float)progress / (float)total;
				PercentageLabel.Text = string.Format("({0}/{1})", progress, total);
			}
		}

		Funnel.Log(Funnel.Node.download_game_asset_end, once:false);
		Client.Instance.AutoJoinGame2();
	}

	public void FadeIn() {
		// An early return while already visible keeps the tweens, progress and retry count from
		// resetting a second time.
		if (Control.IsVisible) {
			return;
		}
		Control.IsVisible = true;
		CloseBtn.IsVisible = Lobby2.Instance != null; 
		mFadeOutComplete = false;
		mReconnectNum = 0;

		StartCoroutine(CoFadeIn());

		MainProgressBar.Value = 0;
		SubProgressBar.Value = 0;
		PercentageLabel.Text = string.Empty;
	}

	/// <summary>
	/// The banner, progress and tips tweens start 0.2 seconds apart after the overlay opacity
	/// tween.
	/// </summary>
	IEnumerator CoFadeIn() {
		TweenBanner.Reset();
		TweenProgress.Reset();
		TweenTips.Reset();

		TweenOverlayOpacity.Play();

		TweenBanner.FadeIn();
		yield return new WaitForSeconds(0.2f);
		TweenProgress.FadeIn();
		yield return new WaitForSeconds(0.2f);
		TweenTips.FadeIn();
		yield return new WaitForSeconds(TweenTips.Length);
	}

	public void FadeOut() {
		StartCoroutine(CoFadeOut());
	}

	/// <summary>
	/// Waits for the banner to report ready before any panel fades.
	/// </summary>
	IEnumerator CoFadeOut() {
		while (!Banner.Ready) {
			yield return 0;
		}
		TweenBanner.FadeOut();
		yield return new WaitForSeconds(0.2f);
		TweenProgress.FadeOut();
		yield return new WaitForSeconds(0.2f);
		TweenTips.FadeOut();
		yield return new WaitForSeconds(TweenTips.Length);
		mFadeOutComplete = true;
	}

	/// <summary>
	/// Also subscribed to OnToLobby. Any result other than 1 leaves the overlay as it is.
	/// </summary>
	void Instance_OnLeaveRoom(int result, params string[] messages) {
		if (result == 1) {
			PopManager2.Remove(this);
			Control.IsVisible = false;
			mFadeOutComplete = false;
		}
	}

	/// <summary>
	/// The counter starts at 0 and each Reconnecting call raises it. Errors one to five schedule a
	/// retry, and the sixth, with the counter at 5, gives up.
	/// </summary>
	void Instance_OnJoinGameInfoError() {
		if (mReconnectNum >= RECONNECT_MAX_NUM) {
			// retry all but no result, force change into base room
			if (false == IsLobbyScene) {
				// Outside the lobby the game returns to it. Judge reconnect is suppressed unless
				// the session failed because a game or match server crashed.
				SceneMgr.LoadLevel("NewLobby");
				MainGame.IsNotJudgeReconnect = @Client.Instance.SessionStatusCode != SessionStatusCode.GameServerCrashed &&
					@Client.Instance.SessionStatusCode != SessionStatusCode.MatchServerCrashed;
			}
			else {
				// In the lobby a confirm box offers a manual retry.
				CheckBoxUI.OpenCheckBox(string.Empty, dfGuiTools.GetLang("inf106"), delegate() {
					Client.Instance.AutoJoinGame(-99);
				});
				CheckBoxUI.ChangeBtnText(dfGuiTools.GetLang("btn066"), dfGuiTools.GetLang("btn002"));
			}
			// Destroying the overlay runs OnDestroy, which drops the event handlers and the back
			// registration.
			Destroy(gameObject);
		}
		else {
			Invoke("Reconnecting", RECONNECT_TIMER);
		}
	}

	void Instance_OnJudgeReady() {
		CloseBtn.IsVisible = false;
		DownloadingAssetsLabel.IsVisible = true;

	}

	void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent) {
		Client.Instance.LeaveGame();
	}

	void Reconnecting() {
		// The close button stays usable only in the lobby scene.
		MatchUI.Instance.CloseBtn.IsVisible = IsLobbyScene;
		Client.Instance.AutoJoinGame(-99);

		++mReconnectNum;
	}

	public void UpdateProgress(float mainProgress, float subProgress, int completed, int total) {
		MainProgressBar.Value = mainProgress;
		SubProgressBar.Value = subProgress;
		
		PercentageLabel.Text = string.Format("({0}/{1})", completed, total);
	}

	public bool OnBackClick() {
		if (CloseBtn.IsVisible) {
			// Trigger CloseBtn click
			CloseBtn_Click(null, null);
		}
		// Back only leaves the game when the close button is visible.
		return false;
	}
}
