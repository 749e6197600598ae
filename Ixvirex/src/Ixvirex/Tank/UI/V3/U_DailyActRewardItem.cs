/*
 * Drives two kinds of entries on the daily activity screen: a reward box that unlocks once the
 * screen's current activity value reaches the box's threshold, and a mission row filled by a
 * virtual scrolling list. Both follow the same claim flow. A click plays a tween, the tween's
 * completion handler opens the ProcessUI wait overlay or follows it, and then a command string
 * goes to NetworkManager. The server request is therefore sent only after the animation ends. The
 * box reads U_DailyActUI.Instance.NowActValue both in Refresh and again on click. The mission row
 * redraws every widget from its mission's Flag each time the scroll list hands it data.
 */
using System;
using System.Collections.Generic;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_DailyActRewardItem : MonoBehaviour
    {
        private const string GOAL1_IMG = "icon_goal1";
        private const string GOAL2_IMG = "icon_goal2";
        [SerializeField]
        private Image m_BoxImage;
        [SerializeField]
        private Image m_GOALImage;
        [SerializeField]
        private GameObject m_MySteryBox;
        [SerializeField]
        private Button m_MySteryBtn;
        [SerializeField]
        private TweenComponentBase m_TweenEffect_1;
        [SerializeField]
        private TweenComponentBase m_TweenEffect_2;
        [SerializeField]
        private TweenComponentBase m_ReceiveTween;
        [SerializeField]
        private TweenComponentBase m_CheckTween;
        [SerializeField]
        private Text m_ActivityText;
        [SerializeField]
        private Image m_CheckIcon;
        [SerializeField]
        private Text m_ClickTip;
        /// <summary>
        /// Shared by every instance and never reset here. Each Awake takes the current value and
        /// increments it, so boxes alternate icons in creation order: the first gets 1 (odd,
        /// GOAL2_IMG) and the second gets 2 (even, GOAL1_IMG).
        /// </summary>
        private static int goalNum = 1;
        private DailyActReward mData;
        /// <summary>
        /// True once the activity threshold is reached. It is computed only in Refresh, so it can
        /// go stale until the next Refresh.
        /// </summary>
        private bool mReceive = false;
        private int mGoalNum;
        public DailyActReward Data
        {
            get
            {
                return this.mData;
            }
        }

        void Awake()
        {
            m_MySteryBtn.onClick.AddListener(OnBoxClick);
            // Chains the two effect tweens so that effect 2 starts when effect 1 finishes.
            m_TweenEffect_1.TweenCompleted += (TweenPlayableComponent tween) => {
                m_TweenEffect_2.Play();
            };
            // The network claim is sent from this handler, not from the click, so it waits for the
            // check animation.
            m_CheckTween.TweenCompleted += CheckTweenCompleted;
            mGoalNum = goalNum;
            goalNum++;
        }

        public void Refresh(DailyActReward data)
        {
            mData = data;
            // Example: with NowActValue 50 and Activity 40, mReceive is true. With NowActValue 30
            // it is false.
            mReceive = U_DailyActUI.Instance.NowActValue >= data.Activity;
            m_ActivityText.text = data.Activity.ToString();
            RefreshBoxStatus();
            UGUISpriteTool.ChangerSprite(this.m_GOALImage, (mGoalNum % 2 == 0) ? GOAL1_IMG : GOAL2_IMG);
        }

        private void RefreshBoxStatus()
        {
            // Three display states follow. Not reached: only the plain box image shows. Reached
            // but not taken: the mystery box and click tip show and the receive tween plays.
            // Taken: the plain box shows grey with the check icon.
            m_MySteryBox.SetActive(mReceive && !mData.Taken);
            Utility.SetActive(m_ClickTip, mReceive && !mData.Taken);
            Utility.SetActive(m_BoxImage, !mReceive || mData.Taken);
            m_BoxImage.rectTransform.localScale = Vector3.one;
            // The Image component is enabled but its object is hidden, so only the taken branch,
            // or a click, makes the check icon visible.
            m_CheckIcon.enabled = true;
            Utility.SetActive(m_CheckIcon, false);
            if (mReceive)
            {
                if (mData.Taken)
                {
                    m_BoxImage.color = Color.gray;
                    m_CheckIcon.enabled = true;
                    Utility.SetActive(m_CheckIcon, true);
                }
                else
                {
                    m_ReceiveTween.Play();
                }
            }
        }

        private void OnBoxClick()
        {
            // Re-reads the live NowActValue instead of mReceive, because the value may have
            // changed since Refresh. A box below its threshold, or one already taken, opens the
            // gift list instead.
            if (U_DailyActUI.Instance.NowActValue >= mData.Activity && !mData.Taken)
            {
                // No timeout callback is passed, so the overlay starts no timer of its own.
                ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10f);
                Utility.SetActive(this.m_CheckIcon, true);
                this.m_CheckTween.Play();
            }
            else
            {
                U_DailyActUI.Instance.OpenGiftListPanel(mData.Rewards);
            }
        }


        /// <summary>
        /// Stops the looping effects and sends the claim, e.g. "daily_act_gift [40]" for Activity
        /// 40. mData.Taken is not changed here, so the box's state is only redrawn by a later
        /// Refresh.
        /// </summary>
        void CheckTweenCompleted(TweenPlayableComponent sender)
        {
            m_ReceiveTween.Stop();
            m_TweenEffect_1.Stop();
            m_TweenEffect_2.Stop();
            NetworkManager.Instance.WriteSocket(string.Format("daily_act_gift [{0}]", mData.Activity));
        }
    }


    /// <summary>
    /// One mission row in a virtual scroll list. The tile is reused for different missions, so
    /// every widget is reset from the current data on each virtualize call.
    /// </summary>
    public class U_MissionActItem : MonoBehaviour,IUGUIVirtualScrollingTile
    {
        private const string BTNSPRITE_GREEN = "btn_claim.png";
        private const string BTNSPRITE_ORANGE = "common_btn2.png";
        private const string BTNSPRITE_BLUE = "common_btn3.png";
        private const string BTNSPRITE_RED = "btn_warning.png";
        private const string BTNSPRITE_COIN_GLOD = "icon_goldcoin.png";
        private const string BTNSPRITE_COIN_TANK = "icon_Tcoin.png";
        public RectTransform Content;
        [AutoReference]
        public Text TitleText;
        public Text TipText;
        public Text CompeletedTipText;
        public RectTransform RewardPanel;
        public Text RewardTitle;
        public RewardInfo Reward_1Panel;
        public RewardInfo Reward_2Panel;
        public RewardInfo Reward_3Panel;
        [AutoReference]
        public Button MissionBtn;
        [AutoReference]
        public Text ButtonText;
        public Image ButtonImage;		
		[SerializeField]
		private RawImage m_MissionIcon;        
        [AutoReference]
        public Image Done;

        /// <summary>
        /// Plays on a claim click. Its completion handler sends the mission claim.
        /// </summary>
        public TweenVector3Property DoneSizeTween;

        private DailyActMission mMissionData;

        void Start()
        {
            MissionBtn.onClick.AddListener(OnButtonClick);
            DoneSizeTween.TweenCompleted += DoneSizeTween_TweenCompleted;
        }

        /// <summary>
        /// Sends the claim with the id quoted, e.g. Id abc produces daily_act_mission_gift ["abc"],
        /// and records a tracking event.
        /// </summary>
        private void DoneSizeTween_TweenCompleted(TweenPlayableComponent sender)
        {
            ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10f);
            NetworkManager.Instance.WriteSocket(string.Format("daily_act_mission_gift [\"{0}\"]", mMissionData.Id));
            
			#region Google Ansalytics
				GoogleTracker.MissionEvent("每日活躍任務" ,mMissionData.Id);
			#endregion
        }

        #region IUGUIVirtualScrollingTile implementation

        public int VirtualScrollItemIndex { get; set; }

        /// <summary>
        /// Called by the scroll list when this tile is bound to an entry. The data must be a
        /// DailyActMission, because UIRefresh reads mMissionData.Flag straight away.
        /// </summary>
        public void OnScrollPanelItemVirtualize(object data)
        {
            Utility.SetActive(this,true);
            mMissionData = data as DailyActMission;
            UIRefresh();
        }

        #endregion

        private void UIRefresh()
        {
            MissionFlag flag = mMissionData.Flag;
            // The button shows only for Progress and Complete. It reacts only when the mission is
            // Complete or has a link page, so a Progress mission without a link shows its counter
            // but ignores clicks.
            Utility.SetActive(MissionBtn, (flag == MissionFlag.Progress) || (flag == MissionFlag.Complete));
            MissionBtn.enabled = ((flag == MissionFlag.Complete) || (mMissionData.LinkPage > 0));
            Utility.SetActive(Done,(flag == MissionFlag.Received || flag == MissionFlag.WaitNewMission));

            // Keeps the first five characters of the id, e.g. abcdefg gives icon mission_abcde.
            // String.Remove throws unless the id is longer than five characters.
            string mission_icon = mMissionData.Id.Remove(5);
            uGUITools.UGuiLoadingIcon(m_MissionIcon, "mission_" + mission_icon, Vector2.one * 100f);

            TitleText.text = Localization2.GetLang(mMissionData.Id);
            Utility.SetActive(TitleText, flag != MissionFlag.TakeRest);
            // The tip text uses the mission id plus the suffix "i" as its language key.
            TipText.text = Localization2.GetLang(mMissionData.Id + "i");
            CompeletedTipText.text = string.Format(Localization2.GetLang("mis018"), mMissionData.Percent);
            GetRewardInfoUI(mMissionData.Gift1Id, Reward_1Panel);
            GetRewardInfoUI(mMissionData.Gift2Id, Reward_2Panel);
            GetRewardInfoUI(mMissionData.Gift3Id, Reward_3Panel);

            switch (mMissionData.Flag)
            {
                case MissionFlag.Progress:    // 進行中
                    // Example: Num 3 and MaxNum 5 give the localized label followed by " 3/5".
                    ButtonText.text = string.Format(Localization2.GetLang("mis023") + " {0}/{1}", mMissionData.Num, mMissionData.MaxNum);
                    ButtonText.color = Color.white;
                    UGUISpriteTool.ChangerSprite(MissionBtn.image, BTNSPRITE_BLUE);
                    break;
                case MissionFlag.Complete:      // 已完成，可領取
                    ButtonText.text = Localization2.GetLang("btn008");
                    ButtonText.color = Color.white;
                    UGUISpriteTool.ChangerSprite(MissionBtn.image,BTNSPRITE_GREEN);
                    break;
                case MissionFlag.WaitNewMission: // 過幾分鐘後，開始下一個流程
                    Utility.SetActive(Done, true);
                    break;
                case MissionFlag.TakeRest: // 休息中
                // These flags only log. The button keeps the text and sprite from whatever mission
                // this tile showed before.
                case MissionFlag.Received: // 已領取   會有這個情形是因為，那時候還尚未Refresh ，而外面又Refresh 了一次。
                default:
                    Debug.LogError("活躍任務出現不存在 Flag : " +  (int)mMissionData.Flag);
                    break;
            }
        }

        /// <summary>
        /// Fills one reward slot. An empty gift id, or one missing from InboxData, hides the slot.
        /// Type 11 shows the info button and image, and types 11 and 1 show the localized message
        /// in yellow. Any other type shows "x" plus the count in white. All types get a 40×40 icon.
        /// </summary>
        private void GetRewardInfoUI(string giftId, RewardInfo info)
        {
            if(string.IsNullOrEmpty(giftId))
            {
                Utility.SetActive(info.Panel, false);
                return;
            }

            if (GameDataDownloader.InboxData.ContainsKey(giftId))
            {
                Utility.SetActive(info.Panel, true);

                InboxElement reward_data = GameDataDownloader.InboxData[giftId];
                bool isTittle = reward_data.Type == 11 ;
                info.InfoBtn.gameObject.SetActive(isTittle);
                info.InfoBtn.interactable = isTittle;
                Utility.SetActive(info.InfoImage, isTittle);

                if (isTittle || reward_data.Type == 1)
                {
                    info.InfoText.text = Localization2.GetLang(reward_data.Msg);
                    info.InfoText.color = Color.yellow;
                    uGUITools.UGuiLoadingIcon(info.Icon, reward_data.SmallIcon, Vector2.one * 40f);
                    info.ImageLayout.minWidth = 40;
                    info.ImageLayout.minHeight = 40;
                }
                else
                {
                    info.InfoText.text = "x" + reward_data.Num;
                    info.InfoText.color = Color.white;
                    uGUITools.UGuiLoadingIcon(info.Icon, reward_data.SmallIcon, Vector2.one * 40f);
                    info.ImageLayout.minWidth = 40;
                    info.ImageLayout.minHeight = 40;
                }
            }
            else
            {
                Utility.SetActive(info.Panel, false);
            }
        }

        private void OnButtonClick()
        {
            MissionFlag flag = mMissionData.Flag;
            // The isActiveAndEnabled check stops a second click from replaying the tween and
            // sending a duplicate claim while it is already active.
            if (flag == MissionFlag.Complete && !DoneSizeTween.isActiveAndEnabled)
            {
                Utility.SetActive(DoneSizeTween, true);
                DoneSizeTween.Play();
            }

            // A Progress mission with a link closes the top panel first, then opens the linked
            // page.
            if ((flag == MissionFlag.Progress) && (mMissionData.LinkPage > 0))
            {
                UIPanelManager.CloseLast();
                AchievementLink.OpenLink(mMissionData.LinkPage);
            }
        }

        /// <summary>
        /// Serializable so that each slot's references can be assigned in the inspector as one
        /// group.
        /// </summary>
        [Serializable]
        public class RewardInfo
        {
            public RectTransform Panel;
            public RawImage Icon;
            public LayoutElement ImageLayout;
            public Button InfoBtn;
            public Text InfoText;
            public Image InfoImage;
        }

    }
}
