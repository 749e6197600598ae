/*
 * Shows a match-making overlay while the client downloads game assets and asks the server to
 * auto-join a game, then hides it again when a leave or error arrives. One instance is created on
 * demand from a Resources prefab and published through the static Instance field. The static entry
 * points open it through UIPanelManager, fade in the banner, progress and tips tweens in turn, and
 * pick a random localized tip. CoLoadGameAssets loads two asset folders one after another, then
 * requests the auto-join. Client events drive the rest: leave results close the panel, and
 * join-info errors retry on a timer up to a limit before falling back to the lobby or a confirm
 * box.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Ixvirex.Tank.UI.V3
{
    public class BattleMatchUI : MonoBehaviour, IPopPanel
    {
        const string PREFAB_PATH = "Prefab/Lobby3/MatchUI/BattleMatchUI";
        /// <summary>
        /// The counter starts at 0 and each retry adds one, so with 5 the sixth join-info error
        /// stops retrying and takes the fallback path instead.
        /// </summary>
        const int RECONNECT_MAX_NUM = 5;
        /// <summary>
        /// Delay in seconds that Invoke waits before Reconnecting runs.
        /// </summary>
        const float RECONNECT_TIMER = 2f;
        /// <summary>
        /// Set only at the end of CoFadeOut and cleared when a leave result of 1 arrives; it is
        /// exposed as Ready.
        /// </summary>
        bool mFadeOutComplete;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy. The static methods read it straight after
        /// Instantiate, so they rely on Awake having run by then.
        /// </summary>
        public static BattleMatchUI Instance;

        public GameObject BattleMatchUIObj;

        public CanvasGroup MainCanvasGroup;
        public Banner_V3 Banner;
        public UnityEngine.UI.Slider MainProgressBar;
        public UnityEngine.UI.Slider SubProgressBar;
        public UnityEngine.UI.Text DownloadingAssetsLabel;
        public UnityEngine.UI.Text PercentageLabel;
        public UnityEngine.UI.Text TipLabel;
        public MatchUITween_V3 TweenBanner;
        public MatchUITween_V3 TweenProgress;
        public MatchUITween_V3 TweenTips;
        public UnityEngine.UI.Button CloseBtn;
        /// <summary>
        /// Static, so the retry count survives destroying and recreating the panel; only
        /// ReconnectCheck sets it back to zero.
        /// </summary>
        static int mReconnectNum = 0;

        public bool Ready { get { return mFadeOutComplete; } }

        public bool IsLobbyScene
        {
            get { return Application.loadedLevelName == "NewLobby"; }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.BATTLE_MATCH_UI; }
        }

        /// <summary>
        /// Shows the panel and the close button, then locks UIPanelManager until ClosePopUI unlocks
        /// it; callers may hide the button again after Open returns.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
            CloseBtn.interactable = IsVisible;
            Utility.SetActive(CloseBtn, IsVisible);
            UIPanelManager.Lock();
        }

        public void ClosePopUI()
        {
            UIPanelManager.UnLock();

            // Stops fades and asset loading, so a panel closed mid-download never reaches the
            // AutoJoinGame2 call.
            StopAllCoroutines();

            TweenBanner.Reset();
            TweenTips.Reset();
            TweenProgress.Reset();

            IsVisible = false;
        }

        /// <summary>
        /// <para>  Fadein</para>
        /// </summary>
        /// <param name="autoJoinArg"></param>
        public static void InstanceUI(int autoJoinArg)
        {
            // Awake must have assigned Instance by the time Instantiate returns, or the lines
            // below fail.
            if (Instance == null)
                Instantiate(Resources.Load(PREFAB_PATH) as GameObject);

            // Visibility and the close button are only set through OpenPopUI, so without a panel
            // manager the panel is not made visible here.
            if (UIPanelManager.HasInstance)
                UIPanelManager.Open(Instance);

            Instance.FadeIn();

            string[] tips = new string[] { "tip004", "tip005", "tip006", "tip007", "tip008" };
            Instance.TipLabel.text = Localization2.Localize(tips[Random.Range(0, tips.Length)]);

            // Hides the close button that OpenPopUI just enabled, so this entry point gives no way
            // to cancel.
            if (Instance.CloseBtn.interactable)
            {
                Instance.CloseBtn.interactable = false;
                Utility.SetActive(Instance.CloseBtn, false);
            }

            // Only an autoJoinArg of 1 logs the screen view.
            if (1 == autoJoinArg)
                GoogleTracker.LogScreen("配桌畫面");
        }

        public static bool IsVisible
        {
            // Visible means alpha above zero; a missing canvas group reads as hidden.
            get { return Instance.MainCanvasGroup != null && Instance.MainCanvasGroup.alpha > 0; }
            // Alpha, interaction and raycast blocking change together, so a hidden panel does not
            // catch clicks.
            private set
            {
                Instance.MainCanvasGroup.alpha = (value) ? 1f : 0f;
                Instance.MainCanvasGroup.interactable = value;
                Instance.MainCanvasGroup.blocksRaycasts = value;
            }
        }

        /// <summary>
        /// 1. Fadein
        /// <para>2. Download Assets</para>
        /// <para>3. Request Auto Join</para>
        /// </summary>
        public static void DownloadGameAssetsAndAutoJoin()
        {
            if (Instance == null)
                Instantiate(Resources.Load(PREFAB_PATH) as GameObject);

            // With a panel manager the close button from OpenPopUI stays, so the player can cancel
            // during the download; without one it is hidden.
            if (UIPanelManager.HasInstance)
                UIPanelManager.Open(Instance);
            else
            {
                Instance.CloseBtn.interactable = false;
                Utility.SetActive(Instance.CloseBtn, false);
            }

            Instance.FadeIn();

            string[] tips = new string[] { "tip004", "tip005", "tip006", "tip007", "tip008" };
            Instance.TipLabel.text = Localization2.Localize(tips[Random.Range(0, tips.Length)]);

            // The coroutine runs on the instance, so ClosePopUI and OnDestroy stop it through
            // StopAllCoroutines.
            Instance.StartCoroutine(Instance.CoLoadGameAssets());

            GoogleTracker.LogScreen("配桌畫面");
        }

        public void FadeIn()
        {
            StartCoroutine(CoFadeIn());

            MainProgressBar.value = 0f;
            SubProgressBar.value = 0f;
            PercentageLabel.text = string.Empty;
        }

        /// <summary>
        /// Staggers the tweens: banner at 0 s, progress at 0.2 s, tips at 0.4 s, and it ends
        /// TweenTips.Length after that.
        /// </summary>
        System.Collections.IEnumerator CoFadeIn()
        {
            TweenBanner.Reset();
            TweenProgress.Reset();
            TweenTips.Reset();

            TweenBanner.FadeIn();

            yield return new WaitForSeconds(0.2f);

            TweenProgress.FadeIn();

            yield return new WaitForSeconds(0.2f);

            TweenTips.FadeIn();

            yield return new WaitForSeconds(TweenTips.Length);
        }

        public void FadeOut()
        {
            StartCoroutine(CoFadeOut());
        }

        System.Collections.IEnumerator CoFadeOut()
        {
            // Polls each frame until the banner reports ready; if it never does, the fade-out
            // never starts and Ready stays false.
            while (!Banner.Ready)
                yield return 0;

            TweenBanner.FadeOut();

            yield return new WaitForSeconds(0.2f);

            TweenProgress.FadeOut();

            yield return new WaitForSeconds(0.2f);

            TweenTips.FadeOut();

            yield return new WaitForSeconds(TweenTips.Length);

            // Set only after the last tween's length has passed, so Ready means the whole fade-out
            // has finished.
            mFadeOutComplete = true;
        }

        /// <summary>
        /// Load [NewEffect] and [SceneItem] Assets
        /// </summary>
        System.Collections.IEnumerator CoLoadGameAssets()
        {
            AssetLoader.AssetFolder[] gameAssets = new AssetLoader.AssetFolder[] { AssetLoader.AssetFolder.NewEffect, AssetLoader.AssetFolder.SceneItem };
            int total = gameAssets.Length;

            Utility.SetActive(DownloadingAssetsLabel, true);
            Utility.SetActive(PercentageLabel, true);
            // With two folders the label reads "(0/2)" here, then "(1/2)" and "(2/2)" as each load
            // finishes.
            PercentageLabel.text = string.Format("({0}/{1})", 0, total);
            for (int i = 0; i < gameAssets.Length; i++)
            {
                // Each folder load is awaited before the next one starts.
                var unit = AssetLoader.Instance.Load(gameAssets[i], gameAssets[i].ToString());
                // Real time ignores Time.timeScale, so the logged load time is wall-clock time.
                float time = Time.realtimeSinceStartup;
                while (!unit.IsDone)
                {
                    SubProgressBar.value = unit.Progress;
                    yield return 0;
                }

                GoogleTracker.AssetLoadTiming(Time.realtimeSinceStartup - time, "配桌資源下載", unit.Name);
                if (Instance != null)
                {
                    // For example, after the first folder (i = 0) progress is 1 and the main bar
                    // is 0.5; after the second it is 1.0.
                    int progress = 0 + i + 1;
                    SubProgressBar.value = 1f;
                    MainProgressBar.value = (float)progress / (float)total;
                    PercentageLabel.text = string.Format("({0}/{1})", progress, total);
                }
            }

            Funnel.Log(Funnel.Node.download_game_asset_end, false);

            // The auto-join request is sent only after every folder has loaded.
            Client.Instance.AutoJoinGame2();
        }

        void Awake()
        {
            Instance = this;

            // Each subscription is removed in OnDestroy; OnToLobby shares the leave handler.
            Client.Instance.OnJudgeReady += Instance_OnJudgeReady;
            Client.Instance.OnLeaveRoom += Instance_OnLeaveRoom;
            Client.Instance.OnJoinGameInfoError += Instance_OnJoinGameInfoError;
            Client.Instance.OnToLobby += Instance_OnLeaveRoom;
            Client.Instance.OnAutoJoin += Instance_OnAutoJoin;

            CloseBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                Client.Instance.LeaveGame();
            });
        }

        void OnDestroy()
        {
            StopAllCoroutines();

            // Cleared so the next static call instantiates a fresh prefab.
            Instance = null;

            Client.Instance.OnJudgeReady -= Instance_OnJudgeReady;
            Client.Instance.OnLeaveRoom -= Instance_OnLeaveRoom;
            Client.Instance.OnJoinGameInfoError -= Instance_OnJoinGameInfoError;
            Client.Instance.OnToLobby -= Instance_OnLeaveRoom;
            Client.Instance.OnAutoJoin -= Instance_OnAutoJoin;
        }

        void Instance_OnJudgeReady()
        {
            // Events that arrive while the panel is hidden are ignored.
            if (!IsVisible) return;

            if (Instance != null)
            {
                if (CloseBtn.interactable)
                {
                    CloseBtn.interactable = false;
                    Utility.SetActive(CloseBtn, false);
                }
                Utility.SetActive(DownloadingAssetsLabel, true);
            }
        }

        void Instance_OnLeaveRoom(int result, params string[] messages)
        {
            if (!IsVisible) return;

            // Only result 1 acts: it clears Ready, hides the close button, zeroes the retry count
            // and closes the panel.
            if (result == 1)
            {
                mFadeOutComplete = false;
                CloseBtn.interactable = false;
                Utility.SetActive(CloseBtn, false);
                ReconnectCheck(false);
                UIPanelManager.Close(Instance);
            }
        }

        void Instance_OnAutoJoin(int result, params string[] messages)
        {
            switch (result)
            {
                // Result 0 closes the panel if it is showing and shows messages[0] localized, so
                // messages must hold at least one entry.
                case 0:
                    if (Instance != null && IsVisible)
                        UIPanelManager.Close(Instance);
                    LobbyAlertUI.AddMessage(Localization2.Localize(messages[0]));
                    break;
                case 1: break;
                // Result 2 removes the option to cancel.
                case 2:
                    if (CloseBtn.interactable)
                    {
                        CloseBtn.interactable = false;
                        Utility.SetActive(CloseBtn, false);
                    }
                    break;
            }
        }

        void Instance_OnJoinGameInfoError()
        {
            if (!IsVisible) return;

            // Once the retry limit is reached, the panel stops retrying and closes after choosing
            // a fallback.
            if (mReconnectNum >= RECONNECT_MAX_NUM)
            {
                if (!IsLobbyScene)
                {
                    // Outside the lobby it loads the lobby scene and sets the flag true unless
                    // SessionStatusCode is 2 or 3.
                    SceneMgr.LoadLevel("NewLobby");
                    MainGame.IsNotJudgeReconnect = Client.Instance.SessionStatusCode != 2 && Client.Instance.SessionStatusCode != 3;
                }
                else
                {
                    // In the lobby a confirm box opens: the first callback only zeroes the
                    // counter, the second zeroes it and retries at once.
                    CheckBoxUI.OpenUI(
                        string.Empty,
                        Localization2.GetLang("inf106"),
                        () => ReconnectCheck(false),
                        () => ReconnectCheck(true),
                        Localization2.GetLang("btn002"),
                        Localization2.GetLang("btn066"),
                        TextAnchor.MiddleCenter
                    );
                }
                UIPanelManager.Close(Instance);
            }
            else
            {
                // Invoke looks up Reconnecting by name, so renaming that method silently stops
                // retries.
                Invoke("Reconnecting", RECONNECT_TIMER);
            }
        }

        /// <summary>
        /// Both branches zero the counter; only true also sends a new auto-join request with -99.
        /// </summary>
        void ReconnectCheck(bool reconnect)
        {
            if (reconnect)
            {
                mReconnectNum = 0;
                Client.Instance.AutoJoinGame(-99);
            }
            else
            {
                mReconnectNum = 0;
            }
        }

        void Reconnecting()
        {
            // During retries the close button shows only in the lobby scene.
            CloseBtn.interactable = this.IsLobbyScene;
            Utility.SetActive(CloseBtn, this.IsLobbyScene);
            if (UIPanelManager.HasInstance)
                UIPanelManager.Close(Instance);
            Client.Instance.AutoJoinGame(-99);
            // The counter is raised after the request, and the next join-info error checks it
            // against the limit.
            mReconnectNum++;
        }
    }
}
