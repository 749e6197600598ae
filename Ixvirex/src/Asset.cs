/*
 * Serializable data rows, each deriving from Element, for tanks and for the tactics-mode tables:
 * team members, war map regions, battlefield armies and rank-based rewards. Every class holds only
 * public fields and no behavior, so Unity's serializer and any code that reads the tables work
 * with the fields directly.
 */
using UnityEngine;

//TankData
[System.Serializable]
public class TankDataElement : Element
{
	public string Rank;
	public int Armor;
	public float Power;
	public float Reload;
	public float Speed;
	public float TurretTurn;
	public float HullTurn;
	public float StandHit;
	public float MoveHit;
	public float AimTime;
	public int Durablity;
	public int UnlockType;
	public int UnlockVariable;
	public int MoneyType;
	public int  Price;
	public string Grow;
	public string GrowCost;
	public string GrowTime;
	public string Skin;
	public string DefaultPaint;
	public int Star;
	public int Store;
	public int DriverNum;
	public float Gun2Reload;
}

//戰術模式隊伍資料
[System.Serializable]
public class TacticsTeamElement : Element
{
	public string TankId;
	public int Rank;
	public int Hp;
	public int Atk;
	public int Def;
	public int Spd;

	//強化前原始數值
	public int HpMax;
	public int AtkMax;
	public int DefMax;
	public int SpdMax;
}

//戰術模式戰爭地圖表
[System.Serializable]
public class TacticsWarMapElement : Element
{
	//地區
	public int Team;
	//名稱
	public string Name = string.Empty;
	//攻績估計戰略耐力消耗
	public int FuelConsume;
	//攻績估計修正類型
	public int AttackEffect;
	//攻績估計修正比率 
	public float AttackEffectNum;
	//地形
	public string Terrain = string.Empty;			
	//地型修正類型 （攻擊）
	public int DefenseEffect;						
	//地型修正比率 （攻擊）
	public float DefenseEffectNum;					
	//任務類型
	public int MissionType;							
	//任務達成條件
	public int MissionCondition;					
	//任務報酬
	public string MissionReward = string.Empty;						
	//占領積分
	public int OccupiedScore;						
}

//戰術模式戰場表
[System.Serializable]
public class TacticsTerrainElement : Element
{
	public string Scene;
	/// <summary>
	/// The Army and ArmyUp fields come in three numbered pairs, and each string goes with the float
	/// of the same index.
	/// </summary>
	public string Army1;
	public float ArmyUp1;
	public string Army2;
	public float ArmyUp2;
	public string Army3;
	public float ArmyUp3;
}

/// <summary>
/// 戰術模式排行獎勵
/// </summary>
[System.Serializable]
public class TacticsWarRankRewardElement : Element
{
	/// <summary>
	/// Marked serializable so that an array of it inside the row is serialized together with the
	/// row.
	/// </summary>
	[System.Serializable]
	public class RewardDetail
	{
		public string GiftId ;
		public int Count ;
		public int Duration ;
	}
	
	/// <summary>
	/// RankMin and RankMax give the range of ranks that this reward row covers.
	/// </summary>
	public int RankMin ;
	public int RankMax ;
	public int WinLose ;
	/// <summary>
	/// One row can grant several rewards, and each reward has its own gift id, count and duration.
	/// </summary>
	public RewardDetail[] Rewards ;
}
