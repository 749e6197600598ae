/*
 * Keeps the current payment scheme and tab, and asks IapContent to redraw when either changes. The
 * first tab applied is 0.
 */
using UnityEngine;
using Ixvirex;

public class IapMenu : MonoBehaviour
{
    [SerializeField]
    private dfTabstrip m_Tabstrip;

    [SerializeField]
    private IapContent m_Content;

    private int mPaymentIndex;
    private int mTabIndex;

    private void Start()
    {
        // Set before subscribing, so applying the first tab does not call the handler.
        m_Tabstrip.SelectedIndex = mTabIndex;
        m_Tabstrip.SelectedIndexChanged += OnTabSelectedChanged;
    }

    private void OnDestroy()
    {
        m_Tabstrip.SelectedIndexChanged -= OnTabSelectedChanged;
    }

    /// 當IapSelector選中option時調用
    public void PaymentSelectedChanged(int paymentIndex)
    {
        // Updates before storing the new index, so RetainContent compares against the old one.
        ContentUpdate(paymentIndex, mTabIndex);
        mPaymentIndex = paymentIndex;
    }

    /// Tabstrip選中tab時調用
    private void OnTabSelectedChanged(dfControl control, int tabIndex)
    {
        ContentUpdate(mPaymentIndex, tabIndex);
        mTabIndex = tabIndex;
    }

    private void ContentUpdate(int payIndex, int tabIndex)
    {
        // Skips the redraw when only the scheme changed on tab 2 or 3, whose lists all schemes
        // share; e.g. scheme 0 to 1 on tab 2 keeps the content, but on tab 0 it redraws.
        if (RetainContent(payIndex, tabIndex)) return;

        m_Content.SetContent(payIndex, tabIndex);
    }

    private bool RetainContent(int paymentIndex, int tabIndex)
    {
        var isPaymentChanged = mPaymentIndex != paymentIndex;
        var isVipOrMagnetTab = tabIndex == 2 || tabIndex == 3;
        return isPaymentChanged && isVipOrMagnetTab;
    }
}
