/*
 * Parses one store listing dictionary into read-only values. Sale id, item serial, price, discount
 * hints and unlock info are read for every kind of item. The part type then decides the rest: a
 * name for a tank, an equipment object from the matching data class for other types below 5, and
 * limit fields plus a plain EquipmentData for the remaining types. Defaults are set first, so a
 * null or non-dictionary input or a Null type returns early with them in place.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

using dfJSON = JsonFx.Json.JsonReader;
using dfJSONWriter = JsonFx.Json.JsonWriter;
using dfJSONReaderSettings = JsonFx.Json.JsonReaderSettings;
using dfJSONWriterSettings = JsonFx.Json.JsonWriterSettings;

public class StoreItemParts
{
    #region Member

    /// <summary>
    /// Stays TankEquipmentType.Null when the constructor returns early.
    /// </summary>
    private TankEquipmentType mPartsType;

    private string mSaleId;
    private string mItemSerial;

    private int mPriceType;
    private uint mPrice;

    // 折价提示
    private int mHint;
    // 折扣数值
    private int mDiscount;
    // 限定提示
    private int mUnlockState;
    //解锁提示
    private string mUnlockMessage;
    //解锁等级
    private int mUnlockLevel;

    // 坦克名
    private string mTankName;

    private int mLimitType;
    private int mLimitParam;

    // 装备信息：如果为null则说明是坦克
    private EquipmentData mEquipmentData;

    #endregion
    #region Contructor
    public StoreItemParts(TankEquipmentType type, object data)
    {
        mPartsType = TankEquipmentType.Null;
        mSaleId = string.Empty;
        mItemSerial = string.Empty;
        mPriceType = 0;
        mPriceType = Int32.MaxValue;
        mHint = 0;
        mDiscount = 0;
        mUnlockState = 0;
        mUnlockMessage = string.Empty;
        mUnlockLevel = 0;
        mLimitParam = 0;
        mLimitType = 0;
        mEquipmentData = null;

        Dictionary<string, object> itemData = data as Dictionary<string, object>;
        if (itemData == null || type == TankEquipmentType.Null)
            return;

        object obj = null;
        mPartsType = type;
        // TryGetValue leaves obj null on a miss, so each ternary substitutes the default before
        // converting; for example a missing price passes Int32.MaxValue to the conversion.
        mSaleId = Utility.ConvertToString(itemData.TryGetValue(@"id", out obj) ? obj : string.Empty, string.Empty);
        mItemSerial = Utility.ConvertToString(itemData.TryGetValue(@"item_id", out obj) ? obj : string.Empty, string.Empty);
        mPriceType = Utility.ConvertToInt32(itemData.TryGetValue(@"price_type", out obj) ? obj : 0, 0);
        mPrice = Utility.ConvertToUInt32(itemData.TryGetValue(@"price", out obj) ? obj : Int32.MaxValue, Int32.MaxValue);
        mHint = Utility.ConvertToInt32(itemData.TryGetValue(@"hint", out obj) ? obj : 0, 0);
        mDiscount = Utility.ConvertToInt32(itemData.TryGetValue(@"hint_sale", out obj) ? obj : 0, 0);

        // 解读限定数据
        if (itemData.TryGetValue(@"unlock", out obj))
        {
            // Only a string[] is read; any other type, object[] included, leaves the unlock fields
            // at their defaults.
            string[] unlock = obj as string[];
            if (unlock != null)
            {
                // The length checks let short arrays work: {"2","15"} sets state 2 and level 15
                // and leaves the message empty.
                if (unlock.Length > 0)
                    mUnlockState = Utility.ConvertToInt32(unlock[0], 0);
                if (unlock.Length > 1)
                    mUnlockLevel = Utility.ConvertToInt32(unlock[1], 0);
                if (unlock.Length > 2)
                    mUnlockMessage = Utility.ConvertToString(unlock[2], string.Empty);
            }
        }

        if (mPartsType == TankEquipmentType.Tank)
        {
            // mTankName is set only here, so it is null for every other part type.
            mTankName = Utility.ConvertToString(itemData.TryGetValue(@"name", out obj) ? obj : string.Empty, string.Empty);
        }
        else if ((int)mPartsType < 5)
        {
            // Without equip_info, mEquipmentData stays null.
            if (itemData.TryGetValue(@"equip_info", out obj))
            {
                // A type below 5 with no case here, other than Tank, also leaves mEquipmentData
                // null.
                switch (mPartsType)
                {
                    case TankEquipmentType.Body:
                        mEquipmentData = new BodyData(obj);
                        break;
                    case TankEquipmentType.Gun:
                        mEquipmentData = new GunData(obj);
                        break;
                    case TankEquipmentType.SubWeapon:
                        mEquipmentData = new SubWeaponData(obj);
                        break;
                    case TankEquipmentType.Turret:
                        mEquipmentData = new TurretData(obj);
                        break;
                }
            }
        }
        else
        {
            // Limit fields are read only for the types that reach this branch; elsewhere they stay
            // 0.
            mLimitType = Utility.ConvertToInt32(itemData.TryGetValue(@"limit_type", out obj) ? obj : 0, 0);
            mLimitParam = Utility.ConvertToInt32(itemData.TryGetValue(@"limit_variable", out obj) ? obj : 0, 0);

            if (itemData.TryGetValue(@"equip_info", out obj))
            {
                Dictionary<string, object> equipment = obj as Dictionary<string, object>;

                // An EquipmentData is created whenever equip_info exists; if the value isn't a
                // dictionary, the object stays unrefreshed.
                mEquipmentData = new EquipmentData();
                if (equipment != null)
                {
                    mEquipmentData.Refresh(equipment);
                }
            }            
        }
    }

    #endregion

    #region Property

    public TankEquipmentType ItemType { get { return mPartsType; } }
    // 坦克名
    public string TankName { get { return mTankName; } }

    public string SaleId { get { return mSaleId; } }
    public string ItemSerial { get { return mItemSerial; } }

    public int PriceType { get { return mPriceType; } }
    public uint Price { get { return mPrice; } }

    public int DiscountHint { get { return mHint; } }
    public int Discount { get { return mDiscount; } }

    public int UnlockState { get { return mUnlockState; } }
    public string UnlockMessage { get { return mUnlockMessage; } }
    public int UnlockLevel { get { return mUnlockLevel; } }

    public int LimitType { get { return mLimitType; } }
    public int LimitVariable { get { return mLimitParam; } }

    /// <summary>
    /// Null for tanks and whenever no equip_info was given for an equipment type.
    /// </summary>
    public EquipmentData EquipInfo { get { return mEquipmentData; } }
    #endregion
}
