/*
 * Displays one offer in the loot game redeem list and starts its purchase. The list calls
 * SetObject, which forwards to Refresh. Refresh keeps the offer data and the gift box entry that
 * GetGiftBox finds for it, then fills the frame, name, icon, prices, discount marks and countdown.
 * The button listeners added in Start read that kept state, so they do nothing until a Refresh has
 * found the gift. The redeem handler checks the price against the player's balance in the offer's
 * currency and either shows a localized alert or opens LootGameRedeemConfirm; GetGiftBox is static
 * and also serves U_DailyActGiftItem.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameRedeemItem : RowObject
    {
        public Image Frame;
        public RawImage MainImage;
        public Image DriverImage;
        public Button LuckBagBtn;
        public Image DiscountImg;
        public Text Name;
        public Button RedeemBtn;
        public Image MoneyIcon;
        public Text Price;
        public Text OriginalPrice;

        public CountdownText Countdown;

        /// <summary>
        /// Offer shown by the last Refresh; it is null until then, which both button handlers
        /// check.
        /// </summary>
        private LootGameRedeemData mData;
        /// <summary>
        /// Gift box entry for mData.GiftId, or null when InboxData has no such id; both buttons do
        /// nothing while it is null.
        /// </summary>
        private InboxElement mElement;

        void Start()
        {
            RedeemBtn.onClick.AddListener(() => 
            {
                if (mData == null || mElement == null) return;
                SoundMgr.ClickSound();
                // Each currency is checked against its own balance: gold against SessionInfo.Cash,
                // tank coins against GMoney, and tickets against the parent LootGameRedeem's
                // CurrentCrystal. A price equal to the balance passes.
                switch(mData.MoneyType)
                {
                    case emMoneyType.Gold:
                        if(mData.PriceNow > Client.Instance.SessionInfo.Cash)
                        {
                            LobbyAlertUI.AddMessage(Localization2.GetLang("10027"));
                            return;
                        }
                        break;
                    case emMoneyType.TankCoin:
                        if (mData.PriceNow > Client.Instance.SessionInfo.GMoney)
                        {
                            LobbyAlertUI.AddMessage(Localization2.GetLang("10023"));
                            return;
                        }
                        break;
                    case emMoneyType.Ticket:
                        // The ticket balance comes from the LootGameRedeem component above this
                        // row, so the row must sit under one in the hierarchy.
                        if (mData.PriceNow > GetComponentInParent<LootGameRedeem>().CurrentCrystal)
                        {
                            LobbyAlertUI.AddMessage(Localization2.GetLang("10113"));
                            return;
                        }
                        break;
                    // An unknown currency logs and returns, so no confirm dialog opens for it.
                    default:
                        DebugHelper.LogError("unhandled LootGameRedeemItem money type:" + mData.MoneyType);
                        return;
                }
                // Reached only when the balance covers PriceNow; the confirm dialog is parented to
                // the lobby's UITop.
                LootGameRedeemConfirm.Initial(mElement, mData.MoneyType, mData.PriceNow, mData.Id, Lobby.Instance.UITop);
            });
            LuckBagBtn.onClick.AddListener(()=>
            {
                if (mElement == null) return;
                SoundMgr.ClickSound();
                // The detail text is the localization of the gift's Msg key with "i" appended.
                ItemDetailUI.OpenUI(Localization2.Localize(mElement.Msg + "i"));
            });
        }

        public override void SetObject(object data)
        {
            // The list must pass a LootGameRedeemData; any other object reaches Refresh as null.
            Refresh(data as LootGameRedeemData);
        }

        public void Refresh(LootGameRedeemData data)
        {
            mData = data;
            // Icons are requested at 120 by 120 and driver figures at SIZE_120x140; GetGiftBox
            // also fills the name text and shows or hides the luck bag button.
            if (!GetGiftBox(data.GiftId, MainImage, Vector2.one * 120, DriverImage, uGUILoadDriverFigure.SIZE_120x140, Name,LuckBagBtn, out mElement))
            {
                mElement = null;
            }
            // BGImage is padded to two digits, so 3 selects the sprite "LootGame-frame_rate03".
            UGUISpriteTool.ChangerSprite(Frame, "LootGame-frame_rate" + data.BGImage.ToString("00"));
            // The discount badge and the original price share one flag; the OriginalPrice text is
            // set even while it is hidden.
            bool isDiscount = data.InDiscount;
            Utility.SetActive(DiscountImg, isDiscount);
            Utility.SetActive(OriginalPrice, isDiscount);
            OriginalPrice.text = data.Price.ToString();
            ChangeMoneyTypeIcon(MoneyIcon, data.MoneyType);
            Price.text = data.PriceNow.ToString();
            // Permanent offers hide the countdown and never start it; all others count down to
            // EndTime.
            Utility.SetActive(Countdown, !data.IsPermanent);
            if (!data.IsPermanent)
            {
                Countdown.Countdown(data.EndTime);
            }
        }

        /// <summary>
        /// Swaps the sprite for the currency, then resizes the image to that sprite. An unknown
        /// currency only logs, and the current sprite is still resized.
        /// </summary>
        public static void ChangeMoneyTypeIcon(Image image, emMoneyType moneyType)
        {
            switch (moneyType)
            {
                case emMoneyType.Gold:
                    UGUISpriteTool.ChangerSprite(image, "lobby_goldcoin.png");
                    break;
                case emMoneyType.TankCoin:
                    UGUISpriteTool. ChangerSprite(image, "lobby_Tcoin.png");
                    break;
                case emMoneyType.Ticket:
                    UGUISpriteTool.ChangerSprite(image, "LootGame-icon_crystal");
                    break;
                default:
                    DebugHelper.LogError("unhandled money type:" + moneyType);
                    break;
            }
            image.SetNativeSize();
        }

        /// <summary>
        /// Looks giftBoxId up in GameDataDownloader.InboxData and renders the entry into the given
        /// widgets. It returns false with element null when the id is absent. rawImg must not be
        /// null, while driverImg, title and luckBagBtn may be null and are then skipped.
        /// </summary>
        public static bool GetGiftBox(string giftBoxId,RawImage rawImg,Vector2 rawImgSize,Image driverImg,Vector2 driverImgSize,Text title,Button luckBagBtn,out InboxElement element)
        {
            InboxElement inbox;
            if (GameDataDownloader.InboxData.TryGetValue(giftBoxId, out inbox))
            {
                element = inbox;
                if (!string.IsNullOrEmpty(inbox.BigIcon))
                {
                    // Type 10 entries show the driver figure loaded from Msg in driverImg and hide
                    // rawImg; all others show BigIcon in rawImg. With no driverImg, a Type 10
                    // entry shows neither image.
                    bool isFigure = inbox.Type == 10;

                    Utility.SetActive(rawImg, !isFigure);
                    rawImg.enabled = !isFigure;
                    if (driverImg != null)
                    {
                        Utility.SetActive(driverImg, isFigure);
                        driverImg.enabled = isFigure;
                    }

                    if (isFigure)
                    {
                        if (driverImg != null)
                        {
                            uGUITools.UGUILoadDriverFigure(driverImg, inbox.Msg, driverImgSize, null);
                        }
                    }
                    else
                    {
                        uGUITools.UGuiLoadingIcon(rawImg, inbox.BigIcon, rawImgSize, null);
                    }
                }
                else
                {
                    // An entry without BigIcon disables both images but leaves their active state
                    // as it was.
                    rawImg.enabled = false;
                    if (driverImg != null)
                    {
                        driverImg.enabled = false;
                    }
                }
                if(title != null)
                {
                    // Without a Msg key the title shows the count, so Num 5 gives "x 5".
                    if(string.IsNullOrEmpty(element.Msg))
                    {
                        title.text = string.Format("x {0}", element.Num);
                    }
                    else
                    {
                        title.text = Localization2.GetLang(element.Msg);
                    }    
                }                
                if (luckBagBtn != null)
                {
                    // The luck bag button is shown only for Type 11 entries.
                    Utility.SetActive(luckBagBtn, inbox.Type == 11);
                }
                return true;
            }
            element = null;
            return false;
        }
    }
}
