/*
 * A scroll tile for one in-app purchase product. Filling it stores the IapData and sets the title,
 * description, hot marker, product icon and price text. A gift panel is shown only when the
 * product has a LargessId. Icons load through coroutines, and only when the current texture does
 * not already match. The buy button sends begin_bill with the PaymentId for Gold and TankCoin
 * products.
 */
using System.Collections;
using UnityEngine;
using Ixvirex.Networking;

public class IapItem2 : MonoBehaviour, IDFVirtualScrollingTile
{
    private const float SCALE_RATIO = 0.6f;

    /// <summary>
    /// Groups the gift widgets so the inspector can assign them as one block.
    /// </summary>
    [System.Serializable]
    public class Largess
    {
        [SerializeField]
        private dfPanel m_SelfPanel;
        [SerializeField]
        private dfTextureSprite m_LargessIcon;
        [SerializeField]
        private dfLabel m_TimeLabel;

        public dfPanel SelfPanel { get { return m_SelfPanel; } }
        public dfTextureSprite LargessIcon { get { return m_LargessIcon; } }
        public dfLabel TimeLabel { get { return m_TimeLabel; } }
    }
    
    [SerializeField]
    private dfPanel m_SelfPanel;

    private IapDatabase.IapData mIapData;
    
    [SerializeField]
    private dfTextureSprite m_ProductIcon;
    [SerializeField]
    private dfSprite m_HotIcon;
    [SerializeField]
    private dfLabel m_TitleLabel;
    [SerializeField]
    private dfLabel m_DescriptionLabel;
    [SerializeField]
    private dfButton m_BuyBtn;
    [SerializeField]
    private Largess m_Largess;

    /// <summary>
    /// Both read from the last data passed in and throw if the tile was never filled.
    /// </summary>
    private Iap2Element IapElement { get { return mIapData.Data; } }
    private int Index { get { return mIapData.PaymentId; } }

    public int VirtualScrollItemIndex { get; set; }

    public dfPanel GetDfPanel()
    {
        return m_SelfPanel;
    }

    public void OnScrollPanelItemVirtualize(object info)
    {
        // Errors while filling are swallowed with no log, so widgets keep whatever was set before
        // the failure.
        try
        {
            SetItemInfo(info as IapDatabase.IapData);
        }
        catch (System.Exception)
        {
        }
    }

    void Awake()
    {
        m_BuyBtn.Click += OnBuy;
    }

    void OnDestroy()
    {
        m_BuyBtn.Click -= OnBuy;
    }

    #region 資訊
    private void SetItemInfo(IapDatabase.IapData data)
    {
        mIapData = data;
        m_TitleLabel.Text = Localization2.GetLang(IapElement.Title);
        m_DescriptionLabel.Text = Localization2.GetLang(IapElement.Description);
        m_HotIcon.IsVisible = IapElement.Hot;
        // With no ProductIcon the tile keeps its current texture.
        if (!string.IsNullOrEmpty(IapElement.ProductIcon))
        {
            IconLoad(m_ProductIcon, IapElement.ProductIcon);
        }
        m_BuyBtn.Text = Localization2.GetLang(IapElement.PriceBtn);
        bool isLargessOpen = !string.IsNullOrEmpty(IapElement.LargessId);
        m_Largess.SelfPanel.IsVisible = isLargessOpen;
        if (isLargessOpen)
        {
            m_Largess.TimeLabel.Text = Localization2.GetLang(IapElement.LargessInfo);
            InboxElement inboxElement = null;
            // The inbox lookup decides the gift icon; a missing entry leaves the icon unchanged
            // but the panel and its text still show.
            bool isIconid = !string.IsNullOrEmpty(IapElement.LargessId) && GameDataDownloader.InboxData.TryGetValue(IapElement.LargessId, out inboxElement);
            if (isIconid)
            {
                IconLoad(m_Largess.LargessIcon, inboxElement.BigIcon);
            }
        }
    }

    void IconLoad(dfTextureSprite texIcon, string id)
    {
        // Skips loading when the texture is already named "Icon_" plus the ID; e.g. ID "gem" loads
        // unless the texture is named "Icon_gem".
        if (texIcon.Texture == null || texIcon.Texture.name != string.Format("Icon_{0}", id))
        {
            StartCoroutine(WaitForIconLoad(texIcon, id));
        }
    }

    IEnumerator WaitForIconLoad(dfTextureSprite texIcon, string id)
    {
        yield return StartCoroutine(Ixvirex.CommonTools.emAddIconTexture(texIcon, id, Vector2.zero, 0.5f));
    }
    #endregion

    #region Button Callback
    private void OnBuy(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The stored integer Type is read as a tab type.
        var type = (IapDatabase.TabType)IapElement.Type;
        switch (type)
        {
            case IapDatabase.TabType.Gold:
                PayGoldOrCoin(mIapData);
                break;
            case IapDatabase.TabType.TankCoin:
                PayGoldOrCoin(mIapData);
                break;
            case IapDatabase.TabType.Vip:
                // Vip does nothing here, and Magnet or None match no case.
                break;
        }
    }
    
    private static void PayGoldOrCoin(IapDatabase.IapData iapData)
    {
        // Sends the product's index in the server list, e.g. begin_bill ["2"]; only Gold and
        // TankCoin items reach here, so the -1 of pack items is never sent.
        var phrase = string.Format("begin_bill [\"{0}\"]", iapData.PaymentId);
        NetworkManager.Instance.WriteSocket(phrase);
    }
    #endregion
}
