/*
 * Runs both sides of a match over the engine's legacy networking RPCs: the judge (server) role and
 * the client role. A client joins in a fixed chain. OnNetworkInstantiate sends C2S_HelloJudge, and
 * the judge streams existing tanks and managed objects through OnPlayerConnected_Inner and then
 * signals S2C_OnStageDataSynchronized. The client then asks for its own data, which arrives as
 * chunks in mPlayerInfoStream and ends in S2C_RefreshPlayerInfo and a tank creation request. The
 * judge also runs the ready countdown, starts and ends the game, and pushes scores, team energy
 * and game state. Shared state across these steps lives in mAllTanks, mPlayerInfoStream,
 * mCounting/mCount, mGetInfo and the static mIsPort53.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CompressUtility;
using JsonFx.Json;
using System.Text;
using System.IO;
using System;
using Ixvirex;
using Ixvirex.Networking;

public class NetworkFoo : MonoBehaviour
{
#region constant
	/// <summary>
	/// Chunk size in bytes for the compressed player data sent by RequestCreatePlayerData_V3_Inner.
	/// For example, 600 compressed bytes go out as chunks of 256, 256 and 88.
	/// </summary>
	private const int BUFFER_SIZE = 256;
	private const float DELAY_DURATION = 0.3f; // 每塊資料傳輸間隔時間
	/// <summary>
	/// Countdown length in seconds. The judge broadcasts it when the first player reports ready,
	/// and CountDown then decrements it once per second.
	/// </summary>
	private const int COUNTDOWN_BEFORE_START = 10;
	/// <summary>
	/// Number of seconds WaitGetJudgeInfo waits for S2C_RefreshPlayerInfo before it falls back.
	/// </summary>
	private const int MAX_WAIT_TIME = 10; // 最大等待時間
	// The only methods DoNetworkMessage runs: those SendNetworkMessage's callers (Camp, DefenseTurret, DestroyableObject, Base) name
	private static readonly string[] NETWORK_MESSAGES = { "UpdateStatus", "Occupied", "Score", "S2C_RefreshLife", "DestroyObjStateChange", "S2C_TakeDamage" };
#endregion

	/// <summary>
	/// Raised only by S2C_GameFinished, after the client has disconnected and the game flags are
	/// set to ended.
	/// </summary>
	public event Action OnGameEnd;

	private string mCmd = string.Empty;
	/// <summary>
	/// Cleared in OnNetworkInstantiate, appended to by S2C_RefreshPlayerInfo_V3, and read whole by
	/// S2C_RefreshPlayerTeam.
	/// </summary>
	private MemoryStream mPlayerInfoStream; // Client端接收包含玩家訊息的記憶體暫存
	/// <summary>
	/// On the judge, this is set by the first C2S_ClientReady before its own countdown RPC arrives.
	/// CountDown then holds it true until mCount reaches zero.
	/// </summary>
	private bool mCounting;
	/// <summary>
	/// Seconds left in the countdown. The judge hands the current value to players who report ready
	/// late, so they join the countdown already running.
	/// </summary>
	private int mCount;

	/// <summary>
	/// Set only when S2C_RefreshPlayerInfo has arrived; WaitGetJudgeInfo checks it once its wait is
	/// over.
	/// </summary>
	private bool mGetInfo;
	/// <summary>
	/// Tanks keyed by network view id. CreatePlayerTank and AddTank add entries, and
	/// PlayerDisconnected removes them.
	/// </summary>
	private readonly Dictionary<NetworkViewID, Tank> mAllTanks = new Dictionary<NetworkViewID, Tank>();
	/// <summary>
	/// Makes sure the first-start analytics in S2C_GameState run once per join;
	/// OnNetworkInstantiate resets it.
	/// </summary>
	private bool mLogged;
	/// <summary>
	/// One network send interval in seconds. For example, a send rate of 15 gives about 0.067 s.
	/// </summary>
	private static readonly float NETWORK_SENDDURATION = 1f / Network.sendRate;
	/// <summary>
	/// Pause between stage data RPCs. With a send rate of 15, this is about 0.067 + 0.3 = 0.367 s.
	/// </summary>
	private static readonly float NETWORK_DELAY = NETWORK_SENDDURATION + DELAY_DURATION;

	private static readonly Rect R = new Rect(0f, 0f, 1024f, 24f);
        /// <summary>
        /// Static, so its value carries over from one instance of this component to the next.
        /// WaitGetJudgeInfo sets it on a first timeout and acts on it on the next one.
        /// </summary>
        private static bool mIsPort53 = false;

	/// <summary>
	/// Cached in Awake; every RPC here is sent through this view.
	/// </summary>
	private NetworkView mNetworkView;
	public bool Counting
	{
		get { return mCounting; }
	}

	/// <summary>
	/// Returns a live view of the dictionary's values. It changes as tanks are added or removed, so
	/// callers should not hold it across those calls.
	/// </summary>
	public Dictionary<NetworkViewID, Tank>.ValueCollection GetAllTanks()
	{
		return mAllTanks.Values;
	}

	/// <summary>
	/// Registers a tank made outside RefreshPlayer2 (an AI enemy) under its view id; a second tank
	/// with the same id replaces the first.
	/// </summary>
	public void AddTank(NetworkViewID viewId, Tank tank)
	{
		mAllTanks[viewId] = tank;
	}

	/// <summary>Null when no tank has this view id.</summary>
	public Tank GetTank(NetworkViewID viewId)
	{
		Tank tank;
		return mAllTanks.TryGetValue(viewId, out tank) ? tank : null;
	}

	/// <summary>
	/// Undoes the join-time setup: it drops the GotoLobby handler that WaitGetJudgeInfo may have
	/// added, leaves full screen and empties the socket loading queue.
	/// </summary>
	void OnDestroy()
	{
		Client.Instance.OnSessionStatus -= GotoLobby;

		Platform.setFullScreen(false);
		
		Ixvirex.Networking.Socket.LoadingQueue.Clear();
		Ixvirex.Networking.Socket.TankLoadingTask = null;
	}

	/// <summary>
	/// Starts the client side of the join chain and resets the per-join state first, because the
	/// same component may serve more than one connection.
	/// </summary>
	private void OnNetworkInstantiate(NetworkMessageInfo info) // only executed in the client
	{
		Funnel.Log(Funnel.Node.connect_judge_success);
		
		mLogged = false;

		// Drops chunks left over from an earlier join, so S2C_RefreshPlayerTeam only decompresses
		// this join's data.
		mPlayerInfoStream.SetLength(0);

		MainGame.PlayersNames = new Dictionary<string, string>();
		// This view id is owned by this client. RequestCreatePlayerData_V3 accepts it only because
		// its owner equals the RPC sender.
		MainGame.NetworkID = Network.AllocateViewID();

		Client.Instance.OnGameStat += U_ResultComplete.OpenGameTeamStatUI;
		Client.Instance.OnUserGameStat += U_ResultComplete.OpenGameStatUI;
		
		Platform.setFullScreen(true);
		
		mNetworkView.RPC("C2S_HelloJudge", RPCMode.Server,
			Client.Instance.SessionInfo.Account,
			Platform.getAppBundleId(),
			Platform.getAppVersion()
		);

		// Cleared before the timer starts, so only an S2C_RefreshPlayerInfo that arrives during
		// this wait counts.
		mGetInfo = false;
		StartCoroutine(WaitGetJudgeInfo());
	}

        /// <summary>
        /// Restores full screen when the app resumes; pausing changes nothing.
        /// </summary>
        private void OnApplicationPause(bool paused)
	{
            if (!paused)
            {
                Platform.setFullScreen(true);	
            }
	}

        [RPC]
	private void C2S_HelloJudge(string account, string package, string version, NetworkMessageInfo info)
	{
		// A player of the room gets the stage: the tanks first, then the other managed objects.
		if (Judge.Instance.PlayerConnected(info.sender, account) == 1)
		{
			// The list is copied because OnPlayerConnected_Inner yields between sends. The
			// snapshot keeps its iteration fixed even if ManagedObject.All changes meanwhile.
			List<ManagedObject> objs = new List<ManagedObject>(ManagedObject.All);
			objs.Sort(CompareManagedObject);
			StartCoroutine(OnPlayerConnected_Inner(info.sender, Judge.Instance.GetAllPlayerNetworkState(), objs.ToArray()));
		}
		else
		{
			CloseConnection(info.sender, "房間裡面沒有這個使用者的UID");
		}
	}

	/// <summary>
	/// Judge side, with three cases for a known account. If the game has already started, the
	/// started state is rebroadcast. If a countdown is running, only the sender gets the current
	/// mCount, so it joins the same countdown. Otherwise, a countdown of COUNTDOWN_BEFORE_START
	/// starts for everyone. For example, a player who is ready while mCount is 6 receives 6.
	/// </summary>
	[RPC]
	private void C2S_ClientReady(string account, NetworkMessageInfo info)
	{
		if (Judge.Instance.MarkPlayerReady(account))
		{
			if (MainGame.GameStarted)
			{
				ReadyStartGame();
			}
			else if (mCounting)
			{
				mNetworkView.RPC("S2C_PrepareGameStart", info.sender, mCount);
			}
			else
			{
				mCounting = true;
				mNetworkView.RPC("S2C_PrepareGameStart", RPCMode.All, COUNTDOWN_BEFORE_START);
			}
		}
		else
		{
			// An account that is not in the room is dropped only when a root-level object named
			// Socket exists in the scene.
			if ((null != GameObject.Find("/Socket")))
			{
                            CloseConnection(info.sender, "房間裡面沒有這個使用者的UID");
			}
		}
	}

	/// <summary>
	/// Fallback when no player info arrives within MAX_WAIT_TIME. On the first timeout, it sets
	/// mIsPort53, writes client2judge_err and stops before reaching the reset below. On a timeout
	/// while mIsPort53 is set, it subscribes GotoLobby to the session status and writes
	/// client2judge_res [2].
	/// </summary>
	private IEnumerator WaitGetJudgeInfo()
	{
		yield return new WaitForSeconds(MAX_WAIT_TIME);
		if (!mGetInfo)
		{
                    if (mIsPort53)
                    {
                        Client.Instance.OnSessionStatus += GotoLobby;

                        NetworkManager.Instance.WriteSocket("client2judge_res [2]");
                    }
                    else
                    {
                        mIsPort53 = true;
                        NetworkManager.Instance.WriteSocket("client2judge_err");
                        yield break;
                    }
			
		}
                // This line is reached when the info did arrive, or after the second timeout
                // branch. Either way, the next join starts from the first-timeout behaviour.
                mIsPort53 = false;
	}


	/// <summary>
	/// Creates the stream before any RPC can write to it, and registers this component with
	/// GameFlowMgr.
	/// </summary>
	private void Awake()
	{
		GameFlowMgr.Instance.NetworkFooBehaviour = this;
		mNetworkView = networkView;

		mPlayerInfoStream = new MemoryStream();
	}
	
	/// <summary>
	/// A host calls the handler directly, because it is the server itself. A client sends the RPC.
	/// With no network peer type, nothing is sent.
	/// </summary>
	public void SendRequestCreatePlayer(string subId, int respawnIndex)
	{
		if (Network.peerType == NetworkPeerType.Server)
		{
			C2S_RequestCreatePlayer(MainGame.NetworkID, subId, respawnIndex, Client.Instance.SessionInfo.Account);
		}
		else if (Network.peerType == NetworkPeerType.Client)
		{
			mNetworkView.RPC("C2S_RequestCreatePlayer", RPCMode.Server, MainGame.NetworkID, subId, respawnIndex, Client.Instance.SessionInfo.Account);
		}
	}

	/// <summary>
	/// With no connections, the message runs only locally. Otherwise RPCMode.All includes this peer
	/// as well, so this peer runs it exactly once in both cases.
	/// </summary>
	public void SendNetworkMessage(string guid, string method, string param)
	{
		if (Network.connections.Length == 0)
		{
			DoNetworkMessage(guid, method, param);
		}
		else
		{
			mNetworkView.RPC("DoNetworkMessage", RPCMode.All, guid, method, param);
		}
	}

	/// <summary>
	/// Judge-side stage transfer to one joining player. For each state with a view id, a live
	/// player tank gets its shown data and then its buffs. A NETWORK_DELAY pause follows each such
	/// state. Next come the game state and each non-tank managed object, bzip2-compressed and
	/// spaced by one send interval. Finally, group 1 is reopened and the client is told the sync is
	/// done.
	/// </summary>
	private IEnumerator OnPlayerConnected_Inner(NetworkPlayer player,PlayerNetworkState[] states,ManagedObject[] objs)
	{
		Tank tank = null;
		PlayerInfo2 playerInfo = null;
		foreach (PlayerNetworkState state in states)
		{
			if (state.ViewID == NetworkViewID.unassigned)
			{
				continue;
			}
			NetworkView view = NetworkView.Find(state.ViewID);

			// The view can be gone already, for example when its player left while this coroutine
			// was waiting.
			tank = view == null ? null : view.GetComponent<Tank>();

			if (null != tank && tank.IsPlayer)
			{
				if (Judge.Instance.GetPlayerInfo(tank.Owner, out playerInfo))
				{
					// The arguments are full = false, which sends only the shown tank fields, and
					// the tank's current HP as the armor value, so the joiner sees damage already
					// taken.
					byte[] raw = CreatePlayerRawData2(
						                tank.Trans.position,
						                tank.Trans.rotation,
						                tank.TurretTrans.rotation,
						                tank.guid,
						                tank.SpFireBehaviour.SubWeaponId,
						                playerInfo,
						                tank.HP,
						                false,
						                true
					                );
					mNetworkView.RPC("RefreshPlayer2_V3", player, state.ViewID, raw);
					tank.networkView.RPC("S2C_AddBuff", player, tank.BuffSystem.ToJson());
				}
			}
			yield return new WaitForSeconds(NETWORK_DELAY);
		}

		// Sends the time remaining rather than an absolute time, because the clocks differ. For
		// example, FinishTime 500 at judge time 380 sends 120, and the client sets its FinishTime
		// to its own time plus 120.
		mNetworkView.RPC("S2C_GameState", player, MainGame.GameStarted, MainGame.FinishTime - Time.realtimeSinceStartup);

		JsonWriterSettings settings = new JsonWriterSettings();
		settings.PrettyPrint = false;

		settings.AddTypeConverter(new Float3Converter());
		settings.AddTypeConverter(new Float4Converter());

		foreach (ManagedObject obj in objs)
		{
			// Tanks were sent through RefreshPlayer2_V3 above, and CompareManagedObject sorted
			// them to the front.
			if (obj.ObjectType == ManagedObject.ManagedType.Tank) continue;
			string json = obj.Serialize(settings);
			byte[] raw = EzBzip2.CompressToBytes(json);
			mNetworkView.RPC("S2C_RefreshManagedObject_V3", player,
				obj.guid, (int) obj.ObjectType, raw
			);
			yield return new WaitForSeconds(NETWORK_SENDDURATION);
		}
		
		// Reopens group 1 for this player. OnPlayerConnected closed it on connect; it reopens only
		// once all stage data has been queued.
		Network.SetSendingEnabled(player, 1, true);
		Network.SetReceivingEnabled(player, 1, true);

		mNetworkView.RPC("S2C_OnStageDataSynchronized", player);
	}
	
	/// <summary>
	/// Client: once the stage has arrived, the client asks for its own player data under its
	/// allocated view id and then reports ready, in that order.
	/// </summary>
	[RPC]
	private void S2C_OnStageDataSynchronized(NetworkMessageInfo info)
	{
		Funnel.Log(Funnel.Node.game_player_ready);
		mNetworkView.RPC("RequestCreatePlayerData_V3", RPCMode.Server, MainGame.NetworkID,
			Client.Instance.SessionInfo.Account, GameFlowMgr.Instance.PlayerName
		);
		mNetworkView.RPC("C2S_ClientReady", RPCMode.Server, Client.Instance.SessionInfo.Account);
	}

	/// <summary>
	/// Judge: closes group 1 in both directions for a new connection, until OnPlayerConnected_Inner
	/// has sent the stage.
	/// </summary>
	private void OnPlayerConnected(NetworkPlayer player)
	{
		// 網路傳輸設置
		Network.SetSendingEnabled(player, 1, false);
		Network.SetReceivingEnabled(player, 1, false);
	}

	/// <summary>
	/// Judge: tells every peer to remove the leaver's tank while its view id is still known, and
	/// only then forgets the player.
	/// </summary>
	private void OnPlayerDisconnected(NetworkPlayer player)
	{
		PlayerNetworkState state = Judge.Instance.GetPlayerNetworkState(player);
		if (null != state)
		{
			NetworkViewID networkViewId = state.ViewID;
			if (networkViewId != NetworkViewID.unassigned)
			{
				mNetworkView.RPC("PlayerDisconnected", RPCMode.All, networkViewId);
			}
		}
		Judge.Instance.PlayerDisconnected(player);
		
		// Drops the buffered RPCs that this player sent, so later joiners do not receive them.
		Network.RemoveRPCs(player);
	}

	/// <summary>
	/// Judge side of spawning. It builds one full and one shown-only data packet with a fresh guid
	/// and the tank's full armor.
	/// </summary>
	[RPC]
	private void C2S_RequestCreatePlayer(NetworkViewID id, string subId, int respawnIndex, string account)
	{
		PlayerInfo2 player_info;
		// An account whose state RequestCreatePlayerData_V3 tied to a connection gets its tank only under that view id.
		PlayerNetworkState state = Judge.Instance.GetPlayerNetworkState(account);
		if (Judge.Instance.GetPlayerInfo(account, out player_info) && (null == state || state.ViewID == id))
		{
			string nickname = player_info.Nickname;
			TankInfo3 tankinfo = player_info.TankInfo;
			if (null != tankinfo)
			{
				Quaternion rotation;

				Quaternion r = Quaternion.identity;
				Vector3 p;
				// Before a Melee game starts, the team value is passed in both argument slots in
				// place of the account and the respawn index.
				if (MainGame.GameStarted == false && MainGame.InGameMode == GameMode.Melee)
				{
					p = RespawnPoint.GetSpawnPoint(player_info.Team, player_info.Team, out rotation);
				}
				else
				{
					p = RespawnPoint.GetSpawnPoint(account, respawnIndex, player_info.Team, out rotation);
				}
				// A new guid is made on every request. CreatePlayerTank uses it only when no tank
				// exists yet for this view id; an existing tank is just moved.
				string g = ManagedObject.NewGuid();
				byte[] raw = CreatePlayerRawData2(
					             p,
					             rotation,
					             Quaternion.identity,
					             g,
					             subId,
					             player_info,
					             player_info.TankInfo.Armor,
					             true,
					             true
				             );
				byte[] raw2 = CreatePlayerRawData2(
					              p,
					              rotation,
					              Quaternion.identity,
					              g,
					              subId,
					              player_info,
					              player_info.TankInfo.Armor,
					              false,
					              true
				              );

				// The tank is made here first, with its full data, as RefreshPlayer2_V3 makes it on
				// every peer. Its owner, whose view id it carries, gets the full data too; every other
				// player gets the shown part. This host's own states (the AIs) are skipped.
				RefreshPlayer2_V3(id, raw);
				PlayerNetworkState[] states = Judge.Instance.GetAllPlayerNetworkState();
				for (int i = 0; i < states.Length; ++i)
				{
					NetworkPlayer player = states[i].ViewID.owner;
					if (!object.Equals(player, Network.player))
					{
						mNetworkView.RPC("RefreshPlayer2_V3", player, id, object.Equals(player, id.owner) ? raw : raw2);
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates the tank the first time a view id is seen, and afterwards only repositions it. A new
	/// tank is bound to the view id, announced to the server through C2S_PlayerEntersGame, and
	/// registered under its guid and view id.
	/// </summary>
	private void CreatePlayerTank(ref Vector3 p, ref Quaternion q, ref Quaternion r, ref NetworkViewID viewId, string guid, string sub, int armor, PlayerInfo2 player_info)
	{
		Tank tank = null;
		// 更新玩家名字
		MainGame.PlayersNames [player_info.Account] = player_info.Account;
		// 是否新生成的坦克
		if (!mAllTanks.TryGetValue(viewId, out tank))
		{
			GameObject tank_go = new GameObject(string.Format("Tank({0}_{1})", player_info.Account, player_info.Nickname));
			tank = tank_go.AddComponent<Tank>();

			TankInfo3 tankInfo = player_info.TankInfo;
			tank.Initialize(player_info, tankInfo, sub, armor);

			tank.NetworkBehaviour.InitializeWithNetworkViewID(viewId, false);
			tank.MoveNetworkView.RPC("C2S_PlayerEntersGame", RPCMode.Server, new byte[1]);

			ManagedObject.Add(guid, tank);
			// Cannot throw on a duplicate key, because the TryGetValue miss above rules one out.
			mAllTanks.Add(viewId, tank);
			
			// Update Player List immediately for added new player.
			if (PlayerListUI.Instance != null)
			{
				PlayerListUI.Instance.UpdateNow();
			}
		}
		// The pose applies to both new and existing tanks. ResetTrans is called after it, and the
		// camera is reset when this is the local player's tank.
		tank.Trans.position = p;
		tank.Trans.rotation = q;
		tank.TurretTrans.localRotation = r;
		tank.NetworkBehaviour.ResetTrans();
		
		if (tank == MainGame.RefTank)
		{
			TankCamera.Instance.ResetRotation();
		}
	}

	/// <summary>
	/// Compressed form of RefreshPlayer2; C2S_RequestCreatePlayer and OnPlayerConnected_Inner send
	/// data with need_compression set to true.
	/// </summary>
	[RPC]
	private void RefreshPlayer2_V3(NetworkViewID viewId, byte[] raw)
	{
		RefreshPlayer2(viewId, EzBzip2.DecompressToBytes(raw)); // unzip the json binary
	}

	/// <summary>
	/// Reads the JSON that CreatePlayerRawData2 builds. If the bytes cannot be decoded or do not
	/// parse as an object, it returns silently. A missing p, q or r passes null to the converters,
	/// a missing guid or sub becomes an empty string, and a missing player_info becomes an empty
	/// dictionary.
	/// </summary>
	[RPC]
	private void RefreshPlayer2(NetworkViewID viewId, byte[] raw)
	{
		string json = null;
		try
		{
			json = Encoding.UTF8.GetString(raw);
		}
		catch (Exception)
		{
		}

		if (string.IsNullOrEmpty(json)) return;

		JsonReader reader = new JsonReader(json);
		Dictionary<string, object> map = reader.Deserialize(typeof(Dictionary<string, object>)) as Dictionary<string, object>;
		if (null == map)
		{
			return;
		}

		// data contents
		object t = null;
		Vector3 p = Float3Converter.CastVector3FromDictionary(map.TryGetValue("p", out t) ? t as Dictionary<string, object> : null);
		Quaternion q = Float4Converter.CastQuaternionFromDictionary(map.TryGetValue("q", out t) ? t as Dictionary<string, object> : null);
		Quaternion r = Float4Converter.CastQuaternionFromDictionary(map.TryGetValue("r", out t) ? t as Dictionary<string, object> : null);
		string guid = map.GetStringValue("guid", string.Empty);
		string sub = map.GetStringValue("sub", string.Empty);
		int armor = map.GetIntValue("armor");

		string judgeVersion = map.GetStringValue("judge_ver", string.Empty);
		// An empty judge_ver leaves the earlier MainGame.JudgeVersion in place.
		if (!string.IsNullOrEmpty(judgeVersion))
		{
			MainGame.JudgeVersion = judgeVersion;
		}

		PlayerInfo2 player_info = new PlayerInfo2(map.GetDictionaryValue("player_info", new Dictionary<string, object>()) as Dictionary<string, object>, false);
		CreatePlayerTank(ref p, ref q, ref r, ref viewId, guid, sub, armor, player_info);
	}

	/// <summary>
	/// Sends the compressed player data in BUFFER_SIZE chunks, spaced by NETWORK_DELAY, and sends
	/// the team message only after all chunks. The order matters because S2C_RefreshPlayerTeam
	/// decompresses whatever the stream holds at that moment. For example, with 600 bytes, readpos
	/// goes 0, 256, 512 and then 768, where the loop ends.
	/// </summary>
	private IEnumerator RequestCreatePlayerData_V3_Inner(NetworkPlayer player, NetworkViewID viewId, string nickname,
	                                                     string data, int teamId)
	{
		byte[] raw = EzBzip2.CompressToBytes(data, Encoding.UTF8);
		byte[] send = null;
		int readpos = 0;
		while (readpos < raw.Length)
		{
			int length = readpos + BUFFER_SIZE <= raw.Length ? BUFFER_SIZE : raw.Length - readpos;
			send = new byte[length];
			Array.Copy(raw, readpos, send, 0, length);
			mNetworkView.RPC("S2C_RefreshPlayerInfo_V3", player, send);
			yield return new WaitForSeconds(NETWORK_DELAY);
			readpos += BUFFER_SIZE;
		}
		mNetworkView.RPC("S2C_RefreshPlayerTeam", player, viewId, teamId, nickname);
		// Existing bullets go to the joiner last, after its player data.
		mNetworkView.RPC("S2C_Bullet_Create", player, BulletRecorder.Instance.GetAllJson()); // 創建子彈
	}
	
	/// <summary>
	/// Judge: when the checks pass, the account's network state is tied to the sender's view id.
	/// Its client-facing data is then serialized and streamed. Otherwise the sender is dropped.
	/// </summary>
	[RPC]
	private void RequestCreatePlayerData_V3(NetworkViewID viewId, string account, string nickname, NetworkMessageInfo info)
	{
		PlayerInfo2 player_info;
		// The account is the sender's when the view id is the sender's own and no other connection holds the account's state.
		PlayerNetworkState state = Judge.Instance.GetPlayerNetworkState(account);
		if (Judge.Instance.GetPlayerInfo(account, out player_info) && viewId.owner == info.sender && (null == state || state.ViewID.owner == info.sender))
		{
			if (null != state)
			{
				// An existing state owned by this same connection takes the newly sent view id.
				state.ViewID = viewId;
			}
			else
			{
				Judge.Instance.AddPlayerNetworkState(account, viewId, "2.0.1");
			}

			StringBuilder sb = new StringBuilder();
			JsonWriter writer = new JsonWriter(sb);
			writer.Write(player_info.SerializeToClient());
			
			StartCoroutine(RequestCreatePlayerData_V3_Inner(info.sender, viewId, nickname, sb.ToString(), player_info.Team));
		}
		else
		{
			CloseConnection(info.sender, "房間裡面沒有這個使用者的資料");
		}
	}

	/// <summary>
	/// Client側的玩家資料用bytes處理
	/// </summary>
	[RPC]
	private void S2C_RefreshPlayerInfo_V3(byte[] raw)
	{
		// Chunks are appended in arrival order, so the decompressed result depends on them
		// arriving in the order they were sent.
		mPlayerInfoStream.Write(raw, 0, raw.Length);
	}

	[RPC]
	private void S2C_CloseConnection(string reason)
	{
	}

	/// <summary>
	/// Decompresses the whole stream of chunks; of the arguments, only teamID is used. The stream
	/// is not cleared here but at the next OnNetworkInstantiate.
	/// </summary>
	[RPC]
	private void S2C_RefreshPlayerTeam(NetworkViewID id, int teamID, string playerName)
	{
		byte[] raw = EzBzip2.DecompressToBytes(mPlayerInfoStream.ToArray());

		S2C_RefreshPlayerInfo(raw, teamID);
	}

	/// <summary>
	/// Runs on every peer. The guid is read before the object is destroyed, because bullet
	/// retrieval needs it afterwards. The mAllTanks entry is removed even when the view is already
	/// gone.
	/// </summary>
	[RPC]
	private void PlayerDisconnected(NetworkViewID id)
	{
		NetworkView view = NetworkView.Find(id);

		Tank tank = view == null ? null : view.GetComponent<Tank>();
		string guid = string.Empty;

		if (null != tank)
		{
			guid = tank.guid;

			// Remove all bullet decals belong to the leaving player.
			MonoSingleton<GameEffectMgr>.Instance
				.ForceRecycleBulletHoles(tank.DamageBehaviour.Trans);

			tank.BuffSystem.RemoveAllBuff();
		}

		if (null != view)
		{
			Destroy(view.gameObject);
		}

		mAllTanks.Remove(id);

		if (!string.IsNullOrEmpty(guid))
		{
			BulletRecorder.Instance.DisconnectRetrieveBullet(guid);
		}

		if (PlayerListUI.Instance != null)
		{
			PlayerListUI.Instance.UpdateNow();
		}
	}

	/// <summary>
	/// Only whitelisted method names on a known guid are run. Any other name or guid is ignored
	/// without an error.
	/// </summary>
	[RPC]
	private void DoNetworkMessage(string guid, string method, string param)
	{
		ManagedObject obj = null;
		if (Array.IndexOf(NETWORK_MESSAGES, method) >= 0 && null != (obj = ManagedObject.Get(guid)))
		{
			obj.SendMessage(method, param);
		}
	}

	[RPC]
	private void S2C_RefreshManagedObject_V3(string guid, int type, byte[] raw)
	{
		S2C_RefreshManagedObject(guid, type, EzBzip2.DecompressToString(raw, Encoding.UTF8));
	}

	[RPC]
	private void S2C_RefreshManagedObject(string guid, int type, string data)
	{
		ManagedObject obj = null;

		JsonReaderSettings settings = new JsonReaderSettings();
		settings.AddTypeConverter(new Float3Converter());
		settings.AddTypeConverter(new Float4Converter());

		if (null == (obj = ManagedObject.Get(guid)))
		{
			switch ((ManagedObject.ManagedType)type)
			{
			case ManagedObject.ManagedType.Landmine:
				break;
			case ManagedObject.ManagedType.SmokeBomb:
				break;
                        case ManagedObject.ManagedType.Camp:
                        case ManagedObject.ManagedType.Base:
                        case ManagedObject.ManagedType.BaseTurret:
				IDictionary campObj = JsonReader.Deserialize(data) as IDictionary;
				if (null == campObj || campObj.Count == 0) return;
				string campName = campObj["name"] as string;
				obj = ManagedObject.GetWithName(campName);
				data = campObj["data"] as string;

				break;
			case ManagedObject.ManagedType.Tank:
				break;
			default:
				return;
			}
			ManagedObject.Add(guid, obj, false);
		}

		// is not null
		if (null != obj)
		{
			obj.Deserialize(data, settings);
		}
	}

	#region PlayerPlayStatus

	/// <summary>
	/// Client: last step of the join. It reports success to the socket, removes the GotoLobby
	/// fallback, and sets mGetInfo so a pending WaitGetJudgeInfo skips its fallback. It then loads
	/// the tank info and team, and either opens the respawn UI or requests a tank at once.
	/// </summary>
	[RPC]
	private void S2C_RefreshPlayerInfo(byte[] raw, int teamID)
	{

		Funnel.Log(Funnel.Node.refresh_player_info);

		NetworkManager.Instance.WriteSocket("client2judge_res [3]");

		Client.Instance.OnSessionStatus -= GotoLobby;
		
		mGetInfo = true;

		Client.Instance.RefreshTankInfo(Encoding.UTF8.GetString(raw));

		MainGame.TeamID = teamID;
		if (DfRespawnUI.Instance != null)
		{
			DfRespawnUI.Instance.InitRespawnItems();

			SubWeaponInfo2[] subws = Client.Instance.PlayerInfo.SubWeapons;
			for (int i = 0; i < subws.Length; i++)
			{
				DfRespawnUI.Instance.SetCurrentAmount(subws[i].Id, subws[i].RestAmount);
			}

			//新手直接跳過
			if (Client.Instance.SessionStatusCode == SessionStatusCode.Noob)
			{
				SubWeaponInfo2 subw = Client.Instance.PlayerInfo.SubWeapons [0];
				string subId = string.Empty;

				// A null first entry sends an empty sub weapon id. CreatePlayerRawData2 then
				// resolves it through GetSubWeapon with its second argument set to true.
				if (subw != null)
				{
					subId = subw.Id;
				}

				SendRequestCreatePlayer(subId, -1);
			}
			else
			{
				DfRespawnUI.Instance.OpenRespawnUI();
			}
		}
		else
		{
			// Without a respawn UI, the tank is always requested at once, in the same way as for a
			// noob player.
			SubWeaponInfo2 subw = Client.Instance.PlayerInfo.SubWeapons [0];
			string subId = string.Empty;

			if (subw != null)
			{
				subId = subw.Id;
			}
			
			SendRequestCreatePlayer(subId, -1);
		}
	}

	/// <summary>
	/// RPCMode.All includes the judge, so its own S2C_GameState recomputes FinishTime from the
	/// remaining time.
	/// </summary>
	public void SyncGameState()
	{
		mNetworkView.RPC("S2C_GameState", RPCMode.All, MainGame.GameStarted, MainGame.FinishTime - Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Judge: ends the game, sends the team reports to the players and closes the room with the
	/// server a moment later (close_judge), once the reports are out.
	/// </summary>
	public void GameFinished()
	{
		// Setting GameEnded before the next frame makes Update return early, so GameFinished runs
		// once.
		MainGame.GameStarted = false;
		MainGame.GameEnded = true;

		StringBuilder sb = new StringBuilder();
		JsonWriterSettings settings = new JsonWriterSettings();
		settings.AddTypeConverter(new TeamReportConverter());
		settings.PrettyPrint = false;
		new JsonWriter(sb, settings).Write(Judge.Instance.GetAllTeamReports());
		// The judge does not receive its own reports, because RPCMode.Others excludes it.
		mNetworkView.RPC("S2C_GameFinished", RPCMode.Others, sb.ToString());
		// Stops the repeating scoreboard sync that StartGame scheduled.
		CancelInvoke("SyncInGameState");
		// the server's game_stat carries the same team scores and each player's figures
		NetworkManager.Instance.WriteSocket("game_report [" + sb.ToString() + "," + Utility.ToJsonString(GetPlayerStates()) + "]");

		// With a send rate of 15, the judge closes about 0.367 s after queuing S2C_GameFinished.
		StartCoroutine(DelayCloseJudge(NETWORK_DELAY));
	}

	/// <summary>
	/// Judge: starts the game when the countdown ends; it runs Judge.GameMinutes.
	/// </summary>
	private void StartGame()
	{
		// For example, GameMinutes 5 at time 100 sets FinishTime to 100 + 300 = 400. Update ends
		// the game once the clock reaches that value.
		MainGame.GameStarted = true;
		MainGame.GameEnded = false;
		MainGame.FinishTime = Time.realtimeSinceStartup + Judge.Instance.GameMinutes * 60f;
		PlayerReport report;
		foreach (string account in Judge.Instance.GetGamePlayers())
		{
			if (Judge.Instance.GetPlayerReport(account, out report))
			{
				report.GameStart();
			}
		}
		SyncGameState();
		if (Judge.Instance.InGameMode == GameMode.BloodyBattle)
		{
			SyncTeamEnergy();
		}
		// The first sync runs at once, then one runs every 3 seconds until GameFinished cancels
		// it.
		InvokeRepeating("SyncInGameState", 0f, 3f);
	}

	/// <summary>
	/// Judge: every few seconds of the game, each player's figures and the team scores for the
	/// players' in-game scoreboard (S2C_UpdateInGameState).
	/// </summary>
	private void SyncInGameState()
	{
		List<object> players = new List<object>();
		foreach (KeyValuePair<string, object> player in GetPlayerStates())
		{
			players.Add(new Dictionary<string, object> { { player.Key, player.Value } });
		}
		Dictionary<string, object> teams = new Dictionary<string, object>();
		foreach (TeamReport report in Judge.Instance.GetAllTeamReports())
		{
			teams[report.Team.ToString()] = report.Serialize();
		}
		Dictionary<string, object> state = new Dictionary<string, object> { { "battle_info", players }, { "team_state", teams } };
		mNetworkView.RPC("S2C_UpdateInGameState", RPCMode.Others, EzBzip2.Compress(Utility.ToJsonString(state)));
	}

	/// <summary>
	/// Judge: account -> the player's figures: the report's experience as the score, the tank's
	/// kills and deaths and the ping.
	/// </summary>
	private Dictionary<string, object> GetPlayerStates()
	{
		// Only tanks whose account has a player report appear. The ping is -1 when the account has
		// no network state. No r_target is written, so receivers fall back to an empty string.
		Dictionary<string, object> players = new Dictionary<string, object>();
		PlayerReport report;
		foreach (Tank tank in AI.TankList)
		{
			if (Judge.Instance.GetPlayerReport(tank.Account, out report))
			{
				PlayerNetworkState state = Judge.Instance.GetPlayerNetworkState(tank.Account);
				players[tank.Account] = new Dictionary<string, object>
				{
					{ "score", report.Exp }, { "kill", tank.DestroyNum }, { "dead", tank.DieNum },
					{ "ping", state == null ? -1 : Network.GetLastPing(state.ViewID.owner) },
				};
			}
		}
		return players;
	}

	/// <summary>
	/// Judge: the game ends when its time is up, a team reaches the room's close_point or, in the bloody battle, a team's
	/// reserve is empty.
	/// </summary>
	private void Update()
	{
		if (!NetworkManager.BuildAsJudge || !MainGame.GameStarted || MainGame.GameEnded)
		{
			return;
		}
		// Any one team meeting a condition ends the game. For example, with FinishScore 100, a
		// team with score 100 ends it even with time left.
		bool end = Time.realtimeSinceStartup >= MainGame.FinishTime;
		foreach (TeamReport report in Judge.Instance.GetAllTeamReports())
		{
			end |= report.Score >= MainGame.FinishScore || (Judge.Instance.InGameMode == GameMode.BloodyBattle && report.BloodlyLife <= 0);
		}
		if (end)
		{
			GameFinished();
		}
	}

	private IEnumerator DelayCloseJudge(float delay)
	{
		yield return new WaitForSeconds(delay);
		Judge.Instance.FinishJudge();
	}

	/// <summary>
	/// Judge only: rebroadcasts the started state and the remaining time for a player who is ready
	/// after the start.
	/// </summary>
	private void ReadyStartGame()
	{
		if (Network.isServer)
		{
			mNetworkView.RPC("S2C_GameState", RPCMode.All, true,
				MainGame.FinishTime - Time.realtimeSinceStartup
			);
		}
	}

	/// <summary>
	/// Shows mCount every second and decrements it, then makes a final call with -1. A later
	/// S2C_PrepareGameStart can change mCount while this runs. Only a judge build starts the game,
	/// and only if it has not started yet.
	/// </summary>
	private IEnumerator CountDown()
	{
		mCounting = true;
		while (mCount > 0)
		{
			U_BattleAlertManager.Instance.GameStartingMessage(mCount);

			yield return new WaitForSeconds(1.0f);
			--mCount;
		}

		U_BattleAlertManager.Instance.GameStartingMessage(-1);
		mCounting = false;

		if (NetworkManager.BuildAsJudge && !MainGame.GameStarted)
		{
			StartGame();
		}
	}

	[RPC]
	private void S2C_PrepareGameStart(int countdown, NetworkMessageInfo info)
	{
		Funnel.Log(Funnel.Node.prepare_game_Start);
		// Whole seconds of transit are taken off. For example, countdown 10 received 1.4 s after
		// it was sent gives (int)1.4 = 1, so 9. A result of zero or less makes CountDown start the
		// game at once.
		int timeDelay = (int) (Network.time - info.timestamp);
		countdown -= timeDelay;
		mCount = countdown;
		StartCoroutine(CountDown());
	}

	/// <summary>
	/// On the first started state, a per-account battle counter in PlayerPrefs logs a distinct node
	/// for counts 0, 1 and 2 and is then incremented. FinishTime is always rebuilt from the local
	/// clock plus the remaining time.
	/// </summary>
	[RPC]
	private void S2C_GameState(bool started, float remainTime)
	{
		if (!mLogged && started)
		{
			if (Client.Instance.SessionStatusCode == SessionStatusCode.Noob)
			{
				Funnel.Log(Funnel.Node.new_player_first_battle_start);
				
				Platform.logEvent(Platform.AnalyticTag.AIgamestart.ToString());
			}
			else
			{
				int gameCount = PlayerPrefs.GetInt(string.Format("player_battle_count_{0}", Client.Instance.SessionInfo.Account), 0);
				switch (gameCount)
				{
					case 0:
						Funnel.Log(Funnel.Node.player_battle_start);
						break;
					case 1:
						Funnel.Log(Funnel.Node.player_battle_start_2);
						break;
					case 2:
						Funnel.Log(Funnel.Node.player_battle_start_3);
						break;
				}
				
				++gameCount;
				PlayerPrefs.SetInt(string.Format("player_battle_count_{0}", Client.Instance.SessionInfo.Account), gameCount);
                            PlayerPrefs.Save();
				
				Platform.logEvent(Platform.AnalyticTag.gamestart.ToString());
			}
			mLogged = true;

			// Started by name so that S2C_GameFinished can stop it with StopCoroutine(string),
			// which only stops coroutines started by name.
			StartCoroutine("ScheduleSendingJudgePing");
		}
		
		MainGame.GameStarted = started;
		MainGame.GameEnded = !started;
		MainGame.FinishTime = Time.realtimeSinceStartup + remainTime;
	}

	[RPC]
	private void S2C_GameFinished(string reports)
	{
		StopCoroutine("ScheduleSendingJudgePing");

		// the Judge's final team scores
		JsonReaderSettings settings = new JsonReaderSettings();
		settings.AddTypeConverter(new TeamReportConverter());
		// If the reports do not parse, the local scores are left as they were.
		TeamReport[] teamReports = new JsonReader(reports, settings).Deserialize(typeof(TeamReport[])) as TeamReport[];
		if (teamReports != null)
		{
			for (int i = 0; i < teamReports.Length; i++)
			{
				MonoSingleton<ScoreMgr>.Instance.SetScore(teamReports[i].Team, teamReports[i].Score);
			}
		}

		// close the connection with server
		DisconnectNetworkByClient();
		MainGame.GameStarted = false;
		MainGame.GameEnded = true;
		// event 
		if (null != OnGameEnd)
		{
			OnGameEnd();
		}
	}

	public static void DisconnectNetworkByClient()
	{
		// Does nothing on the server or when offline.
		if (Network.isClient)
		{
			Network.Disconnect();
		}
	}

	[RPC]
	private void S2C_UpdateInGameState(byte[] raw)
	{
		// Expects the bzip2 payload built by SyncInGameState.
		Dictionary<string, object> dicbattleinfo = Utility.ToDictionary(new MemoryStream(CompressUtility.EzBzip2.Decompress(raw)));

		if (dicbattleinfo == null)
			return;

		int teamid;
		int teamscore;
		List<object> playerlist = dicbattleinfo.GetListValue("battle_info", new List<object>());
		Dictionary<string, object> teamstate = dicbattleinfo.GetDictionaryValue("team_state", new Dictionary<string, object>());
		List<U_BattleInfoInGame.PlayerData> plist = new List<U_BattleInfoInGame.PlayerData>();

		foreach (object pl in playerlist)
		{
			Dictionary<string, object> dicpl = pl as Dictionary<string, object>;

			foreach (KeyValuePair<string, object> itere in dicpl)
			{
				string account = itere.Key;
				Dictionary<string, object> singlep = itere.Value as Dictionary<string, object>;

				U_BattleInfoInGame.PlayerData pdata = new U_BattleInfoInGame.PlayerData
				{
					Account = account, 
					Score = singlep.GetIntValue("score"), 
					Kills = singlep.GetIntValue("kill"), 
					Deaths = singlep.GetIntValue("dead"), 
					RevengeTarget = singlep.GetStringValue("r_target", string.Empty), 
					PingTime = singlep.GetIntValue("ping", -1)
				};
				plist.Add(pdata);
			}
		}

		foreach (KeyValuePair<string, object> iter in teamstate)
		{
			Dictionary<string, object> teamData = iter.Value as Dictionary<string, object>;
			if(teamData!=null)
			{
				// Team keys are the team numbers that SyncInGameState wrote with ToString.
				teamid = int.Parse(iter.Key);
				teamscore = teamData.GetIntValue("score");
				UGUISingleton<U_GameInfoUI>.Instance.SetTeamScore(teamid, teamscore);
			}
		}

		U_ScreenIconContainer.SetAccountPingTime(plist);
		U_BattleInfoInGame.ReceiveData(plist);

		// In Melee both panels show personal scores from the ranked scoreboard: the player's own in
		// place of its side's team score, and the rival: the leader, or the one right behind when
		// the player leads.
		List<BattleData> ranks = U_BattleInfoBase.TotalList;
		if (Client.Instance.InGameMode == GameMode.Melee && ranks.Count > 1)
		{
			// Worked case: with ranks [me, B, C] the rival is B (index 1); with ranks [B, me, C]
			// the rival is also B (index 0).
			BattleData rival = ranks[ranks[0].Account == Client.Instance.SessionInfo.Account ? 1 : 0];
			BattleData own = ranks.Find(r => r.Account == Client.Instance.SessionInfo.Account);
			if (own != null)
				UGUISingleton<U_GameInfoUI>.Instance.MyGameInfo.SetScore(own.Score);
			UGUISingleton<U_GameInfoUI>.Instance.SetBattleScoreUI(rival.Nickname, rival.Score, rival.Rank);
		}
	}

	#endregion

	#region HelperFunctions

	/// <summary>
	/// The reason RPC is queued before the connection closes with a disconnection notification.
	/// </summary>
	public void CloseConnection(NetworkPlayer player, string reason)
	{
		mNetworkView.RPC("S2C_CloseConnection", player, reason);

		Network.CloseConnection(player, true);
	}

	private IEnumerator ScheduleSendingJudgePing()
	{
		// On a client, the first connection is the server. The do-while sends at least one ping,
		// then one every 3 seconds while the game is started.
		NetworkPlayer server = Network.connections[0];

		do
		{
			NetworkManager.Instance.WriteSocket(string.Format("judge_ping [\"{0}\"]", (int) Network.GetLastPing(server)));
			yield return new WaitForSeconds(3);
		}
		while (MainGame.GameStarted);
	}

	/// <summary>
	/// Creates the player bin stream().
	/// </summary>
	/// <returns>The player bin stream.</returns>
	/// <param name="position">Position.</param>
	/// <param name="rotation">Rotation.</param>
	/// <param name="turretRotation">Turret rotation.</param>
	/// <param name="guid">Guid.</param>
	/// <param name="subId">Sub weapon id.</param>
	/// <param name="player_info">Player info.</param>
	/// <param name="armor">Armor.</param>
	/// <param name="full">Include full tank stats and sub weapons.</param>
	/// <param name="need_compression">Compress the result.</param>
	public static byte[] CreatePlayerRawData2(Vector3 position, Quaternion rotation,
	                                          Quaternion turretRotation, string guid, string subId,
	                                          PlayerInfo2 player_info, int armor, bool full, bool need_compression)
	{
		// 玩家
		Dictionary<string, object> data = new Dictionary<string, object>();
		// 玩家訊息
		Dictionary<string, object> info = new Dictionary<string, object>();
		// 坦克訊息
		Dictionary<string, object> tankInfo = new Dictionary<string, object>();
		// The tank map always carries the id, skin, decals, paint and maximum armor. The top-level
		// armor is the caller's value, for example current HP in OnPlayerConnected_Inner.
		TankInfo3 ti = player_info.TankInfo;
		// If no sub weapon is found, sub is written as an empty string.
		SubWeaponInfo2 subWeapon = player_info.GetSubWeapon(subId, true);

		tankInfo.Add("id", ti.Id);
		tankInfo.Add("set_skin", ti.SkinId);
		tankInfo.Add("set_decals", ti.DecalId);
		tankInfo.Add("set_paint", ti.PaintId);
		tankInfo.Add("armor", ti.Armor);

		if (full)
		{
			tankInfo.Add("speed", ti.Speed);
			tankInfo.Add("power", ti.Power);
			tankInfo.Add("reload", ti.Reload);
			tankInfo.Add("turret_turn", ti.TurretTurn);
			tankInfo.Add("aim_time", ti.AimTime);
			tankInfo.Add("hull_turn", ti.HullTurn);
			tankInfo.Add("stand_hit", ti.StandHit);
			tankInfo.Add("move_hit", ti.MoveHit);
		}

		info.Add("userid", player_info.Account); // 玩家UID
		info.Add("nick", player_info.Nickname); // 玩家名字
		info.Add("pic", player_info.Pic); // 玩家頭像
		info.Add("lv", player_info.Level); // 玩家Level
		info.Add("flag", player_info.Country); // 玩家Flag
		info.Add("team", player_info.Team); // 玩家隊伍
		info.Add("tank", tankInfo); // 玩家車體
		info.Add("legion_tag", player_info.LegionShortName); // 玩家部隊tag
		if (full)
		{
			List<object> subweapons = new List<object>();
			foreach (SubWeaponInfo2 sub in player_info.SubWeapons)
			{
				subweapons.Add(sub.SerializeToClient());
			}
			info.Add("gun2s", subweapons); // 副武器
		}

		// p, q, r, guid, armor, player_info, sub and judge_ver are the keys RefreshPlayer2 reads
		// back.
		data.Add("p", Float3Converter.CastVector3ToDictionary(position));
		data.Add("q", Float4Converter.CastFloat4ToDictionary(rotation));
		data.Add("r", Float4Converter.CastFloat4ToDictionary(turretRotation));
		data.Add("guid", guid);
		data.Add("armor", armor);

		data.Add("player_info", info);
		data.Add("sub", subWeapon == null ? string.Empty : subWeapon.Id);
		data.Add("judge_ver", Judge.Instance.Version);
		
		StringBuilder sb = new StringBuilder();
		JsonWriter writer = new JsonWriter(sb);
		writer.Write(data);
		// Compressed output suits RefreshPlayer2_V3, and plain UTF-8 suits RefreshPlayer2.
		if (need_compression)
		{
			return EzBzip2.CompressToBytes(sb.ToString(), Encoding.UTF8);
		}
		return Encoding.UTF8.GetBytes(sb.ToString());
	}

	#endregion

	/// <summary>
	/// Matches the OnSessionStatus handler signature; both arguments are ignored.
	/// </summary>
	void GotoLobby(int r, string[] msg)
	{
		SceneMgr.LoadLevel("NewLobby");
	}

	/// <summary>
	/// Orders nulls last and ranks Tank before AIObject before Camp before other types; objects of
	/// equal type compare as 0. For example, x Camp and y Tank gives 1, and x Tank and y Camp gives
	/// -1.
	/// </summary>
	static int CompareManagedObject(ManagedObject x, ManagedObject y)
	{
		if (x == null)
		{
			if (y == null)
			{
				// If x is null and y is null, they're equal. 
				return 0;
			}
			else
			{
				// If x is null and y is not null, x sorts after y. 
				return 1;
			}
		}
		else
		{
			// If x is not null...
			//
			if (y == null)
			{
				// ...and y is null, x sorts before y.
				return -1;
			}
			else
			{
				// ...and y has the same type, they rank equally
				if (x.ObjectType == y.ObjectType)
					return 0;

				switch (x.ObjectType)
				{
                            case ManagedObject.ManagedType.Tank:
					return -1;
                            case ManagedObject.ManagedType.AIObject:
					return (y.ObjectType == ManagedObject.ManagedType.Tank) ? 1 : -1;
                            case ManagedObject.ManagedType.Camp:
					return (y.ObjectType == ManagedObject.ManagedType.Tank || y.ObjectType == ManagedObject.ManagedType.AIObject) ? 1 : -1;
				default:
					 
					return 1;
				  
				}
			}
		}
	}

	/// <summary>
	/// Judge: each team's reserve in the bloody battle (its report's life, of the room's blood_team_life) to the players.
	/// </summary>
	public void SyncTeamEnergy()
	{
		List<object> teams = new List<object>();
		foreach (TeamReport report in Judge.Instance.GetAllTeamReports())
		{
			teams.Add(new Dictionary<string, object> { { "team", report.Team }, { "energy", report.BloodlyLife }, { "max_energy", Judge.Instance.BloodyMaxLife } });
		}
		// Sent uncompressed, unlike the scoreboard sync. S2C_SyncTeamEnergy reads it straight from
		// a MemoryStream.
		mNetworkView.RPC("S2C_SyncTeamEnergy", RPCMode.Others, Utility.ToJson(teams));
	}

	[RPC]
	private void S2C_SyncTeamEnergy(byte[] raw, NetworkMessageInfo info)
	{
		List<object> dataList = Utility.ToList(new MemoryStream(raw));
		Dictionary<string, object> teamData;
		int teamId;
		int teamEnergy;
		int teamMaxEnergy;
		bool end = false;

		for (int i = 0; i < dataList.Count; ++i)
		{
			if ((teamData = dataList.GetDictionaryValue(i, null) as Dictionary<string, object>) == null)
				continue;

			// A missing team key gives int.MinValue, which the check below skips.
			teamId = teamData.GetIntValue("team", int.MinValue);
			teamEnergy = teamData.GetIntValue("energy");
			teamMaxEnergy = teamData.GetIntValue("max_energy");

			if (teamId < 0)
				continue;

			UGUISingleton<U_GameInfoUI>.Instance.TeamUnderAttackWarning(teamId, teamEnergy, teamMaxEnergy);

			if (teamEnergy <= 0)
			{
				end = true;
			}
		}
		// Overwritten on every message. For example, energies [0, 40] set GameEnded to true, and a
		// later [30, 40] sets it back to false.
		MainGame.GameEnded = end;
	}


	#region bullet transport

	public void CallBulletStartup(string guid)
	{
		// RPCMode.All means the sender records the startup as well.
		mNetworkView.RPC("S2C_BulletStartup", RPCMode.All, guid);
	}
    
	[RPC]
	public void S2C_BulletStartup(string guid)
	{
		BulletRecorder.Instance.ReceiveStartup(guid);
	}
    
	public void CallBulletExplode(string guid)
	{
		mNetworkView.RPC("S2C_BulletExplode", RPCMode.All, guid);
	}

	[RPC]
	public void S2C_BulletExplode(string guid)
	{
		BulletRecorder.Instance.ReceiveExplode(guid);
	}

	#endregion

	#region radar

	/// <summary>
	/// Sends the server's radar list (Beam.Serialize) to the clients, whose Radar refreshes the
	/// enemy tanks it tracks.
	/// </summary>
	public void SyncRadar(string json)
	{
		mNetworkView.RPC("S2C_SyncRadar", RPCMode.Others, json);
	}

	[RPC]
	private void S2C_SyncRadar(string json)
	{
		// No radar exists in scenes that have none, so the message is dropped there.
		if (Radar.Instance != null)
			Radar.Instance.UpdateTrackedBeams(json);
	}

	#endregion

	#region Airdop

	[RPC]
	private void S2C_SceneItem_Create(byte[] raw)
	{
		// An entry that is not a map is passed on as null.
		List<object> dataList = Utility.ToList(new MemoryStream(CompressUtility.EzBzip2.Decompress(raw)));

		if (dataList!=null)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				SceneItemManager.Instance.CreateItem(dataList[i] as Dictionary<string, object>);
			}
		}
	}

	[RPC]
	private void S2C_SceneItem_Show(byte[] raw)
	{
		List<object> dataList = Utility.ToList(new MemoryStream(CompressUtility.EzBzip2.Decompress(raw)));

		if (dataList!=null)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				SceneItemManager.Instance.AirdropShow(dataList[i] as Dictionary<string, object>);
			}
		}
	}

	[RPC]
	private void S2C_SceneItem_Got(byte[] raw)
	{
		// Unlike Create and Show, Got and Remove payloads are not compressed.
		SceneItemManager.Instance.GotItem(Utility.ToDictionary(new MemoryStream(raw)));
	}

	[RPC]
	private void S2C_SceneItem_Remove(byte[] raw)
	{
		SceneItemManager.Instance.DeleteItem(Utility.ToDictionary(new MemoryStream(raw)));
	}

	[RPC]
	private void S2C_Bullet_Create(byte[] raw)
	{
		// Sent at join by RequestCreatePlayerData_V3_Inner, with the judge's recorded bullets as a
		// compressed list.
		List<object> dataList = Utility.ToList(new MemoryStream(CompressUtility.EzBzip2.Decompress(raw)));

		if (dataList!=null)
		{
			for (int i = 0; i < dataList.Count; i++)
			{
				BulletRecorder.ReviewObjects(dataList[i] as Dictionary<string, object>);
			}
		}
	}

	#endregion

	#region 戰場訊息

	[RPC]
	private void S2C_ShowBattleMessage(byte[] raw)
	{
		Dictionary<string, object> messageDataDic = Utility.ToDictionary(new MemoryStream(raw));

		// The score and victim fields are used only by the message type that takes them; other
		// types ignore them, and unknown types do nothing.
		int messageType = messageDataDic.GetIntValue("t");//消息類型
		int messageScore = messageDataDic.GetIntValue("s");//消息分數
		int messageVictim = messageDataDic.GetIntValue("v");//受害者
		string messageString = messageDataDic.GetStringValue("m", string.Empty);//通用訊息

		switch (messageType)
		{
			case 1://第一滴血
				MonoSingleton<U_BattleMsgManager>.Instance.AddFirstBloodMsg();
				break;

			case 2://復仇
				MonoSingleton<U_BattleMsgManager>.Instance.AddRevengeMsg();

				break;

			case 3://虐爆
				MonoSingleton<U_BattleMsgManager>.Instance.AddKillUIMsg(messageVictim, messageScore);
				break;

			case 4://搶劫不夠

				MonoSingleton<U_BattleMsgManager>.Instance.ShowPlunderInadequate();
				break;
		}
	}

	[RPC]
	private void C2S_SnedPlayerInfo(byte[] raw, NetworkMessageInfo info)
	{

	}


	[RPC]
	private void S2C_BattleLoudspeaker(byte[] raw)
	{
		// The whole parsed list is handed to the message manager.
		MonoSingleton<U_BattleMsgManager>.Instance.AddBroadcastMsg(Utility.ToList(new MemoryStream(raw)));
	}

	#endregion

	#region 表情

	[RPC]
	private void C2S_UseEmotion(byte[] raw)
	{

	}

	[RPC]
	private void S2C_UseEmotion(byte[] raw)
	{
		// Skipped when no expression manager exists in the scene.
		if (U_BattleExpressionMgr.Instance!=null)
		{
			U_BattleExpressionMgr.Instance.S2C_UseExpression(raw);
		}
	}

	#endregion

	[RPC]
	private void S2C_ExpModeData(byte[] raw)
	{
		string json = null;
		try
		{
			// A failure to decompress or decode leaves json null, and the method then returns
			// silently.
			json = Encoding.UTF8.GetString(CompressUtility.EzBzip2.DecompressToBytes(raw));
		}
		catch (Exception)
		{
		}

		if (string.IsNullOrEmpty(json)) return;

		JsonReader reader = new JsonReader(json);
		Dictionary<string, object> map = reader.Deserialize(typeof(Dictionary<string, object>)) as Dictionary<string, object>;

		if (null == map)
		{
			return;
		}

		List<object> comboExpList = map.GetListValue("combo_exp", new List<object>());
		// A missing combo_exp list gives an empty array; each entry is read as an int in list
		// order.
		int[] comboExp = new int[comboExpList.Count];
		for (int i = 0; i < comboExpList.Count; ++i)
		{
			comboExp[i] = comboExpList.GetIntValue(i);
		}

		int killOnceExp = map.GetIntValue("kill_one_exp");
		int totalComboExp = map.GetIntValue("total_combo_exp");
		int comboCount = map.GetIntValue("combo_count");
		int totalKillCount = map.GetIntValue("kill_count");

		U_ExpModeUIMgr.InitValue(comboExp, killOnceExp, totalComboExp, comboCount, totalKillCount);
	}
}
