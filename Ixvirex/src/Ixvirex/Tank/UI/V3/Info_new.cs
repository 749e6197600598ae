/*
 * Drives the lobby's top bar: level, experience, rank, name and flag, the currency and stat
 * readouts, a slide-out panel of extra stats, and a set of reward and gift-pack shortcut buttons.
 * Start wires every button, subscribes to client events and fills the bar at once by calling
 * Instance_OnSessionStatus with an OK result; OnDestroy removes those same handlers. Every
 * money-related event ends in Instance_OnUpdateMoney, which rereads SessionInfo. Other lobby code
 * sets visibility through the public Show and Set methods, which also check whether GameModeUI is
 * open and read the static flags of the reward UIs.
 */
using UnityEngine;
using UnityEngine.UI;
using DaikonForge.Tween.Components;
using System.Collections;
using System;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class Info_new : MonoBehaviour
	{
		[SerializeField]
		private UGUISpriteScriptable m_FlagRank;

		// Top UI
		[SerializeField]
		private GameObject m_TopUI;
		[SerializeField]
		private Button m_HomeBtn;
		[SerializeField]
		private Animator m_HomeBtnAnimator;

		[SerializeField]
		private Image m_ExpBar;
		[SerializeField]
		private Text m_Level;
		[SerializeField]
		private Button m_ProfileBtn;
		[SerializeField]
		private Image m_Flag;
		[SerializeField]
		private Image m_Rank;
		[SerializeField]
		private Text m_NameTxt;
		[SerializeField]
		private Button m_MoreMagnetBtn;
		[SerializeField]
		private Text m_MagnetTxt;
		[SerializeField]
		private Image m_MagnetBar;
		[SerializeField]
		private Text m_FuelTxt;
		[SerializeField]
		private Image m_FuelBar;
		[SerializeField]
		private Button m_MoreMoneyBtn;
		[SerializeField]
		private Text m_GoldTxt;
		[SerializeField]
		private Button m_MoreTcoinBtn;
		[SerializeField]
		private Text m_TcoinTxt;
		[SerializeField]
		private RectTransform m_OtherInfoRT;
		[SerializeField]
		private Button m_OtherInfoBtn;
		[SerializeField]
		private Text m_RecruitmentTxt;
		[SerializeField]
		private Text m_DriverScoreTxt;
		[SerializeField]
		private TweenVector2Property m_OtherUITween;
		[SerializeField]
		private Lobby2TweenRotation m_ArrowTween;
		[SerializeField]
		private LostFocusExtension m_LostFocusEx;
		/// <summary>
		/// True while the extra-stats panel is shown or sliding in; only ShowOtherInfoPanel changes
		/// it.
		/// </summary>
		private bool mShowOtherInfo;

		[SerializeField]
		private Button m_AnnounceBtn;

		[SerializeField]
		private Button m_NewUserBonusBtn;
		[SerializeField]
		private Image m_NewUserBonusNotify;
		[SerializeField]
		private MarqueeText m_NewUserBonusText;

		[SerializeField]
		private Button m_VipBonusBtn;
		[SerializeField]
		private CountdownText m_VipBonusCountdown;

		[SerializeField]
		private Button m_NewbieGiftpackBtn;
		[SerializeField]
		private MarqueeText m_NewbieGiftpackText;
		/// <summary>
		/// Gates the newbie gift-pack button, which ShowNewbieGiftpackBtn shows only when this is
		/// set, the caller asks for it, no petty pack is showing and GameModeUI is open.
		/// </summary>
		public bool IsShowNewbieGiftpackBtn;

		[SerializeField]
		private Button m_PettyGiftpackBtn;
		[SerializeField]
		private CountdownText m_PettyGiftpackCountdown;
		[SerializeField]
		private CanvasGroup m_PettyGiftpackBtnVisible;
		[SerializeField]
		private MarqueeText m_PettyGiftpackText;
		/// <summary>
		/// Gates the petty gift-pack button, which takes precedence over the newbie pack; cleared
		/// when its countdown ends.
		/// </summary>
		public bool IsShowPettyGiftpackBtn;

		[SerializeField]
		private Button m_LevelRewardBtn;
		[SerializeField]
		private Image m_LevelRewardNotify;
		[SerializeField]
		private MarqueeText m_LevelRewardText;

		[SerializeField]
		private DriverFilterBtn m_DriverFilterBtn;

		[SerializeField]
		private TopInfoManager m_TopInfo;
		public TopInfoManager TopInfo
		{
			get { return m_TopInfo; }
		}

		private int mStartHash;
		private int mEndHash;

		void Awake()
		{
			mStartHash = Animator.StringToHash("startTrigger");
			mEndHash = Animator.StringToHash("endTrigger");
		}

		void Start()
		{
			m_HomeBtn.onClick.AddListener(HomeBtn_Click);
			m_ProfileBtn.onClick.AddListener(ProfileBtn_Click);
			m_MoreMagnetBtn.onClick.AddListener(MoreMagnetBtn_Click);
			// Both currency buttons share one handler: the gold button passes type 0 and the
			// tank-coin button passes 1.
			m_MoreMoneyBtn.onClick.AddListener(() => { MoreMoneyBtn_Click(); });
			m_MoreTcoinBtn.onClick.AddListener(() => { MoreMoneyBtn_Click(1); });
			m_OtherInfoBtn.onClick.AddListener(ShowOtherInfoPanel);

			m_AnnounceBtn.onClick.AddListener(AnnounceBtn_Click);

			m_NewUserBonusBtn.onClick.AddListener(NewUserBonusBtn_Click);

			m_VipBonusBtn.onClick.AddListener(VipBonusBtn_Click);

			m_NewbieGiftpackBtn.onClick.AddListener(NewbieGiftpackBtn_Click);

			m_PettyGiftpackBtn.onClick.AddListener(PettyGiftpackBtn_Click);

			m_LevelRewardBtn.onClick.AddListener(LevelRewardBtn_Click);

			Client.Instance.OnUpdateNameAndFlag += Instance_OnUpdateNameAndFlag;
			Client.Instance.OnCurrentVipExpire += Instance_OnCurrentVipExpire;
			Client.Instance.OnSessionStatus += Instance_OnSessionStatus;
			Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
			Client.Instance.OnCurrentRob += Instance_OnCurrentRob;
			Client.Instance.OnLobbyExp2LvReward += Instance_OnLobbyExp2LvReward;

			// A login reward that has already arrived is applied now; otherwise the handler waits
			// for the event.
			if (Client.Instance.LoginReward == null)
			{
				Client.Instance.OnLoginReward += Instance_OnLoginReward;
			}
			else
			{
				Instance_OnLoginReward();
			}

			// Treats the current session as logged in so that level, flag, name and money are
			// filled without waiting for a session event.
			Instance_OnSessionStatus((int)Define.LoginResult.OK);

			// Focus loss slides an open panel closed; the running tween is stopped first because
			// ShowOtherInfoPanel returns early while the tween plays.
			m_LostFocusEx.onLostFocus.AddListener(() =>
			{
				if (mShowOtherInfo)
				{
					m_OtherUITween.Stop();
					ShowOtherInfoPanel();
				}
			});

			// init
			m_FuelBar.fillAmount = 0f;

			StartCoroutine(UpdateBars());
		}

		IEnumerator UpdateBars()
		{
			while (true)
			{
				// Same recovery fraction as the money dropdown, e.g. 60 s elapsed of a 120 s
				// RobRecoverTime gives 0.5, and a full magnet count shows 0.
				m_MagnetBar.fillAmount = Client.Instance.SessionInfo.Rob >= Client.Instance.SessionInfo.RobMax ? 0f
					: (float)(DateTime.Now - Client.Instance.SessionInfo.RobLastUpdate).TotalSeconds / Client.Instance.SessionInfo.RobRecoverTime;
				yield return new WaitForSeconds(1f);
			}
		}

		void OnDestroy()
		{
			Client.Instance.OnUpdateNameAndFlag -= Instance_OnUpdateNameAndFlag;
			// Removing a handler that Start never added, which happens when LoginReward was
			// already set, has no effect on a C# event.
			Client.Instance.OnLoginReward -= Instance_OnLoginReward;
			Client.Instance.OnCurrentVipExpire -= Instance_OnCurrentVipExpire;
			Client.Instance.OnSessionStatus -= Instance_OnSessionStatus;
			Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
			Client.Instance.OnCurrentRob -= Instance_OnCurrentRob;
			Client.Instance.OnLobbyExp2LvReward -= Instance_OnLobbyExp2LvReward;
		}

		void HomeBtn_Click()
		{
			SoundMgr.ClickSound();
			// Outside the tutorial the panel manager is unlocked before the last panel closes;
			// during the guide it stays locked and step 1 is advanced.
			if (!TeachManager.Guideing)
			{
				UIPanelManager.UnLock();
			}
			UIPanelManager.CloseLast();

			if (TeachManager.Guideing)
			{
				TeachManager.StepEndGoNext(1);
			}
		}

		void ProfileBtn_Click()
		{
			SoundMgr.ClickSound();
			DebugWindow.UnLockCmd(487);
			U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.Mystate);
		}

		void MoreMagnetBtn_Click()
		{
			SoundMgr.ClickSound();
			SupplementUI.OpenUI(SupplementUI.SupplementType.Magnet);
		}

		void MoreFuelBtn_Click()
		{
			SoundMgr.ClickSound();
			Debug.Log("FuelPlusBtn_Click");
			SupplementUI.OpenUI(SupplementUI.SupplementType.Fuel);
		}

		/// <summary>
		/// type is passed on to IapManagerUGUI.Open, and the click is logged as an IapPlus event.
		/// </summary>
		void MoreMoneyBtn_Click(int type = 0)
		{
			SoundMgr.ClickSound();
			IapManagerUGUI.Open(type);
			EventTriggerLog.ClickEvent(EventTriggerLog.EventType.IapPlus);
		}

		void ShowOtherInfoPanel()
		{
			// A toggle during a slide is dropped, which keeps the flag and the panel position in
			// step.
			if (m_OtherUITween.IsPlaying == true)
			{
				return;
			}

			if (!mShowOtherInfo)
			{
				mShowOtherInfo = true;
			}
			else
			{
				mShowOtherInfo = false;
			}

			// The slide starts from wherever the panel is now, so a stopped tween resumes from its
			// current position; showing targets y 140 and hiding targets y 320.
			m_OtherUITween.StartValue = m_OtherInfoRT.anchoredPosition;
			if (mShowOtherInfo)
			{
				m_OtherUITween.EndValue = new Vector2(0, 140);
				m_ArrowTween.Show(false);

				if (TeachManager.Guideing)
				{
					TeachManager.StepEndGoNext(701);
				}
			}
			else
			{
				m_OtherUITween.EndValue = new Vector2(0, 320);
				m_ArrowTween.Hide(false);

				if (TeachManager.Guideing)
				{
					TeachManager.StepEndGoNext(702);
				}
			}

			m_OtherUITween.Play();

			// Step 801 is advanced on every toggle, whether TeachManager.Guideing is set or not,
			// after the guided step 701 or 702.
			TeachManager.StepEndGoNext(801);
		}

		void AnnounceBtn_Click()
		{
			SoundMgr.ClickSound();
			AnnounceUI.OpenUI(Client.Instance.LobbyAnnounce);
		}

		void VipBonusBtn_Click()
		{
			SoundMgr.ClickSound();
			VipUI.OpenUI();
		}

		void NewbieGiftpackBtn_Click()
		{
			SoundMgr.ClickSound();
			FirstStoreRewardUI.OpenUI();
		}

		void PettyGiftpackBtn_Click()
		{
			SoundMgr.ClickSound();

			NewbiePettyGiftUI.OpenUI(false);
		}

		void NewUserBonusBtn_Click()
		{
			SoundMgr.ClickSound();

			Lobby.Instance.CheckNewUserLoginReward(); // 开启签到后清除图标

			// Open new user login panel
			NewUserBonusUI.OpenUI();
		}

		void LevelRewardBtn_Click()
		{
			SoundMgr.ClickSound();

			NewbieLevelRewardUI.OpenUI();
		}

		public void ShowUI(bool state)
		{
			// When hiding, an open or moving panel is first stopped and toggled through
			// ShowOtherInfoPanel, which also advances its tutorial steps.
			if (!state)
			{
				if (m_OtherUITween.IsPlaying || mShowOtherInfo == true)
				{
					m_OtherUITween.Stop();
					ShowOtherInfoPanel();
				}
			}
			m_TopUI.SetActive(state);
		}

		public void ShowHomeBtn(bool show)
		{
			AnimatorShow(m_HomeBtnAnimator, show);
		}

		public void ShowAnnounceBtn(bool isShow)
		{
			Utility.SetActive(m_AnnounceBtn, isShow);
		}

		public void ShowNewbieGiftpackBtn(bool isShow)
		{
			// A petty gift pack that is showing forces the newbie pack hidden and skips its label
			// update.
			if (IsShowPettyGiftpackBtn) isShow = false;

			if (IsShowNewbieGiftpackBtn && isShow && GameModeUI.Instance.IsOpen)
			{
				Utility.SetActive(m_NewbieGiftpackBtn, true);
			}
			else
			{
				Utility.SetActive(m_NewbieGiftpackBtn, false);
			}

			if (isShow)
			{
				m_NewbieGiftpackText.SetText(Localization2.Localize("gif135"));
			}
		}

		public void ShowPettyGiftpackBtn(bool isShow)
		{
			bool show = IsShowPettyGiftpackBtn && isShow && GameModeUI.Instance.IsOpen;

			// Using "Utility.SetActive" or GameObject.SetActive(false) will hide before next time ui open.
			// Do not know why yet, so use "CanvasGroup.alpha"
			m_PettyGiftpackBtnVisible.alpha = (show) ? 1f : 0f;
			// With interactable and blocksRaycasts also off, the hidden button neither shows nor
			// takes clicks, while its GameObject stays active.
			m_PettyGiftpackBtnVisible.interactable = show;
			m_PettyGiftpackBtnVisible.blocksRaycasts = show;

			if (isShow)
			{
				m_PettyGiftpackText.SetText(Localization2.Localize("iap155"));
			}
		}

		public void SetPettyGiftpackTime(int remainTime)
		{
			m_PettyGiftpackCountdown.Countdown(remainTime, OnPettyGiftpackCountdownEnd);
		}

		/// <summary>
		/// When the petty pack expires its flag is cleared first, so the following
		/// ShowNewbieGiftpackBtn(true) is no longer overridden and the newbie pack can appear.
		/// </summary>
		private void OnPettyGiftpackCountdownEnd()
		{
			IsShowPettyGiftpackBtn = false;
			ShowPettyGiftpackBtn(false);
			ShowNewbieGiftpackBtn(true);
		}

		public void SetLevelRewardVisible(bool isLobby)
		{
			// A missing GameModeUI counts as closed. The button needs game mode, the lobby and the
			// icon flag, while the notify badge depends only on the two static flags.
			var isGameMode = GameModeUI.Instance != null ? GameModeUI.Instance.IsOpen : false;
			var isShowIcon = NewbieLevelRewardUI.isShowLobbyIcon;
			var isShowNotify = NewbieLevelRewardUI.isShowNotify;

			Utility.SetActive(m_LevelRewardBtn, (isGameMode && isLobby && isShowIcon));
			m_LevelRewardNotify.enabled = isShowIcon && isShowNotify;

			if (isLobby)
			{
				m_LevelRewardText.SetText(Localization2.Localize("btn103"));
			}
		}

		public void ShowNewUserBonusBtn(bool isShow)
		{
			var isGameMode = GameModeUI.Instance != null ? GameModeUI.Instance.IsOpen : false;
			var isShowNotify = NewUserBonusUI.IsShowNotify;
			var isShowBtn = NewUserBonusUI.IsShowBtn;

			// The button needs game mode, the caller's request and NewUserBonusUI.IsShowBtn; the
			// badge ignores game mode.
			Utility.SetActive(m_NewUserBonusBtn, isGameMode && isShow && isShowBtn);
			m_NewUserBonusNotify.enabled = isShow && isShowNotify;

			if (isShow)
			{
				m_NewUserBonusText.SetText(Localization2.Localize("sign001"));
			}
		}

		public void ShowVipBonusBtn(int time)
		{
			var isGameMode = GameModeUI.Instance != null ? GameModeUI.Instance.IsOpen : false; // loading 時會過

			// Outside game mode the VIP button is hidden whatever the time is.
			if (isGameMode)
			{
				Instance_OnCurrentVipExpire(time);
			}
			else // for Bug #31326
			{
				Utility.SetActive(m_VipBonusBtn, false);
			}
		}

		void AnimatorShow(Animator animator, bool show)
		{
			animator.ResetTrigger(mStartHash);
			animator.ResetTrigger(mEndHash);

			if (show)
			{
				animator.SetTrigger(mStartHash);
			}
			else
			{
				animator.SetTrigger(mEndHash);
			}
		}

		/// <summary>
		/// N0 groups thousands and shows no decimals, e.g. Cash 1234567 shows as 1,234,567 under an
		/// English culture.
		/// </summary>
		void Instance_OnUpdateMoney()
		{
			SessionInfo SessionInfo = Client.Instance.SessionInfo;

			if (m_GoldTxt != null)
			{
				m_GoldTxt.text = SessionInfo.Cash.ToString("N0");
			}

			if (m_TcoinTxt != null)
			{
				m_TcoinTxt.text = SessionInfo.GMoney.ToString("N0");
			}
			// Rob 3 and RobMax 5 show as 3/5.
			m_MagnetTxt.text = string.Format("{0:N0}/{1:N0}", SessionInfo.Rob, SessionInfo.RobMax);
			m_FuelTxt.text = SessionInfo.Fuel.ToString("N0");
			m_RecruitmentTxt.text = SessionInfo.Recruitment.ToString("N0");
			m_DriverScoreTxt.text = SessionInfo.DriverScore.ToString("N0");
		}

		void Instance_OnCurrentRob()
		{
			Instance_OnUpdateMoney();
		}

		void Instance_OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
		{
			if (success == true)
			{
				m_NameTxt.text = nickName;
				m_Flag.sprite = m_FlagRank.GetSpritePNG(flag, "OT", true);
			}
		}

		void Instance_OnSessionStatus(int result, params string[] messages)
		{
			if (result == (int)Define.LoginResult.OK)
			{
				SessionInfo SessionInfo = Client.Instance.SessionInfo;

				m_Level.text = SessionInfo.Level.ToString();
				// Skipped when NextLevelExp is 0 to avoid dividing by zero; e.g. CurrentExp 250 of
				// 1000 fills a quarter of the bar.
				if (SessionInfo.NextLevelExp != 0)
				{
					m_ExpBar.fillAmount = (float)SessionInfo.CurrentExp / (float)SessionInfo.NextLevelExp;
				}
				m_Flag.sprite = m_FlagRank.GetSpritePNG(SessionInfo.Country, "OT", true);

				// Level 7 looks up "lv_07"; the rank image then takes the native size of that
				// sprite.
				m_Rank.sprite = m_FlagRank.GetSpritePNG("lv_" + SessionInfo.Level.ToString("00"), "lv_01", true);
				m_Rank.SetNativeSize();

				m_NameTxt.text = SessionInfo.Nickname;

				Instance_OnUpdateMoney();
			}
		}

		void Instance_OnCurrentVipExpire(int unixTimeStamp)
		{
			// The button shows only while the expiry, converted to local time, is still in the
			// future, and only then is the countdown started.
			DateTime expireTime = Utility.GetDateTime(unixTimeStamp).ToLocalTime();

			Utility.SetActive(m_VipBonusBtn, (expireTime > DateTime.Now));

			if (expireTime > DateTime.Now)
			{
				m_VipBonusCountdown.Countdown(expireTime, null, string.Empty);
			}
		}

		public void Instance_OnLoginReward()
		{
			// The daily bonus notify on the right sidebar stays on until today's reward has been
			// collected.
			Lobby.Instance.SideBar_Right.SetNotify(SideBar_Right.NotifyType.DailyBonus, !DailyBonusUI.isTodayGetReward);
		}

		/// <summary>
		/// Refreshes only the experience bar, with the same zero guard as the session handler; the
		/// level text is left unchanged.
		/// </summary>
		void Instance_OnLobbyExp2LvReward(int success, System.Collections.Generic.List<object> rewardList, System.Collections.Generic.List<object> expList, bool isLevelUp)
		{
			SessionInfo SessionInfo = Client.Instance.SessionInfo;

			if (SessionInfo.NextLevelExp != 0)
			{
				m_ExpBar.fillAmount = (float)SessionInfo.CurrentExp / (float)SessionInfo.NextLevelExp;
			}
		}
	}
}
