/*
 * Fills one shop product card from a StoreItemParts record: rating stars, discount badge, price
 * (marked red when the item is unaffordable or locked), currency icon, lock overlay, item icon and
 * tank-type icon. Refresh keeps the record so that a later click on the card can hand the same
 * record to ShopUI.Instance.OpenModuleBox.
 */
using UnityEngine;
using Ixvirex;

public class ShopProductModule : MonoBehaviour
{
    [SerializeField]
    Transform m_StartGrid = null;
    [SerializeField]
    Transform m_OnSaleRoot = null;
    [SerializeField]
    UILabel m_PriceLabel = null;
    [SerializeField]
    UISprite m_PriceIcon = null;

    [SerializeField]
    UILabel m_LockLabel = null;
    [SerializeField]
    UILabel m_LockText1 = null;
    [SerializeField]
    UILabel m_LockText2 = null;
    [SerializeField]
    UISprite m_LockSprite = null;
    [SerializeField]
    UISprite m_LockLevel = null;

    [SerializeField]
    UITexture m_IconTexture = null;
    [SerializeField]
    UISprite m_TypeIcon = null;

    /// <summary>
    /// Record from the last Refresh, read by OnClick; it stays null until Refresh has run.
    /// </summary>
    StoreItemParts mData;

    public void Refresh(StoreItemParts data)
    {
        mData = data;
        // Only an UnlockState of exactly 1 counts as unlocked; 0 or any other value shows the lock
        // overlay and the red price.
        bool isLock = (data.UnlockState != 1);
        if (data.EquipInfo != null)
            CommonTools.SetRatingStar(m_StartGrid, Utility.ConvertToInt16(data.EquipInfo.Star, 0), 16);

        // For example, a Discount of 20 makes the badge read "-20"; zero or an unconvertible value
        // takes the else branch and hides the badge.
        if (Utility.ConvertToInt16(data.Discount, 0) > 0)
        {
            UILabel saleLabel = m_OnSaleRoot.GetComponentInChildren<UILabel>();
            if (saleLabel != null)
                saleLabel.text = "-" + Utility.ConvertToString(data.Discount, string.Empty);
        }
        else
        {
            m_OnSaleRoot.gameObject.SetActive(false);
        }

        string priceNumberColor = "";
        // "[FF0000]" is an NGUI inline color tag, so the digits render red; for example, Price 500
        // with only 300 of the matching currency gives "[FF0000]500".
        if (!ShopUI.CheckStoreItemPartBuyType(data) || isLock)
            priceNumberColor = "[FF0000]";
        m_PriceLabel.text = priceNumberColor + Utility.ConvertToString(data.Price, string.Empty);
        // An unconvertible PriceType falls back to 1 and so shows the gold icon; any other value
        // shows the coin icon.
        m_PriceIcon.spriteName = Utility.ConvertToInt16(data.PriceType, 1) == 1 ? "icon_gold" : "icon_coin";
        if (isLock)
        {
            m_LockSprite.enabled = m_LockText2.enabled = m_LockText1.enabled =
                m_LockLabel.enabled = m_LockLevel.enabled = true;
            m_LockLabel.text = data.UnlockMessage;
            // The "00" format pads to two digits: level 5 gives "lv_05" and level 12 gives
            // "lv_12".
            m_LockLevel.spriteName = "lv_" + data.UnlockLevel.ToString("00");
        }
        else
        {
            m_LockSprite.enabled = m_LockText2.enabled = m_LockText1.enabled =
                m_LockLabel.enabled = m_LockLevel.enabled = false;
        }

        CommonTools.AddIconTexture(m_IconTexture, mData.ItemSerial, new Vector3(100, 100, 1));
        m_IconTexture.name = data.ItemSerial;

        // EquipInfo may be null here, as for the stars above; the type icon is then hidden.
        m_TypeIcon.enabled = data.EquipInfo != null && !(data.EquipInfo.TankType == TankType.Null);
        if (data.EquipInfo != null)
            m_TypeIcon.spriteName = CommonTools.GetTankIconName(data.EquipInfo.TankType);
    }

    /// <summary>
    /// Called when the card's object is clicked.
    /// </summary>
    void OnClick()
    {
        SoundEffectManager.ClickSound();
        ShopUI.Instance.OpenModuleBox(mData);
    }

}
