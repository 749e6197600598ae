/*
 * Confirmation popup for redeeming a loot-game item. Initial creates or reactivates the single
 * instance under parent, fills it with the item, price and id, and opens it through
 * UIPanelManager. Confirm sends loot_exchange_item with the stored id and closes the top panel,
 * while cancel only closes it.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LootGameRedeemConfirm : MonoSingleton<LootGameRedeemConfirm>, IPopPanel
    {

        public Button CancelBtn;
        public Button ConfirmBtn;
        public Image MoneyIcon;
        public Text Cost;
        public RawImage SmallIcon;
        public LayoutElement SmallIconLayoutElement;
        public Text ItemName;
        /// <summary>
        /// Set by Refresh and read by the confirm button, so each Initial call replaces the pending
        /// id.
        /// </summary>
        string mId;

        void Start()
        {
            CancelBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                UIPanelManager.CloseLast();
            });
            ConfirmBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                Socket.WriteSocket(string.Format("loot_exchange_item [\"{0}\"]", mId));
                UIPanelManager.CloseLast();
            });
        }

        /// <summary>
        /// The prefab is created only when no instance exists; otherwise the existing instance is
        /// activated. Refresh runs before Open so the panel is filled by the time it is shown.
        /// </summary>
        public static void Initial(InboxElement element, emMoneyType moneyType, int cost, string id, RectTransform parent)
        {
            if (MonoSingleton<LootGameRedeemConfirm>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameRedeemConfirm"));
            }
            else
            {
                Utility.SetActive(MonoSingleton<LootGameRedeemConfirm>.Instance, true);
            }
            MonoSingleton<LootGameRedeemConfirm>.Instance.Refresh(element, moneyType, cost, id);
            UIPanelManager.Open(MonoSingleton<LootGameRedeemConfirm>.Instance);

        }

        /// <summary>
        /// An empty Msg marks a plain item: the icon is loaded at the layout element's minimum
        /// size, the callback rebuilds the layout when it arrives, and the name shows the count, as
        /// in "x 5". A non-empty Msg is a localization key that is shown instead, with the icon
        /// hidden.
        /// </summary>
        void Refresh(InboxElement element, emMoneyType moneyType, int cost, string id)
        {
            if (string.IsNullOrEmpty(element.Msg))
            {
                Utility.SetActive(SmallIcon, true);
                uGUITools.UGuiLoadingIcon(SmallIcon, element.SmallIcon, new Vector2(SmallIconLayoutElement.minWidth, SmallIconLayoutElement.minHeight), (string iconId, RectTransform rect, RawImage img) =>
                {
                    img.SetLayoutDirty();
                    Canvas.ForceUpdateCanvases();
                });
                ItemName.text = string.Format("x {0}", element.Num);
            }
            else
            {
                Utility.SetActive(SmallIcon, false);
                ItemName.text = Localization2.GetLang(element.Msg);
            }

            LootGameRedeemItem.ChangeMoneyTypeIcon(MoneyIcon, moneyType);
            Cost.text = cost.ToString();
            mId = id;
            Canvas.ForceUpdateCanvases();
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.LOOT_GAME_REDEEM_CONFIRM;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            this.gameObject.SetActive(true);
        }

        public void ClosePopUI()
        {
            this.gameObject.SetActive(false);

        }
    }
}
