/*
 * A network hub for power-up and score sync. Each sender method invokes a matching [RPC] S2C_
 * receiver through the cached NetworkView, and the receivers pass the decoded data to
 * PowerUpItemManager or ScoreMgr. Instance is set in Awake and cleared in OnDestroy, while
 * mNetworkView is filled only in Start.
 */
using Ixvirex;
using JsonFx.Json;
using System.Linq;
using System.Text;
using UnityEngine;

public class RPCManager : MonoBehaviour
{
	public static RPCManager Instance;
	private NetworkView mNetworkView;
	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		mNetworkView = networkView;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	#region Powerup
	internal void TriggerItem(string tankGuid, string itemGuid, PowerUpEffect effect, string itemCode)
	{
		// The effect enum travels as int because Unity RPC parameters are limited to basic types;
		// RPCMode.All also runs the receiver on the sender.
		mNetworkView.RPC("S2C_TriggerItem", RPCMode.All, tankGuid, itemGuid, (int)effect, itemCode);
	}

	[RPC]
	internal void S2C_TriggerItem(string tankGuid, string itemGuid, int effect, string itemCode)
	{
		MonoSingleton<PowerUpItemManager>.Instance.ClientTriggerItem(tankGuid, itemGuid, (PowerUpEffect)effect, itemCode);
	}

	public void CreatePowerUpItem(Vector3 position, PowerUpEffect effect, string guid, string itemCode)
	{
		mNetworkView.RPC("S2C_CreatePowerUpItem", RPCMode.All, position, (int)effect, guid, itemCode);
	}
	[RPC]
	public void S2C_CreatePowerUpItem(Vector3 position, int effect, string guid, string itemCode)
	{
		MonoSingleton<PowerUpItemManager>.Instance.AddPowerUpItem(new PowerUpItemData(position, effect, guid, itemCode));
	}

	/// <summary>
	/// Sends all the given items to one player in a single JSON string; the receiver must register
	/// the same PowerUpItemDataConverter to read it back.
	/// </summary>
	public void CreatePowerUpItem_Batch(NetworkPlayer player, PowerUpItemData[] datas)
	{
		var sb = new StringBuilder();
		var settings = new JsonWriterSettings();
		settings.AddTypeConverter(new PowerUpItemDataConverter());
		settings.PrettyPrint = false;
		var writer = new JsonWriter(sb, settings);
		writer.Write(datas);
		mNetworkView.RPC("S2C_CreatePowerUpItem_Batch", player, sb.ToString());
	}

	[RPC]
	public void S2C_CreatePowerUpItem_Batch(string json)
	{
		var settings = new JsonReaderSettings();
		settings.AddTypeConverter(new PowerUpItemDataConverter());
		var reader = new JsonReader(json, settings);

		// A null result from an unreadable payload adds nothing.
		var datas = reader.Deserialize(typeof(PowerUpItemData[])) as PowerUpItemData[];
		if (datas != null)
			for (int i = 0; i < datas.Length; i++)
				MonoSingleton<PowerUpItemManager>.Instance.AddPowerUpItem(datas[i]);
	}
	#endregion

	public void SyncScore()
	{
		if (!Network.isServer) return;
		// Server only: team reports are encoded to JSON with TeamReportConverter.
		var reports = Judge.Instance.GetAllTeamReports();
		var sb = new StringBuilder();
		var settings = new JsonWriterSettings();
		settings.AddTypeConverter(new TeamReportConverter());
		settings.PrettyPrint = false;
		var writer = new JsonWriter(sb, settings);
		writer.Write(reports);
		// no connection from client, should be tutorial here
		if (Network.connections.Length == 0)
		{
			// Calls the receiver directly so scores still apply when no peer is connected.
			S2C_SyncScore(sb.ToString());
		}
		else
		{
			mNetworkView.RPC("S2C_SyncScore", RPCMode.All, sb.ToString());
		}
	}

	[RPC]
	private void S2C_SyncScore(string reports)
	{
		var settings = new JsonReaderSettings();
		settings.AddTypeConverter(new TeamReportConverter());
		var reader = new JsonReader(reports, settings);
		var scoreReport = reader.Deserialize(typeof(TeamReport[])) as TeamReport[];
		if (scoreReport != null)
		{
			for (int i = 0; i < scoreReport.Length; i++)
			{
				// Each report overwrites that team's score in ScoreMgr.
				MonoSingleton<ScoreMgr>.Instance.SetScore(scoreReport[i].Team, scoreReport[i].Score);
			}
		}
	}
}
