/*
 * Tracks a fuel gauge: RefreshBySession loads all its values from a session list and raises
 * Updated. RecoveryFuel and ConsumeFuel change only the current amount, and ChargeCost prices
 * refilling what is missing. ChargeFuel leaves the gauge unchanged and only forwards a two-field
 * reply through Charged.
 */
using System;
using System.Collections.Generic;
using Ixvirex;

// 燃料數量
public class FuelData {

    /// <summary>
    /// Raised after every non-null session refresh, and after a refill step made while callback is
    /// true.
    /// </summary>
    public event UnityEngine.Events.UnityAction Updated;
    
    public event UnityEngine.Events.UnityAction<int, string> Charged;

    // private member data
    private int mCurrentFuel;
    private int mMaxFuel;
    private int mRecoveryElasped;
    private int mRecoveryDuration;
    private int mRecoveryIncremental;
    private int mChargeMoneyPerUnit;
    private int mChargeAmountPerUnit;
    
    public FuelData() {}
    
    public int CurrentFuel { get { return mCurrentFuel; } }
    public int MaxFuel { get { return mMaxFuel; } }
    public int RecoveryElasped { get { return mRecoveryElasped; } }
    public int RecoveryDuration { get { return mRecoveryDuration; } }
    public bool CanDoRecovery { get { return mCurrentFuel < mMaxFuel; } }
    
    // recovery fuel by realtime
    public bool RecoveryFuel(bool callback=true) {
        if ( mCurrentFuel != mMaxFuel ) {
            int newFuel = mCurrentFuel + mRecoveryIncremental;
            mCurrentFuel = (newFuel < mMaxFuel) ? newFuel : mMaxFuel;
            if ( callback && Updated != null ) Updated();
        }

        return mCurrentFuel < mMaxFuel;
    }
    
    /// <summary>
    /// Fails and changes nothing when count is more than the fuel; with peek true it only checks.
    /// At 5 fuel, a count of 3 leaves 2.
    /// </summary>
    public bool ConsumeFuel(int count, bool peek) {
        count = mCurrentFuel - count;
        if ( count < 0 )
            return false;
            
        if (!peek)
            mCurrentFuel = count;
        return true;
    }
    
    public int ChargeCost { get {
        int value = mMaxFuel - mCurrentFuel;
        if ( value > 0 ) {
            // Rounds the missing fuel up to whole units. With 7 missing, 3 per unit and 10 money
            // per unit, that is 2 + 1 = 3 units, costing 30. An amount per unit of zero must not
            // reach here.
            value = (value/mChargeAmountPerUnit) + ( (value%mChargeAmountPerUnit)==0 ? 0:1 );
            value *= mChargeMoneyPerUnit;
        }
        else {
            value = 0;
        }
        return value;
    } }
    
    public void Refresh(List<System.Object> list) {
        RefreshBySession(Utility.GetListValue(list, 1));
    }
    
    /// <summary>
    /// Index 5 is the amount per unit and index 6 the money, the reverse of the field order. A null
    /// list keeps the old values and raises nothing.
    /// </summary>
    public void RefreshBySession(List<System.Object> fuel) {
        if ( fuel != null ) {
            mCurrentFuel = Utility.GetIntValue(fuel, 0);
            mMaxFuel = Utility.GetIntValue(fuel, 1);
            mRecoveryElasped = Utility.GetIntValue(fuel, 2);
            mRecoveryDuration = Utility.GetIntValue(fuel, 3);
            mRecoveryIncremental = Utility.GetIntValue(fuel, 4);
            mChargeAmountPerUnit = Utility.GetIntValue(fuel, 5);
            mChargeMoneyPerUnit = Utility.GetIntValue(fuel, 6);
            
            if ( Updated != null )
                Updated();
        }
    }
    
    public void ChargeFuel(List<System.Object> list) {
        if ( Charged != null ) {
            Charged(
                Utility.GetIntValue(list, 0),
                Utility.GetStringValue(list, 1)
            );
        }
    }
}
