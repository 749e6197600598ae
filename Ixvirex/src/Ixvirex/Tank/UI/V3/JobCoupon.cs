/*
 * Fills the coupon detail panel for the selected coupon prompt, or hides it when Job passes nulls
 * for other prompt types. The banner and gift icon load through coroutines started on this
 * component, and the gift row appears only when the coupon's GiftID names an InboxData entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class JobCoupon : MonoBehaviour
    {
        [SerializeField] RectTransform m_Panel;
        [SerializeField] RawImage m_Banner;
        [SerializeField] AspectRatioFitter m_BannerAspect;
        [SerializeField] CountdownText m_Countdown;
        [SerializeField] Text m_MainText;
        [SerializeField] RawImage m_GiftIcon;
        [SerializeField] AspectRatioFitter m_GiftIconAspect;
        [SerializeField] Text m_GiftCount;

        public void Refresh(Prompt prompt, CouponData coupon)
        {
            if (prompt == null || coupon == null)
            {
                m_Panel.SetActive(false);
                return;
            }
            m_Panel.SetActive(true);

            this.StartCoroutine(uGUITools.LoadingIcon(m_Banner, coupon.Banner, m_BannerAspect));
            m_Countdown.Countdown(coupon.FinishTime, null);
            // Content is a localization key whose text takes Gold as {0} and Coin as {1}.
            m_MainText.text = string.Format(Localization2.GetLang(coupon.Content), coupon.Gold, coupon.Coin);
            
            InboxElement inboxElement = null;
            // An empty GiftID, or one missing from InboxData, hides the gift icon and count and
            // ends the refresh early.
            if (string.IsNullOrEmpty(coupon.GiftID) || !GameDataDownloader.InboxData.TryGetValue(coupon.GiftID, out inboxElement))
            {
                m_GiftIcon.SetActive(false);
                m_GiftCount.SetActive(false);
                return;
            }
            m_GiftIcon.SetActive(true);
            m_GiftCount.SetActive(true);
            this.StartCoroutine(uGUITools.LoadingIcon(m_GiftIcon, inboxElement.BigIcon, m_GiftIconAspect));
            m_GiftCount.text = inboxElement.Num.ToString();
        }
    }
}
