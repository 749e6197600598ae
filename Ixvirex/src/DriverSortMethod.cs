/*
 * Comparison functions for sorting Driver lists, each meant to be passed to List.Sort. The private
 * helpers compare their first argument against their second in ascending order. The public methods
 * call them with the arguments swapped as (rhs, lhs), so every public ordering puts larger values
 * first. They then fall back to further keys to break ties.
 */
using Ixvirex.Tank.UI.V3;
using System;

public class DriverSortMethod
{
    public static int OrderByGetTime(Driver lhs, Driver rhs)
    {
        // Swapped operands put the largest GetTime first.
        return rhs.GetTime.CompareTo(lhs.GetTime);
    }

    /// <summary>
    /// Highest rank first, then higher Id, then higher level; the same keys and order as
    /// DefaultSort. Example: ranks 5 and 3 give Rank(rhs, lhs) = 3.CompareTo(5) &lt; 0, so the
    /// rank-5 driver sorts ahead.
    /// </summary>
    public static int OrderByRank(Driver lhs, Driver rhs)
    {
        int value = Rank(rhs, lhs);
        if (value != 0) return value;

        value = Id(rhs, lhs);
        if (value != 0) return value;

        return Level(rhs, lhs);
    }

    public static int OrderByLevel(Driver lhs, Driver rhs)
    {
        int value = Level(rhs, lhs);
        if (value != 0) return value;

        value = Rank(rhs, lhs);
        if (value != 0) return value;

        return Id(rhs, lhs);
    }

    /// <summary>
    /// Effective armor descending, with higher Id breaking ties.
    /// </summary>
    public static int OrderByArmor(Driver lhs, Driver rhs)
    {
        int value = Armor(rhs, lhs);
        if (value != 0) return value;
        return Id(rhs, lhs);
    }

    public static int OrderByPower(Driver lhs, Driver rhs)
    {
        int value = Power(rhs, lhs);
        if (value != 0) return value;
        return Id(rhs, lhs);
    }

    public static int DefaultSort(Driver lhs, Driver rhs)
    {
        int value = Rank(rhs, lhs);
        if (value != 0) return value;
        value = Id(rhs, lhs);
        if (value != 0) return value;
        return Level(rhs, lhs);
    }

    private static int Rank(Driver lhs, Driver rhs)
    {
        return lhs.Element.Rank.CompareTo(rhs.Element.Rank);
    }

    private static int Id(Driver lhs, Driver rhs)
    {
        return lhs.Id.CompareTo(rhs.Id);
    }

    private static int Level(Driver lhs, Driver rhs)
    {
        return lhs.Level.CompareTo(rhs.Level);
    }

    /// <summary>
    /// Effective armor is the element's base Armor plus the growth accumulated up to the driver's
    /// current level, looked up in GrowDriverData. The one out variable is reused for the second
    /// driver because each value is summed before the next lookup overwrites it.
    /// </summary>
    private static int Armor(Driver lhs, Driver rhs)
    {
        float growArmoraccumulate;
        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, lhs.Element.GrowArmor, lhs.Level, out growArmoraccumulate);
        var value = lhs.Element.Armor + growArmoraccumulate;
        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, rhs.Element.GrowArmor, rhs.Level, out growArmoraccumulate);
        var aValue = rhs.Element.Armor + growArmoraccumulate;
        return value.CompareTo(aValue);
    }

    /// <summary>
    /// Same calculation as Armor, using the element's Power and GrowPower instead.
    /// </summary>
    private static int Power(Driver lhs, Driver rhs)
    {
        float growPoweraccumulate;
        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, lhs.Element.GrowPower, lhs.Level, out growPoweraccumulate);
        var value = lhs.Element.Power + growPoweraccumulate;
        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, rhs.Element.GrowPower, rhs.Level, out growPoweraccumulate);
        var aValue = rhs.Element.Power + growPoweraccumulate;
        return value.CompareTo(aValue);
    }
}
