/*
 * One skin slot in the garage has a front button (normal or in-use) and a back button (buy or
 * lock). When the player clicks an unowned skin on an owned tank, these slide apart in an eased
 * animation. Refresh sets the ownership, in-use, price and lock state from the tank info and decal
 * data. Clicks preview the skin through TankInfoUI, and buying goes through a confirmation dialog
 * to TankInfoUI.BuyDecoration. A successful unlock event for this skin logs a gold transaction and
 * applies the skin. mShowInner is the slide target that Update moves mFactor toward, and losing
 * selection slides the buttons back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SkinButton : MonoBehaviour
    {
        public UGUISpriteScriptable MoneyAtlas;

        public Button NormalBtn;
        public Image NormalBtnLockSprite;

        public Text SkinNameLabel;

        public Button InUseBtn;
        public Image InUseBtnLockSprite;

        public Button LockBtn;
        public Image LockSprite;
        public Text LockLabel;

        public Button BuyBtn;
        public Image CostSprite;
        public Text CostLabel;
                
        /// <summary>
        /// Ownership and skin id are cached by Refresh and read later by the click handlers and the
        /// unlock event.
        /// </summary>
        private bool mTankOwned;
        private bool mSkinOwned;
        private string mSkinId;
        private bool mShowInner = false;
        /// <summary>
        /// Slide progress from 0 to 1. At 0 the normal button sits at mMiddle and the lock button
        /// at mRight; at 1 they sit at mLeft and mMiddle.
        /// </summary>
        private float mFactor = 0f;
        private dfEasingFunctions.EasingFunction mEasingFunction;
        private Vector3 mLeft = Vector3.right * -150f;
        private Vector3 mMiddle = Vector3.zero;
        private Vector3 mRight = Vector3.right * 150f;

        void Start()
        {
            NormalBtn.onClick.AddListener(this.NormalBtn_Click);
            LockBtn.onClick.AddListener(this.LockBtn_Click);
            BuyBtn.onClick.AddListener(this.BuyBtn_Click);

            // An EventTrigger is added at runtime so that a Deselect event, such as the player
            // selecting something else, sets the slide target back to closed.
            var entry = new UnityEngine.EventSystems.EventTrigger.Entry();
            entry.eventID = UnityEngine.EventSystems.EventTriggerType.Deselect;
            entry.callback = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
            entry.callback.AddListener((UnityEngine.EventSystems.BaseEventData baseEventData) =>
            {
                mShowInner = false;
            });
            UnityEngine.EventSystems.EventTrigger t = gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            t.delegates = new List<UnityEngine.EventSystems.EventTrigger.Entry> { entry };

            mEasingFunction = dfEasingFunctions.GetFunction(dfEasingType.CircEaseInOut);
            Client.Instance.OnOpenLockDecoration += this.Instance_OnOpenLockDecoration;
        }

        void OnDestroy()
        {
            Client.Instance.OnOpenLockDecoration -= this.Instance_OnOpenLockDecoration;
        }

        void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
        {
            // Ignores unlocks of other skins and events arriving while this button is hidden.
            if (success && itemId == mSkinId && gameObject.activeInHierarchy)
            {
                // Only gold purchases are reported to the tracker. The transaction id joins the
                // account, a category tag, the skin id and the current Unix time.
                if (GameDataDownloader.DecalData[itemId].GetMoneyType() == emMoneyType.Gold)
                {
					string transaction = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[塗裝]" + itemId, Utility.GetUnixTime(DateTime.UtcNow));
					GoogleTracker.TransactionAction(transaction, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0f, 0f);
					GoogleTracker.TransactionItem(transaction, "[塗裝]編號_" + itemId + " " + Localization2.Localize(itemId), "SKU", "塗裝", Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1L, "Gold");
                }
                TankInfoUI.Instance.SetDecoration(DecorationType.Skin, mSkinId, true);
            }
        }

        void Update()
        {
            // An inactive button stops updating only when the slide is at rest, so a slide already
            // under way still runs to 0 or 1.
            if (!gameObject.activeInHierarchy)
            {
                if (mFactor == 0f || mFactor == 1f)
                {
                    return;
                }
            }

            // Moves 2.5 units per second toward the target, so a full slide takes 0.4 s. At 60 fps
            // each frame adds or removes about 0.042.
            mFactor = Mathf.Clamp01((mShowInner ? 1 : -1) * Time.deltaTime * 2.5f + mFactor);
            NormalBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(mMiddle, mLeft, mEasingFunction(0, 1, mFactor));
            // The in-use button follows the normal button, and the buy button follows the lock
            // button, by world position, so each pair moves together.
            InUseBtn.transform.position = NormalBtn.transform.position;
            LockBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(mRight, mMiddle, mEasingFunction(0, 1, mFactor));
            BuyBtn.transform.position = LockBtn.transform.position;
        }

        public void Refresh(ClientTankInfo tankInfo, string skinId, string skinName, int level, int chart, int cash, int gMoney)
        {
            gameObject.SetActive(true);

            SkinNameLabel.text = skinName;
            mSkinId = skinId;
            mTankOwned = tankInfo.Owned;
            mSkinOwned = tankInfo.OwnedSkins.Exists(s => s == mSkinId);
            mShowInner = false;
            mFactor = 0f;

            // Resets positions and slide state. While the button is active, Update places the
            // normal and lock buttons at mMiddle and mRight again on the next frame.
            NormalBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            InUseBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            BuyBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.right * 115f;
            LockBtn.GetComponent<RectTransform>().anchoredPosition = Vector3.right * 115f;

            bool isInUse = tankInfo.Skin == mSkinId;            
            Utility.SetActive(InUseBtn, isInUse);
            Utility.SetActive(NormalBtn, !isInUse);
            // The lock sprites show unless both the tank and this skin are owned.
            Utility.SetActive(NormalBtnLockSprite, mTankOwned ? !mSkinOwned : true);
            Utility.SetActive(InUseBtnLockSprite, mTankOwned ? !mSkinOwned : true);

            // Prices apply only to skins with decal data on an owned tank. Otherwise neither the
            // buy nor the lock button is shown.
            if (mTankOwned && GameDataDownloader.DecalData.ContainsKey(mSkinId))
            {
                DecalElement decal = GameDataDownloader.DecalData[mSkinId];
                bool unlock = decal.IsUnlock(level, chart);
                bool affordable = decal.Affordable(cash, gMoney);

                // canBuy and lockCondition cannot both be true, and both are false once the skin
                // is owned. For example, an unlocked skin the player cannot afford gives
                // lockCondition true and canBuy false.
                bool lockCondition = !mSkinOwned && (!unlock || !affordable);
                bool canBuy = !mSkinOwned && unlock && affordable;
                
                Utility.SetActive(LockBtn, lockCondition);
                Utility.SetActive(BuyBtn, canBuy);

                if (canBuy)
                {
                    CostSprite.sprite = MoneyAtlas.GetSpritePNG(StoreItemAssignButton.GetMoneyTypeSprite(decal.GetMoneyType()), true);
                    CostLabel.text = decal.Price.ToString();
                }

                if(lockCondition)
                {
                    // A level requirement takes precedence over price. For UnlockType 1 the label
                    // reads "Lv" plus the unlock variable; for type 2 the label keeps its previous
                    // text.
                    if(!unlock)
                    {
                        Utility.SetActive(LockSprite, false);

                        switch (decal.UnlockType)
                        {
                            case 1:
                                LockLabel.text = string.Format("Lv{0} Only", decal.UnlockVariable);
                                break;
                            case 2:
                                break;
                        }
                    }
                    else if(!affordable)
                    {
                        // An unlocked but unaffordable skin shows its currency icon and price on
                        // the lock button.
                        Utility.SetActive(LockSprite, true);
                        LockSprite.sprite = MoneyAtlas.GetSpritePNG(StoreItemAssignButton.GetMoneyTypeSprite(decal.GetMoneyType()), true);
                        LockLabel.text = decal.Price.ToString();
                    }
                }
            }
            else
            {
                //default skin not cost
                Utility.SetActive(BuyBtn, false);
                Utility.SetActive(LockBtn, false);
            }

            
        }

        void NormalBtn_Click()
        {
            SoundMgr.ClickSound();

            ClientTankInfo tankInfo = TankInfoUI.Instance.CurrentTank;

            // Passes true only when the player owns both the tank and the skin and the skin
            // differs from the tank's current one; otherwise the skin is only previewed.
            bool skinChange = mTankOwned && mSkinOwned && tankInfo.Skin != mSkinId;
            TankInfoUI.Instance.SetDecoration(DecorationType.Skin, mSkinId, skinChange);

            // Every active sibling reached through the parent SkinManager slides closed. This
            // button shows its in-use state and the others show their normal state.
            GetComponentInParent<SkinManager>().Buttons.ForEach(
                (b) =>
                    {
                        if (b.gameObject.activeInHierarchy)
                        {
                            b.mShowInner = false;
                            Utility.SetActive(b.NormalBtn, b != this);
                            Utility.SetActive(b.InUseBtn, b == this);
                        }
                    });

            // Opens the slide only for an unowned skin on an owned tank, and only when a buy or
            // lock button is visible behind it.
            if (mTankOwned && !mSkinOwned)
            {
                if (BuyBtn.gameObject.activeInHierarchy || LockBtn.gameObject.activeInHierarchy)
                {
                    mShowInner = true;
                }
            }
        }

        void LockBtn_Click()
        {
            SoundMgr.ClickSound();
        }

        void BuyBtn_Click()
        {
            SoundMgr.ClickSound();
            // One dialog callback re-runs NormalBtn_Click and the other calls BuyDecoration for
            // this skin.
            CheckBoxUI.OpenUI(string.Empty, Localization2.GetLang("inf098"), () => NormalBtn_Click(), () =>
                {
                    TankInfoUI.Instance.BuyDecoration(mSkinId);
                }, Localization2.GetLang("btn002"), Localization2.GetLang("btn001"), TextAnchor.MiddleCenter);
        }

        /// <summary>
        /// Closes the slide on loss of focus, the same way the Deselect trigger does.
        /// </summary>
        void Control_LeaveFocus(dfControl control, dfFocusEventArgs args)
        {
            mShowInner = false;
        }
    }
}
