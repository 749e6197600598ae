/*
 * Drives one skin slot in the garage. It has a normal/in-use button that previews the skin, and a
 * lock or buy button that slides in beside it when the tank is owned but the skin is not. Refresh
 * resets the layout and picks the visible buttons from the tank, the decal data, and the player's
 * level, chart value and money. Clicking the normal button previews the skin, moves the in-use
 * state among visible sibling slots, and may start the slide, which Update animates from mFactor.
 * A successful unlock event for this skin records a gold purchase with the tracker and applies the
 * skin.
 */
using UnityEngine;
using System;
using Ixvirex;
using Ixvirex.Networking;

public class SkinButton : MonoBehaviour
{
    public dfControl Control;
    public dfButton NormalBtn;
    public dfSprite NormalBtnLockSprite;
    public dfLabel SkinNameLabel;

    public dfButton InUseBtn;
    public dfSprite InUseBtnLockSprite;

    public dfButton LockBtn;
    public dfSprite LockSprite;
    public dfLabel LockLabel;

    public dfButton BuyBtn;
    public dfSprite CostSprite;
    public dfLabel CostLabel;


    bool mTankOwned;
    bool mSkinOwned;
    string mSkinId;

    /// <summary>
    /// Slide endpoints: the normal button moves from middle to left while the lock/buy button moves
    /// from right to middle.
    /// </summary>
    Vector3 mLeft = Vector3.right * -115f;
    Vector3 mMiddle = Vector3.zero;
    Vector3 mRight = Vector3.right * 115f;

    /// <summary>
    /// mShowInner is the slide's target, where true opens it and false closes it. mFactor runs from
    /// 0 (closed) to 1 (open).
    /// </summary>
    bool mShowInner;
    float mFactor;
    dfEasingFunctions.EasingFunction mEasingFunction;

    void Start()
    {
        NormalBtn.Click += NormalBtn_Click;
        LockBtn.Click += LockBtn_Click;
        BuyBtn.Click += BuyBtn_Click;

        Control.LeaveFocus += Control_LeaveFocus;

        mEasingFunction = dfEasingFunctions.GetFunction(dfEasingType.CircEaseInOut);

        Client.Instance.OnOpenLockDecoration += Instance_OnOpenLockDecoration;
    }

    void OnDestroy()
    {
        Client.Instance.OnOpenLockDecoration -= Instance_OnOpenLockDecoration;
    }

    void Instance_OnOpenLockDecoration(bool success, int decorationType, string itemId, string errMsg)
    {
        // Reacts only to a successful unlock of this slot's skin while the slot is visible. Other
        // slots receive the same event and skip it.
        if (success && itemId == mSkinId && Control.IsVisible)
        {
            // Only gold purchases are tracked. The transaction id joins account, skin id and
            // current Unix time.
            if (GameDataDownloader.DecalData[itemId].GetMoneyType() == emMoneyType.Gold)
            {
                var transactionId = string.Format("{0}_{1}", Client.Instance.SessionInfo.Account + "_[塗裝]" + itemId, Utility.GetUnixTime(DateTime.UtcNow));
                GoogleTracker.TransactionAction(transactionId, "車庫", GameDataDownloader.DecalData[itemId].Price, "Gold", 0, 0);
                GoogleTracker.TransactionItem(transactionId, "[塗裝]編號_" + itemId + " " + Localization2.Localize(itemId), "SKU", "塗裝", Convert.ToDouble(GameDataDownloader.DecalData[itemId].Price), 1, "Gold");
            }

            // Applies the newly bought skin to the displayed tank, with the flag set to true.
            MonoSingleton<Lobby2>.Instance.TankInfoUI.SetDecoration(DecorationType.Skin, mSkinId, true);
        }
    }

    void Update()
    {
        // A hidden slot keeps animating only while the slide is midway, so a slide that started
        // before hiding still finishes.
        if (!Control.IsVisible)
        {
            if (mFactor == 0f || mFactor == 1f)
            {
                return;
            }
        }

        // mFactor moves 2.5 per second toward 1 or 0 and is clamped, so a full slide takes 0.4 s.
        // At 60 fps each frame adds about 0.042.
        mFactor = Mathf.Clamp01((mShowInner ? 1 : -1) * Time.deltaTime * 2.5f + mFactor);

        NormalBtn.RelativePosition = Vector3.Lerp(mMiddle, mLeft, mEasingFunction(0f, 1f, mFactor));
        // The in-use and buy buttons copy the world positions of the normal and lock buttons, so
        // whichever button of each pair is visible moves with the slide.
        InUseBtn.transform.position = NormalBtn.transform.position;

        LockBtn.RelativePosition = Vector3.Lerp(mRight, mMiddle, mEasingFunction(0f, 1f, mFactor));
        BuyBtn.transform.position = LockBtn.transform.position;
    }

    public void Refresh(ClientTankInfo tankInfo, string skinId, string skinName, int level, int chart, int cash, int gMoney)
    {
        // Every refresh shows the slot and puts it back in the closed layout. The lock sprite on
        // the normal and in-use buttons shows unless both the tank and the skin are owned.
        Control.IsVisible = true;
        SkinNameLabel.Text = skinName;

        this.mSkinId = skinId;
        this.mTankOwned = tankInfo.Owned;
        this.mSkinOwned = tankInfo.OwnedSkins.Exists(s => s == this.mSkinId);

        mShowInner = false;
        mFactor = 0f;

        NormalBtn.RelativePosition = Vector3.zero;
        InUseBtn.RelativePosition = Vector3.zero;
        BuyBtn.RelativePosition = Vector3.right * 115f;
        LockBtn.RelativePosition = Vector3.right * 115f;

        bool inUse = tankInfo.Skin == this.mSkinId;
        InUseBtn.IsVisible = inUse;
        NormalBtn.IsVisible = !inUse;

        NormalBtnLockSprite.IsVisible = mTankOwned ? !mSkinOwned : true;
        InUseBtnLockSprite.IsVisible = mTankOwned ? !mSkinOwned : true;

        // For an owned tank with known decal data and a skin not yet owned, Buy shows when the
        // skin is both unlocked and affordable, and Lock shows when either check fails. An owned
        // skin shows neither button, and so does every other case.
        if (mTankOwned && GameDataDownloader.DecalData.ContainsKey(mSkinId))
        {
            DecalElement decal = GameDataDownloader.DecalData[mSkinId];
            bool unlockCheck = decal.IsUnlock(level, chart);
            bool moneyCheck = decal.Affordable(cash, gMoney);
            bool lockBtnShow = !mSkinOwned && (!unlockCheck || !moneyCheck);
            bool buyBtnShow = !mSkinOwned && unlockCheck && moneyCheck;

            LockBtn.IsVisible = lockBtnShow;
            BuyBtn.IsVisible = buyBtnShow;

            if (buyBtnShow)
            {
                CostSprite.SpriteName = AssignButton.GetMoneyTypeSprite(decal.GetMoneyType());
                CostLabel.Text = decal.Price.ToString();
            }

            if (lockBtnShow)
            {
                // A failed unlock takes priority over price. For UnlockType 1 it shows "Lv{n}
                // Only" and hides the coin sprite, while a price failure shows the coin and the
                // price instead.
                if (!unlockCheck)
                {
                    LockSprite.IsVisible = false;
                    switch (decal.UnlockType)
                    {
                        case 1:
                            LockLabel.Text = string.Format("Lv{0} Only", decal.UnlockVariable);
                            break;
                        case 2:
                            break;
                        default:
                            break;
                    }
                }
                else if (!moneyCheck)
                {
                    LockSprite.IsVisible = true;
                    LockSprite.SpriteName = AssignButton.GetMoneyTypeSprite(decal.GetMoneyType());
                    LockLabel.Text = decal.Price.ToString();
                }
            }
        }
        else
        {
            BuyBtn.IsVisible = false;
            LockBtn.IsVisible = false;
        }
    }

    private void NormalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();

        // repaint is true only when an owned tank switches to another owned skin. Otherwise
        // SetDecoration receives false.
        var tankInfo = Lobby2.GetTank(MonoSingleton<Lobby2>.Instance.TankInfoUI.CurrentTank);
        bool repaint = mTankOwned && mSkinOwned && tankInfo.Skin != this.mSkinId;
        MonoSingleton<Lobby2>.Instance.TankInfoUI.SetDecoration(DecorationType.Skin, mSkinId, repaint);

        // Siblings come from the SkinManager above this object. Each visible slot closes its
        // slide, and only this slot shows in-use.
        GetComponentInParent<SkinManager>().Buttons.ForEach(b =>
        {
            if (b.Control.IsVisible)
            {
                b.mShowInner = false;
                b.NormalBtn.IsVisible = b != this;
                b.InUseBtn.IsVisible = b == this;
            }
        });
        // The slide opens only when Refresh showed Lock or Buy, which requires an owned tank and
        // an unowned skin.
        if (mTankOwned && !mSkinOwned)
        {
            if (BuyBtn.IsVisible || LockBtn.IsVisible)
            {
                mShowInner = true;
            }
        }
    }

    private void LockBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
    }

    private void BuyBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // Confirming buys through the parent Garage2's TankInfoUI. Cancelling runs
        // NormalBtn_Click, which reselects this skin and reopens the slide.
        CheckBoxUI.OpenCheckBox(string.Empty, dfGuiTools.GetLang("inf098"), () =>
        {
            GetComponentInParent<Garage2>().TankInfoUI.BuyDecoration(mSkinId);
        }, () =>
        {
            NormalBtn_Click(null, null);
        });
    }

    /// <summary>
    /// Losing focus closes the slide, and Update animates it back.
    /// </summary>
    private void Control_LeaveFocus(dfControl control, dfFocusEventArgs args)
    {
        mShowInner = false;
    }
}
