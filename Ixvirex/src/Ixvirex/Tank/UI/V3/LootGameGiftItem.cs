/*
 * Shows one gift tile. Refresh hides the tile when the gift id is empty; otherwise it passes the
 * icon, driver image, text and bag button to LootGameRedeemItem.GetGiftBox and keeps the returned
 * element's message. The bag button later opens that message, localized, in the item detail
 * window.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameGiftItem : MonoBehaviour
    {

        [SerializeField]
        private RawImage m_RewardIcon;
        [SerializeField]
        private Text m_RewardText;
        private InboxElement m_Data;

        [SerializeField]
        private Image m_DriverImg;
        [SerializeField]
        private Button m_LuckBagBtn;
       
        private string mLuckBagInBoxMsg;


        private void Awake()
        {
            m_LuckBagBtn.onClick.AddListener(OnClickBagBtn);
        }

        /// <summary>
        /// 傳遞禮物ID，顯示禮物
        /// </summary>
        public void Refresh(string giftId)
        {
            if (string.IsNullOrEmpty(giftId))
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            if (LootGameRedeemItem.GetGiftBox(giftId, m_RewardIcon,
                Vector2.one * 140, m_DriverImg, uGUILoadDriverFigure.SIZE_120x140, m_RewardText, m_LuckBagBtn, out m_Data))
            {
                // This is only updated when GetGiftBox returns true, so the button keeps the
                // message of the last gift that resolved.
                mLuckBagInBoxMsg = m_Data.Msg;
            }
        }

        private void OnClickBagBtn()
        {
            // The detail key is the stored message with "i" appended, so "abc" becomes the key
            // "abci".
            ItemDetailUI.OpenUI(Localization2.Localize(mLuckBagInBoxMsg + "i"));
        }

    }
}
