/*
 * Shows a reward popup with a spinning wreath behind the icon, for either a daily bonus or a
 * new-user bonus depending on m_ReceieveType. OpenUI_ForDailyBonus or OpenUI_NewUserBonus stores
 * the reward and whether it is a gold box, then asks UIPanelManager to open the panel, which calls
 * OpenPopUI with the argument passed in. ShowContent picks the icon, count and time and writes the
 * message. It then starts a five-second timer that closes the popup through CloseUI unless it is
 * already hidden.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class ReceieveAnimate : MonoBehaviour, IPopPanel
    {
        public enum ReceieveType
        {
            DailyBonus = 0,
            NewUserBonus = 1
        }
        
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private UnityEngine.UI.GraphicRaycaster m_Graphic;
		[SerializeField]
		private GameObject m_WreathPanel;
		[SerializeField]
		private GameObject m_LinePrefab;
		[SerializeField]
		private UnityEngine.UI.RawImage m_RewardIcon;
		[SerializeField]
		private UnityEngine.UI.Text m_ItemMessage;
		[SerializeField]
		private AutoRotate m_AutoRotate;

		private LoginRewardVO.ItemVO mDataInfo;
        private InboxElement mNewUserRewardDataInfo;
		private bool IsGoldBox;

        /// <summary>
        /// Set per instance; it decides which stored reward ShowContent reads and whether closing
        /// refreshes the new-user bonus screen.
        /// </summary>
        public ReceieveType m_ReceieveType;

		public int WreathLineNum = 12;

		void Awake()
		{
			// Builds the wreath once: with 12 lines each step is 30°, giving lines at 0, 30 …
			// 330°. Stopping below 359 rather than 360 keeps float drift from adding an extra line
			// at about 360°.
			float eachRot = 360f / WreathLineNum;
			
			float nowRot = 0.0f;
			while(nowRot < 359.0f)
			{
				var line = m_WreathPanel.AddPrefab(m_LinePrefab);
				// A null result from AddPrefab skips the rotation, but the angle still advances.
				if (line != null)
				{
					line.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, nowRot));
				}
				
				nowRot += eachRot;
			}
		}


		#region Implement Interface - 實作 IPopPanel functions

		public UIEnum.UI UID
		{
			get { return UIEnum.UI.DAILYBONUS_WREATH; }
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			this.ShowUI(true);
			this.ShowContent(args[0]);
		}

		public void ClosePopUI()
		{
		    if (m_ReceieveType == ReceieveType.NewUserBonus)
		    {
                // A new-user reward refreshes its source screen before the popup hides.
                NewUserBonusUI.Instance.RefreshDataAfterGetReward();
                
            }
            
            this.ShowUI(false);
		}

		#endregion

		// 打開領獎頁面(通用)
		public void OpenUI_ForDailyBonus(object obj, LoginRewardVO.ItemVO rewardData)
		{
			if (rewardData == null) return;

			this.mDataInfo = rewardData;

			// The gold-box flag makes ShowContent read type, name and time from the passed object
			// instead of the stored reward.
			this.IsGoldBox = mDataInfo.ItemType == (int)RewardItemType.GoldBox;

			UIPanelManager.Open(this, false, obj);
		}

		// 打開領獎頁面(通用)
		public void OpenUI_NewUserBonus(InboxElement rewardData)
		{
			if (rewardData == null) return;

		    mNewUserRewardDataInfo = rewardData;

		    IsGoldBox = mNewUserRewardDataInfo.Type == (int)RewardItemType.GoldBox;

			// ShowContent's new-user branch reads the stored element's fields rather than this
			// array.
			object[] rewardInfo = { mNewUserRewardDataInfo.BigIcon, mNewUserRewardDataInfo.Num ,mNewUserRewardDataInfo.Time};
			UIPanelManager.Open(this, false, rewardInfo);
		}

		// 關閉
		public void CloseUI()
		{
            // Stops the pending auto-close timer before closing.
            StopAllCoroutines();
            UIPanelManager.Close(this);
		}

		private void ShowUI(bool isShow)
		{
			// Canvas, raycaster and rotation are toggled together, so a hidden popup neither
			// draws, takes input nor keeps spinning.
			this.m_Canvas.enabled = isShow;
			this.m_Graphic.enabled = isShow;
			this.m_AutoRotate.enabled = isShow;
		}

		private void ShowContent(object obj)
		{
		    RewardItemType itemType;
			string itemIcon = string.Empty;
			string itemName = string.Empty;
			int time = 0;

		    var parameterList = obj as object[];
			// For a daily gold box the argument must be an object array of type, name and time in
			// that order; any other shape fails on the index.
			if (this.IsGoldBox && m_ReceieveType == ReceieveType.DailyBonus)
			{
				itemType = (RewardItemType)Utility.ConvertToInt16(parameterList[0], 0);
				itemName = Utility.ConvertToString(parameterList[1], string.Empty);
				time = Utility.ConvertToInt16(parameterList[2], 0);
				switch (itemType)
				{
					case RewardItemType.Magnet:
						itemIcon = "magnet_b";
						break;
					case RewardItemType.Gold:
						itemIcon = "goldcoin_b";
						break;
					case RewardItemType.TCoin:
						itemIcon = "Tcoin_b";
						break;
					case RewardItemType.Vip:
						// Vip, like any type not listed, leaves the icon name empty.
						break;
					case RewardItemType.Recruit:
						itemIcon = "recruit_b";
						break;
				}
			}
			else
			{
				if (m_ReceieveType == ReceieveType.DailyBonus)
				{
					itemType = (RewardItemType)this.mDataInfo.ItemType;
					itemIcon = this.mDataInfo.ItemIconID;
					time = this.mDataInfo.ItemTime;
					itemName = this.mDataInfo.ItemNum;
				}
				else if (m_ReceieveType == ReceieveType.NewUserBonus)
				{
					itemIcon = this.mNewUserRewardDataInfo.BigIcon;
					time = this.mNewUserRewardDataInfo.Time;
					itemName = this.mNewUserRewardDataInfo.Num.ToString();
				}
			}
			
			this.m_RewardIcon.UGuiLoadingIcon(itemIcon, new Vector2(160f, 160f));

		    // A time of -1 (permanent) or 0 (consumable) means the reward is shown as a count only, for
		    // example "X 5"; any other value is placed into the localized expiry text through the {0} slot.
		    if (time == -1 || time == 0)
		    {
		        this.m_ItemMessage.text = "X " + itemName;
		    }
		    else
		    {
		        string expMessage = "<color=#ffee00>(" + Localization2.Localize("inf096") + ")</color>";
                // The localized text for the icon key, a new line and the yellow expiry note are
                // joined before formatting, so time fills whichever {0} slot the joined text
                // contains.
                this.m_ItemMessage.text = string.Format(Localization2.Localize(itemIcon) + System.Environment.NewLine + expMessage, time);
            }

			this.StartCoroutine(this.CoCloseUI());
		}

		private IEnumerator CoCloseUI()
		{
			yield return new WaitForSeconds(5f);

			// Skips closing when the popup was already hidden before the five seconds ended.
			if (this.m_Canvas.enabled)
			{
				CloseUI();
			}
		}
	}
}
