/*
 * Keeps one garage tank on display and stages edits to its parts and decorations until they are
 * saved. DisplayTank parks the previous model far off-screen, snapshots the new tank's serials and
 * decoration codes through SetNowTankInfo, and reuses or builds a TankReplace object per tank id.
 * Part and decoration choices update the model, the TankInfo and the menus at once, while
 * mTankEquipSerial records the pending serial or code per slot. SavePartToSocket compares those
 * pending values with the snapshot and sends only what changed through GarageMgr. It then clears
 * the pending map and takes a new snapshot; OnDisable calls it too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;

public class Garage : MonoSingleton<Garage> 
{
    private TankReplace mTankReplace;
    public TankInfo CurrentTankInfo
    {
        get { return mTankInfo; }
    }
    public TankReplace ReplaceBehaviour
    {
        get { return mTankReplace; }
    }

    public string DisplayCamouflage
    {
        get
        {
            return mCamouflage;
        }
    }

    public string DisplayDecal
    {
        get
        {
            return mDecal;
        }
    }

    public string DisplayPaint
    {
        get
        {
            return mPaint;
        }
    }

    /// <summary>
    /// Compares the displayed decoration codes with the ones stored on the tank, so it turns true
    /// after ReplaceDecoration and false again once SavePartToSocket writes them back.
    /// </summary>
    public bool DecorationModified
    {
        get
        {
            return mTankInfo != null && (mTankInfo.Camouflage != mCamouflage || mTankInfo.Decal != mDecal || mTankInfo.Paint != mPaint);
        }
    }

    /// <summary>
    /// True only when all four part slots have an Id; ClientChangeTankStatUI uses it to decide
    /// whether a tank type is shown.
    /// </summary>
    public bool IsComplete
    {
        get
        {
            return mTankInfo != null && 
                !string.IsNullOrEmpty(mTankInfo.Gun.Id) && 
                !string.IsNullOrEmpty(mTankInfo.Turret.Id) && 
                !string.IsNullOrEmpty(mTankInfo.Body.Id) &&
                !string.IsNullOrEmpty(mTankInfo.SubWeapon.Id);
        }
    }

    /// <summary>
    /// Not the negation of IsComplete: a tank with some but not all slots filled is neither.
    /// CheckTankPart skips its confirmation dialog when this is true.
    /// </summary>
    public bool AllPartIsNull
    {
        get
        {
            return mTankInfo != null && 
                string.IsNullOrEmpty(mTankInfo.Gun.Id) && 
                string.IsNullOrEmpty(mTankInfo.Turret.Id) && 
                string.IsNullOrEmpty(mTankInfo.Body.Id) &&
                string.IsNullOrEmpty(mTankInfo.SubWeapon.Id);
        }
    }

    public Vector3 Target
    {
        get
        {
            return transform.position + Vector3.up * 2;
        }
    }

    private TankInfo mTankInfo;
    private bool mChangeDefaultTankType;
    /// <summary>
    /// Pending serial or decoration code per slot, keyed by type; an empty string marks a slot that
    /// was cleared. Replaced by DisplayTank and emptied by SavePartToSocket.
    /// </summary>
    private Dictionary<TankEquipmentType, string> mTankEquipSerial = new Dictionary<TankEquipmentType, string>();
    /// <summary>
    /// Snapshot of the tank's serials and decoration codes taken by SetNowTankInfo; pending values
    /// are compared against it to decide what to save.
    /// </summary>
    private Dictionary<TankEquipmentType, string> mCheckTankInfo = new Dictionary<TankEquipmentType, string>();
    /// <summary>
    /// Set when clearing a part moved the tank from Battle to Rest, so ChangeTankPart can restore
    /// Battle once all four slots are filled again.
    /// </summary>
    private bool mChangeDesignate;
    /// <summary>
    /// The equipment and the list of items to unequip chosen by CheckTankPart, kept across the
    /// confirmation dialog for ChangeTankPart or NoChangeTankPart.
    /// </summary>
    private EquipmentData mCacheEquip;
    private List<EquipmentData> mCacheClearEquips;
    /// <summary>
    /// Scene object per tank id; when another tank is shown, objects are parked rather than
    /// destroyed, so returning to a tank reuses its model.
    /// </summary>
    private Dictionary<int, GameObject> mTanks;
    private string mCamouflage;
    private string mDecal;
    private string mPaint;
    /// <summary>
    /// A slot counts as changed only if it has a pending entry that differs from the snapshot;
    /// choosing a part and then the original again gives false.
    /// </summary>
    private bool TankPartModified
    {
        get { return CheckTankInfoChange(TankEquipmentType.Gun) || CheckTankInfoChange(TankEquipmentType.Body) 
                     || CheckTankInfoChange(TankEquipmentType.Turret) || CheckTankInfoChange(TankEquipmentType.SubWeapon); }
    }
    private bool TankDecorModified
    {
        get { return CheckTankInfoChange(TankEquipmentType.Paint) || CheckTankInfoChange(TankEquipmentType.Camouflage)
                     || CheckTankInfoChange(TankEquipmentType.Decal); }
    }

    protected override void Awake()
    {
        base.Awake();
        mTanks = new Dictionary<int, GameObject>();
    }

    void OnDisable()
    {
        mChangeDesignate = false;
        // Pending edits are sent when the garage is disabled, so leaving without an explicit save
        // still sends them.
        SavePartToSocket();
    }

    public void DisplayTank(TankInfo info)
    {
        // Parking the previous model at (999, 999, 999) hides it without destroying it.
        if (mTankInfo != null && mTanks.ContainsKey(mTankInfo.Tid))
            mTanks[mTankInfo.Tid].transform.localPosition = new Vector3(999, 999, 999);
        // Pending edits for the previous tank are dropped here, not saved; callers that want them
        // kept must call SavePartToSocket first.
        mTankEquipSerial = new Dictionary<TankEquipmentType, string>();
        mTankInfo = info;
        SetNowTankInfo();

        if (mTanks.ContainsKey(info.Tid))
        {
            mTanks[mTankInfo.Tid].transform.localPosition = transform.position;
            mTankReplace = mTanks[info.Tid].GetComponent<TankReplace>();
        }
        else
        {
            GameObject tmpObj = new GameObject("Tank_" + mTankInfo.Tid.ToString());
            mTankReplace = tmpObj.AddComponent<TankReplace>();
            mTanks.Add(info.Tid, tmpObj);
            tmpObj.transform.position = transform.position;
        }

        // The coroutine started below waits for this rebuild to report ReplaceDone before stopping
        // the tank's animations.
        mTankReplace.ReplacePart(mTankInfo.Body.Id, mTankInfo.Turret.Id, mTankInfo.Gun.Id, mTankInfo.SubWeapon.Id, mTankInfo.Paint, mTankInfo.Camouflage, mTankInfo.Decal, false);
        ClientChangeTankStatUI();
        StartCoroutine(ReplceDoneStopAllAnimation());
    }

    public void ClearTankPart(TankEquipmentType eqType)
    {
        // Every equipment of this slot type owned by this tank is cleared with changeDefault true,
        // so the model slot reverts to its default look and a Battle tank is moved to Rest.
        var clearList = Client.Instance.GarageInfo.AllEquipments.FindAll(eq => eq.EquipmentType == eqType && eq.Belongs == mTankInfo.Tid);
        foreach (var item in clearList)
            ClearTankPart(item, true);
    }

    public bool CheckTankPart(EquipmentData equip)
    {
        mCacheEquip = equip;
        mCacheClearEquips = new List<EquipmentData>();
        // Items to unequip: anything on this tank built for another tank type, plus any other
        // serial already in the same slot. Example: fitting a Heavy gun on a Medium tank lists
        // every Medium part and the old gun.
        mCacheClearEquips = Client.Instance.GarageInfo.AllEquipments.FindAll(b => b.Belongs == mTankInfo.Tid && b.TankType != equip.TankType
                || (b.Serial != equip.Serial && b.Belongs == mTankInfo.Tid && b.EquipmentType == equip.EquipmentType));

        // Confirmation is asked only when the tank has some part and the new item's type differs
        // from the model's current type; the return value tells the caller whether the change is
        // still waiting on the dialog.
        if (!AllPartIsNull && equip.TankType != mTankReplace.NowTankType)
        {
            MessageUI.Instance.YesClickEvent += ChangeTankPart;
            MessageUI.Instance.NoClickEvent += NoChangeTankPart;
            MessageUI.Show(
                Localization2.instance.Get("dlg0093"),
                string.Format(Localization2.instance.Get("dlg0095"), equip.Name, GetTankTypeLang(equip.TankType), GetTankTypeLang(mTankReplace.NowTankType))
                , Localization2.instance.Get("dlg0001")
                , Localization2.instance.Get("dlg0002")
                );
            return true;
        }
        ChangeTankPart();
        return false;
    }

    public void SavePartToSocket()
    {
        mChangeDesignate = false;
        if (TankPartModified)
        {
            // Each slot takes its pending serial if one exists, else the tank's current serial.
            // Example: with pending {Gun: ""} and Body serial 5, the gun serial sent is empty, the
            // gun is detached and "5" is sent for the body.
            var gunEquipSerial = mTankEquipSerial.ContainsKey(TankEquipmentType.Gun) ? mTankEquipSerial[TankEquipmentType.Gun].ToString() : mTankInfo.Gun.Serial.ToString();
            var bodyEquipSerial = mTankEquipSerial.ContainsKey(TankEquipmentType.Body) ? mTankEquipSerial[TankEquipmentType.Body].ToString() : mTankInfo.Body.Serial.ToString();
            var turretEquipSerial = mTankEquipSerial.ContainsKey(TankEquipmentType.Turret) ? mTankEquipSerial[TankEquipmentType.Turret].ToString() : mTankInfo.Turret.Serial.ToString();
            var subEquipSerial = mTankEquipSerial.ContainsKey(TankEquipmentType.SubWeapon) ? mTankEquipSerial[TankEquipmentType.SubWeapon].ToString() : mTankInfo.SubWeapon.Serial.ToString();

            if (gunEquipSerial == string.Empty) mTankInfo.Gun.DetachFormGarage();
            if (bodyEquipSerial == string.Empty) mTankInfo.Body.DetachFormGarage();
            if (turretEquipSerial == string.Empty) mTankInfo.Turret.DetachFormGarage();
            if (subEquipSerial == string.Empty) mTankInfo.SubWeapon.DetachFormGarage();

            MonoSingleton<GarageMgr>.Instance.SaveTankInfo(mTankInfo.Tid, gunEquipSerial, turretEquipSerial, bodyEquipSerial, subEquipSerial);
        }

        // Still true after the part branch, because the pending map and the snapshot are only
        // reset at the end.
        if (TankDecorModified)
        {
            MonoSingleton<GarageMgr>.Instance.SaveTankDecoration(mTankInfo.Tid, mPaint, mCamouflage, mDecal);
            mTankInfo.ReplaceDecoration(mPaint, mCamouflage, mDecal);
        }

        if (TankDecorModified || TankPartModified)
        {
            NetworkManager.Instance.WriteSocket("num_of_complete_and_garage");
        }
        // Clearing and then taking a new snapshot makes both Modified checks false until new edits
        // arrive.
        mTankEquipSerial.Clear();
        SetNowTankInfo();
    }

    public void CloseAllTank()
    {
        var count = Client.Instance.GarageInfo.AllTanks.Count;
        for (int i = 0; i < count; i++)
        {
            // Only tanks listed in the client's garage data whose objects are active are parked.
            if (mTanks.ContainsKey(Client.Instance.GarageInfo.AllTanks[i].Tid)
                && mTanks[Client.Instance.GarageInfo.AllTanks[i].Tid].gameObject.activeSelf)
            {
                mTanks[Client.Instance.GarageInfo.AllTanks[i].Tid].transform.localPosition = new Vector3(999, 999, 999);
            }
        }
    }

    public void RemoveAllTank()
    {
        var count = Client.Instance.GarageInfo.AllTanks.Count;
        for (int i = 0; i < count; i++)
        {
            if (mTanks.ContainsKey(Client.Instance.GarageInfo.AllTanks[i].Tid)
                && mTanks[Client.Instance.GarageInfo.AllTanks[i].Tid].gameObject.activeSelf)
            {
                Destroy(mTanks[Client.Instance.GarageInfo.AllTanks[i].Tid]);
            }
        }

        mTanks.Clear();
    }

    public void ReplaceDecoration(TankEquipmentType itemType, string itemCode)
    {
        // Recorded as pending so TankDecorModified sees it; an empty itemCode is saved as an empty
        // code for that slot.
        SaveChangPartSerial(itemType, itemCode);
        switch (itemType)
        {
            case TankEquipmentType.Paint:
                mPaint = itemCode;
                mTankReplace.ReplacePaint(itemCode);
                break;
            case TankEquipmentType.Camouflage:
                mCamouflage = itemCode;
                mTankReplace.ReplaceSkin(itemCode);
                break;
            case TankEquipmentType.Decal:
                mDecal = itemCode;
                mTankReplace.ReplaceDecal(itemCode);
                break;
        }
    }

    #region Private Method
    /// <summary>
    /// Localized tank type label for the confirmation dialog; any other type gives an empty string.
    /// </summary>
    private string GetTankTypeLang(TankType tkType)
    {
        switch (tkType)
        {
            case TankType.Light:
                return Localization2.instance.Get("dlg0142");
            case TankType.Medium:
                return Localization2.instance.Get("dlg0143");
            case TankType.Heavy:
                return Localization2.instance.Get("dlg0144");
            case TankType.Destroyer:
                return Localization2.instance.Get("dlg0145");
            default:
                return string.Empty;
        }
    }

    #region MessageBoxMethod
    private void ChangeTankPart()
    {
        mChangeDefaultTankType = mTankReplace.NowTankType != mCacheEquip.TankType;
        for (int i = 0; i < mCacheClearEquips.Count; i++)
        {
            var clearEqip = mCacheClearEquips[i];
            // changeDefault is true only for items of a different tank type that do not share the
            // new equipment's Id, so only those revert to default visuals and can move the tank
            // out of Battle.
            var changeDefault = clearEqip.Id != mCacheEquip.Id && clearEqip.TankType != mCacheEquip.TankType;
            ClearTankPart(mCacheClearEquips[i], changeDefault);
        }
        // The item is bound to this tank id before the slot is compared, and the pending serial is
        // recorded even when the slot already holds it.
        mCacheEquip.Equip(mTankInfo.Tid, mCacheEquip);
        SaveChangPartSerial(mCacheEquip.EquipmentType, mCacheEquip.Serial.ToString());
        // When the slot already holds this serial, the TankInfo, the stat UI and the model are
        // left as they are.
        if (!CheckPartIsSomeSerial(mCacheEquip.EquipmentType, mCacheEquip.Serial))
        {
            SaveChangPartSerial(mCacheEquip.EquipmentType, mCacheEquip.Serial.ToString());
            switch (mCacheEquip.EquipmentType)
            {
                case TankEquipmentType.Gun:
                    mTankInfo.Gun.Equip(mCacheEquip);
                    break;
                case TankEquipmentType.Turret:
                    mTankInfo.Turret.Equip(mCacheEquip);
                    break;
                case TankEquipmentType.Body:
                    mTankInfo.Body.Equip(mCacheEquip);
                    break;
                case TankEquipmentType.SubWeapon:
                    mTankInfo.SubWeapon.Equip(mCacheEquip);
                    break;
            }
            ClientChangeTankStatUI();
            // Restores Battle only if an earlier clear moved the tank to Rest and every slot now
            // has an Id; CheckTankInfoPartIsNull returns true in that full case.
            if (mChangeDesignate && CheckTankInfoPartIsNull())
            {
                mTankInfo.ReplaceDesignate((int)DesignateState.Battle);
                ClientChangeTankStatUI();
            }
            mTankReplace.ReplacePart(mCacheEquip.Id);
        }
        StartCoroutine(ReplceDoneStopAllAnimation());
        StartGarageAnmintion();
        MonoSingleton<GarageMgr>.Instance.MainMenu.RefreshSubItem();
    }

    /// <summary>
    /// Dialog declined: the cached choice is dropped and nothing on the tank changes.
    /// </summary>
    private void NoChangeTankPart()
    {
        mCacheClearEquips.Clear();
        mCacheEquip = null;
    }
    #endregion

    private void StartGarageAnmintion()
    {
        // Starts every Animation under the 3D garage scene that is not already playing; running
        // ones are left alone.
        var anim = MonoSingleton<GarageMgr>.Instance.Garage3DScene.GetComponentsInChildren<Animation>();
        for (int i = 0; i < anim.Length; i++)
        {
            if (!anim[i].isPlaying)
            {
                anim[i].Play();
            }
        }
    }

    private void ClearTankPart(EquipmentData eqDB, bool changeDefault)
    {
        // An empty pending serial makes SavePartToSocket detach this slot when the save is sent.
        mTankEquipSerial[eqDB.EquipmentType] = string.Empty;
        // Equips the item with tank id 0 instead of this tank's id.
        eqDB.Equip(0, eqDB);
        if (changeDefault)
            mTankReplace.ReplacePartToDefault(eqDB.EquipmentType);
        switch (eqDB.EquipmentType)
        {
            case TankEquipmentType.Gun:
                mTankInfo.Gun.DetachFormGarage();
                break;
            case TankEquipmentType.Turret:
                mTankInfo.Turret.DetachFormGarage();
                break;
            case TankEquipmentType.Body:
                mTankInfo.Body.DetachFormGarage();
                break;
            case TankEquipmentType.SubWeapon:
                mTankInfo.SubWeapon.DetachFormGarage();
                break;
        }

        // A Battle tank that loses a part to a type change goes to Rest and shows a notice;
        // mChangeDesignate lets ChangeTankPart put it back.
        if (mTankInfo.Designate == (int)DesignateState.Battle && changeDefault)
        {
            mTankInfo.ReplaceDesignate((int)DesignateState.Rest);
            mChangeDesignate = true;
            MessageUI.Show(Localization2.instance.Get("dlg00991"), Localization2.instance.Get("10030"), Localization2.instance.Get("dlg0001"));
        }
        ClientChangeTankStatUI();
        StartCoroutine(ReplceDoneStopAllAnimation());
    }

    private void ClientChangeTankStatUI()
    {
        MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfo(mTankInfo);
        // TankType.Null is passed while any slot is empty, so the spec panel does not get the
        // model's type for an incomplete tank.
        var tkType = IsComplete ? mTankReplace.NowTankType : TankType.Null;
        MonoSingleton<GarageMgr>.Instance.SpecGroup.SetTankInfoUI(mTankInfo, tkType);
    }

    /// <summary>
    /// True when the slot already holds the given serial; other equipment types give false.
    /// </summary>
    private bool CheckPartIsSomeSerial(TankEquipmentType eqType, int serial)
    {
        switch (eqType)
        {
            case TankEquipmentType.Gun:
                return mTankInfo.Gun.Serial == serial;
            case TankEquipmentType.Turret:
                return mTankInfo.Turret.Serial == serial;
            case TankEquipmentType.Body:
                return mTankInfo.Body.Serial == serial;
            case TankEquipmentType.SubWeapon:
                return mTankInfo.SubWeapon.Serial == serial;
            default:
                return false;
        }
    }

    /// <summary>
    /// Overwrites any earlier pending value for the slot, so only the last choice before a save
    /// counts.
    /// </summary>
    private void SaveChangPartSerial(TankEquipmentType eqType, string equipSerial)
    {
        if (mTankEquipSerial.ContainsKey(eqType))
            mTankEquipSerial[eqType] = equipSerial;
        else
            mTankEquipSerial.Add(eqType, equipSerial);
    }

	private bool CheckTankInfoChange(TankEquipmentType eqType)
	{
        // Relies on SetNowTankInfo having filled all seven keys; the indexer throws if a pending
        // slot has no snapshot entry, as happens when edits are made before DisplayTank.
        return mTankEquipSerial.ContainsKey(eqType) && mTankEquipSerial[eqType] != mCheckTankInfo[eqType];
	}

    private bool CheckTankInfoPartIsNull()
    {
        return !string.IsNullOrEmpty(mTankInfo.Gun.Id) && !string.IsNullOrEmpty(mTankInfo.Body.Id)
            && !string.IsNullOrEmpty(mTankInfo.Turret.Id) && !string.IsNullOrEmpty(mTankInfo.SubWeapon.Id);
    }

    private void ChangeDefaultTankType()
    {
        var tkReplace = mTanks[mTankInfo.Tid].GetComponent<TankReplace>();
        tkReplace.ReplacePartToDefault(TankEquipmentType.Body);
        tkReplace.ReplacePartToDefault(TankEquipmentType.Turret);
        tkReplace.ReplacePartToDefault(TankEquipmentType.Gun);
        tkReplace.ReplacePartToDefault(TankEquipmentType.SubWeapon);
    }

    private void SetNowTankInfo()
    {
        // With no tank shown yet, the old snapshot and display codes are kept.
        if (mTankInfo == null) return;
        // Serials are stored as strings so they compare directly with pending values, where an
        // empty string marks a cleared slot.
        mCheckTankInfo = new Dictionary<TankEquipmentType, string>();
        mCheckTankInfo.Add(TankEquipmentType.SubWeapon, mTankInfo.SubWeapon.Serial.ToString());
        mCheckTankInfo.Add(TankEquipmentType.Gun, mTankInfo.Gun.Serial.ToString());
        mCheckTankInfo.Add(TankEquipmentType.Body, mTankInfo.Body.Serial.ToString());
        mCheckTankInfo.Add(TankEquipmentType.Turret, mTankInfo.Turret.Serial.ToString());
        mCheckTankInfo.Add(TankEquipmentType.Paint, mTankInfo.Paint);
        mCheckTankInfo.Add(TankEquipmentType.Camouflage, mTankInfo.Camouflage);
        mCheckTankInfo.Add(TankEquipmentType.Decal, mTankInfo.Decal);
        mCamouflage = mTankInfo.Camouflage;
        mDecal = mTankInfo.Decal;
        mPaint = mTankInfo.Paint;
    }

    private IEnumerator ReplceDoneStopAllAnimation()
    {
        // Polls once per frame until the TankReplace reports its replacement done, then stops the
        // model's animations and hides the broken-track and smoke effects.
        while (!mTankReplace.ReplaceDone)
            yield return new WaitForEndOfFrame();
        mTankReplace.StopAllTankAnimation(false);
        mTankReplace.HideBrokenTrackAndSmoke();
    }
    #endregion
}
