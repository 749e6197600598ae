/*
 * Serializable AI act settings (group, behaviour, fire timings and rates, speed, search radii,
 * auto flags, a buff string), stored as AIAct2Scriptable asset elements.
 */
using System;

#region AIAct2Element

[Serializable]
public class AIAct2Element : Element
{
	public int Group;
	public int Behavior;
	public float GunFireTime;
	public float HitRate;
	public float SpFireTime;
	public float SpFireRate;
	public float MoveSpeed;
	public float SearchEnemy;
	public float FindItemRadius;

	//尋找功能啟動
	public int AutoFind;
	//敵方進入攻擊範圍時自動擊發
	public int AutoAccack;
	//掃描時優先考量
	public int Target_Top1;

	//直接獲得的Buff
	public string GetBuff;
}
#endregion

public class AIAct2Scriptable : ScriptableBase<AIAct2Element>
{

}
