/*
 * Shows the icon of the selected payment scheme and opens the PaymentOption list when clicked. A
 * choice updates the icon first and then is passed on through SelectedIndexChanged.
 */
using UnityEngine;
using Ixvirex;

public class IapSelector : MonoBehaviour
{
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private dfSprite m_PaymentIcon;
    [SerializeField]
    private PaymentOption m_PaymentOption;

    public event PropertyChangedEventHandler<int> SelectedIndexChanged;

    public int PaymentIndex { get { return m_PaymentOption.PaymentIndex; } }

    private void Awake() {
        m_SelfPanel.Click += OnOpenPaymentOption;
        m_PaymentOption.SelectedIndexChanged += OnSelectedIndexChanged;
    }

    private void OnDestroy() {
        m_SelfPanel.Click -= OnOpenPaymentOption;
        m_PaymentOption.SelectedIndexChanged -= OnSelectedIndexChanged;
    }

    private void OnOpenPaymentOption(dfControl control, dfMouseEventArgs mouseEvent)
    {
        m_PaymentOption.OpenPanel();
    }

    private void OnSelectedIndexChanged(dfControl control, int iapIndex)
    {
        SetBackgroundIcon(iapIndex);
        if (SelectedIndexChanged != null) { SelectedIndexChanged(control, iapIndex); }
    }

    /// <summary>
    /// Must run after IapDatabase.Initial; the first icon uses PaymentOption's index.
    /// </summary>
    public void UpdateItems() {
        m_PaymentOption.CreateItems();
        SetBackgroundIcon(PaymentIndex);
    }

    private void SetBackgroundIcon(int paymentIndex)
    {
        // E.g. key "card" gives "icon_card"; paymentIndex must be within PaymentIconItems.
        var spriteName = string.Format("icon_{0}", IapDatabase.PaymentIconItems[paymentIndex]);
        Debug.Log("BackgroundIcon:" + spriteName);
        m_PaymentIcon.SpriteName = spriteName;

        // The name is set even when the atlas lacks it; the size is only matched for sprites that
        // exist.
        if (FlagTools.SpriteExist(m_PaymentIcon.Atlas, spriteName))
        {
            m_PaymentIcon.Size = m_PaymentIcon.Atlas[spriteName].sizeInPixels;
        }
    }
}
