/*
 * Renders one row of a virtually scrolled mission list and handles its button. The scroller reuses
 * tiles and calls OnScrollPanelItemVirtualize with a MissionVO. UIRefresh then sets widget
 * visibility from the mission's flag, restyles the button per mission type, and shows the first
 * reward looked up in GameDataDownloader.InboxData. OnButtonClick walks the same type and flag
 * pairs to pick a server command or confirmation dialog, so both switches need to change together.
 * mMissionData stays null until the first virtualize call.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// 任務項目
	/// </summary>
	public class U_MissionItem : MonoBehaviour , IUGUIVirtualScrollingTile
	{		
		#region AutoReference
		public RectTransform Content;
		[AutoReference] public Text TitleText;
		[AutoReference] public Text CompletedLabel;
		[AutoReference] public RectTransform RewardPanel;
		[AutoReference] public RawImage RewardImage;
		public LayoutElement RewardImageLayout;
		public Button RewardInfoBtn;
		[AutoReference] public Text RewardTitle;
		[AutoReference] public Text RewardText;
		[AutoReference] public Image RewardInfo;
		[AutoReference] public CountdownText RefreshTime;
		[AutoReference] public RectTransform ProgressPanel;
		[AutoReference] public Slider ProgressSlider;
		[AutoReference] public Text ProgressText;
		[AutoReference] public Button Button;
		[AutoReference] public Text ButtonText;
		public Image ButtonImage;
		[AutoReference] public RectTransform StarPanel;
		[AutoReference] public Image Done;
		[AutoReference] public Text TakeText;
		#endregion

		#region const
		/// <summary>
		/// Sprite names set on the action button: green to claim, orange to pay for a new mission,
		/// blue to follow a link, and red for give-up or not-yet-finished states.
		/// </summary>
		const string BTNSPRITE_GREEN = "btn_claim.png";
		const string BTNSPRITE_ORANGE = "common_btn2.png";
		const string BTNSPRITE_BLUE = "common_btn3.png";
		const string BTNSPRITE_RED = "btn_warning.png";
		const string BTNSPRITE_COIN_GLOD = "icon_goldcoin.png";
		const string BTNSPRITE_COIN_TANK= "icon_Tcoin.png";
		#endregion

		/// <summary>
		/// Position of the tile in the scrolled list, set by the scroller. Only index 0 matters
		/// here, for the tutorial tag.
		/// </summary>
		public int VirtualScrollItemIndex { get; set; }

		public MissionVO MissionData {
			get {
				return mMissionData;
			}
		}
		MissionVO mMissionData;

		void Start()
		{
			// Listeners are added once per tile. Because tiles are reused, the handlers read
			// mMissionData when clicked, so a recycled tile acts on its latest mission.
			Button.onClick.AddListener(OnButtonClick);
			RewardInfoBtn.onClick.AddListener(OnRewardInfoClick);
		}

		
		#region Virtual Scrolling 
		
		
		public void OnScrollPanelItemVirtualize(object data)
		{
			// Only the first tile gets the guide tag during the tutorial; tiles are recycled, so
			// the tag is reset to Unity's built-in "Untagged" on every reuse or a stale tag would
			// follow the reused object.
			Button.tag = TeachManager.Guideing && VirtualScrollItemIndex == 0 ? "MissionItem" : "Untagged";
			Utility.SetActive(this, true);
			mMissionData = data as MissionVO;
			UIRefresh();
		}


        private void UIRefresh()
        {
			// In this flag-only pass, the button shows for Progress, WaitNewMission and Complete
			// but starts interactable only for the last two. The type switch below can change
			// that, for example re-enabling it for a random mission in progress so it can be given
			// up.
			var flag = (MissionFlag)mMissionData.Flag;
			Utility.SetActive(TakeText, flag == MissionFlag.TakeRest);
			Utility.SetActive(Button, flag == MissionFlag.Progress
				|| flag == MissionFlag.WaitNewMission
				|| flag == MissionFlag.Complete);
			Button.interactable = flag == MissionFlag.Complete
				|| flag == MissionFlag.WaitNewMission;
			Utility.SetActive(Done, flag == MissionFlag.Received);
			// Achievements never show the progress bar, even while in progress.
			Utility.SetActive(ProgressPanel, flag == MissionFlag.Progress && mMissionData.MissionType != MissionType.Achievement);
			Utility.SetActive(CompletedLabel, flag == MissionFlag.Received || flag == MissionFlag.Complete);
			Utility.SetActive(RewardPanel, flag == MissionFlag.Complete || flag == MissionFlag.Progress);
			Utility.SetActive(RewardImage, flag == MissionFlag.Complete || flag == MissionFlag.Progress);
			Utility.SetActive(ButtonImage, flag == MissionFlag.WaitNewMission);
			// The title is the localized text for the mission Id; for WaitNewMission it is
			// replaced by mis003 below.
			TitleText.text = Localization2.GetLang(mMissionData.Id);
			ProgressSlider.maxValue = mMissionData.Condition;
			ProgressSlider.value = mMissionData.Num;
			// With Num 3 and Condition 5 the bar sits at 3 of 5 and the text reads 3/5.
			ProgressText.text = string.Format("{0}/{1}", mMissionData.Num, mMissionData.Condition);
			Utility.SetActive(RefreshTime, flag == MissionFlag.WaitNewMission);
			uGUITools.SetStar(StarPanel, mMissionData.Difficult);
			// TakeRest rows hide stars and title and show only TakeText.
			Utility.SetActive(StarPanel, flag != MissionFlag.TakeRest);
			Utility.SetActive(TitleText, flag != MissionFlag.TakeRest);

			switch (mMissionData.MissionType)
			{
				case MissionType.RandomMission:
					switch (flag)
					{
						case MissionFlag.Progress:
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_RED);
							ButtonText.color = Color.red;
							ButtonText.text = Localization2.Localize("btn016");
							Button.interactable = true;
							break;
						case MissionFlag.Complete:
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_GREEN);
							ButtonText.color = Color.white;
							ButtonText.text = Localization2.Localize("btn116");
							break;
						case MissionFlag.WaitNewMission:
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_ORANGE);
							ButtonText.color = Color.white;
							// btn009 is a format string filled with the mission's Money price.
							ButtonText.text = string.Format(Localization2.Localize("btn009"), mMissionData.Money);
							TitleText.text = Localization2.Localize("mis003");
							// When the wait ends, the tile asks the server for fresh daily mission
							// info.
							RefreshTime.Countdown(mMissionData.Time, () => 
                            {
                                NetworkManager.Instance.WriteSocket("get_day_mission_info");
                            });
							break;
					}
					break;
				case MissionType.Achievement:
					switch(flag) {
						case MissionFlag.Progress:
							// A non-zero LinkPage shows a blue, clickable link button; otherwise
							// the red button stays disabled.
							var isLink = mMissionData.LinkPage != 0;
							var btnText = isLink ? Localization2.Localize("war022") : Localization2.Localize("btn065");
							ButtonText.text = btnText;
							UGUISpriteTool.ChangerSprite(Button.image, isLink ? BTNSPRITE_BLUE : BTNSPRITE_RED);
							ButtonText.color = isLink ? Color.white : Color.red;
							Button.interactable = isLink;
							break;
						case MissionFlag.Complete:
							ButtonText.text = Localization2.Localize("btn116");
							ButtonText.color = Color.white;
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_GREEN);
							Button.interactable = true;
							break;
						case MissionFlag.Received:
							Done.SetNativeSize();
							break;
					}
					break;
				case MissionType.Activity:
					switch (flag)
					{
						case MissionFlag.Progress:
							ButtonText.text = Localization2.Localize("btn065");
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_RED);
							ButtonText.color = Color.red;
							break;
						case MissionFlag.Complete:
							ButtonText.text = Localization2.Localize("btn116");
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_GREEN);
							ButtonText.color = Color.white;
							break;
						case MissionFlag.Received:
							Done.SetNativeSize();
							break;

						default:
							break;
					}
					break;
				case MissionType.Legion:
					switch (flag)
					{
						case MissionFlag.Progress:
							ButtonText.text = Localization2.Localize("btn065");
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_RED);
							ButtonText.color = Color.red;
							break;
						case MissionFlag.Complete:
							ButtonText.text = Localization2.Localize("btn116");
							UGUISpriteTool.ChangerSprite(Button.image, BTNSPRITE_GREEN);
							ButtonText.color = Color.white;
							break;
						case MissionFlag.Received:
							Done.SetNativeSize();
							break;
					}
					break;
			}
			// Only RewardID_1 is shown. Item rewards get the info button. Item and Prop rewards
			// show their localized message in yellow with an 80 px icon. Any other type shows its
			// count in white, such as x5 for Num 5, with a 40 px icon.
			if (!string.IsNullOrEmpty(mMissionData.RewardID_1))
            {
				if (GameDataDownloader.InboxData.ContainsKey(mMissionData.RewardID_1))
				{
					var ib = GameDataDownloader.InboxData[mMissionData.RewardID_1];
					var isItem = ib.Type == (int)AttachType.Item;
					RewardInfoBtn.gameObject.SetActive(isItem);
					RewardInfoBtn.interactable = isItem;
					Utility.SetActive(RewardInfo, isItem);
					if( isItem || ib.Type == (int)AttachType.Prop ){
						RewardText.text = Localization2.GetLang(ib.Msg);
						RewardText.color = Color.yellow;
						uGUITools.UGuiLoadingIcon(RewardImage , ib.SmallIcon , Vector2.one * 80f);
						RewardImageLayout.minWidth = 80f;
						RewardImageLayout.minHeight = 80f;
					}else{
						RewardText.text = "x" + ib.Num;
						RewardText.color = Color.white;
					uGUITools.UGuiLoadingIcon(RewardImage , ib.SmallIcon , Vector2.one * 40f);
						RewardImageLayout.minWidth = 40f;
						RewardImageLayout.minHeight = 40f;
					}
				}
				else
				{
					// An id missing from InboxData hides the reward image and logs the id.
					Utility.SetActive(RewardImage, false);
					Debug.LogError("沒有該 獎勵ID : " + mMissionData.RewardID_1);
				}
			}
			else
			{
				Debug.LogError("獎勵is Null Mission ID : " + mMissionData.Id);
				Utility.SetActive(RewardImage, false);
			}
		}
		#endregion

		private void OnButtonClick()
		{
			// Random missions are addressed by their Difficult value, so Difficult 2 sends
			// give_up_mission [2]. Other types quote their Id in brackets.
			var flag = (MissionFlag)mMissionData.Flag;
			switch (mMissionData.MissionType)
			{
				case MissionType.RandomMission:
					switch (flag)
					{
						case MissionFlag.Progress:
							CheckBoxUI.OpenUI(
								Localization2.Localize("mis007"),
								Localization2.Localize("mis010"),
								okCallback: () =>
								{
									NetworkManager.Instance.WriteSocket("give_up_mission [" + mMissionData.Difficult + "]");
								},
								btnText: Localization2.Localize("btn001"));
							break;
						case MissionFlag.Complete:
							NetworkManager.Instance.WriteSocket("complete_day_mission [" + mMissionData.Difficult + "]");
							break;
						case MissionFlag.WaitNewMission:
							// Cash must be strictly greater than the price. With Cash 100 and
							// Money 100, the no-money message is shown instead of the
							// confirmation.
							if (Client.Instance.SessionInfo.Cash > mMissionData.Money)
							{
								CheckBoxUI.OpenUI(
									string.Empty,
									Localization2.Localize("inf097"),
									okCallback: () =>
									{
										NetworkManager.Instance.WriteSocket("finish_give_up_mission_by_cash [" + mMissionData.Difficult + "]");
									},
									btnText: Localization2.Localize("btn001"));
							}
							else
							{
								LobbyAlertUI.NoMoneyMessage();
							}
							break;
					}
					break;
				case MissionType.Achievement:
					switch (flag)
					{
						case MissionFlag.Progress:
							if (mMissionData.LinkPage > 0)
							{
								// The top panel is closed before the linked page opens.
								UIPanelManager.CloseLast();
								AchievementLink.OpenLink(mMissionData.LinkPage);
							}
							break;
						case MissionFlag.Complete:
							NetworkManager.Instance.WriteSocket(string.Format("finish_achievement [\"{0}\"]", mMissionData.Id));
							break;
					}
					break;
				case MissionType.Activity:
					switch (flag)
					{
						case MissionFlag.Complete:
							NetworkManager.Instance.WriteSocket(string.Format("receive_activity_reward [\"{0}\"]", mMissionData.Id));
							break;
					}
					break;
				case MissionType.Legion:
					switch (flag)
					{
						case MissionFlag.Complete:
							NetworkManager.Instance.WriteSocket(string.Format("legion_mission_get_reward [\"{0}\"]", mMissionData.Id));
							break;
					}
					break;
			}
		}

        private void OnRewardInfoClick()
        {
			// The detail text is built from RewardID_1, the same reward shown on the row.
			var giftInfoMsg = ItemDetailUI.GetGiftInfoMsg(mMissionData.RewardID_1);
			ItemDetailUI.OpenUI(Localization2.Localize(giftInfoMsg));
		}

        /// <summary>
        /// Sends the same command as the paid-refresh confirmation in OnButtonClick, without a
        /// dialog.
        /// </summary>
        private void BuyMission()
		{
			NetworkManager.Instance.WriteSocket("finish_give_up_mission_by_cash [" + mMissionData.Difficult + "]");
		}
		/// <summary>
		/// Sends the same command as the give-up confirmation in OnButtonClick, without a dialog.
		/// </summary>
		private void GiveUpMission()
		{
			NetworkManager.Instance.WriteSocket("give_up_mission [" + mMissionData.Difficult + "]");
		}
	}
}
