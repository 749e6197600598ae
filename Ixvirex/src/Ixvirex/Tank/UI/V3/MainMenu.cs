/*
 * Drives the lobby main menu: it wires its buttons to open chat, the shop, the garage,
 * recruitment, the leaderboard and the legion panel, and shows red-dot notifications on them. Show
 * plays the menu's enter or exit animation trigger and keeps the community side menu in step.
 * Start subscribes handlers to Client events and OnDestroy removes them, so server updates refresh
 * the upgrade hint and the notifications while the menu exists. Highlighting of the pressed button
 * follows UIPanelManager's pop list through SetButtonState. SaveCamera and RestoreCamera keep the
 * lobby camera pose while the garage is open.
 */
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3.Leaderboard;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3 {
	public class MainMenu : MonoBehaviour {
		[System.Serializable]
		public class MainMenuButton {
			public UIEnum.UI UID;
			public Animator animator;
		}

		[SerializeField] private Canvas UICanvas;

		/// <summary>
		/// Both SetButtonState and SetButtonPress search this list by UID; a UID with no entry is
		/// simply never highlighted.
		/// </summary>
		[SerializeField] private List<MainMenuButton> m_MainMenuButton;
		[SerializeField] private Button ChatBtn;
		[SerializeField] private Button BuyBtn;
		[SerializeField] private Button GaragaBtn;
		[SerializeField] private Button CrewBtn;
		[SerializeField] private Button RankingBtn;
		[SerializeField] private Button GuildBtn;

		public GameObject GaragaBtnGo { get { return GaragaBtn.gameObject; } }
		public GameObject CrewBtnGo { get { return CrewBtn.gameObject; } }

		[SerializeField] private Image GarageNotification;
		[SerializeField] private Image RankingNotification;
		[SerializeField] private Image GuildNotification;
		[SerializeField] private Image ChatNotification;
		/// <summary>
		/// Shown with alpha 1 and hidden with alpha 0 instead of being deactivated.
		/// </summary>
		[SerializeField] private CanvasGroup CanUpgradeHint;
		private Animator mAnimator;
		private int mStartHash;
		private int mEndHash;
		private int mButtonPressedHash;

		private bool MainMenuIsOpen;

		private Camera mCam;
		private Quaternion mCamRot;
		/// <summary>
		/// Vector3.zero means no pose has been saved yet, and RestoreCamera checks for it.
		/// </summary>
		private Vector3 mCamPos = Vector3.zero;
		[SerializeField] private RuntimeAnimatorController Controller;

		private void Awake() {
			mAnimator = GetComponent<Animator>();
			mStartHash = Animator.StringToHash("startTrigger");
			mEndHash = Animator.StringToHash("endTrigger");
			mButtonPressedHash = Animator.StringToHash("Pressed");
			// The upgrade hint starts hidden until UpdateUpgradeHint finds an affordable upgrade.
			CanUpgradeHint.alpha = 0.0f;
		}

		private void Start() {
			// When NewAnnounceUI.FromLogin is set, the menu is not shown at start.
			if (!NewAnnounceUI.FromLogin)
				Show(true);

			ChatBtn.onClick.AddListener(ChatBtn_Click);
			BuyBtn.onClick.AddListener(BuyBtn_Click);
			GaragaBtn.onClick.AddListener(GaragaBtn_Click);
			CrewBtn.onClick.AddListener(CrewBtn_Click);
			RankingBtn.onClick.AddListener(RankingBtn_Click);
			GuildBtn.onClick.AddListener(GuildBtn_Click);

			// Sets the garage dot at start, before any server event has come in.
			UpgradeNotification();

			Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
			Client.Instance.OnExclamationPrompt += Instance_OnRefreshMissionStatus;
			Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;

			Client.Instance.OnNextStrengthenPrompt += UpdateUpgradeHint;
			Client.Instance.OnUpdateMoney += UpdateUpgradeHint;

			UIPanelManager.AddPanelChangeListener(SetButtonState);

			// The request is sent only after the handlers above are attached.
			NetworkManager.Instance.WriteSocket("next_strengthen_prompt");
		}

		private void OnDestroy() {
			Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
			Client.Instance.OnExclamationPrompt -= Instance_OnRefreshMissionStatus;
			Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;

			Client.Instance.OnNextStrengthenPrompt -= UpdateUpgradeHint;
			Client.Instance.OnUpdateMoney -= UpdateUpgradeHint;

			UIPanelManager.RemovePanelChangeListener(SetButtonState);
		}

		private void Instance_OnFinishStrengthen(string tankOrSubId, int tankComponent, int level) {
			SetGarageNotification(true);
		}

		/// <summary>
		/// The prompts array is not read; the mission and legion dots come from the session flags.
		/// The mission dot is on if any one of the three mission-type flags is set.
		/// </summary>
		private void Instance_OnRefreshMissionStatus(string[] exclamationPrompts) {
			Lobby.Instance.Info.SetMissionNotification(
				Client.Instance.SessionInfo.RandomMissionNotification ||
				Client.Instance.SessionInfo.AchievementNotification ||
				Client.Instance.SessionInfo.ActivityNotification);

			SetGuildNotification(Client.Instance.SessionInfo.LegionNotification);
		}

		private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg) {
			UpdateUpgradeHint();
		}

		private void UpdateUpgradeHint() {
			// The hint shows if either a tank upgrade or a sub-weapon upgrade is possible and
			// affordable.
			CanUpgradeHint.alpha = Client.Instance.SessionInfo.CanAndHaveCoinToUpgradeTank ||
			                       Client.Instance.SessionInfo.CanAndHaveCoinToUpgradeSubWeapon
				? 1.0f
				: 0.0f;
		}

		private void ChatBtn_Click() {
			SoundMgr.ClickSound();
			SetButtonPress(UIEnum.UI.CHAT_MANAGER);

			U_ChatManager.Open(U_ChatManager.SendChannel.World);

			SetChatNotification(false);

			GoogleTracker.MainMenuLogEvent("聊天");
		}

		private void BuyBtn_Click() {
			SoundMgr.ClickMainMenuSound();

			IapManagerUGUI.OpenAfterRemoveAll();

			GoogleTracker.MainMenuLogEvent("儲值");
		}

		public void GaragaBtn_Click() {
			// Does nothing while the old lobby garage is already open.
			if (Lobby.Instance.Info.InOldLobbyGarage) {
				return;
			}

			SoundMgr.ClickMainMenuSound();

			SetButtonPress(global::UIEnum.UI.GARAGE);
			// Stores the camera pose before the garage opens so RestoreCamera can put it back
			// later.
			SaveCamera();
			GaragePortal.Initial(Lobby.Instance.UIRoot);

			Show(false);
		}

		private void CrewBtn_Click() {
			SoundMgr.ClickMainMenuSound();

			int neededLv;
			// Each of the locked buttons opens its panel only when CheckUnlock passes; otherwise
			// the click only plays the sound.
			if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.EliteRecruit, out neededLv)) {
				RecruitMenuUGUI.OpenAfterRemoveAll();
				Lobby.Instance.Info.ShowHomeBtn(true);

				GoogleTracker.MainMenuLogEvent("駕駛員招募");
			}
		}

		public void RankingBtn_Click() {
			SoundMgr.ClickMainMenuSound();

			int neededLv;
			if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.Ranking, out neededLv)) {
				UIPanelManager.RemovePops();
				Leaderboard.Leaderboard.Initial(Lobby.Instance.UIRoot);
				Lobby.Instance.Info.ShowHomeBtn(true);

				GoogleTracker.MainMenuLogEvent("排行榜");
			}
		}

		public void GuildBtn_Click() {
			SoundMgr.ClickMainMenuSound();

			int neededLv;
			if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.Legion, out neededLv)) {
				GoogleTracker.MainMenuLogEvent("軍團");
				U_Legion.Open(false);
			}
		}

		public void Show(bool show) {
			// Both triggers are cleared first because an Animator trigger stays set until it is
			// used, so after fast show/hide calls an old trigger could still fire.
			mAnimator.ResetTrigger(mStartHash);
			mAnimator.ResetTrigger(mEndHash);

			mAnimator.SetTrigger(show ? mStartHash : mEndHash);
			// The side menu with the community and legion buttons comes and goes with the main menu.
			CommunityMenu.Instance.Show(show);

			MainMenuIsOpen = show;
			// Opening the menu also refreshes the garage dot.
			if (show)
				UpgradeNotification();
		}

		public void UpgradeNotification() {
			// The garage dot is on if any tank or sub-weapon upgrade has finished.
			bool showNotification = UpgradeHelper.HasTankUpgradeDone() || UpgradeHelper.HasSubWeaponUpgradeDone();
			SetGarageNotification(showNotification);
		}

		public void SetChatNotification(bool s) { Utility.SetActive(ChatNotification, s); }

		public void SetGarageNotification(bool s) { Utility.SetActive(GarageNotification, s); }

		public void SetRankingNotification(bool s) { Utility.SetActive(RankingNotification, s); }

		public void SetGuildNotification(bool s) { Utility.SetActive(GuildNotification, s); }

		/// <summary>
		/// The uid argument is not read. The first entry in PopItems whose UID matches a menu
		/// button becomes the pressed one and all other buttons are released. If no open panel has
		/// a button, uidTemp stays NONE and every button is released.
		/// </summary>
		public void SetButtonState(UIEnum.UI uid) {
			var uidTemp = UIEnum.UI.NONE;

			//loop each UID from PopItem
			foreach (var item in UIPanelManager.PopItems) {
				var btn = m_MainMenuButton.Find(b => b.UID == item.UID);
				if (btn != null) {
					uidTemp = item.UID;
					break;
				}
			}

			foreach (var btn in m_MainMenuButton) {
				var isChecked = btn.UID == uidTemp;
				btn.animator.SetBool(mButtonPressedHash, isChecked);
			}
		}

		/// <summary>
		/// Only presses the matching button and releases none of the others; SetButtonState later
		/// resets the full set.
		/// </summary>
		public void SetButtonPress(UIEnum.UI uid) {
			var btn = m_MainMenuButton.Find(b => b.UID == uid);
			if (btn != null) {
				btn.animator.SetBool(mButtonPressedHash, true);
			}
		}

		public void UICanvasShow(bool enable) {
			UICanvas.enabled = enable;
		}

		public void SaveCamera() {
			// Camera.main is looked up only once and then cached.
			if (!mCam) {
				mCam = Camera.main;
			}
			mCamPos = mCam.transform.position;
			mCamRot = mCam.transform.rotation;
		}

		public void RestoreCamera() {
			// The pose is restored only if SaveCamera ran before, but the lobby camera trigger is
			// always applied.
			if (mCamPos != Vector3.zero) {
				mCam.transform.position = mCamPos;
				mCam.transform.rotation = mCamRot;
			}
			
			CameraMgr.LobbyTrigger(Controller);
		}
	}
}
