/*
 * Displays one reward entry: an icon, an optional localised name, and a count or day-duration
 * text, plus a tip button for lucky bags. Start records the icon size from the layout and wires
 * the tip button. FillRewardInfo, called from subclasses, loads the icon at that size and stores
 * the gift id the button reads, so it must run after Start or icons load at zero size.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using UnityEngine;
    using UnityEngine.UI;

    [NullCheckable]
    public class Reward : MonoBehaviour
    {
        [SerializeField]
        protected Text m_ItemName;
        [SerializeField]
        protected Text m_Amount;
        [SerializeField]
        protected RawImage m_RewardTexture;
        [SerializeField]
        protected Button m_TipBtn;

        /// <summary>
        /// Texture-id prefixes whose rewards also show a localised item name.
        /// </summary>
        public static readonly string[] DECORATION_OR_TANK = new string[] {
            5.ToString(),
            6.ToString(),
            7.ToString(),
            "9",
        };

        protected string mGiftId;
        private Vector2 mTextureSize;

        protected virtual void Start()
        {
            // The texture size is captured once from the layout, so every loaded icon gets the
            // same size.
            mTextureSize = m_RewardTexture.rectTransform.sizeDelta;
            if (m_TipBtn != null)
            {
                // The handler reads mGiftId when clicked, so it uses the last filled reward;
                // before any fill it is null and nothing opens.
                m_TipBtn.onClick.AddListener(() =>
                {
                    Debug.LogWarning(mGiftId);
                    if (!string.IsNullOrEmpty(mGiftId) && Information.IsLuckyBag(mGiftId))
                    {
                        ItemDetailUI.OpenUI(Localization2.Localize(Information.GetGiftInfoMsg(mGiftId) + "i"));
                    }
                });
            }
        }

        protected void FillRewardInfo(string giftId, int number, int days)
        {
            mGiftId = giftId;
            var giftTexture = Information.GetGiftTextureId(giftId);
            m_RewardTexture.UGuiLoadingIcon(giftTexture, mTextureSize);

            // Matches by prefix, so a texture id such as "512" starts with "5" and shows a name,
            // while "812" does not.
            var showItemName = System.Array.Exists(DECORATION_OR_TANK, id =>
            {
                return giftTexture.StartsWith(id);
            });

            m_ItemName.gameObject.SetActive(showItemName);

            if (showItemName)
            {
                m_ItemName.text = Localization2.GetLang(giftTexture);
            }
            // days of -1 means a count reward. Any other value shows a duration in days.
            if (days == -1)
            {
                m_Amount.text = number.ToString();
            }
            else
            {
                // For example, days 7 gives "7" followed by the localised "inf051" text.
                m_Amount.text = days + Localization2.GetLang("inf051");
            }
            if (m_TipBtn != null)
            {
                // The button is shown only for lucky bags, the same test the click handler
                // applies.
                Utility.SetActive(m_TipBtn, Information.IsLuckyBag(mGiftId));
            }
        }
    }
}
