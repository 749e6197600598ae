/*
 * Computes a tank's four stats (armor, power, reload, speed) from table data and keeps every
 * intermediate stage for display. GetTank runs one fixed pipeline: the base stats plus level
 * upgrades, then decoration bonuses built on that upgraded base, then driver bonuses and the buffs
 * they unlock, then a sum scaled by a durability bracket. Each stage's result is held in its own
 * field and exposed through read-only properties. Every call overwrites all of this state, so the
 * properties always reflect the most recent GetTank or GetTankNextLevel call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using static BuffSystem;

public class TankCalculator
{
    /// <summary>
    /// Each row pairs an upper durability bound with a stat multiplier, in ascending bound order.
    /// CalculateDurability uses the first row whose bound is not below the durability.
    /// </summary>
    private readonly float[,] ArmorDamage = new float[,] { { 8, 0.4f }, { 25, 0.6f }, { 50, 0.75f }, { 80, 0.9f } };
    private readonly float[,] PowerDamage = new float[,] { { 6, 0.5f }, { 20, 0.6f }, { 45, 0.7f }, { 75, 0.8f } };
    private readonly float[,] ReloadDamage = new float[,] { { 4, 1.5f }, { 15, 1.3f }, { 40, 1.2f }, { 70, 1.1f } };
    private readonly float[,] SpeedDamage = new float[,] { { 0, 0.5f }, { 10, 0.7f }, { 35, 0.8f }, { 65, 0.9f } };
    private float mArmorBase;
    private float mPowerBase;
    private float mReloadBase;
    private float mSpeedBase;

    private float mArmorByDeco;
    private float mPowerByDeco;
    private float mReloadByDeco;
    private float mSpeedByDeco;
    
    private float mArmorByDriver;
    private float mPowerByDriver;
    private float mReloadByDriver;
    private float mSpeedByDriver;

    private float mArmor;
    private float mPower;
    private float mReload;
    private float mSpeed;

    private float mArmorCurrent;
    private float mPowerCurrent;
    private float mReloadCurrent;
    private float mSpeedCurrent;

    /// <summary>
    /// Maps a buff id to the effect points that unlocked it. It is filled by GetBuffFromEffectPoint
    /// and applied by CalculateBuffs. Only the keys affect the stats.
    /// </summary>
    private Dictionary<string, int> mBuffs;
    /// <summary>
    /// Maps a driver effect id to its summed points across all drivers. It is public and cleared on
    /// every recalculation, so callers should read it only right after GetTank.
    /// </summary>
    public Dictionary<string, int> mEffectPoints;

    private ITankCsv mTankCsv;
    private IGrowCsv mTankGrowCsv;
    private IDecalCsv mDecalCsv;
    private IDriverCsv mDriverCsv;
    private IGrowDriverCsv mGrowDriverCsv;
    private IDriverComboCsv mDriverComboCsv;
    private IDriverEffectCsv mDriverEffectCsv;
    private IBuffCsv mBuffcsv;

    /// <summary>
    /// These ids are taken from the tank row's '#'-separated Grow column and select the upgrade
    /// table for each stat.
    /// </summary>
    private string mArmorGrowId;
    private string mPowerGrowId;
    private string mReloadGrowId;
    private string mSpeedGrowId;

    public TankCalculator(ITankCsv tankCsv, IGrowCsv tankGrowCsv, IDecalCsv decalCsv, IDriverCsv driverCsv,
        IGrowDriverCsv growDriverCsv, IDriverComboCsv driverComboCsv, IDriverEffectCsv driverEffectCsv,
        IBuffCsv buffCsv)
    {
        mTankCsv = tankCsv;
        mTankGrowCsv = tankGrowCsv;
        mDecalCsv = decalCsv;
        mDriverCsv = driverCsv;
        mGrowDriverCsv = growDriverCsv;
        mDriverComboCsv = driverComboCsv;
        mDriverEffectCsv = driverEffectCsv;
        mBuffcsv = buffCsv;

        mBuffs = new Dictionary<string, int>();
        mEffectPoints = new Dictionary<string, int>();
    }

    #region Properties

    public string Id { get; private set; }
    public int ArmorLv { get; private set; }
    public int PowerLv { get; private set; }
    public int ReloadLv { get; private set; }
    public int SpeedLv { get; private set; }
    public string Skin { get; private set; }
    public string Decal { get; private set; }
    public string Paint { get; private set; }
    public List<Driver> Drivers { get; private set; }
    public int Durability { get; private set; }

    public float ArmorBase { get { return mArmorBase; } }
    public float PowerBase { get { return mPowerBase; } }
    public float ReloadBase { get { return mReloadBase; } }
    public float SpeedBase { get { return mSpeedBase; } }

    public float ArmorByDeco { get { return mArmorByDeco; } }
    public float PowerByDeco { get { return mPowerByDeco; } }
    public float ReloadByDeco { get { return mReloadByDeco; } }
    public float SpeedByDeco { get { return mSpeedByDeco; } }

    // Each decoration's share of the ByDeco values, by stat: armor, power, reload, speed.
    private readonly float[] mByPaint = new float[4], mByDecal = new float[4], mBySkin = new float[4];
    public float ArmorByPaint { get { return mByPaint[0]; } }
    public float PowerByPaint { get { return mByPaint[1]; } }
    public float ReloadByPaint { get { return mByPaint[2]; } }
    public float SpeedByPaint { get { return mByPaint[3]; } }
    public float ArmorByDecal { get { return mByDecal[0]; } }
    public float PowerByDecal { get { return mByDecal[1]; } }
    public float ReloadByDecal { get { return mByDecal[2]; } }
    public float SpeedByDecal { get { return mByDecal[3]; } }
    public float ArmorBySkin { get { return mBySkin[0]; } }
    public float PowerBySkin { get { return mBySkin[1]; } }
    public float ReloadBySkin { get { return mBySkin[2]; } }
    public float SpeedBySkin { get { return mBySkin[3]; } }

    public float ArmorByDriver { get { return mArmorByDriver; } }
    public float PowerByDriver { get { return mPowerByDriver; } }
    public float ReloadByDriver { get { return mReloadByDriver; } }
    public float SpeedByDriver { get { return mSpeedByDriver; } }

    public float Armor { get { return mArmor; } }
    public float Power { get { return mPower; } }
    public float Reload { get { return mReload; } }
    public float Speed { get { return mSpeed; } }

    public float ArmorCurrent { get { return mArmorCurrent; } }
    public float PowerCurrent { get { return mPowerCurrent; } }
    public float ReloadCurrent { get { return mReloadCurrent; } }
    public float SpeedCurrent { get { return mSpeedCurrent; } }

    public Dictionary<string, int> Buffs { get { return mBuffs; } }
    public Dictionary<string, int> EffectPoints { get { return mEffectPoints; } }

    public string DriverComboId { get; private set; }
    public string DriverComboBuff { get; private set; }

    #endregion

    public void GetTank(ClientTankInfo i)
    {
        GetTank(i.Id, i.ArmorLv, i.PowerLv, i.ReloadLv, i.SpeedLv, i.Skin, i.Decals,
            i.Paint, i.Drivers, i.Durability);
    }

    /// <summary>
    /// Previews every stat one level higher. It recomputes and overwrites all the calculator's
    /// state, not just the stat fields.
    /// </summary>
    public void GetTankNextLevel(ClientTankInfo i)
    {
        GetTank(i.Id, i.ArmorLv + 1, i.PowerLv + 1, i.ReloadLv + 1, i.SpeedLv + 1,
            i.Skin, i.Decals, i.Paint, i.Drivers, i.Durability);
    }

    public void GetTank(string tankId, int armorLv, int powerLv, int reloadLv, int speedLv,
        string skin, string decal, string paint, List<Driver> drivers, int durability)
    {
        Id = tankId;
        ArmorLv = armorLv;
        PowerLv = powerLv;
        ReloadLv = reloadLv;
        SpeedLv = speedLv;
        Skin = skin;
        Decal = decal;
        Paint = paint;
        Drivers = drivers;
        Durability = durability;
        
        TankDataElement element;
        if (mTankCsv.TankData.TryGetValue(tankId, out element))
        {
            mArmorBase = element.Armor;
            mPowerBase = element.Power;
            mReloadBase = element.Reload;
            mSpeedBase = element.Speed;

            // Needs at least four parts, for example "a#b#c#d". Any part beyond the fourth is
            // ignored. With fewer than four parts, none of the stats gets an upgrade.
            string[] growData = element.Grow.Split('#');
            if (growData.Length > 3)
            {
                mArmorGrowId = growData[0];
                mPowerGrowId = growData[1];
                mReloadGrowId = growData[2];
                mSpeedGrowId = growData[3];
            }
            else
            {
                mArmorGrowId = mPowerGrowId = mReloadGrowId = mSpeedGrowId = string.Empty;
            }
        }
        else
        {
            // If the tank id is unknown, every stage starts from zero. Additive decorations and
            // driver flat values still apply, but multiplicative bonuses yield 0.
            mArmorBase = mPowerBase = mReloadBase = mSpeedBase = 0;
            mArmorGrowId = mPowerGrowId = mReloadGrowId = mSpeedGrowId = string.Empty;
        }
        // Upgrades are added to the base before the decoration and driver stages, so their
        // multiplicative bonuses scale the upgraded base.
        mArmorBase += CalculateUpgrade(mArmorGrowId, armorLv);
        mPowerBase += CalculateUpgrade(mPowerGrowId, powerLv);
        mReloadBase += CalculateUpgrade(mReloadGrowId, reloadLv);
        mSpeedBase += CalculateUpgrade(mSpeedGrowId, SpeedLv);

        // The decoration totals are reset before the three calls because each call adds to them.
        // The per-decoration shares are then measured as the before/after differences.
        mArmorByDeco = mPowerByDeco = mReloadByDeco = mSpeedByDeco = 0;
        CalculateDecoration(skin, mBySkin);
        CalculateDecoration(decal, mByDecal);
        CalculateDecoration(paint, mByPaint);

        mArmorByDriver = mPowerByDriver = mReloadByDriver = mSpeedByDriver = 0;
        CalculateDrivers();

        mArmor = mArmorBase + mArmorByDeco + mArmorByDriver;
        mPower = mPowerBase + mPowerByDeco + mPowerByDriver;
        mReload = mReloadBase + mReloadByDeco + mReloadByDriver;
        mSpeed = mSpeedBase + mSpeedByDeco + mSpeedByDriver;

        mArmorCurrent = CalculateDurability(mArmor, ArmorDamage, durability);
        mPowerCurrent = CalculateDurability(mPower, PowerDamage, durability);
        mReloadCurrent = CalculateDurability(mReload, ReloadDamage, durability);
        mSpeedCurrent = CalculateDurability(mSpeed, SpeedDamage, durability);
    }

    /// <summary>
    /// Sums the first `level` entries of the grow table. For example, values [5,4,3,2] at level 3
    /// give 12. A level past the table's end is capped at its length, and a level of zero or below
    /// gives 0.
    /// </summary>
    private float CalculateUpgrade(string growId, int level)
    {
        float value = 0;

        GrowElement growElement;
        if (!string.IsNullOrEmpty(growId) &&
            mTankGrowCsv.GrowData.TryGetValue(growId, out growElement))
        {
            int min = Mathf.Min(growElement.Values.Length, level);
            for (int i = 0; i < min; i++)
            {
                value += growElement.Values[i];
            }
        }

        return value;
    }

    /// <summary>
    /// Snapshots the running totals, applies one decoration, and stores the increase for each stat
    /// into `share`. This lets the per-skin, per-decal and per-paint properties split up the
    /// combined ByDeco values.
    /// </summary>
    private void CalculateDecoration(string decalId, float[] share)
    {
        float armor = mArmorByDeco, power = mPowerByDeco, reload = mReloadByDeco, speed = mSpeedByDeco;
        CalculateDecoration(decalId);
        share[0] = mArmorByDeco - armor;
        share[1] = mPowerByDeco - power;
        share[2] = mReloadByDeco - reload;
        share[3] = mSpeedByDeco - speed;
    }

    private void CalculateDecoration(string decalId)
    {
        if (string.IsNullOrEmpty(decalId))
            return;

        DecalElement element;
        if (mDecalCsv.DecalData.TryGetValue(decalId, out element))
        {
            // A decoration boosts exactly one stat. The first keyword found in the Offer text
            // wins, checked in the order armor, power, reload, speed. Text matching none of these
            // adds nothing.
            if (element.Offer.Contains("armor"))
            {
                mArmorByDeco += CalculateDecorationValue(mArmorBase, element.OfferMath, element.OfferVariable);
            }
            else if (element.Offer.Contains("power"))
            {
                mPowerByDeco += CalculateDecorationValue(mPowerBase, element.OfferMath, element.OfferVariable);
            }
            else if (element.Offer.Contains("reload"))
            {
                mReloadByDeco += CalculateDecorationValue(mReloadBase, element.OfferMath, element.OfferVariable);
            }
            else if (element.Offer.Contains("speed"))
            {
                mSpeedByDeco += CalculateDecorationValue(mSpeedBase, element.OfferMath, element.OfferVariable);
            }
        }
    }

    /// <summary>
    /// Resets all driver-derived state, including the combo and buffs, even when there are no
    /// drivers. It then finds the combo, adds each driver's flat, growth and matching-tank bonuses,
    /// and totals the effect points. Finally it turns those points into buffs and applies them. The
    /// steps must run in this order because buffs depend on the finished effect points.
    /// </summary>
    private void CalculateDrivers()
    {
        DriverComboId = string.Empty;
        DriverComboBuff = string.Empty;
        mBuffs.Clear();
        mEffectPoints.Clear();

        if (Drivers == null || Drivers.Count == 0)
            return;

        foreach (var pair in mDriverComboCsv.DriverComboData)
        {
            DriverComboElement combo = pair.Value;
            // A member of "0" is an empty slot. Only the first fully matched combo, in the table's
            // enumeration order, is kept.
            if ((combo.Member1 == "0" || Drivers.Exists(d => d.Id == combo.Member1)) &&
                (combo.Member2 == "0" || Drivers.Exists(d => d.Id == combo.Member2)) &&
                (combo.Member3 == "0" || Drivers.Exists(d => d.Id == combo.Member3)) &&
                (combo.Member4 == "0" || Drivers.Exists(d => d.Id == combo.Member4)) &&
                (combo.Member5 == "0" || Drivers.Exists(d => d.Id == combo.Member5)))
            {
                DriverComboId = pair.Key;
                DriverComboBuff = combo.BuffId;
                break;
            }
        }

        foreach (Driver driver in Drivers)
        {
            DriverElement element;
            // A driver id missing from the table contributes nothing, not even effect points.
            if (mDriverCsv.DriverData.TryGetValue(driver.Id, out element))
            {
                mArmorByDriver += element.Armor;
                mPowerByDriver += element.Power;

                int value;
                if (GrowElementExtension.TryGetGrowAccumulate(mGrowDriverCsv.GrowDriverData,
                    element.GrowArmor, driver.Level, out value))
                {
                    mArmorByDriver += value;
                }
                if (GrowElementExtension.TryGetGrowAccumulate(mGrowDriverCsv.GrowDriverData,
                    element.GrowPower, driver.Level, out value))
                {
                    mPowerByDriver += value;
                }

                // A driver whose suited tank is this tank scales the base stats by TankUpdate.
                // Reload is lowered rather than raised. For example, a reload base of 2 with
                // TankUpdate 0.1 gives -0.2.
                if (Id == element.SuitTank)
                {
                    mArmorByDriver += mArmorBase * element.TankUpdate;
                    mPowerByDriver += mPowerBase * element.TankUpdate;
                    mReloadByDriver -= mReloadBase * element.TankUpdate;
                    mSpeedByDriver += mSpeedBase * element.TankUpdate;
                }

                CalculateEffectPoint(mEffectPoints, element, driver);
            }
        }

        GetBuffFromEffectPoint();
        CalculateBuffs();
    }

    /// <summary>
    /// Picks at most one tier per effect. The W tier is tested first and applies when the points
    /// are at or below WTotal. Otherwise the highest S tier reached wins. For example, with
    /// S1/S2/S3 totals of 10/20/30, 25 points selects the S2 buff. A total of 0 disables that tier.
    /// If two effects map to the same buff id, the later one overwrites the earlier.
    /// </summary>
    private void GetBuffFromEffectPoint()
    {
        foreach (var pair in mEffectPoints)
        {
            DriverEffectElement element;
            if (mDriverEffectCsv.DriverEffectData.TryGetValue(pair.Key, out element))
            {
                if (element.WTotal != 0 && pair.Value <= element.WTotal)
                {
                    mBuffs[element.WBuffId] = pair.Value;
                }
                else if (element.S3Total != 0 && pair.Value >= element.S3Total)
                {
                    mBuffs[element.S3BuffId] = pair.Value;
                }
                else if (element.S2Total != 0 && pair.Value >= element.S2Total)
                {
                    mBuffs[element.S2BuffId] = pair.Value;
                }
                else if (element.S1Total != 0 && pair.Value >= element.S1Total)
                {
                    mBuffs[element.S1BuffId] = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Each buff row carries two offers, and both are applied. The combo's buff is applied after
    /// the effect buffs. Every buff adds to the ByDriver totals.
    /// </summary>
    private void CalculateBuffs()
    {
        BuffElement element;

        foreach (var pair in mBuffs)
        {
            if (mBuffcsv.BuffData.TryGetValue(pair.Key, out element))
            {
                CalculateBuff(element.Offer1, element.OfferMath1, element.OfferValue1);
                CalculateBuff(element.Offer2, element.OfferMath2, element.OfferValue2);
            }
        }

        if (mBuffcsv.BuffData.TryGetValue(DriverComboBuff, out element))
        {
            CalculateBuff(element.Offer1, element.OfferMath1, element.OfferValue1);
            CalculateBuff(element.Offer2, element.OfferMath2, element.OfferValue2);
        }
    }

    /// <summary>
    /// An offer code outside the four stat types is ignored.
    /// </summary>
    private void CalculateBuff(int offer, int offerMath, float offerValue)
    {
        switch ((OfferType)offer)
        {
            case OfferType.MaxArmor:
                mArmorByDriver += CalculateBuffValue(mArmorBase, offerMath, offerValue);
                break;
            case OfferType.Power:
                mPowerByDriver += CalculateBuffValue(mPowerBase, offerMath, offerValue);
                break;
            case OfferType.Reload:
                mReloadByDriver += CalculateBuffValue(mReloadBase, offerMath, offerValue);
                break;
            case OfferType.Speed:
                mSpeedByDriver += CalculateBuffValue(mSpeedBase, offerMath, offerValue);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// "+" and "-" add or subtract a flat amount. "*" returns only the increase over the base; for
    /// example, a base of 100 with 1.2 gives 20. A variable of 0 or an unknown operator adds
    /// nothing.
    /// </summary>
    private static float CalculateDecorationValue(float baseValue, string offMath, float offerVariable)
    {
        if (offerVariable == 0f)
        {
            return 0;
        }

        switch (offMath)
        {
            case "+":
                return offerVariable;
            case "-":
                return -offerVariable;
            case "*":
                return baseValue * (offerVariable - 1f);
            default:
                return 0;
        }
    }

    /// <summary>
    /// This uses the same arithmetic as the decoration math but is keyed by the OfferOperator enum,
    /// so a multiplier of 1.5 on a base of 40 adds 20.
    /// </summary>
    private static float CalculateBuffValue(float baseValue, int offerMath, float offerValue)
    {
        switch ((OfferOperator)offerMath)
        {
            case OfferOperator.Plus:
                return offerValue;
            case OfferOperator.Minus:
                return -offerValue;
            case OfferOperator.Multiply:
                return baseValue * (offerValue - 1f);
            default:
                return 0;
        }
    }

    /// <summary>
    /// Each driver has up to three effects. Each one adds its table amount plus the driver's own
    /// bonus for that slot.
    /// </summary>
    private static void CalculateEffectPoint(Dictionary<string, int> dict, DriverElement element, Driver driver)
    {
        DictionaryPlus(dict, element.Effect1Id, element.Effect1Num, driver.EffPlus1);
        DictionaryPlus(dict, element.Effect2Id, element.Effect2Num, driver.EffPlus2);
        DictionaryPlus(dict, element.Effect3Id, element.Effect3Num, driver.EffPlus3);
    }

    private static void DictionaryPlus(Dictionary<string, int> dict, string key, int num, int effectGain)
    {
        // Empty effect slots are skipped so that they do not create an entry.
        if (string.IsNullOrEmpty(key))
            return;

        if (dict.ContainsKey(key))
        {
            dict[key] += num + effectGain;
        }
        else
        {
            dict[key] = num + effectGain;
        }
    }

    /// <summary>
    /// Multiplies by the first bracket whose bound the durability does not exceed. Durability 30
    /// falls in the bracket bounded by 50, so an armor of 100 becomes 75. Durability above the last
    /// bound matches no row and leaves the value unchanged.
    /// </summary>
    private static float CalculateDurability(float value, float[,] damegaData, int dur)
    {
        for (int i = 0; i < damegaData.GetLength(0); i++)
        {
            if (dur <= damegaData[i, 0])
            {
                value *= damegaData[i, 1];
                break;
            }
        }
        return value;
    }

    /// <summary>
    /// Formats each stat as current(total = base + deco + driver), so it shows the figures from the
    /// last GetTank call.
    /// </summary>
    public string GetDebugInfo()
    {
        List<string> strs = new List<string>();
        foreach (var pair in Buffs)
        {
            strs.Add(pair.Key);
        }

        return string.Format("Id: {0}, lv: armor: {1}, power: {2}, reload: {3}, speed: {4}," +
                "\r\nskin: {5}, decal: {6}, paint: {7}, Dur: {8}," +
                "\r\nDrivers: {9}," +
                "\r\nComboId: {10}\r\n" +
                "Armor: {11}({12} = {13} + {14} + {15})," +
                "\r\nPower: {16}({17} = {18} + {19} + {20})," +
                "\r\nReload: {21}({22} = {23} + {24} + {25})," +
                "\r\nSpeed: {26}({27} = {28} + {29} + {30})," +
                "\r\nBuffs: {31}," + 
                "\r\nCombo buff: {32}",
                Id, ArmorLv, PowerLv, ReloadLv, SpeedLv,
                Skin, Decal, Paint, Durability, Drivers == null ? "null" : string.Join(", ", this.Drivers.ConvertAll(d => string.Format("{0}({1})", d.Id, d.Level)).ToArray()),
                DriverComboId, ArmorCurrent, Armor, ArmorBase, ArmorByDeco, ArmorByDriver,
                PowerCurrent, Power, PowerBase, PowerByDeco, PowerByDriver,
                ReloadCurrent, Reload, ReloadBase, ReloadByDeco, ReloadByDriver,
                SpeedCurrent, Speed, SpeedBase, SpeedByDeco, SpeedByDriver,
                Buffs == null ? "null" : string.Join(", ", strs.ToArray()), DriverComboBuff);
    }

    /// <summary>A crew combo whose members are all aboard: its table row, and the buff it grants.</summary>
    public class ComboSkillData
    {
        public DriverComboElement Combo;
        public string BuffId { get { return Combo.BuffId; } }
    }

    /// <summary>
    /// Adds to result every combo whose members are all among the drivers (a member of "0" is a
    /// free slot), in table order. True when at least one was found.
    /// </summary>
    public static bool TryGetDriverComboBuff(Dictionary<string, DriverComboElement> comboData, List<Driver> drivers, List<ComboSkillData> result)
    {
        // The method counts entries already in result so that a pre-filled list does not make it
        // return true. Only combos added in this call count.
        int before = result.Count;
        foreach (DriverComboElement combo in comboData.Values)
        {
            string[] members = { combo.Member1, combo.Member2, combo.Member3, combo.Member4, combo.Member5 };
            if (Array.TrueForAll(members, m => m == "0" || drivers.Exists(d => d.Id == m)))
                result.Add(new ComboSkillData { Combo = combo });
        }
        return result.Count > before;
    }
}
