/*
 * A weapon tile that serves either as an upper loadout slot or as an entry in the lower list of
 * the parent SubWeaponSelector. Refresh sets the id, the role and all visuals. Clicks are routed
 * up to the parent: a texture click asks it to Add the weapon, the remove button asks it to Remove
 * this slot, and the info button opens the info popup, except during the guided tutorial, where it
 * acts as a texture click.
 */
using UnityEngine;

using Ixvirex;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.V3;

public class SubWeaponSelectorItem : MonoBehaviour
{
    private const string FRAME_IN_USE = "itemFrame_inuse";
    private const string FRAME_SELECTED = "itemFrame_selected";
    private const string FRAME_DEFAULT = "itemFrame_default";

    public dfButton RemoveBtn;
    public dfButton InfoBtn;
    public dfSprite Frame;
    public dfTextureSprite MainTexture;
    public dfSprite LockSprite;
    public dfLabel AtkLabel;

    /// <summary>
    /// Empty string when the tile shows no weapon, which the parent treats as an empty slot.
    /// </summary>
    private string mId;
    /// <summary>
    /// True for an upper slot; it decides which buttons show and which clicks take effect.
    /// </summary>
    private bool mIsUpper;

    private Vector3 mSize;

    public string Id { get { return mId; } }

    private void Awake()
    {
        // Original icon size, reused for every icon Refresh loads.
        mSize = MainTexture.Size;
    }

    // Use this for initialization
    private void Start()
    {
        InfoBtn.Click += InfoBtn_Click;
        RemoveBtn.Click += RemoveBtn_Click;
        MainTexture.Click += MainTexture_Click;
    }

    private void OnDestroy()
    {
    }

    private void InfoBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (TeachManager.Guideing)
        {
            MainTexture_Click(control, mouseEvent);
        }
        else
        {
            GetComponentInParent<SubWeaponSelector>().ShowInfo(mId);
        }
    }

    private void RemoveBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Only upper slots can be removed; the click also reports the tutorial step to
        // TeachManager.
        if (mIsUpper)
        {
            SoundMgr.ClickSound();
            TeachManager.StepEndGoNext(CompleteCode.REMOVE_LAST_SUB_WEAPON);
            GetComponentInParent<SubWeaponSelector>().Remove(this);
        }
    }

    private void MainTexture_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // 如果是上面的图示就return
        if (mIsUpper || string.IsNullOrEmpty(mId))
            return;

        // 引导步骤结束
        if (mId == "40006")
            TeachManager.StepEndGoNext(CompleteCode.PICK_SUB_WEAPON_40006);

        // The selected frame is set only when the parent accepted the weapon.
        if (GetComponentInParent<SubWeaponSelector>().Add(mId))
        {
            SoundMgr.ClickSound();
            Frame.SpriteName = FRAME_SELECTED;
        }
    }

    /// <summary>
    /// Renames the GameObject to the id, which the parent's SortByName relies on. Lower tiles show
    /// a lock and 70% opacity when the weapon is null or not owned, plus an ATK label with power
    /// rounded to a whole number, so 12.6 shows "ATK/ 13". Upper tiles always use the in-use frame,
    /// whatever selected says.
    /// </summary>
    public void Refresh(ClientSubWeapon subWeapon, bool isUpper, bool selected)
    {
        mId = (subWeapon == null) ? string.Empty : subWeapon.Id;
        mIsUpper = isUpper;

        name = mId;

        RemoveBtn.IsVisible = mIsUpper && (subWeapon != null);
        InfoBtn.IsVisible = !mIsUpper;

        Frame.SpriteName = mIsUpper ? FRAME_IN_USE : (selected ? FRAME_SELECTED : FRAME_DEFAULT);

        MainTexture.IsVisible = !string.IsNullOrEmpty(mId);
        if (MainTexture.IsVisible)
        {
            CommonTools.AddIconTexture(MainTexture, mId, mSize);
        }

        LockSprite.IsVisible = !mIsUpper && (subWeapon == null || !subWeapon.Owned);
        MainTexture.Opacity = LockSprite.IsVisible ? 0.7f : 1;

        AtkLabel.IsVisible = !mIsUpper && subWeapon != null;
        if (AtkLabel.IsVisible)
        {
            AtkLabel.Text = "ATK/ " + subWeapon.Power.ToString("0");
        }

        // Tags the texture of the tile showing this one id, the same id MainTexture_Click reports
        // as a tutorial step.
        if (mId == "40006")
        {
            MainTexture.tag = "PickSubWeapon40006";
        }

    }
}
