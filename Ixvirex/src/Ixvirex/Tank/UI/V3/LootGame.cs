/*
 * Runs the loot game lobby screen: Initial shows or creates the singleton, clears its data, opens
 * it as a panel and sends "loot_game_status". The server's reply reaches
 * Instance_OnLootGameStatus, which builds LootGameData, calls Refresh to lay out the widgets and
 * starts the tutorial coroutine. Refresh arms countdowns whose expiry calls RequestData again, so
 * the screen keeps re-fetching its state as the game period starts and ends. Other socket events
 * patch single pieces of the shown state (support driver, tank image, repair badge, report
 * notify), and buttons open sub-panels. The class also implements the table interfaces so that
 * TankCalculator can read the downloaded game data through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGame : MonoSingleton<LootGame>, IPopPanel, IDriverComboCsv, IDriverCsv, IDriverEffectCsv, IGrowDriverCsv, IBuffCsv, IDecalCsv, IGrowCsv, ITankCsv
    {
        public GameObject EndTimePanel;
        public CountdownText EndTimeCountdown;

        public GameObject NextTimePanel;
        public CountdownText NextTimeCountdown;

        public LootGameAPCountdown APCountdown;

        public Button SecretaryBtn;

        public Text Rank;
        public Image RankImage;
        public Image RangeImage;
        public Image PercentImage;
        public Text Score;

        public Button SupportBtn;
        public Image SupportImg;
        public Image SupportImgFrame;

        public Button TankBtn;
        public RawImage TankRawImg;
        public Image TankRepair;

        public Button FriendBtn;
        public Image FriendDriverImg;
        public RawImage FriendTankRawImg;
        public Text FriendName;
        public CountdownText FriendCountdownText;
        public GameObject NoFriendGO;

        public Button BattleReportBtn;
        public Button LeaderboardBtn;
        public Button RedeemBtn;
        public Button BattleBtn;
        public Image BattleReportNotify;

        public GameObject TipsArrow;

        #region variable
        /// <summary>
        /// Tint for the friend button when no friend is defending; ShowNoFriendHint applies it,
        /// while FRIEND is applied in Refresh when a defender exists.
        /// </summary>
        private readonly Color NO_FRIEND = new Color(191 / 255f, 191 / 255f, 191 / 255f);
        private readonly Color FRIEND = new Color(168 / 255f, 1, 0 / 255f);

        public LootGameData LootGameInfo { get { return mData; } }
        /// <summary>
        /// These table properties forward to GameDataDownloader, so the TankCalculator built in
        /// Awake reads the downloaded tables through this object.
        /// </summary>
        public Dictionary<string, TankDataElement> TankData { get { return GameDataDownloader.TankData; } }
        public Dictionary<string, GrowElement> GrowData { get { return GameDataDownloader.GrowData; } }
        public Dictionary<string, DecalElement> DecalData { get { return GameDataDownloader.DecalData; } }
        public Dictionary<string, DriverElement> DriverData { get { return GameDataDownloader.DriverData; } }
        public Dictionary<string, GrowElement> GrowDriverData { get { return GameDataDownloader.GrowDriverData; } }
        public Dictionary<string, DriverComboElement> DriverComboData { get { return GameDataDownloader.DriverComboData; } }
        public Dictionary<string, DriverEffectElement> DriverEffectData { get { return GameDataDownloader.DriverEffectData; } }
        public Dictionary<string, BuffElement> BuffData { get { return GameDataDownloader.BuffData; } }

        /// <summary>
        /// Null until a successful status reply arrives, and reset to null by Initial; most
        /// handlers and buttons check it before use.
        /// </summary>
        private LootGameData mData;
        /// <summary>
        /// Id of the tank whose image load last completed; Refresh skips reloading when the current
        /// tank matches it. It is set only in the load callback, so a Refresh before that callback
        /// loads the image again.
        /// </summary>
        private string mLoadedTankImgId;
        private string mLoadedFriendTankImgId;
        private TankCalculator mCalculator;
        #endregion

        #region static Initial
        /// <summary>
        /// Sets the with-friend scene before any data is known, and Refresh later corrects it.
        /// Instance is used right after AddPrefab, so the singleton must be assigned while the
        /// prefab is created.
        /// </summary>
        public static void Initial(RectTransform parent)
        {
            LobbySceneAnimator.Instance.LootGameWithFriend();
            if (Instance == null)
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGame"));
            else
                Instance.gameObject.SetActive(true);

            // Clearing the data keeps Refresh from running on the previous visit's values until
            // the new status reply arrives.
            Instance.mData = null;
            UIPanelManager.Open(Instance);
            Instance.RequestData();
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            // The same object is passed for all eight table interfaces.
            mCalculator = new TankCalculator(this, this, this, this, this, this, this, this);

            #region AddListener
            // These subscriptions last from Awake until OnDestroy and are not tied to enable or
            // disable, so the handlers still run while the panel is hidden. The activeInHierarchy
            // check in the status handler exists for that case.
            Client.Instance.OnLootGameStatus += Instance_OnLootGameStatus;
            Client.Instance.OnSetTankDesignate += Instance_OnSetTankDesignate;
            Client.Instance.OnLootDriver += Instance_OnLootDriver;
            Client.Instance.OnLootPlayerDetail += Instance_OnLootPlayerDetail;
            Client.Instance.OnTankRepair += Instance_OnTankRepair;
            Client.Instance.OnExclamationPrompt += Instance_OnExclamationPrompt;
            #endregion
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            #region RemoveListener
            Client.Instance.OnLootGameStatus -= Instance_OnLootGameStatus;
            Client.Instance.OnSetTankDesignate -= Instance_OnSetTankDesignate;
            Client.Instance.OnLootDriver -= Instance_OnLootDriver;
            Client.Instance.OnLootPlayerDetail -= Instance_OnLootPlayerDetail;
            Client.Instance.OnTankRepair -= Instance_OnTankRepair;
            Client.Instance.OnExclamationPrompt -= Instance_OnExclamationPrompt;
            #endregion
        }
        /// <summary>
        /// Asks for the garage tank number of the recent tank. When driver data is marked stale it
        /// also requests all driver info, and StartTeach waits for that flag to clear.
        /// </summary>
        private void Start()
        {
            #region AddListener
            SecretaryBtn.onClick.AddListener(SecretaryBtn_Click);
            SupportBtn.onClick.AddListener(SupportBtn_Click);
            TankBtn.onClick.AddListener(TankBtn_Click);
            FriendBtn.onClick.AddListener(FriendBtn_Click);
            BattleReportBtn.onClick.AddListener(BattleReportBtn_Click);
            LeaderboardBtn.onClick.AddListener(LeaderboardBtn_Click);
            RedeemBtn.onClick.AddListener(RedeemBtn_Click);
            BattleBtn.onClick.AddListener(BattleBtn_Click);
            #endregion

            Socket.WriteSocket(string.Format("get_garage_tank_number [\"{0}\"]", Client.Instance.SessionInfo.RecentTankId));
            if (LobbyData.isDriverNeedRefresh)
                Socket.WriteSocket("get_driver_all_info");
        }
        /// <summary>
        /// Picks the loot game tutorial step after a status reply. A disabled battle button means
        /// the play period has ended, so only the progress UI is closed. Otherwise it waits frame
        /// by frame until the driver refresh finishes, so AllDrivers is current before step 1 is
        /// chosen.
        /// </summary>
        private IEnumerator StartTeach()
        {
            if (!BattleBtn.enabled) { ProcessUI.CloseUI(); yield break; }

            while (LobbyData.isDriverNeedRefresh)
                yield return null;

            ProcessUI.CloseUI();

            int idx = TeachManager.GetTeachIndex(TeachScript.TeachType.LootGame);
            if (idx < 0)
                yield break;
            else if (idx == 0)
            {
                TeachManager.StartTeach(TeachScript.TeachType.LootGame, idx);
            }
            else if (idx == 1)
            {
                // Step 1 runs only if the player owns a driver and has no support driver set.
                // Otherwise the index is bumped, so the tutorial goes straight to step 2.
                if (LobbyData.AllDrivers.Count > 0 && string.IsNullOrEmpty(mData.Support))
                    TeachManager.StartTeach(TeachScript.TeachType.LootGame, idx);
                else
                    TeachManager.StartTeach(TeachScript.TeachType.LootGame, ++idx);
            }
        }



        #region Reg Event
        /** SocketRegister **/
        /// <summary> 掠奪遊戲狀態 </summary>
        private void Instance_OnLootGameStatus(int returnCode, Dictionary<string, object> dic, string errMsg)
        {
            // While a driver refresh is pending the progress UI stays open, and StartTeach closes
            // it after the wait ends. On an inactive panel it is closed here regardless, because
            // no coroutine will follow.
            if (!LobbyData.isDriverNeedRefresh)
                ProcessUI.CloseUI();
            if (!gameObject.activeInHierarchy)
            {
                ProcessUI.CloseUI();
                return;
            }

            // A return code of 1 means success, and every other code is shown as a socket error.
            if (returnCode == 1)
            {
                mData = new LootGameData(dic);
                Refresh();
                StartCoroutine(StartTeach());
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                ProcessUI.CloseUI();
            }
        }
        /// <summary> 設置出戰坦克 </summary>
        private void Instance_OnSetTankDesignate(bool success, string tankId, string errMsg)
        {
            if (success)
            {
                // The image is reloaded at the same 230 scale Refresh uses. mLoadedTankImgId is
                // not updated here.
                uGUITools.UGuiLoadingIcon(TankRawImg, tankId, Vector3.one * 230);
                // Exists is used only for its side effect: the first tank with a matching id sets
                // the repair badge, and the search stops there.
                LobbyData.AllTankInfo.Exists(t =>
                {
                    if (t.Id == tankId)
                    {
                        Utility.SetActive(TankRepair, t.RepairFlag);
                        return true;
                    }
                    return false;
                });
            }
        }
        /// <summary> 設置助陣機師 </summary>
        private void Instance_OnLootDriver(int returnCode, string driverIdOrErrMsg)
        {
            if (returnCode == 1)
            {
                if (mData == null) { DebugHelper.LogError("LootGame is null"); return; }

                // The reply carries the support driver's serial id. If no owned driver has that
                // id, the support is cleared with empty strings, and LoadDriverImage then hides
                // both images.
                var supDrv = LobbyData.AllDrivers.Find(d => d.SerialId == driverIdOrErrMsg);
                if (supDrv != null)
                    mData.SetSupport(supDrv.SerialId, supDrv.Id);
                else
                    mData.SetSupport(string.Empty, string.Empty);

                LoadDriverImage(SupportImg, SupportImgFrame, mData.SupportImg);
            }
            else
                LobbyAlertUI.AddSocketError(driverIdOrErrMsg);
        }
        /// <summary> 至掠奪遊戲查看玩家檔案 </summary>
        private void Instance_OnLootPlayerDetail(int returnCode, Dictionary<string, object> data, string errMsg)
        {
            if (returnCode == 1)
            {
                // Fills the shared session info from the reply, using this screen's tank table and
                // calculator, before the personal info page opens in its loot-detail mode.
                Client.Instance.SessionInfoUI.RefreshByLootPlayerDetail(data, TankData, mCalculator);
                U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.LootPlayerDetail);
            }
            else
                LobbyAlertUI.AddSocketError(errMsg);
        }
        /// <summary> 修理坦克 </summary>
        private void Instance_OnTankRepair(bool success, string tankId, string errMsg)
        {
            if (success)
                Utility.SetActive(TankRepair, false);
        }
        private void Instance_OnExclamationPrompt(string[] exclamationPrompts)
        {
            SetNotify();
        }
        /// <summary> 設置掠奪遊戲防守的友軍 </summary>
        public void SetDefFriend(LootGameFriend friend, string tank, int defDuration)
        {
            if (mData != null)
            {
                if (friend != null)
                    mData.SetDefFriend(friend.Tag, friend.Name, tank, friend.DriverImageId, defDuration);
                else
                    mData.SetDefFriend(null, null, null, null, 0);
            }
            else
                DebugHelper.LogError("LootGame.SetDefFriend(), data is null");
        }
        #endregion

        #region Btn Event
        private void SecretaryBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            LootGameSecretary.OpenUI();
        }
        private void SupportBtn_Click()
        {
            if (mData == null) return;
            SoundMgr.ClickSound();

            HideTips();
            // The selection callback sends "loot_driver" only when the chosen driver differs from
            // the current support. The reply is handled by Instance_OnLootDriver.
            SelectTankDriversUI.OpenUI(mData.Support, (support) =>
            {
                if (mData == null || mData.Support != support)
                    Socket.WriteSocket(Socket.CombineString("loot_driver", support));
            });
        }
        private void TankBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.LootMode);
        }
        private void FriendBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            LootGameChooseFriend.Initial(Lobby.Instance.UITop, false);
        }
        private void BattleReportBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            LootGameBattleReport.OpenUI();
        }
        private void LeaderboardBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            LootGameLeaderboard.Initial(Lobby.Instance.UITop, false);
        }
        private void RedeemBtn_Click()
        {
            SoundMgr.ClickSound();
            HideTips();
            LootGameRedeem.Initial(Lobby.Instance.UITop);
        }
        private void BattleBtn_Click()
        {
            if (mData == null) return;
            SoundMgr.ClickSound();

            HideTips();
            // With less AP than one game costs, the buy-AP panel opens; otherwise the enemy picker
            // opens. For example, 2 AP against a cost of 3 opens the purchase panel.
            if (mData.APNow < mData.GameAP)
                LootGameBuyAP.Initial(mData, null);
            else
                LootGameChooseEnemy.Initial(Lobby.Instance.UITop, LootGameChooseEnemy.EnemyGroup.Noraml);
        }
        #endregion

        /// <summary>
        /// Needs mData to be set. After EndTime the finish scene is shown, and the final report
        /// opens only once FinalTime has also passed and LootGameFinishReport agrees. Before
        /// EndTime the scene depends on whether a friend is defending.
        /// </summary>
        private void Refresh()
        {
            // 更換場景
            if (DateTime.Now > mData.EndTime)
            {
                LobbySceneAnimator.Instance.LootGameFinishScene();
                // 顯示排名
                if (DateTime.Now > mData.FinalTime && LootGameFinishReport.ShouldShowReport(mData))
                    LootGameFinishReport.Initial(mData, null);
            }
            else
            {
                if (mData.HaveDefenceFriendNow)
                    LobbySceneAnimator.Instance.LootGameWithFriend();
                else
                    LobbySceneAnimator.Instance.LootGameNoFriend();
            }

            // 是否顯示闖關按鈕
            var showBtn = mData.EndTime > DateTime.Now;
            // showBtn is true only while the period is running. It decides which of the two
            // countdown panels shows and whether the tank and friend buttons exist at all.
            BattleBtn.enabled = showBtn;
            BattleBtn.image.color = showBtn ? new Color(1, 1, 1) : new Color(0.5f, 0.5f, 0.5f);
            // The button label is a localized format with the AP cost filled in.
            BattleBtn.GetComponentInChildren<Text>().text = string.Format(Localization2.GetLang("loot015"), mData.GameAP);

            // 下次開始倒數
            NextTimePanel.SetActive(!showBtn);
            // When either countdown expires, RequestData fetches fresh status, which calls Refresh
            // again. This is how the screen switches between the running and waiting states.
            if (!showBtn)
                NextTimeCountdown.Countdown(mData.NextTime, () => { RequestData(); }, string.Empty);

            // 結束時間倒數
            EndTimePanel.SetActive(showBtn);
            if (showBtn)
                EndTimeCountdown.Countdown(mData.EndTime, () => { RequestData(); }, string.Empty);

            // 按鈕設定
            Utility.SetActive(TankBtn, showBtn);
            Utility.SetActive(FriendBtn, showBtn);

            // AP
            APCountdown.Refresh(mData);

            // 排名
            LoadData(mData.Rank, mData.Range, mData.Percent, mData.Score, Rank, RankImage, RangeImage, PercentImage, Score);

            // 機師
            LoadDriverImage(SupportImg, SupportImgFrame, mData.SupportImg);

            // 出戰坦克
            if (TankBtn.gameObject.activeInHierarchy)
            {
                var tankId = Client.Instance.SessionInfo.RecentTankId;
                if (mLoadedTankImgId != tankId)
                {
                    LobbyData.AllTankInfo.Exists(t =>
                    {
                        if (t.Id == tankId)
                        {
                            Utility.SetActive(TankRepair, t.RepairFlag);
                            return true;
                        }
                        return false;
                    });

                    uGUITools.UGuiLoadingIcon(TankRawImg, tankId, Vector3.one * 230, (id, rectTrans, img) => { mLoadedTankImgId = id; });
                }
            }

            // 防守的朋友
            if (FriendBtn.gameObject.activeInHierarchy)
            {
                if (mData.HaveDefenceFriendNow)
                {
                    NoFriendGO.SetActive(false);
                    FriendBtn.image.color = FRIEND;
                    FriendName.text = mData.DefenceFriendNameWithTag;
                    Utility.SetActive(FriendTankRawImg, true);

                    // The friend's tank image is reloaded only when the defending tank differs
                    // from the last completed load.
                    if (mLoadedFriendTankImgId != mData.DefenceFriendTank)
                        uGUITools.UGuiLoadingIcon(FriendTankRawImg, mData.DefenceFriendTank, Vector3.one * 230, (id, rectTrans, img) => { mLoadedFriendTankImgId = id; });

                    // A driver id of "0" or an empty id means there is no driver figure to show.
                    if (string.IsNullOrEmpty(mData.DefenceFriendDriver) || mData.DefenceFriendDriver == "0")
                        Utility.SetActive(FriendDriverImg, false);
                    else
                    {
                        Utility.SetActive(FriendDriverImg, true);
                        uGUITools.UGUILoadDriverFigure(FriendDriverImg, mData.DefenceFriendDriver, uGUILoadDriverFigure.SIZE_180x220, null);
                    }

                    Utility.SetActive(FriendCountdownText, true);
                    // When the defence time runs out, the widgets switch to the no-friend look
                    // locally, without sending a new request.
                    FriendCountdownText.Countdown(mData.DefenceFriendTime, ShowNoFriendHint, string.Empty);
                }
                else
                    ShowNoFriendHint();
            }

            // Advances a running tutorial once the screen has been filled in.
            if (TeachManager.Guideing)
                TeachManager.StepEndGoNext(1104);
        }
        /// <summary>
        /// Resets every friend widget to the empty state. It is also the expiry callback of the
        /// friend defence countdown.
        /// </summary>
        private void ShowNoFriendHint()
        {
            NoFriendGO.SetActive(true);
            FriendBtn.image.color = NO_FRIEND;
            FriendName.text = string.Empty;
            Utility.SetActive(FriendTankRawImg, false);
            Utility.SetActive(FriendDriverImg, false);
            Utility.SetActive(FriendCountdownText, false);
        }

        /// <summary>
        /// Shows a progress overlay, then asks the server for the loot game status, and the reply
        /// arrives in Instance_OnLootGameStatus. If ProcessUI runs the given callback, a message is
        /// shown and the top panel is closed.
        /// </summary>
        private void RequestData()
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), () =>
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf184"));
                UIPanelManager.CloseLast();
            }, 10);
            Socket.WriteSocket("loot_game_status");
        }

        public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_UI; } }
        /// <summary>
        /// Hides the lobby's top info, menu and info UI for this full-screen panel. Refresh runs
        /// only when data is already present, so the first open after Initial waits for the server
        /// reply.
        /// </summary>
        public void OpenPopUI(bool isPush, params object[] args)
        {
            Lobby.Instance.Info.TopInfo.ShowTopInfo(TopInfoManager.TopInfoType.None);
            Lobby.Instance.Info.TopInfo.ShowRightInfo(false);
            Lobby.Instance.MainMenu.Show(false);
            Lobby.Instance.Info.ShowUI(false);

            gameObject.SetActive(true);
            if (mData != null)
                Refresh();
            SetNotify();
        }
        /// <summary>
        /// Reverses OpenPopUI: the tip arrow is hidden, the lobby scene and info UI come back, and
        /// the panel is deactivated.
        /// </summary>
        public void ClosePopUI()
        {
            HideTips();
            LobbySceneAnimator.Instance.RootScene();
            Lobby.Instance.Info.ShowUI(true);
            gameObject.SetActive(false);
        }

        #region Load
        /// <summary>
        /// Static so that other panels can draw the same rank, range, percent and score set.
        /// </summary>
        public static void LoadData(int rank, string range, int percent, int score, Text rankText, Image rankImg, Image rangeImg, Image percentImg, Text scoreText)
        {
            LoadRank(rankText, rankImg, rank);
            LoadRangeImg(rangeImg, range);
            LoadPercentImg(percentImg, percent);
            scoreText.text = score.ToString();
        }
        /// <summary>
        /// Ranks 1 to 10 use a sprite and hide the text; for example, rank 3 loads
        /// "LootGame-icon_rank_03". Ranks above 10 show the number as text, and a rank of 0 or
        /// below hides both.
        /// </summary>
        public static void LoadRank(Text text, Image image, int rank)
        {
            Utility.SetActive(text, rank > 10);
            text.text = rank.ToString();

            if (rank >= 1 && rank <= 10)
            {
                Utility.SetActive(image, true);
                UGUISpriteTool.ChangerSprite(image, string.Format("LootGame-icon_rank_{0:D2}", rank));
                image.SetNativeSize();
            }
            else
                Utility.SetActive(image, false);
        }
        /// <summary>
        /// An empty or null range hides the image; otherwise the range string is appended to the
        /// sprite name.
        /// </summary>
        public static void LoadRangeImg(Image img, string range)
        {
            if (string.IsNullOrEmpty(range))
                Utility.SetActive(img, false);
            else
            {
                Utility.SetActive(img, true);
                UGUISpriteTool.ChangerSprite(img, "LootGame-icon_range_" + range);
                img.SetNativeSize();
            }
        }
        /// <summary>
        /// -1 means no percent, and the image is hidden. Any other value is appended to the sprite
        /// name as it is.
        /// </summary>
        public static void LoadPercentImg(Image img, int percent)
        {
            Utility.SetActive(img, percent != -1);
            if (percent != -1)
            {
                UGUISpriteTool.ChangerSprite(img, "LootGame-icon_percentage_" + percent);
                img.SetNativeSize();
            }
        }
        #region driver image
        /// <summary>
        /// Shows a driver figure and a rank frame, or hides both for "0" or an empty id. A driver
        /// id with no DriverData entry still shows the figure, but the frame is hidden and an error
        /// is logged.
        /// </summary>
        public static void LoadDriverImage(Image driverImg, Image frameImg, string driverImgId)
        {
            if (driverImgId == "0" || string.IsNullOrEmpty(driverImgId))
            {
                Utility.SetActive(driverImg, false);
                Utility.SetActive(frameImg, false);
            }
            else
            {
                var size = uGUILoadDriverFigure.SIZE_60x70;
                Utility.SetActive(driverImg, true);
                uGUITools.UGUILoadDriverFigure(driverImg, driverImgId, size, (id, rectTrans, image) =>
                {
                    rectTrans.anchorMin = rectTrans.anchorMax = rectTrans.pivot = new Vector2(0.5f, 1);
                    rectTrans.anchoredPosition = Vector2.zero;
                    var parent = rectTrans.parent as RectTransform;
                    var parentSize = parent.sizeDelta;
                    // The figure is pinned top-centre, fills the parent's width and keeps the
                    // size's height-to-width ratio. For a size of 60 by 70 and a parent 120 wide,
                    // the height becomes 140.
                    rectTrans.sizeDelta = new Vector2(parentSize.x, (size.y / size.x) * parentSize.x);
                });

                DriverElement dte;
                if (GameDataDownloader.DriverData.TryGetValue(driverImgId, out dte))
                {
                    Utility.SetActive(frameImg, true);
                    // Ranks 2 to 5 get a star frame, such as "LootGame-frame_3star_s" for rank 3,
                    // and every other rank gets the common frame.
                    if (dte.Rank >= 2 && dte.Rank <= 5)
                        UGUISpriteTool.ChangerSprite(frameImg, string.Format("LootGame-frame_{0}star_s", dte.Rank));
                    else
                        UGUISpriteTool.ChangerSprite(frameImg, "LootGame-common_frame2");
                }
                else
                {
                    Utility.SetActive(frameImg, false);
                    DebugHelper.LogError("cant find driver data:" + driverImgId);
                }
            }
        }
        #endregion
        #endregion

        #region For Teach
        /// <summary>
        /// Shows and animates the tutorial arrow for a secretary page. It uses mData, so data must
        /// be loaded. Page 2 points at the battle area only while the period runs, and hides the
        /// arrow after EndTime. Pages not listed keep the arrow wherever it was last placed.
        /// </summary>
        public void ShowTips(LootGameSecretary.NowShowTip tip)
        {
            TipsArrow.SetActive(true);
            TipsArrow.GetComponentInChildren<DaikonForge.Tween.Components.TweenVector2Property>().Play();

            var rt = TipsArrow.GetComponent<RectTransform>();
            switch (tip)
            {
                case LootGameSecretary.NowShowTip.page2:
                    if (DateTime.Now > mData.EndTime)
                    {
                        TipsArrow.GetComponentInChildren<DaikonForge.Tween.Components.TweenVector2Property>().Stop();
                        TipsArrow.SetActive(false);
                    }
                    else
                        rt.anchoredPosition = new Vector2(230f, 73f);
                    break;
                case LootGameSecretary.NowShowTip.page3:
                    rt.anchoredPosition = new Vector2(-105f, -220f);
                    break;
                case LootGameSecretary.NowShowTip.page4:
                    rt.anchoredPosition = new Vector2(120f, -220f);
                    break;
                case LootGameSecretary.NowShowTip.page5:
                    rt.anchoredPosition = new Vector2(-340f, -220f);
                    break;
            }
        }
        /// <summary>
        /// Stops the tween before hiding the arrow. Every button handler calls this so that a tip
        /// arrow never stays over a newly opened panel.
        /// </summary>
        private void HideTips()
        {
            if (TipsArrow.activeInHierarchy)
            {
                TipsArrow.GetComponentInChildren<DaikonForge.Tween.Components.TweenVector2Property>().Stop();
                TipsArrow.SetActive(false);
            }
        }
        #endregion

        #region Check is need show red notify
        /// <summary>
        /// The red dot on the battle report button follows the session's defense report flag. It is
        /// refreshed on open and on each exclamation prompt event.
        /// </summary>
        private void SetNotify()
        {
            BattleReportNotify.enabled = Client.Instance.SessionInfo.DefenseReportNotification;
        }
        #endregion
    }
}
