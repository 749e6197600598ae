/*
 * One row of the inbox's virtual scroll list. The scroll panel passes it a GiftInfo through
 * OnScrollPanelItemVirtualize, which sets the claim button and received check mark. It then looks
 * up the reward's display data by RewardNo in GameDataDownloader.InboxData to fill the icon,
 * title, date and description. InboxUI reads ClaimBtn, IconBig, Data and Bid to wire clicks and
 * send claims, and calls the IInboxItem setters when a claim result arrives.
 */
using UnityEngine;
using Ixvirex.Tank.UI.V3;
using Ixvirex;

public class InboxItem : MonoBehaviour, IDFVirtualScrollingTile, IInboxItem
{
    public dfTapGesture TapGesture;

    [SerializeField]
    private dfPanel m_Panel;
    [SerializeField]
    private dfTextureSprite m_IconBig;
    [SerializeField]
    private dfTextureSprite m_IconSmall;
    [SerializeField]
    private dfLabel m_TitleLabel;
    [SerializeField]
    private dfLabel m_DateLabel;
    [SerializeField]
    private dfLabel m_Description;
    [SerializeField]
    private dfButton m_ClaimBtn;
    [SerializeField]
    private dfSprite m_CheckBtn;
    [SerializeField]
    private dfTweenGroup m_CheckFadeIn;
    [SerializeField]
    public dfSprite m_IconInfo;
    [SerializeField]
    private dfPanelFlowLayout m_DescriptionFlowLayout;
    
    public InboxElement Data = null;
    /// <summary>
    /// Starts as an empty GiftInfo so that Bid can be read before the first binding.
    /// </summary>
    private InboxItem.GiftInfo mInboxInfo = new InboxItem.GiftInfo();

    public dfButton ClaimBtn
    {
        get { return m_ClaimBtn; }
    }

    public dfTextureSprite IconBig
    {
        get { return m_IconBig; }
    }

    #region IDFVirtualScrollingTile 멤버

    public int VirtualScrollItemIndex { get; set; }

    public int Bid
    {
        get { return mInboxInfo.Bid; }
    }

    public void OnScrollPanelItemVirtualize(object info)
    {
        // info must be a GiftInfo, because the as cast yields null for any other type and the next
        // lines dereference it.
        mInboxInfo = info as InboxItem.GiftInfo;

        // A received gift shows no claim button and shows its check mark without playing the
        // fade-in.
        SetClaimButton(!mInboxInfo.IsReceive);
        SetCheckTag(mInboxInfo.IsReceive, false);

        name = string.Format("item[RewardNo:{0}][Bid:{1}]", mInboxInfo.RewardNo, mInboxInfo.Bid);

        if (GameDataDownloader.InboxData == null) return;

        // Data is cleared only once InboxData exists. A failed lookup therefore leaves it null,
        // and InboxUI's click handlers then ignore this row.
        Data = null;
        // Any exception during the lookup or display is swallowed, and fields set before it keep
        // their new values.
        try
        {
            if (GameDataDownloader.InboxData.TryGetValue(mInboxInfo.RewardNo, out Data))
            {
                DebugInfo(Data);

                CommonTools.AddIconTexture(m_IconBig, Data.BigIcon, m_IconBig.Size);
                m_TitleLabel.Text = dfGuiTools.GetLang(Data.MsgId);
                m_DateLabel.Text = mInboxInfo.SendDate;

                // The info icon shows only for the ITEM type, which is also the only type InboxUI
                // opens an item detail for.
                m_IconInfo.IsVisible = Data.Type == (int)InboxTypeEnum.ITEM;

                m_Description.Text = GetDescription(mInboxInfo, Data);
                // Layout runs again because the description text, and so its size, has just
                // changed.
                m_DescriptionFlowLayout.PerformLayout();
            }
            else
            {
                m_TitleLabel.Text = string.Format("{0} no data", mInboxInfo.RewardNo);
                m_DateLabel.Text = string.Empty;
                m_Description.Text = string.Empty;
            }
        }
        catch (System.Exception)
        {
        }
    }

    #endregion

    #region IInboxItem 멤버

    public dfPanel GetDfPanel()
    {
        return m_Panel;
    }
    
    public void SetReceiven(bool receive)
    {
        // Only updates the stored flag; the visible button and check mark change through the two
        // setters below.
        mInboxInfo.IsReceive = receive;
    }

    public void SetClaimButton(bool enable)
    {
        m_ClaimBtn.IsEnabled = enable;
        m_ClaimBtn.IsVisible = enable;
    }

    public void SetCheckTag(bool enable, bool playAnim)
    {
        m_CheckBtn.IsVisible = enable;
        if (enable && playAnim)
        {
            m_CheckFadeIn.Play();
        }
    }

    private string GetDescription(InboxItem.GiftInfo giftInfo, InboxElement data)
    {
        SetSmallIcon(data.SmallIcon);

        bool existMsg = !string.IsNullOrEmpty(data.Msg);
        // A message key takes priority and is localized; without one the count is shown, so
        // ItemNum 3 gives "x 3".
        return existMsg ? dfGuiTools.GetLang(data.Msg) : string.Format("x {0}", giftInfo.ItemNum);
    }

    private void SetSmallIcon(string sIcon)
    {
        // The assignment both serves as the test and enables the small icon only for a non-empty
        // name, so an empty name hides it and loads nothing.
        if (m_IconSmall.enabled = !string.IsNullOrEmpty(sIcon))
        {
            CommonTools.AddIconTexture(m_IconSmall, sIcon, m_IconSmall.Size);
        }
    }

    #endregion

    private void DebugInfo(InboxElement data)
    {
    }

    #region Class

    public class GiftInfo
    {
        public int Bid = 0;
        public string RewardNo = string.Empty;
        public int ItemNum = 0;
        public string SendDate = string.Empty;
        public bool IsReceive = false;
    }

    #endregion
}
