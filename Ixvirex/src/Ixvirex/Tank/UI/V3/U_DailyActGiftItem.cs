/*
 * Shows one gift in the daily activity gift list. Refresh resolves the gift id through
 * LootGameRedeemItem.GetGiftBox into the icon or driver figure and the name text, then shows the
 * count; an empty or unknown id logs an error and hides the item.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.Tank.UI.V3
{
    public class U_DailyActGiftItem : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_RewardIcon;

        [SerializeField]
        private Text m_RewardText;

        [SerializeField]
        private Text m_Text;

        [SerializeField]
        private Image m_DriverImg;

        public void Refresh(string giftId)
        {
            InboxElement element = null;
            gameObject.SetActive(true);
            // No luck bag button is passed, and icons are requested at 100 by 100.
            if (string.IsNullOrEmpty(giftId) || !LootGameRedeemItem.GetGiftBox(giftId, m_RewardIcon, Vector2.one * 100, m_DriverImg, uGUILoadDriverFigure.SIZE_120x140, m_RewardText, null, out element))
            {
                Debug.LogError(string.Format("沒有該禮物 請PM Check : {0}", giftId));
                gameObject.SetActive(false);
                return;
            }
            // The count text stays empty for a Num of 0 or less, while Num 3 shows "3".
            m_Text.text = element.Num > 0 ? element.Num.ToString() : string.Empty;
        }
    }
}
