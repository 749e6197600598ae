/*
 * Computes a combined troop strength score for a formation's tank arrangement and shows per-stat
 * totals on UI text fields. For each slot, a nested helper looks up the owned tank and the
 * assigned driver and derives their stats. The formation's per-stat multipliers, where 10000 means
 * 1x, are then applied and summed. UpdateArrangeInfo writes the results to the labels, stores the
 * score for TotalTroopsValue and picks a rank sprite from it, while GetTroopsValue repeats the
 * same calculation with locals and only returns the score.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TroopsArrangeInfo : MonoBehaviour
{	
	[SerializeField] private Text m_TroopsValue;
    [SerializeField] private Text m_HPValue;
	[SerializeField] private Text m_HPPlus;
	[SerializeField] private Text m_AttackValue;
	[SerializeField] private Text m_AttackPlus;
	[SerializeField] private Text m_DefenseValue;
	[SerializeField] private Text m_DefensePlus;
	[SerializeField] private Text m_SpeedValue;
	[SerializeField] private Text m_SpeedPlus;
	[SerializeField] private Image m_TroopsRank;

	/// <summary>
	/// Holds the last score from UpdateArrangeInfo and stays 0 until that method runs.
	/// </summary>
	private int mTotalTroopsValue = 0;
	/// <summary>
	/// Formation multipliers in units of 1/10000, reset and reloaded by SetFormationPlus on each
	/// update.
	/// </summary>
	private int mHpBonus = 0;
	private int mAtkBonus = 0;
	private int mDefBonus = 0;
	private int mSpdBonus = 0;

	private Dictionary<string,int> mTroopsValueDict = new Dictionary<string, int>();
	public int TotalTroopsValue{
		get{return mTotalTroopsValue;}
	}

	public void UpdateArrangeInfo(string formationId, Dictionary<int, FormationTankInfo> arrange)
	{
		List<TankTroopsInfo> tankTroopsList = new List<TankTroopsInfo>();
		foreach(var kvp in arrange)
		{
			TankTroopsInfo info = new TankTroopsInfo(formationId, kvp.Value.TankId, kvp.Value.DriverSerialId);
			tankTroopsList.Add(info);
		}
		// Must run before the loops below, because they read the bonus fields it sets.
		SetFormationPlus(formationId);
		int totalHp1 = 0;
		int totalAtk1 = 0;
		int totalDef1 = 0;
		int totalSpd1 = 0;
		int totalHp2 = 0;
		int totalAtk2 = 0;
		int totalDef2 = 0;
		foreach(var info in tankTroopsList)
		{
			// Multiplying before dividing keeps integer precision, e.g. TankHp 500 with bonus
			// 11000 gives 500*11000/10000 = 550. Each slot's term truncates on its own before
			// being summed.
			totalHp1 += info.TankHp * mHpBonus / 10000;
			totalAtk1 += info.TankAtk * mAtkBonus / 10000;
			totalDef1 += info.TankDef * mDefBonus / 10000;
			totalSpd1 += info.TankSpd * mSpdBonus / 10000;
			totalHp2 += info.DriverHp * mHpBonus / 10000;
			totalAtk2 += info.DriverAtk * mAtkBonus / 10000;
			totalDef2 += info.DriverDef * mDefBonus / 10000;
		}
		m_HPValue.text = totalHp1.ToString();
		m_AttackValue.text = totalAtk1.ToString();
		m_DefenseValue.text = totalDef1.ToString();
		m_SpeedValue.text = totalSpd1.ToString();
		m_HPPlus.text = "+" + totalHp2.ToString();
		m_AttackPlus.text = "+" + totalAtk2.ToString();
		m_DefensePlus.text = "+" + totalDef2.ToString();
		// Drivers contribute no speed, so the speed bonus label is left blank.
		m_SpeedPlus.text = string.Empty;
        int totalValHp = 0;
        int totalValAtk = 0;
        int totalValDef = 0;
        int totalValSpd = 0;
		int CorrectionVal = 1;
		foreach(var info in tankTroopsList)
		{
            totalValHp += info.TotalHp * mHpBonus / 10000;
            totalValAtk += info.TotalAtk * mAtkBonus / 10000;
            totalValDef += info.TotalDef * mDefBonus / 10000;
            totalValSpd += info.TotalSpd * mSpdBonus / 10000;
			CorrectionVal++;
		}
		// HP counts 0.2 per point, attack 4, defense 2 and speed 2, plus a fixed 240 from the 120
		// offset. For example, hp 1000, atk 100, def 50 and spd 10 give 200+400+100+260 = 960.
		mTotalTroopsValue = totalValHp * 2 / 10 + totalValAtk * 4 + totalValDef * 2 + (totalValSpd + 120) * 2;
        // Without this reset, an empty or statless arrangement would still score 240 from the
        // speed offset.
        if (totalValHp == 0 && totalValAtk == 0 && totalValDef == 0 && totalValSpd == 0)
            mTotalTroopsValue = 0;
		m_TroopsValue.text = mTotalTroopsValue.ToString();
		SetTroopsRankImage(mTotalTroopsValue);
	}

	private void SetFormationPlus(string formationId)
	{
		// Resetting to 1x means an unknown formation id gets neutral multipliers rather than
		// keeping the previous formation's values.
		mHpBonus = 10000;
		mAtkBonus = 10000;
		mDefBonus = 10000;
		mSpdBonus = 10000;
		TacticsFormationElement formation = null;
		if(GameDataDownloader.TacticsFormationData.TryGetValue(formationId, out formation))
		{
			mHpBonus = formation.HpPlus;
			mAtkBonus = formation.AtkPlus;
			mDefBonus = formation.DefPlus;
			mSpdBonus = formation.SpdPlus;
		}
	}

	private void SetTroopsRankImage(int totalTroops)
	{
		// The sprite is chosen from the score alone, so it must be refreshed whenever the score
		// changes.
		Sprite rankIcon = MonoSingleton<Tactics>.Instance.GetBattlePowerSpriteFromValue(totalTroops);
		m_TroopsRank.sprite = rankIcon;
	}

	/// <summary>
	/// Computes the same score as UpdateArrangeInfo but touches no labels, bonus fields or
	/// TotalTroopsValue, so both formulas must be kept in step.
	/// </summary>
	public int GetTroopsValue(string formationId, Dictionary<int, FormationTankInfo> arrange)
	{
		List<TankTroopsInfo> tankTroopsList = new List<TankTroopsInfo>();
		foreach(var kvp in arrange)
		{
			TankTroopsInfo info = new TankTroopsInfo(formationId, kvp.Value.TankId, kvp.Value.DriverSerialId);
			tankTroopsList.Add(info);
		}
		// These locals shadow the bonus fields, which is why the fields keep their values after
		// this call.
		int mHpBonus = 10000;
		int mAtkBonus = 10000;
		int mDefBonus = 10000;
		int mSpdBonus = 10000;
		TacticsFormationElement formation = null;
		if(GameDataDownloader.TacticsFormationData.TryGetValue(formationId, out formation))
		{
			mHpBonus = formation.HpPlus;
			mAtkBonus = formation.AtkPlus;
			mDefBonus = formation.DefPlus;
			mSpdBonus = formation.SpdPlus;
		}
		int totalValHp = 0;
		int totalValAtk = 0;
		int totalValDef = 0;
		int totalValSpd = 0;
		int CorrectionVal = 1;
		foreach(var info in tankTroopsList)
		{
			totalValHp += info.TotalHp * mHpBonus / 10000;
			totalValAtk += info.TotalAtk * mAtkBonus / 10000;
			totalValDef += info.TotalDef * mDefBonus / 10000;
			totalValSpd += info.TotalSpd * mSpdBonus / 10000;
			CorrectionVal++;
		}

		int totalValueInt = totalValHp * 2 / 10 + totalValAtk * 4 + totalValDef * 2 + (totalValSpd + 120) * 2;

		if (totalValHp == 0 && totalValAtk == 0 && totalValDef == 0 && totalValSpd == 0)
		{
			totalValueInt = 0;
		}

		return totalValueInt;
	}



	/// <summary>
	/// Stats for one arrangement slot: the tank's base stats plus stats derived from its driver.
	/// </summary>
	private class TankTroopsInfo
	{
		public int TankHp = 0;
		public int TankAtk = 0;
		public int TankDef = 0;
		public int TankSpd = 0;
        public int DriverHp = 0;
        public int DriverAtk = 0;
        public int DriverDef = 0;
        public int TotalHp { get { return TankHp + DriverHp; } }
        public int TotalAtk { get { return TankAtk + DriverAtk; } }
        public int TotalDef { get { return TankDef + DriverDef; } }
        public int TotalSpd { get { return TankSpd; } }

		/// <summary>
		/// A tank or driver that is not found leaves its stats at zero, so an empty slot adds
		/// nothing.
		/// </summary>
		public TankTroopsInfo(string formationId, string tankId, string driverSerialId)
		{
			TankHp = 0;
			TankAtk = 0;
			TankDef = 0;
			TankSpd = 0;
			TacticsTankInfo tankInfo = null;
			tankInfo = MonoSingleton<Tactics>.Instance.TacticsDataInfo.OwnTankList.Find(t => t.TankId == tankId);
			if(tankInfo != null)
			{
				TankHp = tankInfo.Hp;
				TankAtk = tankInfo.Atk;
				TankDef = tankInfo.Def;
				TankSpd = tankInfo.Spd;
			}

			DriverHp = 0;
			DriverAtk = 0;
			DriverDef = 0;
			TacticsDriverInfo driverInfo = null;
			driverInfo = MonoSingleton<Tactics>.Instance.TacticsDataInfo.DriverList.Find(d => d.SerialId == driverSerialId);
			if(driverInfo != null)
			{
				int driverplus = 10000;
				// The driver multiplier applies only when the formation matches the driver's
				// FormationFit, and a FormationNum of 0 counts as 1x. For example, FormationNum
				// 12000 with Power 50 gives 50*8*12000/10000 = 480 attack.
				if(formationId == driverInfo.FormationFit) driverplus = driverInfo.FormationNum == 0 ? 10000 : driverInfo.FormationNum;
				// Both rank and level are offset by one, so rank 2 and level 9 give 3*10*19 = 570
				// HP at 1x.
				DriverHp = (driverInfo.Rank + 1) * (driverInfo.Level + 1) * 19 * driverplus / 10000;
				DriverAtk = driverInfo.Power * 8 * driverplus / 10000;
				DriverDef = driverInfo.Armor * 3 * driverplus / 10000;
			}
		}
	}
}
