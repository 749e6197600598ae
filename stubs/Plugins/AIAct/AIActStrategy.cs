// Replacement for AI_Act.dll (tank_Data), the AI strategy plugin behind GetAIAct: the act pattern a TankAI keeps and
// the tank it attacks (the enemy it owes the most aggro, else the nearest enemy in its search range).
using System.Collections.Generic;
using UnityEngine;

public class AIActStrategy : GetAIAct
{
	public string GetPattern_Judge(Dictionary<string, AIAct2Element> actList, IList<PlayerReport> reports, List<Tank> allTanks, TankAI ai, int mScore, int eScore)
	{
		return Pattern(actList, ai);
	}

	public string GetPattern_Clinet(Dictionary<string, AIAct2Element> actList, List<BattleData> battleData, List<Tank> allTanks, TankAI ai, int mScore, int eScore)
	{
		return Pattern(actList, ai);
	}

	// The AI's current pattern while its group has it, else the group's first row.
	static string Pattern(Dictionary<string, AIAct2Element> actList, TankAI ai)
	{
		if (actList.Count == 0 || (ai.AIActID != null && actList.ContainsKey(ai.AIActID)))
			return ai.AIActID;
		foreach (string id in actList.Keys)
			return id;
		return ai.AIActID;
	}

	public Tank GetTargetTank(Dictionary<Tank, float> aggroTanks, List<Tank> allTanks, TankAI ai)
	{
		Tank target = null;
		float best = 0f;
		foreach (KeyValuePair<Tank, float> aggro in aggroTanks)
		{
			if (IsEnemyInRange(aggro.Key, ai) && aggro.Value > best)
			{
				target = aggro.Key;
				best = aggro.Value;
			}
		}
		if (target != null)
			return target;

		best = float.MaxValue;
		foreach (Tank tank in allTanks)
		{
			float distance = tank == null ? 0f : Vector3.Distance(tank.Trans.position, ai.RefTank.Trans.position);
			if (IsEnemyInRange(tank, ai) && distance < best)
			{
				target = tank;
				best = distance;
			}
		}
		return target;
	}

	static bool IsEnemyInRange(Tank tank, TankAI ai)
	{
		return tank != null && tank.IsAlive && tank.TeamID != ai.RefTank.TeamID
			&& Vector3.Distance(tank.Trans.position, ai.RefTank.Trans.position) <= ai.LockAtkPlayerDistance;
	}
}
