using System.Collections.Generic;
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;
using JsonFx.Json;

/// <summary>
/// Tactics' side of the lobby connection, added by Tactics on its own object. Commands go out over
/// NetworkManager's connection; NetworkManager hands every reply here too, and the tactics replies
/// (each a JSON array, given whole to the handler) refresh Tactics' status, data and battle
/// database, which raise their own events; an allowed weak_battle then loads the battle's
/// playback scene, and session_status (Tactics.End's) the lobby, as the battle's GotoLobby does.
/// Other keys are ignored here.
/// </summary>
public class TacticsSocket : MonoBehaviour
{
	delegate void TacticsDelegate(List<object> list);

	static TacticsSocket mCurrent;

	Tactics mTactics;
	Dictionary<string, TacticsDelegate> mDispatcher;

	void Awake()
	{
		mCurrent = this;
		mTactics = GetComponent<Tactics>();

		mDispatcher = new Dictionary<string, TacticsDelegate>();
		mDispatcher.Add("weak_session_status", list => mTactics.Status.RefreshSession(list));
		mDispatcher.Add("current_money", list => mTactics.Status.RefreshCurrentMoney(list));
		mDispatcher.Add("get_stronghold_info", list => mTactics.Status.RefreshByStrongHoldInfo(list));
		mDispatcher.Add("weak_choice_enemy", list => mTactics.Status.RefreshCompetitors(list));
		mDispatcher.Add("get_weak_rank", list => mTactics.Status.RefreshRankingData(list));
		mDispatcher.Add("get_world_status", list => mTactics.Status.RefreshBattleLogData(list));
		mDispatcher.Add("get_fuel_info", list => mTactics.Status.FuelData.Refresh(list));
		mDispatcher.Add("buy_fuel", list => mTactics.Status.FuelData.ChargeFuel(list));
		mDispatcher.Add("weak_battle", Socket_WeakBattle);
		mDispatcher.Add("get_weak_array_info", Socket_GetWeakArrayInfo);
		mDispatcher.Add("set_battle_array", Socket_SetBattleArray);
		mDispatcher.Add("session_status", list => SceneMgr.LoadLevel(SceneMgr.SCENE_LOBBY));
	}

	void OnDestroy()
	{
		if (mCurrent == this)
			mCurrent = null;
	}

	public void WriteSocket(string data)
	{
		NetworkManager.Instance.WriteSocket(data);
	}

	/// <summary>
	/// Called by NetworkManager for every reply while a Tactics object exists.
	/// </summary>
	public static void Receive(SocketCommand command)
	{
		TacticsDelegate handler;
		if (mCurrent == null || !mCurrent.mDispatcher.TryGetValue(command.Key, out handler))
			return;
		object[] objs = new JsonReader(command.Value).Deserialize(typeof(object[])) as object[];
		handler(objs != null ? new List<object>(objs) : new List<object>());
	}

	/// <summary>
	/// [1, {"array":…, "driver":…, "tank":…}] fills the tactics data and lets the troop screen,
	/// waiting behind its loading panel, build itself. Any other result leaves the screen to its
	/// timeout and retry box.
	/// </summary>
	void Socket_GetWeakArrayInfo(List<object> list)
	{
		if (Utility.GetIntValue(list, 0) != 1)
			return;
		mTactics.TacticsDataInfo.Refresh(Utility.GetDictionaryValue(list, 1));
		if (TroopsArrangeUI.Instance != null)
			TroopsArrangeUI.Instance.UIInitial();
	}

	/// <summary>
	/// The stronghold battle's report: its playback's data, then the battle's scene.
	/// </summary>
	void Socket_WeakBattle(List<object> list)
	{
		mTactics.PerformDatabase.Refresh(list);
		TacticSceneLoader.EnterBattleScene();
	}

	/// <summary>
	/// [result, message]: the troop screen's save answered.
	/// </summary>
	void Socket_SetBattleArray(List<object> list)
	{
		if (TroopsArrangeUI.Instance != null)
			TroopsArrangeUI.Instance.OnServerResult(Utility.GetIntValue(list, 0), Utility.GetStringValue(list, 1));
	}
}
