/*
 * Tracks each account's kill streak and announces battle events to the other network peers. Record
 * raises the killer's streak and resets the victim's. The first kill seen by an instance only
 * announces first blood. Later kills announce a streak of COMBO_MAX or more, and the ending of
 * such a streak. Each announcement is a list whose first element is the emLoudspeakerType number,
 * then names or counts. The list is serialized to JSON bytes and sent through one RPC.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLoudspeaker
{
	/// <summary>
	/// The integer value of each member is the first element of the broadcast list, so None is 0
	/// and the members after it run 1 to 6.
	/// </summary>
	public enum emLoudspeakerType
	{
		None,

		FirstBlood,//First blood. [1, 击杀者名字]

		Kill,//Some one killed four or more tank. [2, 击杀者名字, 击杀数量]

		BreakOff,//Someone broke off [3, 击杀者名字, 被击杀者名字]

		EatTeamBlood,//Some one ate team blood. [4, 吃血者名字, 血量]

		ExhaustTeamBlood,//Someone exhaust the team blood. [5, 队伍]

		KeyKill,//Key kill. [6, 击杀者名字，被击杀者名字]
	}

    /// <summary>
    /// Streak state for one account, created on first use by GetStatisticData and kept until
    /// RemovePlayer.
    /// </summary>
    public class StatisticData
    {
        public StatisticData(string account)
        {
            this.Account = account;
        }

        public string Account { get; private set; }

        public int Combo { get; private set; }

        public bool IsBroadcastCombo { get { return this.Combo >= BattleLoudspeaker.COMBO_MAX; } }

        /// <summary>
        /// Reflects only the most recent BreakOffCombo call and stays as it is until the next one.
        /// </summary>
        public bool IsBroadcastBreakOff { get; private set; }

        public void AddCombo()
        {
            this.Combo++;
        }

        public void BreakOffCombo()
        {
            // Must be read before Combo is zeroed. For example, a victim on a 5-kill streak gets
            // true, while one on 3 gets false.
            this.IsBroadcastBreakOff = this.Combo >= BattleLoudspeaker.COMBO_MAX;
            this.Combo = 0;
        }
    }

	public const int COMBO_MAX = 4;
	public const int BREAK_OFF_MAX = 4;

	private Dictionary<string, StatisticData> mStatisticDict = new Dictionary<string, StatisticData>();

	/// <summary>
	/// Cleared by the first Record on this instance and never set back to true here.
	/// </summary>
	private bool IsFirstBlood = true;

	public BattleLoudspeaker()
	{
	}

	/// <summary>
	/// Conditional: calls to Record are compiled out of any caller built without BUILD_AS_JUDGE.
	/// </summary>
	[System.Diagnostics.Conditional("BUILD_AS_JUDGE")]
	public void Record(Tank killer, Tank dead)
	{
	    // Both streak updates run before the first-blood check, so the first kill still counts
	    // toward the killer's combo. A fourth straight kill reaches Combo 4, which triggers a Kill
	    // broadcast carrying 4.
	    var killerData = AddCombo(GetStatisticData(killer.Account));
	    var deadData = BreakOffCombo(GetStatisticData(dead.Account));

		if (IsFirstBlood) {
			IsFirstBlood = false;
			BroadcastFirstBlood(killerData);
			// Returning here keeps the first kill from also producing a Kill or BreakOff message.
			return;
		}

		if (killerData.IsBroadcastCombo) {
			BroadcastKill(killerData);
		}

		if (deadData.IsBroadcastBreakOff) {
			BroadcastBreakOff(killerData, deadData);
		}
	}

    /// <summary>
    /// Lazily creates a zero-streak entry, so an account never seen before starts at Combo 0.
    /// </summary>
    private StatisticData GetStatisticData(string account)
    {
        if (!this.mStatisticDict.ContainsKey(account))
        {
            this.mStatisticDict.Add(account, new StatisticData(account));
        }

        return this.mStatisticDict[account];
    }

	private static StatisticData AddCombo(StatisticData data)
	{
		data.AddCombo();
        return data;
	}

    private static StatisticData BreakOffCombo(StatisticData data)
    {
        data.BreakOffCombo();
        return data;
    }

	/// <summary>
	/// Drops the account's streak. A later Record recreates it from zero.
	/// </summary>
	public void RemovePlayer(string account)
	{
		this.mStatisticDict.Remove(account);
	}

    private static void BroadcastFirstBlood(StatisticData killer)
	{
		var param = new List<object>();
		param.Add((int)emLoudspeakerType.FirstBlood);
		param.Add(killer.Account);
        Broadcast(Ixvirex.Utility.ToJson(param));
	}

    private static void BroadcastKill(StatisticData killer)
	{
	    var param = new List<object>();
	    param.Add((int)emLoudspeakerType.Kill);
	    param.Add(killer.Account);
	    param.Add(killer.Combo);
	    Broadcast(Ixvirex.Utility.ToJson(param));
	}

    private static void BroadcastBreakOff(StatisticData killer, StatisticData dead)
	{
		var param = new List<object>();
		param.Add((int)emLoudspeakerType.BreakOff);
		param.Add(killer.Account);
		param.Add(dead.Account);
        Broadcast(Ixvirex.Utility.ToJson(param));
	}

	public static void BroadcastEatTeamBlood(string account, int blood)
	{
		var param = new List<object>();
		param.Add((int)emLoudspeakerType.EatTeamBlood);
		param.Add(account);
		param.Add(blood);
        Broadcast(Ixvirex.Utility.ToJson(param));
	}

	public static void BroadcastExhaustBlood(int team)
	{
		var param = new List<object>();
		param.Add((int)emLoudspeakerType.ExhaustTeamBlood);
		param.Add(team);
        Broadcast(Ixvirex.Utility.ToJson(param));
	}

	public static void BroadcastKeyKill(string killerAccount, string killedAccount)
	{
		var param = new List<object>();
		param.Add((int)emLoudspeakerType.KeyKill);
		param.Add(killerAccount);
		param.Add(killedAccount);
        Broadcast(Ixvirex.Utility.ToJson(param));
	}

	/// <summary>
	/// RPCMode.Others delivers the call to every connected peer except the one sending it.
	/// </summary>
	private static void Broadcast(byte[] raw)
    {
        GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC("S2C_BattleLoudspeaker", RPCMode.Others, new object[] { raw });
	}
}
