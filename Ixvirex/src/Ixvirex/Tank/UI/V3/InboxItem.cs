/*
 * A virtual-scroll tile for one inbox gift. The scroll list hands each reused tile a GiftInfo
 * through OnScrollPanelItemVirtualize. That method looks up the gift's InboxElement in
 * GameDataDownloader.InboxData by RewardNo and fills the title, date, icons, description, claim
 * button and check mark from both. Clicks on the claim button and info icon go to
 * InboxLogic.Instance, which passes the tile on to InboxUI. InboxUI then drives the tile back
 * through SetClaimButton, SetCheckTag and SetReceiven.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class InboxItem : MonoBehaviour, IInboxItem, IUGUIVirtualScrollingTile
    {

        /// <summary>
        /// Row data for one gift. Bid is sent in the claim request, RewardNo keys the InboxData
        /// lookup, and IsReceive marks the gift as already claimed.
        /// </summary>
        public class GiftInfo
        {
            public int Bid;
            public string RewardNo = string.Empty;
            public string SendDate = string.Empty;
            public int ItemNum;
            public bool IsReceive;
        }
        [SerializeField]
        RectTransform m_RectTransform;

        [SerializeField]
        Text m_Title;

        [SerializeField]
        Text m_Date;

        [SerializeField]
        Text m_Description;

        [SerializeField]
        Image m_IconInfo;

        [SerializeField]
        RawImage m_BigIcon;
        [SerializeField]
        Image m_BigIconImg;
        [SerializeField]
        RawImage m_SmallIcon;
        [SerializeField]
        uGUILoadTankIcon m_LoadSmallIcon;

        [SerializeField]
        Button m_RewardBtn;

        [SerializeField]
        Button m_IconInfoBtn;

        [SerializeField]
        Image m_CheckImage;

        [SerializeField]
        DaikonForge.Tween.Components.TweenVector2Property m_CheckIconTween;

        public int Bid { get { return mInboxInfo.Bid; } }
        /// <summary>
        /// Used as the out target of the InboxData lookup, so it holds the found element after a
        /// hit; InboxUI reads it for the detail popup.
        /// </summary>
        public InboxElement Data;

        private GiftInfo mInboxInfo = new GiftInfo();

        void Awake()
        {
            m_RewardBtn.onClick.AddListener(OnRewardClick);
            m_IconInfoBtn.onClick.AddListener(OnIconInfoClick);
        }

        void OnDestroy()
        {
            m_RewardBtn.onClick.RemoveListener(OnRewardClick);
            m_IconInfoBtn.onClick.RemoveListener(OnIconInfoClick);
        }



        public int VirtualScrollItemIndex
        {
            get;
            set;
        }

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            const bool OPEN = true;

            // Tiles are reused, so every call re-tags the button. Only the tile at virtual index 0
            // gets "GetGiftBtn", and only while TeachManager.Guideing is true; all others go back
            // to "Untagged".
            m_RewardBtn.tag = TeachManager.Guideing && VirtualScrollItemIndex == 0 ? "GetGiftBtn" : "Untagged";

            mInboxInfo = backingListItem as GiftInfo;

            // Without downloaded inbox data, the tile keeps what it showed before; only the tag
            // and mInboxInfo change.
            if (GameDataDownloader.InboxData == null)
            {
                return;
            }

            try
            {
                if (GameDataDownloader.InboxData.TryGetValue(mInboxInfo.RewardNo, out Data))
                {
                    bool hasIcon = !string.IsNullOrEmpty(Data.BigIcon);

                    // Driver rewards load a portrait named by Data.Msg into the Image at 120x140.
                    // Other rewards load Data.BigIcon into the RawImage at 140x140. Only one of
                    // the two is enabled, and with no BigIcon both are hidden.
                    bool driverPortrait = IsDriverPortrait((RewardItemType)Data.Type);
                    if (hasIcon)
                    {

                        m_BigIconImg.enabled = driverPortrait;
                        m_BigIcon.enabled = !driverPortrait;

                        if (driverPortrait)
                        {
                            uGUITools.UGUILoadDriverFigure(m_BigIconImg, Data.Msg, uGUILoadDriverFigure.SIZE_120x140);
                        }
                        else
                        {
                            uGUITools.UGuiLoadingIcon(m_BigIcon, Data.BigIcon, new Vector2(140f, 140f));
                        }
                    }
                    else
                    {
                        m_BigIcon.enabled = false;
                        m_BigIconImg.enabled = false;
                    }

                    m_Title.text = dfGuiTools.GetLang(Data.MsgId);
                    m_Date.text = mInboxInfo.SendDate;
                    // Type 11 is the same check InboxUI.OnItemDetail makes before opening the
                    // detail popup, so the info icon appears only where that click does something.
                    m_IconInfo.enabled = Data.Type == 11;
                    m_Description.text = GetDescription(mInboxInfo, Data);

                    // Comparing with OPEN (true) leaves IsReceive unchanged. An unclaimed gift
                    // shows its claim button and no check; a claimed one shows the reverse, with
                    // no animation.
                    SetClaimButton(!mInboxInfo.IsReceive);
                    SetCheckTag(mInboxInfo.IsReceive == OPEN, false);
                }
                else
                {
                    // A RewardNo missing from InboxData shows, for example, "R1 no data" with an
                    // empty date and description. Icons and buttons keep their earlier state.
                    m_Title.text = string.Format("{0} no data", mInboxInfo.RewardNo);
                    m_Date.text = string.Empty;
                    m_Description.text = string.Empty;
                }
            }
            catch (Exception)
            {
            }
        }

        bool IsDriverPortrait(RewardItemType rewardType)
        {
            return rewardType == RewardItemType.Driver;
        }

        /// <summary>
        /// Sets the small icon as a side effect. The text is the localized Data.Msg when that is
        /// set; otherwise it is the count, so ItemNum 5 gives "x 5".
        /// </summary>
        string GetDescription(GiftInfo giftInfo, InboxElement data)
        {
            SetSmallIcon(data.SmallIcon);

            bool showTextWithoutMsg = !string.IsNullOrEmpty(data.Msg);

            if (showTextWithoutMsg)
            {
                return dfGuiTools.GetLang(data.Msg);
            }
            else
            {
                return string.Format("x {0}", giftInfo.ItemNum);
            }
        }



        void SetSmallIcon(string sIcon)
        {
            const int WIDTH = 30;
            const int HEIGHT = 30;

            // The assignment both shows or hides the small icon and decides whether to load it: an
            // empty name hides it and loads nothing.
            if (m_SmallIcon.enabled = !string.IsNullOrEmpty(sIcon))
            {
                m_LoadSmallIcon.LoadFigure(sIcon, new Vector2(WIDTH, HEIGHT));
            }
        }

        /// <summary>
        /// Only changes the stored flag; the tile's visuals follow it on the next virtualize call.
        /// </summary>
        public void SetReceiven(bool receive)
        {
            mInboxInfo.IsReceive = receive;
        }

        public void SetClaimButton(bool enable)
        {
            m_RewardBtn.gameObject.SetActive(enable);
        }

        /// <summary>
        /// The tween plays only when the check is being shown and playAnim is set; hiding the check
        /// never animates.
        /// </summary>
        public void SetCheckTag(bool enable, bool playAnim)
        {
            m_CheckImage.enabled = enable;

            if (enable && playAnim)
            {
                m_CheckIconTween.Play();
            }
        }

        public void OnRewardClick()
        {
            // Clicks are dropped while no InboxLogic instance exists, and then no click sound
            // plays either.
            if (InboxLogic.Instance != null)
            {
                SoundMgr.ClickSound();
                InboxLogic.Instance.OnRewardClick(this);
            }
        }

        public void OnIconInfoClick()
        {
            if (InboxLogic.Instance != null)
            {
                InboxLogic.Instance.OnIconInfoClick(this);
            }
        }
    }
}
