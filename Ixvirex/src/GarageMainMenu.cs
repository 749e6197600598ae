/*
 * Drives the garage main menu: four slots (gun, turret, hull, sub-weapon) show the current tank's
 * parts, a sliding list offers candidate parts for the chosen slot, and buttons lead to
 * decoration, inventory, repair and clearing the tank. SetTankInfo fills the slot panels and
 * caches the TankInfo, which BtnChangeBG, SortItem and RefreshSubItem read later, so it must run
 * before them. Clicking a closed slot records its type in mSelectItem, tweens that slot to the
 * centre and pushes the other slots off screen. When that tween finishes, OpenSubMenuItem builds a
 * filtered, sorted part list from the garage equipment and slides the pooled list items in.
 * mBtnMoveFinish blocks further slot clicks until the list tweens report completion, and closing
 * runs the same path in reverse until every slot is back at its start.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GarageMainMenu is used to control button state and item box open/close.
/// Also, this class process the current tank info item change and display with UI.
/// </summary>
public class GarageMainMenu : MonoBehaviour
{
    /// <summary>
    /// Tid of the tank last passed to SetTankInfo; zero until that call.
    /// </summary>
    public int TankTid { get { return mTankTid; } }

    /// <summary>
    /// The gun, hull, turret and sub-weapon groups share one layout; the four Info labels carry
    /// different stats per slot, as filled in SetTankInfo, and the sub-weapon uses only three of
    /// them.
    /// </summary>
    [Header("-------- Slot Info --------")]
    public GameObject Gun, GunBtn;
    public UITexture GunImg;
    public UISprite GunTankTypeIcon, GunLockedImg, GunBackground;
    public UILabel GunAddLebel, GunName, GunInfo1, GunInfo2, GunInfo3, GunInfo4;
    public Transform GunStarGroup;
    public GameObject GunStarBGGroup;
    public UISlider GunDurabilityBar;
    public UILabel GunDurability;
    public GameObject GunIcons;

    public GameObject Hull, HullBtn;
    public UITexture HullImg;
    public UISprite HullTankTypeIcon, HullLockedImg, HullBackground;
    public UILabel HullAddLebel, HullName, HullInfo1, HullInfo2, HullInfo3, HullInfo4;
    public Transform HullStarGroup;
    public GameObject HullStarBGGroup;
    public UISlider HullDurabilityBar;
    public UILabel HullDurability;
    public GameObject HullIcons;

    public GameObject Turret, TurretBtn;
    public UITexture TurretImg;
    public UISprite TurretTankTypeIcon, TurretLockedImg, TurretBackground;
    public UILabel TurretAddLebel, TurretName, TurretInfo1, TurretInfo2, TurretInfo3, TurretInfo4;
    public Transform TurretStarGroup;
    public GameObject TurretStarBGGroup;
    public UISlider TurretDurabilityBar;
    public UILabel TurretDurability;
    public GameObject TurretIcons;

    public GameObject Weapon, WeaponBtn;
    public UITexture WeaponImg;
    public UISprite WeaponTankTypeIcon, WeaponLockedImg, WeaponBackground;
    public UILabel WeaponAddLebel, WeaponName, WeaponInfo1, WeaponInfo2, WeaponInfo3, WeaponInfo4;
    public Transform WeaponStarGroup;
    public GameObject WeaponStarBGGroup;
    public UISlider WeaponDurabilityBar;
    public UILabel WeaponDurability;
    public GameObject WeaponIcons;

    /// <summary>
    /// Bottom strip, sized to the screen in Start; its tween targets are rewritten by UITweenUP (y
    /// 150) and ScrollRefresh (y -220) before they play.
    /// </summary>
    [Header("-------- Area deployment --------")]
    public UIPanel ScrollArea;
    public GameObject ExpandBtn;
    public UISprite ScrollAreaImg;
    public UIGrid ScrollAreaGrid;
    public TweenPosition ScrollTweenPos;
    public TweenPosition BGTweenPos;
    public GameObject BtnDeco;
    public UISprite BtnDecoIconSprite;
    public GameObject BtnInventory;
    public GameObject RepireBtn;
    public GameObject ArchiveBtn;

    [Header("-------- Bottom list --------")]
    public Collider DragSubMenu;
    public GameObject SubMenuItemPrefab;
    /// <summary>
    /// Number of list items instantiated once, the first time OpenSubMenuItem runs; DarwSubItemBox
    /// fills them with data.
    /// </summary>
    public int CreateSubMenuItemNum = 10;

    public HClippedViewHelper ClippedViewHelper;
    public UIPanel GridSubMenu;

    /// <summary>
    /// Detail is the starting view; Thumbnail is the view in which UITweenUP has played the strip
    /// forward and turned its arrow image.
    /// </summary>
    public enum ItemScrollType
    {
        Thumbnail,
        Detail
    }

    /// <summary>
    /// Open and Close are the only values stored in mItemStat; Hide is only passed to MoveItem to
    /// push the slots that were not clicked off screen.
    /// </summary>
    private enum ItemStat
    {
        Open,
        Close,
        Hide,
    }


    private int mTankTid;

    private TankInfo mTankInfo;

    /// <summary>
    /// False while a slot or list tween is running; BtnItem ignores clicks until a list tween's
    /// onFinished sets it back to true.
    /// </summary>
    private bool mBtnMoveFinish = true;
    /// <summary>
    /// Set to Open when a slot is clicked, and back to Close by ScrollRefresh, ResetALLBtn and the
    /// list close callback.
    /// </summary>
    private ItemStat mItemStat = ItemStat.Close;
    /// <summary>
    /// Transform of the slot opened last; MoveItem compares the other slots' x to it to choose the
    /// side they leave by.
    /// </summary>
    private Transform mLockMenuTrans;
    /// <summary>
    /// Parts shown in the list for the selected slot, after filtering and sorting in
    /// RefreshItemBox; list index i shows element i - 1, since index 0 is the dismantle entry.
    /// </summary>
    private List<EquipmentData> mEquipList = new List<EquipmentData>();
    /// <summary>
    /// Garage parts under 100 durability, rebuilt in SetTankInfo to enable the repair button.
    /// </summary>
    private List<EquipmentData> mRepairsItemList = new List<EquipmentData>();
    private ItemScrollType mScrollType = ItemScrollType.Detail;

    private bool mCreateSubMenuItem; // bool to avoid create item again

    /// <summary>
    /// Set by SetTankInfoLock; the archive button stays disabled while this is false.
    /// </summary>
    private bool mUnLocked;

    /// <summary>
    /// Slot whose list is shown, or Null when none is; BtnChangeBG reads it to choose backgrounds
    /// and RefreshItemBox to filter parts.
    /// </summary>
    private TankEquipmentType mSelectItem = TankEquipmentType.Null;

    /// <summary>
    /// Wires the buttons and sizes the scroll strip to the screen width in UI units.
    /// </summary>
    private void Start()
    {
        // Without the garage manager or its 3D scene nothing is wired, so none of the buttons
        // react.
        if(MonoSingleton<GarageMgr>.Instance == null || MonoSingleton<GarageMgr>.Instance.Garage3DScene == null)
        {
            return;
        }

        UIEventListener.Get(ExpandBtn).onClick += UITweenUP;
        UIEventListener.Get(BtnDeco).onClick += Decal;
        UIEventListener.Get(BtnInventory).onClick += OpenInventory;
        UIEventListener.Get(RepireBtn).onClick += OnRepire;
        UIEventListener.Get(ArchiveBtn).onClick += OnArchive;

        // Each slot button records its equipment type before BtnItem, because the list filter in
        // RefreshItemBox and the background choice read mSelectItem.
        UIEventListener.Get(GunBtn).onClick += delegate (GameObject go)
        {
            mSelectItem = TankEquipmentType.Gun;
            BtnItem(Gun);
        };

        UIEventListener.Get(TurretBtn).onClick += delegate (GameObject go)
        {
            mSelectItem = TankEquipmentType.Turret;
            BtnItem(Turret);
        };

        UIEventListener.Get(HullBtn).onClick += delegate (GameObject go)
        {
            mSelectItem = TankEquipmentType.Body;
            BtnItem(Hull);
        };

        UIEventListener.Get(WeaponBtn).onClick += delegate (GameObject go)
        {
            mSelectItem = TankEquipmentType.SubWeapon;
            BtnItem(Weapon);
        };

        // The clipped view asks ValidRange which indices exist and calls DarwSubItemBox to fill
        // the item for each one.
        ClippedViewHelper.FillData = DarwSubItemBox;
        ClippedViewHelper.ValidRange = ValidRange;

        // Screen width in UI units minus 1024, split into four; e.g. 1280 px at an adjustment of 1
        // gives 64, a clip width of 1120 and a cell width of 274, so wider screens get wider
        // cells.
        float grideArea = (Screen.width * MonoSingleton<LobbyRoot>.Instance.uiroot.pixelSizeAdjustment - 1024) / 4f;
        float clipArea = ((Screen.width * MonoSingleton<LobbyRoot>.Instance.uiroot.pixelSizeAdjustment) - 160);
        ScrollArea.clipRange = new Vector4(grideArea, ScrollArea.clipRange.y, clipArea, ScrollArea.clipRange.w);
        ScrollAreaGrid.cellWidth = 210 + grideArea;
        ScrollAreaGrid.repositionNow = true;
    }

    /// <summary>
    /// Shows a confirm dialog whose yes button runs Archive, then refreshes the archive button from
    /// the lock state and whether the tank has any part.
    /// </summary>
    private void OnArchive(GameObject go)
    {
        MessageUI.Show(string.Empty, Localization2.instance.Get("dlg0097"), Localization2.instance.Get("dlg0001"), Localization2.instance.Get("dlg0002"));
        MessageUI.Instance.YesClickEvent += Archive;
        ArchiveBtn.GetComponent<UIImageButton>().isEnabled = mUnLocked && MonoSingleton<Garage>.Instance.AllPartIsNull == false;
    }

    /// <summary>
    /// Empties all four part slots and resets paint, camouflage and decal to an empty name.
    /// </summary>
    private void Archive()
    {
        MonoSingleton<Garage>.Instance.ClearTankPart(TankEquipmentType.Body);
        MonoSingleton<Garage>.Instance.ClearTankPart(TankEquipmentType.Turret);
        MonoSingleton<Garage>.Instance.ClearTankPart(TankEquipmentType.Gun);
        MonoSingleton<Garage>.Instance.ClearTankPart(TankEquipmentType.SubWeapon);
        MonoSingleton<Garage>.Instance.ReplaceDecoration(TankEquipmentType.Paint, string.Empty);
        MonoSingleton<Garage>.Instance.ReplaceDecoration(TankEquipmentType.Camouflage, string.Empty);
        MonoSingleton<Garage>.Instance.ReplaceDecoration(TankEquipmentType.Decal, string.Empty);
    }

    /// <summary>
    /// Collects every garage part under 100 durability, not only this tank's, and opens the repair
    /// popup with them only if at least one exists.
    /// </summary>
    private void OnRepire(GameObject go)
    {
        List<EquipmentData> lData = Client.Instance.GarageInfo.AllEquipments.FindAll(i => i.Durability < 100);
        if(lData.Count > 0)
        {
            PopManager.AddPopUI(PopManager.PopMsg.Repair);
            MonoSingleton<RepairAlert>.Instance.ShowRepairItem(lData);
        }
    }

    /// <summary>
    /// One more valid index than there are parts, because index 0 is the dismantle entry; with
    /// three parts, indices 0 to 3 are valid.
    /// </summary>
    bool ValidRange(int index)
    {
        return index >= 0 && index < mEquipList.Count + 1;
    }

    /// <summary>
    /// Index 0 shows the dismantle entry for the selected slot; any other index shows
    /// mEquipList[index - 1].
    /// </summary>
    void DarwSubItemBox(GameObject go, int index)
    {
        if(index == 0)
        {
            go.GetComponentInChildren<SubmenuItem>().SetDismantle(mSelectItem);
        }
        else
        {
            go.GetComponentInChildren<SubmenuItem>().SetItemInfo(mEquipList[index - 1]);
        }
    }

    // behaviors after part equipping
    public void RefreshSubItem()
    {
        // For each slot, takes the first garage part whose owner is this tank and equips it on the
        // cached TankInfo; a slot with no such part keeps what it had.
        EquipmentData _eq = Client.Instance.GarageInfo.AllEquipments.Find(
            i => i.Belongs == mTankInfo.Tid && i.EquipmentType == TankEquipmentType.Body);
        if(_eq != null)
            mTankInfo.Body.Equip(_eq);

        _eq = Client.Instance.GarageInfo.AllEquipments.Find(
            i => i.Belongs == mTankInfo.Tid && i.EquipmentType == TankEquipmentType.Turret);
        if(_eq != null)
            mTankInfo.Turret.Equip(_eq);

        _eq = Client.Instance.GarageInfo.AllEquipments.Find(
            i => i.Belongs == mTankInfo.Tid && i.EquipmentType == TankEquipmentType.Gun);
        if(_eq != null)
            mTankInfo.Gun.Equip(_eq);

        _eq = Client.Instance.GarageInfo.AllEquipments.Find(
            i => i.Belongs == mTankInfo.Tid && i.EquipmentType == TankEquipmentType.SubWeapon);
        if(_eq != null)
            mTankInfo.SubWeapon.Equip(_eq);

        // Slot panels are redrawn only while the locked overlay is hidden, because a locked tank
        // keeps its slots blank.
        if(MonoSingleton<GarageMgr>.Instance.Locked.gameObject.activeInHierarchy == false)
            SetTankInfo(mTankInfo);

        // The list is rebuilt only when it is open and its items exist, so it shows the new owners
        // at once.
        if(mItemStat == ItemStat.Open && mCreateSubMenuItem)
            RefreshItemBox();
    }

    /// <summary>
    /// Switches the whole panel between the unlocked and locked look; the overlay's label shows the
    /// garage price.
    /// </summary>
    public void SetTankInfoLock(bool unlocked)
    {
        mUnLocked = unlocked;
        MonoSingleton<GarageMgr>.Instance.Locked.gameObject.SetActive(!unlocked);
        MonoSingleton<GarageMgr>.Instance.Locked.Cash_Label.text = string.Format(Localization2.instance.Get("dlg00112") + " ${0}", Client.Instance.GarageInfo.GaragePricce);

        GunBackground.spriteName = WeaponBackground.spriteName = TurretBackground.spriteName =
            HullBackground.spriteName = unlocked ? "Btn_garage" : "Btn_none";
        GunLockedImg.enabled = WeaponLockedImg.enabled = TurretLockedImg.enabled = 
            HullLockedImg.enabled = !unlocked;

        GunBtn.GetComponent<Collider>().enabled = WeaponBtn.GetComponent<Collider>().enabled =
            HullBtn.GetComponent<Collider>().enabled =
            TurretBtn.GetComponent<Collider>().enabled = unlocked;
        BtnDeco.SetActive(unlocked);

        GunStarBGGroup.SetActive(unlocked);
        TurretStarBGGroup.SetActive(unlocked);
        HullStarBGGroup.SetActive(unlocked);
        WeaponStarBGGroup.SetActive(unlocked);

        GunIcons.SetActive(unlocked);
        TurretIcons.SetActive(unlocked);
        HullIcons.SetActive(unlocked);
        WeaponIcons.SetActive(unlocked);

        // Locking closes any open slot, snapping list and slots back, and blanks every slot's
        // image, stats, stars and durability.
        if (unlocked == false)
        {
            ResetALLBtn();

            GunAddLebel.enabled = WeaponAddLebel.enabled = TurretAddLebel.enabled =
                HullAddLebel.enabled = false;

            GunDurabilityBar.gameObject.SetActive(unlocked);
            GunDurability.gameObject.SetActive(unlocked);
            GunStarGroup.gameObject.SetActive(unlocked);
            GunInfo1.text = GunName.text = GunInfo4.text = GunInfo3.text = GunInfo2.text = string.Empty;
            GunImg.enabled = unlocked;

            TurretDurabilityBar.gameObject.SetActive(unlocked);
            TurretDurability.gameObject.SetActive(unlocked);
            TurretStarGroup.gameObject.SetActive(unlocked);
            TurretInfo1.text = TurretName.text = TurretInfo4.text = TurretInfo3.text = TurretInfo2.text = string.Empty;
            TurretImg.enabled = unlocked;

            HullDurabilityBar.gameObject.SetActive(unlocked);
            HullDurability.gameObject.SetActive(unlocked);
            HullStarGroup.gameObject.SetActive(unlocked);
            HullInfo1.text = HullName.text = HullInfo4.text = HullInfo3.text = HullInfo2.text = string.Empty;
            HullImg.enabled = unlocked;

            WeaponDurabilityBar.gameObject.SetActive(unlocked);
            WeaponDurability.gameObject.SetActive(unlocked);
            WeaponStarGroup.gameObject.SetActive(unlocked);
            WeaponInfo1.text = WeaponName.text = WeaponInfo4.text = WeaponInfo3.text = WeaponInfo2.text = string.Empty;
            WeaponImg.enabled = unlocked;

            GunTankTypeIcon.gameObject.SetActive(unlocked);
            TurretTankTypeIcon.gameObject.SetActive(unlocked);
            HullTankTypeIcon.gameObject.SetActive(unlocked);
            WeaponTankTypeIcon.gameObject.SetActive(unlocked);
        }

        // Arrows and slot colliders follow the same flag, so a locked tank's slots can't be
        // clicked.
        RotArrowShow(GunBtn, unlocked);
        RotArrowShow(WeaponBtn, unlocked);
        RotArrowShow(HullBtn, unlocked);
        RotArrowShow(TurretBtn, unlocked);
    }

    /// <summary>
    /// Caches the tank and fills each slot from its part data; a Serial of 0 marks an empty slot.
    /// </summary>
    public void SetTankInfo(TankInfo tankInfo)
    {
        // Archive needs an unlocked tank with at least one part, decoration needs the garage's
        // IsComplete, and repair needs a damaged part anywhere in the garage.
        ArchiveBtn.GetComponent<UIImageButton>().isEnabled = mUnLocked && MonoSingleton<Garage>.Instance.AllPartIsNull == false;
        mRepairsItemList = Client.Instance.GarageInfo.AllEquipments.FindAll(i => i.Durability < 100);
        BtnDeco.GetComponent<UIImageButton>().isEnabled = MonoSingleton<Garage>.Instance.IsComplete;
        RepireBtn.GetComponent<UIImageButton>().isEnabled = mRepairsItemList.Count > 0;

        this.mTankInfo = tankInfo;
        mTankTid = tankInfo.Tid;

        GunData _nGun = tankInfo.Gun;
        TurretData _nTurret = tankInfo.Turret;
        SubWeaponData _nSubWeapon = tankInfo.SubWeapon;
        BodyData _nBody = tankInfo.Body;

        GunStarBGGroup.SetActive(tankInfo.Gun.Serial != 0);
        TurretStarBGGroup.SetActive(tankInfo.Turret.Serial != 0);
        HullStarBGGroup.SetActive(tankInfo.Body.Serial != 0);
        WeaponStarBGGroup.SetActive(tankInfo.SubWeapon.Serial != 0);

        // An equipped gun shows its icon, tank-type icon, stars, stats and durability; e.g.
        // durability 45 of 60 sets the bar to 0.75 and the label to the text for 45 followed by "
        // / 60".
        if (_nGun.Serial != 0)
        {
            GunAddLebel.enabled = false;
            GunLockedImg.enabled = false;
            GunImg.enabled = true;
            Ixvirex.CommonTools.AddIconTexture(GunImg, _nGun.Id, new Vector3(120, 120, 0));
            GunDurabilityBar.gameObject.SetActive(true);
            GunDurability.gameObject.SetActive(true);
            GunStarGroup.gameObject.SetActive(true);
            
            GunTankTypeIcon.gameObject.SetActive(true);
            GunTankTypeIcon.spriteName = Ixvirex.CommonTools.GetTankIconName(_nGun.TankType);
            
            GunDurabilityBar.sliderValue = ((float)_nGun.Durability / _nGun.MaxDurability);
            // The first argument flags a part with no durability left.
            GunDurability.text = GarageMgr.GetItemHPStr(_nGun.Durability <= 0, _nGun.Durability)
                + " / " + _nGun.MaxDurability;
            Ixvirex.CommonTools.SetRatingStar(GunStarGroup, _nGun.Star);
            GunName.text = _nGun.Name;
            GunInfo1.text = GarageMgr.GetItemHPStr(_nGun.IsMar, _nGun.MinPower, _nGun.MaxPower); // Power
            GunInfo2.text = _nGun.Range + " m"; // Range
            GunInfo3.text = _nGun.AimTime + " s"; // Accuracy
            GunInfo4.text = _nGun.MinHit.ToString() + " - " + _nGun.MaxHit.ToString(); // AttackMode
            GunIcons.SetActive(true);
        }
        else
        {
            // An empty slot shows its add label and hides everything else; the locked image is
            // left as SetTankInfoLock set it.
            GunAddLebel.enabled = true;
            GunDurabilityBar.gameObject.SetActive(false);
            GunDurability.gameObject.SetActive(false);
            GunStarGroup.gameObject.SetActive(false);
            GunTankTypeIcon.gameObject.SetActive(false);
            GunInfo1.text = GunName.text = GunInfo4.text = GunInfo3.text = GunInfo2.text = string.Empty;
            GunImg.enabled = false;
            GunIcons.SetActive(false);
        }

        // Turret follows the gun layout with hp, armor, turn rate and reload time as its stats.
        if (_nTurret.Serial != 0)
        {
            TurretAddLebel.enabled = false;
            TurretLockedImg.enabled = false;
            TurretImg.enabled = true;
            Ixvirex.CommonTools.AddIconTexture(TurretImg, _nTurret.Id, new Vector3(120, 120, 0));
            TurretDurabilityBar.gameObject.SetActive(true);
            TurretDurability.gameObject.SetActive(true);
            TurretStarGroup.gameObject.SetActive(true);
            
            TurretTankTypeIcon.gameObject.SetActive(true);
            TurretTankTypeIcon.spriteName = Ixvirex.CommonTools.GetTankIconName(_nTurret.TankType);

            TurretDurabilityBar.sliderValue = ((float)_nTurret.Durability / _nTurret.MaxDurability);
            TurretDurability.text = GarageMgr.GetItemHPStr(_nTurret.Durability <= 0, _nTurret.Durability)
                + " / " + _nTurret.MaxDurability;
            Ixvirex.CommonTools.SetRatingStar(TurretStarGroup, _nTurret.Star);
            TurretName.text = _nTurret.Name;
            TurretInfo1.text = GarageMgr.GetItemHPStr(_nTurret.IsMar, _nTurret.Hp); // Hp
            TurretInfo2.text = GarageMgr.GetItemHPStr(_nTurret.IsMar, _nTurret.Armor); // Armor
            TurretInfo3.text = GarageMgr.GetItemHPStr(_nTurret.IsMar, _nTurret.Turn) + " d/s"; // Turn
            TurretInfo4.text = _nTurret.ReloadTime + " s";    // ReloadTime
            TurretIcons.SetActive(true);
        }
        else
        {
            TurretAddLebel.enabled = true;
            TurretDurabilityBar.gameObject.SetActive(false);
            TurretDurability.gameObject.SetActive(false);
            TurretStarGroup.gameObject.SetActive(false);
            TurretTankTypeIcon.gameObject.SetActive(false);
            TurretInfo1.text = TurretName.text = TurretInfo4.text = TurretInfo3.text = TurretInfo2.text = string.Empty;
            TurretImg.enabled = false;
            TurretIcons.SetActive(false);
        }

        // Hull uses the same layout with hp, armor, speed and turn rate.
        if (_nBody.Serial != 0)
        {
            HullAddLebel.enabled = false;
            HullLockedImg.enabled = false;
            HullImg.enabled = true;
            Ixvirex.CommonTools.AddIconTexture(HullImg, _nBody.Id, new Vector3(120, 120, 0));
            HullDurabilityBar.gameObject.SetActive(true);
            HullDurability.gameObject.SetActive(true);
            HullStarGroup.gameObject.SetActive(true);

            HullTankTypeIcon.gameObject.SetActive(true);
            HullTankTypeIcon.spriteName = Ixvirex.CommonTools.GetTankIconName(_nBody.TankType);
            
            HullDurabilityBar.sliderValue = ((float)_nBody.Durability / _nBody.MaxDurability);
            HullDurability.text = GarageMgr.GetItemHPStr(_nBody.Durability <= 0, _nBody.Durability)
                + " / " + _nBody.MaxDurability;
            Ixvirex.CommonTools.SetRatingStar(HullStarGroup, _nBody.Star);
            HullName.text = _nBody.Name;
            HullInfo1.text = GarageMgr.GetItemHPStr(_nBody.IsMar, _nBody.Hp); // Hp
            HullInfo2.text = GarageMgr.GetItemHPStr(_nBody.IsMar, _nBody.Armor); // Armor
            HullInfo3.text = _nBody.Speed + " km/h";// Speed
            HullInfo4.text = GarageMgr.GetItemHPStr(_nBody.IsMar, _nBody.Turn) + " d/s"; // Turn
            HullIcons.SetActive(true);
        }
        else
        {
            HullAddLebel.enabled = true;
            HullDurabilityBar.gameObject.SetActive(false);
            HullDurability.gameObject.SetActive(false);
            HullStarGroup.gameObject.SetActive(false);
            HullTankTypeIcon.gameObject.SetActive(false);
            HullInfo1.text = HullName.text = HullInfo4.text = HullInfo3.text = HullInfo2.text = string.Empty;
            HullImg.enabled = false;
            HullIcons.SetActive(false);
        }

        if (_nSubWeapon.Serial != 0)
        {
            WeaponAddLebel.enabled = false;
            WeaponLockedImg.enabled = false;
            WeaponImg.enabled = true;

            Ixvirex.CommonTools.AddIconTexture(WeaponImg, _nSubWeapon.Id, new Vector3(120, 120, 0));
            WeaponDurabilityBar.gameObject.SetActive(true);
            WeaponDurability.gameObject.SetActive(true);
            WeaponStarGroup.gameObject.SetActive(true);
            
            WeaponTankTypeIcon.gameObject.SetActive(true);
            WeaponTankTypeIcon.spriteName = Ixvirex.CommonTools.GetTankIconName(_nSubWeapon.TankType);

            // The divisor is clamped to at least 1, so a maximum of 0 or less divides by 1; e.g.
            // durability 0 with maximum 0 gives a bar of 0.
            WeaponDurabilityBar.sliderValue = ((float)_nSubWeapon.Durability / Mathf.Clamp(_nSubWeapon.MaxDurability, 1, _nSubWeapon.MaxDurability));
            WeaponDurability.text = GarageMgr.GetItemHPStr(_nSubWeapon.Durability <= 0, _nSubWeapon.Durability)
                + " / " + _nSubWeapon.MaxDurability;
            Ixvirex.CommonTools.SetRatingStar(WeaponStarGroup, _nSubWeapon.Star);
            WeaponName.text = _nSubWeapon.Name;
            WeaponInfo1.text = GarageMgr.GetItemHPStr(_nSubWeapon.IsMar, _nSubWeapon.MinPower, _nSubWeapon.MaxPower); // Power
            WeaponInfo2.text = _nSubWeapon.ReloadTime + " s"; // ReloadTime
            WeaponInfo3.text = _nSubWeapon.Amount.ToString(); // Amount
            // Only three stats are shown for a sub-weapon, so the fourth label is turned off; this
            // class never turns it back on.
            WeaponInfo4.enabled = false;
            WeaponIcons.SetActive(true);
        }
        else
        {
            WeaponAddLebel.enabled = true;
            WeaponDurabilityBar.gameObject.SetActive(false);
            WeaponDurability.gameObject.SetActive(false);
            WeaponStarGroup.gameObject.SetActive(false);
            WeaponTankTypeIcon.gameObject.SetActive(false);
            WeaponInfo1.text = WeaponName.text = WeaponInfo4.text = WeaponInfo3.text = WeaponInfo2.text = string.Empty; // Power, ReloadTime, Amount
            WeaponImg.enabled = false;
            WeaponIcons.SetActive(false);
        }

        // Runs last so the backgrounds match the slots just filled and the current selection.
        BtnChangeBG();
    }

    /// <summary>
    /// Snaps every list item and slot back to its start without animating and clears the selection
    /// and move lock, so the next slot click is accepted at once.
    /// </summary>
    public void ResetALLBtn()
    {
        for (int i = 0; i < ClippedViewHelper.transform.childCount; i++)
        {
            TweenPosition _tp = ClippedViewHelper.transform.GetChild(i).GetComponent<TweenPosition>();
            // Sampling at 0 puts each list item at its tween start, x -640.
            _tp.Sample(0f, false);
        }

        mItemStat = ItemStat.Close;
        mSelectItem = TankEquipmentType.Null;
        mBtnMoveFinish = true;
        DragSubMenu.enabled = false;

        ResetBtn(Gun);
        ResetBtn(Turret);
        ResetBtn(Hull);
        ResetBtn(Weapon);
    }

    /// <summary>
    /// Restores the decoration button icon and plays the strip tweens backward, leaving decoration
    /// mode in the detail view.
    /// </summary>
    public void CloseDecalToGarage()
    {
        BtnDecoIconSprite.spriteName = "garage_icon_deco";
        BtnDecoIconSprite.MakePixelPerfect();
        mScrollType = ItemScrollType.Detail;
        BGTweenPos.Play(false);
        ScrollTweenPos.Play(false);
    }

    /// <summary>
    /// Keeps parts of the selected slot type that are unowned or owned by the garage's current tank
    /// and that match the current tank type; when all slots are empty, any tank type is listed.
    /// </summary>
    public void RefreshItemBox()
    {
        mEquipList.Clear();

        mEquipList = Client.Instance.GarageInfo.AllEquipments.FindAll(
            delegate (EquipmentData eq)
            {
                return mSelectItem == eq.EquipmentType &&
                    (eq.Belongs == 0 || eq.Belongs == MonoSingleton<Garage>.Instance.CurrentTankInfo.Tid) &&
                    (MonoSingleton<Garage>.Instance.AllPartIsNull || MonoSingleton<Garage>.Instance.ReplaceBehaviour.NowTankType == eq.TankType);
            }
        );

        // Sorted before the helper rebuilds, because DarwSubItemBox reads parts by index.
        mEquipList.Sort(SortItem);

        ClippedViewHelper.GetChildren();
        ClippedViewHelper.Initial();
    }

    // sorting
    private int SortItem(EquipmentData a, EquipmentData b)
    {
        // Puts parts owned by this tank first, then unowned parts of the current tank type by star
        // count, highest first, then other unowned parts, then parts owned by other tanks.
        TankType _nowTankType = MonoSingleton<Garage>.Instance.ReplaceBehaviour.NowTankType;
        if (a == b) return 0;
        if (a.Belongs == mTankInfo.Tid) return -1;
        if (b.Belongs == mTankInfo.Tid) return 1;
        // E.g. two unowned current-type parts with 3 and 5 stars: 5.CompareTo(3) returns 1, so the
        // 5-star part comes first; two unowned parts of other types fall through and compare
        // equal.
        if (a.Belongs == 0 && b.Belongs == 0)
        {
            if (a.TankType == _nowTankType && b.TankType == _nowTankType)
            {
                return b.Star.CompareTo(a.Star);
            }
            else if (a.TankType == _nowTankType && b.TankType != _nowTankType)
            {
                return -1;
            }
            else if (a.TankType != _nowTankType && b.TankType == _nowTankType)
            {
                return 1;
            }
        }
        // Parts owned by another tank sink below unowned ones.
        if (a.Belongs == 0 && b.Belongs != 0) return -1;
        if (a.Belongs != 0 && b.Belongs == 0) return 1;
        return 0;
    }

    /// <summary>
    /// Toggles the list for the clicked slot; opening ends in MoveItem, whose tween callback opens
    /// the list, and closing goes through OpenSubMenuItem(false), whose callbacks return the slots.
    /// </summary>
    private void BtnItem(GameObject go)
    {
        // Ignores clicks while a previous open or close is still animating; the list tweens'
        // callbacks clear this lock.
        if (mBtnMoveFinish == false) return;
        mBtnMoveFinish = false;

        if (mItemStat == ItemStat.Close)
        {
            RotArrow(go, true);
            mItemStat = ItemStat.Open;
            // Stored before HideOtherItem, which needs it to pick the side each other slot leaves
            // by.
            mLockMenuTrans = go.transform;
            HideOtherItem(go);
            MoveItem(go, mItemStat);
        }
        else
        {
            // Clearing the selection here lets BtnChangeBG below restore all four backgrounds at
            // once.
            mSelectItem = TankEquipmentType.Null;
            RotArrow(go, false);
            OpenSubMenuItem(false);
        }

        BtnChangeBG();
    }

    /// <summary>
    /// With nothing selected each slot shows the submenu background if empty and the normal one if
    /// filled; a selection only sets the pressed background on that slot and leaves the others as
    /// they are.
    /// </summary>
    private void BtnChangeBG()
    {
        switch (mSelectItem)
        {
            case TankEquipmentType.Null:
                TurretBackground.spriteName = string.IsNullOrEmpty(mTankInfo.Turret.Id) ? "Btn_garage_submenu" : "Btn_garage";
                HullBackground.spriteName = string.IsNullOrEmpty(mTankInfo.Body.Id) ? "Btn_garage_submenu" : "Btn_garage";
                GunBackground.spriteName = string.IsNullOrEmpty(mTankInfo.Gun.Id) ? "Btn_garage_submenu" : "Btn_garage";
                WeaponBackground.spriteName = string.IsNullOrEmpty(mTankInfo.SubWeapon.Id) ? "Btn_garage_submenu" : "Btn_garage";
                break;
            case TankEquipmentType.Gun:
                GunBackground.spriteName = "Btn_garage_pressed";
                break;
            case TankEquipmentType.Turret:
                TurretBackground.spriteName = "Btn_garage_pressed";
                break;
            case TankEquipmentType.Body:
                HullBackground.spriteName = "Btn_garage_pressed";
                break;
            case TankEquipmentType.SubWeapon:
                WeaponBackground.spriteName = "Btn_garage_pressed";
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 隠すアイテムボックス
    /// </summary>
    private void HideOtherItem(GameObject go)
    {
        // Every slot except the clicked one tweens off screen.
        if (go != Gun) MoveItem(Gun, ItemStat.Hide);
        if (go != Turret) MoveItem(Turret, ItemStat.Hide);
        if (go != Hull) MoveItem(Hull, ItemStat.Hide);
        if (go != Weapon) MoveItem(Weapon, ItemStat.Hide);
    }

    /// <summary>
    /// The tween is added on first use with its start at the slot's position at that moment, so
    /// playing it backward returns the slot there.
    /// </summary>
    private void MoveItem(GameObject go, ItemStat stat)
    {
        TweenPosition twPos = go.GetComponent<TweenPosition>();
        if (twPos == null)
        {
            twPos = go.AddComponent<TweenPosition>();
            twPos.from = go.transform.localPosition;
            twPos.duration = 0.3f;
        }

        if (stat ==  ItemStat.Open)
        {
			// Open moves the clicked slot to its parent's origin, and the list opens only after
			// that tween ends.
			twPos.to = Vector3.zero;
            twPos.onFinished = delegate (UITweener tw)
            {
                // The callback removes itself so later plays of this tween, such as the close,
                // don't reopen the list.
                twPos.onFinished = null;
                OpenSubMenuItem(true);
            };
            twPos.Play(true);
        }
        else if (stat == ItemStat.Hide)
        {
            // Slots right of the opened one leave to the right and the others to the left, by
            // twice the screen width in pixels.
            twPos.to = go.transform.localPosition.x > mLockMenuTrans.localPosition.x ?
                new Vector3(Screen.width * 2, 0, 0) : new Vector3(-Screen.width * 2, 0, 0);
            twPos.Play(true);
        }
        else if (stat == ItemStat.Close)
        {
            // Close also turns the arrow back before reversing the slot.
            RotArrow(go, false);
            twPos.Play(false);
        }
    }

    /// <summary>
    /// Shows or hides the slot's arrow sprite, found as the child with a TweenRotation, and sets
    /// the slot's collider to match.
    /// </summary>
    private void RotArrowShow(GameObject go, bool enabled)
    {
        go.GetComponentInChildren<TweenRotation>().GetComponent<UISprite>().enabled = enabled;
        go.GetComponent<Collider>().enabled = enabled;
    }

    /// <summary>
    /// Forward play turns the arrow for an open slot; backward play turns it back.
    /// </summary>
    private void RotArrow(GameObject go, bool play)
    {
        go.GetComponentInChildren<TweenRotation>().Play(play);
    }

    /// <summary>
    /// Snaps the slot and its arrow to their tween starts without playing; a slot never clicked has
    /// no TweenPosition yet and is skipped.
    /// </summary>
    private void ResetBtn(GameObject go)
    {
        TweenPosition _tp = go.GetComponent<TweenPosition>();
        if (_tp != null)
            _tp.Sample(0f, false);
        if (go.GetComponentInChildren<TweenRotation>() != null)
            go.GetComponentInChildren<TweenRotation>().Sample(0f, true);
    }

    /// <summary>
    /// Toggles the strip between detail and thumbnail views; the target is rewritten to y 150 each
    /// time because ScrollRefresh sets the same tweens to -220.
    /// </summary>
    private void UITweenUP(GameObject go)
    {
        ScrollTweenPos.to = BGTweenPos.to = new Vector3(0, 150, 0);
        SoundEffectManager.ClickSound();
        switch (mScrollType)
        {
            case ItemScrollType.Thumbnail:
                mScrollType = ItemScrollType.Detail;
                // The arrow image sits at 0 degrees in detail view and 180 in thumbnail view.
                ScrollAreaImg.transform.localEulerAngles = new Vector3(0, 0, 0);
                ScrollTweenPos.Play(false);
                BGTweenPos.Play(false);
                break;
            case ItemScrollType.Detail:
                mScrollType = ItemScrollType.Thumbnail;
                ScrollAreaImg.transform.localEulerAngles = new Vector3(0, 0, 180);
                ScrollTweenPos.Play(true);
                BGTweenPos.Play(true);
                break;
        }
    }

    /// <summary>
    /// Enters decoration mode only when the garage's IsComplete is true; a press while already in
    /// decoration mode closes it through the garage manager.
    /// </summary>
    private void Decal(GameObject go)
    {
        if (MonoSingleton<GarageMgr>.Instance == null
            || MonoSingleton<Garage>.Instance.IsComplete == false)
            return;

        if (MonoSingleton<GarageMgr>.Instance.BtnBackType != GarageMgr.BackType.DecoBack)
        {
            SoundEffectManager.ClickSound();
            // ScrollRefresh first retargets the strip tweens to y -220 and closes the list, so the
            // forward plays below move the strip to -220.
            ScrollRefresh();

            MonoSingleton<GarageMgr>.Instance.Deco.ClickDeco();
            BtnDecoIconSprite.spriteName = "garage_icon_module";
            BtnDecoIconSprite.MakePixelPerfect();
            MonoSingleton<GarageMgr>.Instance.BtnBackSetType(GarageMgr.BackType.DecoBack);
            MonoSingleton<GarageMgr>.Instance.LeftPannelTweenPos.Play(true);
            MonoSingleton<GarageMgr>.Instance.RightPannelTweenPos.Play(true);
            MonoSingleton<GarageMgr>.Instance.Deco.GetComponent<TweenPosition>().Play(true);
            MonoSingleton<GarageMgr>.Instance.Deco.GetComponent<TweenAlpha>().Play(true);

            BGTweenPos.Play(true);
            ScrollTweenPos.Play(true);

            // The expand toggle is hidden while decorating.
            ExpandBtn.SetActive(false);
        }
        else
        {
            MonoSingleton<GarageMgr>.Instance.CloseDecoWindows();
        }
    }

    /// <summary>
    /// Closes decoration, rebuilds the inventory filter list and opens the inventory.
    /// </summary>
    private void OpenInventory(GameObject go)
    {
        if (MonoSingleton<GarageMgr>.Instance == null)
            return;

        SoundEffectManager.ClickSound();
        ScrollRefresh();
        MonoSingleton<GarageMgr>.Instance.CloseDecoWindows();
        // Cleared first so repeated opens don't stack duplicate entries; the five entries are
        // added in a fixed order.
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Clear();
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Add(Localization2.instance.Get("dlg01451"));
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Add(Localization2.instance.Get("dlg0142"));
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Add(Localization2.instance.Get("dlg0143"));
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Add(Localization2.instance.Get("dlg0144"));
        MonoSingleton<GarageMgr>.Instance.Inventroy.PopupList.items.Add(Localization2.instance.Get("dlg0145"));
        MonoSingleton<GarageMgr>.Instance.Inventroy.gameObject.SetActive(true);

        MonoSingleton<GarageMgr>.Instance.BtnBackSetType(GarageMgr.BackType.InventoryBack);

        // Called after the list is filled so the inventory shows the entries for the current
        // selection.
        MonoSingleton<GarageMgr>.Instance.Inventroy.OnSelectionChange();
    }

    /// <summary>
    /// Returns the menu to its base state: list closed, detail view, arrow image reset, archive and
    /// repair buttons and strip tweened back, all slots returned and nothing selected.
    /// </summary>
    private void ScrollRefresh()
    {
        // Later forward plays, as in Decal, now move the strip to y -220.
        ScrollTweenPos.to = BGTweenPos.to = new Vector3(0f, -220f, 0f);
        mItemStat = ItemStat.Close;
        mScrollType = ItemScrollType.Detail;
        ScrollAreaImg.transform.localEulerAngles = new Vector3(0, 0, 0);

        ArchiveBtn.GetComponent<TweenPosition>().Play(false);
        RepireBtn.GetComponent<TweenPosition>().Play(false);
        BGTweenPos.Play(false);
        ScrollTweenPos.Play(false);

        OpenSubMenuItem(false);

        MoveItem(Gun, ItemStat.Close);
        MoveItem(Turret, ItemStat.Close);
        MoveItem(Hull, ItemStat.Close);
        MoveItem(Weapon, ItemStat.Close);

        mSelectItem = TankEquipmentType.Null;
    }

    /// <summary>
    /// Creates the pooled list items on first use, then slides each active item in or out; the
    /// tween callbacks lift the move lock and, on close, return the slots.
    /// </summary>
    private void OpenSubMenuItem(bool open)
    {
        DragSubMenu.enabled = open;
        ClippedViewHelper.gameObject.SetActive(true);

        if (mCreateSubMenuItem == false)
        {
            mCreateSubMenuItem = true;
            // create submenu item
            for (int i = 0; i < CreateSubMenuItemNum; i++)
            {
                GameObject _go = Instantiate(SubMenuItemPrefab) as GameObject;
                _go.transform.parent = ClippedViewHelper.transform;
                _go.transform.localScale = Vector3.one;
                TweenPosition twPos = _go.AddComponent<TweenPosition>();
                // Items start at x -640 and spread 220 apart from -220, so with ten items the last
                // one lands at 1760.
                twPos.transform.localPosition = twPos.from = new Vector3(-640, 0, -50);
                twPos.duration = 0.3f;
                twPos.to = new Vector3(-220 + (i * 220), 0, -50);
            }
        }

        if (open)
        {
            // redraw submenu
            float _width = Screen.width * MonoSingleton<LobbyRoot>.Instance.uiroot.pixelSizeAdjustment - 400;
            // Width in UI units minus 400; e.g. 1280 at an adjustment of 1 gives 880 and a clip
            // offset of (880 - 660) / 2 = 110.
            float _halfCollectionEffect = ((_width - 6 * 110) / 2f);
            GridSubMenu.clipRange = new Vector4(_halfCollectionEffect, GridSubMenu.clipRange.y,
                _width, GridSubMenu.clipRange.w);

            // RefreshItemBox filters, sorts and rebuilds the helper; GetChildren is called once
            // more after it.
            RefreshItemBox();

            ClippedViewHelper.GetChildren();
        }

        for (int i = 0; i < ClippedViewHelper.transform.childCount; i++)
        {
            TweenPosition twPos = ClippedViewHelper.transform.GetChild(i).GetComponent<TweenPosition>();
           
            // The method returns at the first inactive item, so items after it get neither a
            // callback nor a play.
            if (twPos.gameObject.activeSelf == false)
                return;

            if (open == false)
            {

                // Every active item gets this callback, so the close steps run once per item that
                // finishes: they reset the state, return the slots, lift the move lock and hide
                // the list.
                twPos.onFinished = delegate (UITweener tw)
                {
                    twPos.onFinished = null;
                    mItemStat = ItemStat.Close;
                    MoveItem(Gun, ItemStat.Close);
                    MoveItem(Turret, ItemStat.Close);
                    MoveItem(Hull, ItemStat.Close);
                    MoveItem(Weapon, ItemStat.Close);
                    mSelectItem = TankEquipmentType.Null;
                    mBtnMoveFinish = true;
                    ClippedViewHelper.gameObject.SetActive(false);
                };
            } else
            {
                // On open, each item that finishes lifts the move lock.
                twPos.onFinished = delegate (UITweener tw)
                {
                    twPos.onFinished = null;
                    mBtnMoveFinish = true;
                };
            }

            twPos.Play(open);
        }
    }

    private void PrintAllItem()
    {
        for(int i = 0; i < Client.Instance.GarageInfo.AllEquipments.Count; i++)
        {
            EquipmentData _eqd = Client.Instance.GarageInfo.AllEquipments[i];
        }
    }
}
