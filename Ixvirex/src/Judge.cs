/*
 * Holds one battle's state on the judging host as a single shared instance: room settings, a
 * roster of players by account, team rosters, per-player and per-team reports, and each
 * connection's network state. Server messages reach JudgeSocket, which looks up a handler by
 * command key; handlers parse a JSON array whose first item is a result code and whose second is
 * the payload. StartJudge greets the server and clears the scene-ready flag; SceneReady then
 * spawns AI tanks and announces each human with judge_ready, and later arrivals are announced or
 * spawned as they come. Humans leave through a room_info that omits them or through
 * prepare_settle, which tell every peer and raise OnPlayerLeft.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;
using JsonFx.Json;

public class Judge
{
    /// <summary>
    /// The result code from the server and, for result 0, its message.
    /// </summary>
    public delegate void EventNotify(int result, params string[] messages);

    private class Singleton
    {
        /// <summary>
        /// The private constructor makes this the only Judge; every caller goes through
        /// Judge.Instance.
        /// </summary>
        static internal readonly Judge Instance = new Judge();
    }

    #region Events

    public event EventNotify OnPlayerInfo;

    public event EventNotify OnRoomInfo;

    public event EventNotify OnPlayerJoined;

    /// <summary>
    /// Raised by RemovePlayer with the departing human's info, after the player is out of the
    /// roster.
    /// </summary>
    public event Action<PlayerInfo2> OnPlayerLeft;

    public event Action<int> OnHeloJudge;

    #endregion

    #region Fields

    private string mRoomId;
    /// <summary>
    /// Stays -1 until room_info supplies player_num.
    /// </summary>
    private int    mPlayerCount;
    private int    mGameType;
    private GameMode   mGameMode;
    private string mSceneName;
    private int    mGameMinutes;
    private int    mMinutesToCloseRoom;
    /// <summary>
    /// int.MaxValue until game_start_num sets it.
    /// </summary>
    private int    mGameStartPlayerCount;
    /// <summary>
    /// Cleared by StartJudge and set by SceneReady; while set, humans added are announced at once
    /// and AIs are spawned through CreatePendingAIs.
    /// </summary>
    private bool   mSceneIsReady;
    private int    mSubGameMode;
    private int    mBloodlyTeamMaxLife;
    private string mVersion;

    private int mAILevel = 3;
    private JudgeSettings mSettings;

    private delegate void SocketDeleagte(string value);

    /// <summary>
    /// One entry per connection with a network view, the AI tanks made here included; lookups
    /// return the first entry that matches.
    /// </summary>
    private List<PlayerNetworkState> mPlayerNetworkStates;
    // key : account -> value : player
    private Dictionary<string, PlayerInfo2> mPlayersInRoom;

    /// <summary>
    /// Team number to its accounts; AddTeamAIPlayer also puts host-made AI accounts here that are
    /// absent from mPlayersInRoom.
    /// </summary>
    private Dictionary<int, List<string>> mPlayerTeam;

    // key : account -> value : the player's record of this battle
    private Dictionary<string, PlayerReport> mPlayerReports;

    // key : team -> value : the team's record of this battle
    private Dictionary<int, TeamReport> mTeamReports;

    /// <summary>
    /// Command key to handler, filled once in the constructor; JudgeSocket ignores keys with no
    /// entry.
    /// </summary>
    private Dictionary<string, SocketDeleagte> mSocketDispatcher;

    /// <summary>The battle's announcements (first blood, kill streaks, a streak broken) made from the kills it records.</summary>
    public readonly BattleLoudspeaker Loudspeaker = new BattleLoudspeaker();

    #endregion

    #region Proporties

    public static Judge Instance {
        get {
            return Singleton.Instance;
        }
    }

    public string RoomId {
        get {
            return mRoomId;
        }
    }

    public int PlayerCount {
        get {
            return mPlayerCount;
        }
    }

    public int GameStartPlayerCount {
        get {
            return mGameStartPlayerCount;
        }
    }

    public int GameType {
        get {
            return mGameType;
        }
    }

    public GameMode InGameMode {
        get{
            return mGameMode;
        }
    }

    public int SubGameMode {
        get {
            return mSubGameMode;
        }
    }

    public int BloodyMaxLife {
        get {
            return mBloodlyTeamMaxLife;
        }
    }

    /// <summary>
    /// 遊戲時間（分鐘）
    /// </summary>
    public int GameMinutes {
        get {
            return mGameMinutes;
        }
    }

    public int TimeToCloseRoom {
        get {
            return mMinutesToCloseRoom;
        }
    }

    public string SceneName {
        get {
            return mSceneName;
        }
    }

    public string Version {
        get {
            return mVersion;
        }
    }

    public JudgeSettings Settings {
        get {
            return mSettings;
        }
    }

    public int AILevel
    {
        get { return mAILevel; }
    }

    #endregion

    private Judge() {

        mSceneIsReady = false;
        mRoomId = string.Empty;
        // Placeholders until the first room_info; the game length is 5 minutes here but falls back
        // to 1 when room_info omits game_minute.
        mPlayerCount = -1;
        mGameStartPlayerCount = int.MaxValue;
        mGameType = 0;
        mGameMode = GameMode.Destroy;
        mSubGameMode = 0;
        mBloodlyTeamMaxLife = 0;
        mSceneName = string.Empty;
        mGameMinutes = 5;
        mMinutesToCloseRoom = int.MaxValue;
        mPlayerNetworkStates = new List<PlayerNetworkState>();
        mPlayerTeam = new Dictionary<int, List<string>>();
        mPlayersInRoom = new Dictionary<string, PlayerInfo2>();
        mPlayerReports = new Dictionary<string, PlayerReport>();
        mTeamReports = new Dictionary<int, TeamReport>();
        mSocketDispatcher = new Dictionary<string, SocketDeleagte>();
        mSocketDispatcher.Add("room_info", Socket_RoomInfo);
        mSocketDispatcher.Add("player_info", Socket_PlayerInfo);
        mSocketDispatcher.Add("game_start_num", Socket_GameStartNum);
        mSocketDispatcher.Add("helo_judge", Socket_HeloJudge);
        mSocketDispatcher.Add("prepare_settle", Socket_PrepareSettle);
        mSocketDispatcher.Add("reconnect_user_game_stat", Socket_ReconnectUserGameStat);
        mSocketDispatcher.Add("AI_info", Socket_AIInfo);
        mSocketDispatcher.Add("get_jugde_ip", Socket_GetJudgeIp);

        // Supplies the listen port and location sent to the server.
        mSettings = new JudgeSettings("Setting.xml");

        mVersion = string.Empty;

        StreamReader reader = null;
        try
        {
            // The first line is matched against "VER = value", with an optional leading space and
            // a value of printable ASCII; "VER = abc" gives "abc". A missing file, or an empty one
            // whose null line Regex.Match rejects, leaves mVersion empty.
            reader = new StreamReader("tank_Data/version.txt", Encoding.UTF8);
            Match match = Regex.Match(reader.ReadLine(), @"\s?VER\s=\s(?<VER>[\x20-\x7e]+)");
            if(match.Success)
                mVersion = match.Groups["VER"].Value;
            
        }
        catch(System.Exception)
        {
        }
        finally
        {
            // Closes the reader on every path, including when reading or matching throws.
            if(reader != null)
                reader.Close();
        }
    }

    public bool GetPlayerInfo(string account, out PlayerInfo2 info)
    {
        return mPlayersInRoom.TryGetValue(account, out info);
    }

    public bool GetPlayerReport(string account, out PlayerReport report)
    {
        return mPlayerReports.TryGetValue(account, out report);
    }

    public TeamReport[] GetAllTeamReports()
    {
        // The array is new, so callers may change it without touching the dictionary.
        TeamReport[] reports = new TeamReport[mTeamReports.Count];
        mTeamReports.Values.CopyTo(reports, 0);
        return reports;
    }
    public string[] GetPlayersInTeam(int team)
    {
        List<string> players = null;
        // An unknown team returns null rather than an empty array; a known team returns a copy of
        // its list.
        if (mPlayerTeam.TryGetValue(team, out players))
        {
            return players.ToArray();
        }
        else
            return null;
    }

    public int GetReadyPlayersCount()
    {
        int ready = 0;

        // AI states are marked ready as they are made, so they count here alongside humans.
        for (int i = 0; i < mPlayerNetworkStates.Count; i++)
        {
            if (mPlayerNetworkStates[i].Ready)
                ready++;
        }

        return ready;
    }

    /// <summary>
    /// Rounds of AI the room still needs, one AI per team in each round: the seats (player_num)
    /// the players in the room leave empty, halved.
    /// </summary>
    public int TeamAICount
    {
        // Example: player_num 8 with 5 in the room gives (8 - 5) / 2 = 1, integer division
        // dropping the odd seat; before room_info mPlayerCount is -1 and the result is 0.
        get { return Math.Max(0, mPlayerCount - mPlayersInRoom.Count) / 2; }
    }

    /// <summary>
    /// Gives the team its roster and its report if it has none yet.
    /// </summary>
    public void AddTeam(int team)
    {
        if (!mPlayerTeam.ContainsKey(team))
            mPlayerTeam.Add(team, new List<string>());
        if (!mTeamReports.ContainsKey(team))
            mTeamReports.Add(team, new TeamReport(team));
    }

    /// <summary>
    /// Puts an AI account made on this host (it has no PlayerInfo2 from the server) on the team and
    /// gives it a report, so its score counts like a player's.
    /// </summary>
    public void AddTeamAIPlayer(string account, int team)
    {
        // Calling twice with the same account and team adds nothing the second time; the account
        // never enters mPlayersInRoom, so GetGamePlayers and TeamAICount leave it out.
        AddTeam(team);
        if (!mPlayerTeam[team].Contains(account))
            mPlayerTeam[team].Add(account);
        if (!mPlayerReports.ContainsKey(account))
            mPlayerReports.Add(account, new PlayerReport(account));
    }

    public string[] GetGamePlayers()
    {
        string[] list = new string[mPlayersInRoom.Keys.Count];
        mPlayersInRoom.Keys.CopyTo(list, 0);
        return list;
    }

    public bool MarkPlayerReady(string account)
    {
        // False when the account has no network state yet.
        PlayerNetworkState state = GetPlayerNetworkState(account);

        if (state != null)
        {
            state.MarkReady();
            return true;
        }

        return false;
    }

    public void AddPlayerNetworkState(string account, NetworkViewID id, string version = "2.0.1")
    {
        // Appends without checking for an earlier state of the same account.
        mPlayerNetworkStates.Add(new PlayerNetworkState(account, id, version));
    }

    public void SceneReady()
    {
        // Runs once per StartJudge; later calls return until StartJudge clears the flag.
        if (mSceneIsReady)
            return;
        
        foreach (var kvp in mPlayersInRoom)
        {
            // An AI gets a newly allocated view ID, a state tagged "9999" that is marked ready at
            // once, and a tank made on this host; a human gets only judge_ready with this host's
            // IP and listen port.
            if (kvp.Value.IsAI)
            {
                NetworkViewID viewId = Network.AllocateViewID();
                AddPlayerNetworkState(kvp.Value.Account, viewId, "9999");
                MarkPlayerReady(kvp.Value.Account);
                CreateAITank(kvp.Value, viewId);
            }
            else
            {
                NetworkManager.Instance.WriteSocket(string.Format("judge_ready [\"{0}\",\"{1}\",\"{2}\"]", kvp.Value.Account, Network.player.ipAddress, Settings.ListenPort));
            }
        }

        // Set after the loop, so AIs arriving from now on are spawned by CreatePendingAIs rather
        // than here.
        mSceneIsReady = true;
    }

    public void StartJudge()
    {
        // Clearing the flag lets the next SceneReady spawn and announce again.
        mSceneIsReady = false;
        // Sends the settings' location and the version read in the constructor, empty when none
        // was found.
        NetworkManager.Instance.WriteSocket(string.Format("helo_judge [\"{0}\",\"{1}\"]", Settings.Location, mVersion));
        NetworkManager.Instance.StartPingPong();
    }

    public void FinishJudge()
    {
        NetworkManager.Instance.WriteSocket("close_judge");
    }

    public int PlayerConnected(object player, string account)
    {
        // 1 when the account is in the roster, else 0.
        if (mPlayersInRoom.ContainsKey(account))
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    public void PlayerDisconnected(NetworkPlayer player)
    {
        // Connections with no network state are ignored. The account stays in the roster and keeps
        // its reports, and judge_ready is sent again for it.
        PlayerNetworkState state = GetPlayerNetworkState(player);

        if (state != null)
        {
            mPlayerNetworkStates.Remove(state);

            PlayerInfo2 info;
            // Logged as nickname(account), and only for accounts still in the roster.
            if (Judge.Instance.GetPlayerInfo(state.Account, out info))
                NetworkManager.Instance.WriteSocket(string.Format("log_player_disconnect [\"{0}({1})\"]", info.Nickname, info.Account));

            NetworkManager.Instance.WriteSocket("judge_ready [\"" + state.Account + "\",\"" + Network.player.ipAddress + "\"," + Judge.Instance.Settings.ListenPort + "]");
        }
    }

    public PlayerNetworkState GetPlayerNetworkState(NetworkPlayer player)
    {
        foreach (PlayerNetworkState state in mPlayerNetworkStates)
        {
            if (state.ViewID.owner == player)
                return state;
        }

        return null;
    }

    public PlayerNetworkState GetPlayerNetworkState(string account)
    {
        foreach (PlayerNetworkState state in mPlayerNetworkStates)
        {
            if (state.Account.Equals(account))
                return state;
        }
        return null;
    }

    public PlayerNetworkState[] GetAllPlayerNetworkState()
    {
        return mPlayerNetworkStates.ToArray();
    }

    /// <summary>
    /// 個人結算
    /// </summary>
    /// <param name="account"></param>
    public void GameEnd(string account)
    {
        // Builds the same [account, "0"] array the server sends with prepare_settle, so a local
        // end takes the same path.
        Socket_PrepareSettle(string.Format("[\"{0}\",\"0\"]", account));
    }
    
    #region Socket Handler

    public void JudgeSocket(SocketCommand command)
    {
        SocketDeleagte handler = null;

        // Unknown keys, and keys mapped to null, are dropped silently.
        if (mSocketDispatcher.TryGetValue(command.Key, out handler) && handler != null)
        {
            handler(command.Value);
        }
    }

    private void RefreshRoomInfo(object obj)
    {
        Dictionary<string, object> data = obj as Dictionary<string, object>;
        object[] ids = null;

        // Missing keys take the defaults shown: a room with no game_minute runs 1 minute, no
        // blood_team_life gives 15 and no ai_trait gives level 3.
        mRoomId = data.GetStringValue("gid", string.Empty);
        mGameType = data.GetIntValue("type", 0);
        mGameMode = (GameMode)data.GetIntValue("mode", 0);
        mSubGameMode = data.GetIntValue("submode", 0);
        mBloodlyTeamMaxLife = data.GetIntValue("blood_team_life", 15);
        mSceneName = data.GetStringValue("scene", string.Empty);
        mGameMinutes = data.GetIntValue("game_minute", 1);
        mMinutesToCloseRoom = data.GetIntValue("close_room_minute", 0);
        mPlayerCount = data.GetIntValue("player_num", 0);
        mAILevel = data.GetIntValue("ai_trait", 3);

        Dictionary<string, object> modeInfo = data.GetDictionaryValue("mode_type_info", new Dictionary<string, object>());
        // These values are static on PlayerReport, so they apply to every report; the streak table
        // gets one entry per continu_kill item and is empty when the list is missing.
        PlayerReport.KILL_ONE_EXP = modeInfo.GetIntValue("get_exp", 0);
        List<object> combo_exp = modeInfo.GetListValue("continu_kill", new List<object>());
        PlayerReport.COMBO_EXP = new int[combo_exp.Count];
        for (int i = 0; i < combo_exp.Count; i++)
        {
            PlayerReport.COMBO_EXP[i] = combo_exp.GetIntValue(i, 0);
        }

		MainGame.FinishScore = data.GetIntValue("close_point", int.MaxValue);

		// A missing close_point leaves int.MaxValue, while 0 or below becomes 300: close_point 0
		// gives a finish score of 300.
		if(MainGame.FinishScore <= 0)
		{
			MainGame.FinishScore = 300;
		}

        // The room's current members; anyone in the roster but not listed here is removed below.
        ids = data["room_userids"] as object[];

        if (ids == null)
            ids = new object[0];

        List<string> gamers = new List<string>(Array.ConvertAll(ids, System.Convert.ToString));

        List<string> wantRemove = new List<string>();

        // Removals are collected first because removing from mPlayersInRoom while enumerating its
        // Keys would throw.
        foreach (string account in mPlayersInRoom.Keys)
        {
            if (gamers.IndexOf(account) < 0)
            {
                wantRemove.Add(account);
            }
        }

        foreach (string account in wantRemove)
        {
            // RemovePlayer skips AI, so AI accounts stay in the roster even when the list omits
            // them.
            RemovePlayer(account);
        }
    }

    private void RefreshPlayerInfo(object obj)
    {
        PlayerInfo2 player = new PlayerInfo2(obj as Dictionary<string, object>, false);

        AddGamePlayer(player);
    }

    /// <summary>
    /// Puts the player in the roster and its team, replacing an earlier entry of the account, and
    /// gives the player and its team a report when they have none. A human added after SceneReady
    /// is announced to the server at once (judge_ready); earlier ones SceneReady announces.
    /// </summary>
    private void AddGamePlayer(PlayerInfo2 info)
    {
        PlayerInfo2 old = null;
        List<string> players = null;

        // A known account first leaves its old team list, so a player moving from team 1 to team 2
        // ends up only on team 2.
        if (mPlayersInRoom.TryGetValue(info.Account, out old) && mPlayerTeam.TryGetValue(old.Team, out players))
        {
            players.Remove(old.Account);
        }

        mPlayersInRoom[info.Account] = info;

        if (!mPlayerTeam.TryGetValue(info.Team, out players))
        {
            players = new List<string>();
            mPlayerTeam.Add(info.Team, players);
        }
        players.Add(info.Account);

        // Existing reports are kept, so a repeated player_info does not replace the account's
        // report.
        if (!mPlayerReports.ContainsKey(info.Account))
            mPlayerReports.Add(info.Account, new PlayerReport(info.Account));

        if (!mTeamReports.ContainsKey(info.Team))
            mTeamReports.Add(info.Team, new TeamReport(info.Team));

        if (mSceneIsReady && !info.IsAI)
        {
            NetworkManager.Instance.WriteSocket(string.Format("judge_ready [\"{0}\",\"{1}\",\"{2}\"]", info.Account, Network.player.ipAddress, Settings.ListenPort));
        }
    }

    /// <summary>
    /// Acts only on human players. It takes the account out of the roster, its team and network
    /// states, tells every peer through the PlayerDisconnected RPC, then raises OnPlayerLeft.
    /// </summary>
    private void RemovePlayer(string account)
    {
        PlayerInfo2 info = null;
        List<string> players = null;

        // AIs fall through untouched and keep their roster entry, team slot and network state.
        if (mPlayersInRoom.TryGetValue(account, out info) && !info.IsAI)
        {
            if (mPlayerTeam.TryGetValue(info.Team, out players))
            {
                players.Remove(info.Account);
            }

            PlayerNetworkState state = GetPlayerNetworkState(account);
            if (state != null)
            {
                mPlayerNetworkStates.Remove(state);
                // Peers hear of the departure only when the player had a network state.
                GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC("PlayerDisconnected", RPCMode.All, state.ViewID);
            }

            mPlayersInRoom.Remove(account);

            if (OnPlayerLeft != null)
                OnPlayerLeft(info);
            Loudspeaker.RemovePlayer(account);

        }
    }

    private Tank CreateAITank(PlayerInfo2 player_info, NetworkViewID viewId)
    {
        TankInfo3 tankInfo = player_info.TankInfo;
        Quaternion rotation;
        Vector3 pos;

        // Before the game starts in Melee the spawn point is picked by team alone; otherwise the
        // account-based overload is used with -1.
        if (!MainGame.GameStarted && mGameMode == GameMode.Melee)
        {
            pos = RespawnPoint.GetSpawnPoint(player_info.Team, player_info.Team, out rotation);
        }
        else
            pos = RespawnPoint.GetSpawnPoint(player_info.Account, -1, player_info.Team, out rotation);

        GameObject tankGo = new GameObject(string.Format("Tank({0})", player_info.Account));
        Tank tank = tankGo.AddComponent<Tank>();
        string subWeaponId = string.Empty;

        // A random sub-weapon is picked from the player's list; with none the ID stays empty.
        if (player_info.SubWeapons.Length > 0)
            subWeaponId = player_info.SubWeapons[UnityEngine.Random.Range(0, player_info.SubWeapons.Length)].Id;

        tank.Initialize(player_info, tankInfo, subWeaponId, tankInfo.Armor);
        tank.NetworkBehaviour.InitializeWithNetworkViewID(viewId, player_info.IsAI);
        // The Judge drives its own AI tanks.
        tankGo.AddComponent<TankAI>();
        
        ManagedObject.Add(ManagedObject.NewGuid(), tank);

        tank.Trans.position = pos;
        tank.Trans.rotation = rotation;
        tank.TurretTrans.localRotation = Quaternion.identity;

        // Runs only after the final position and rotations are set.
        tank.NetworkBehaviour.ResetTrans();

        return tank;
    }

    private System.Collections.IEnumerator CreatePendingAIs(List<PlayerInfo2> ais)
    {
        // The wait comes before each creation, so three AIs appear about 0.3, 0.6 and 0.9 seconds
        // after the start.
        for (int i = 0; i < ais.Count; ++i)
        {
            yield return new WaitForSeconds(0.3f);
            CreatePendingAI(ais[i]);
        }
    }

    /// <summary>
    /// Same setup as an AI in SceneReady, plus a RefreshPlayer2_V3 RPC so peers already connected
    /// learn of the tank.
    /// </summary>
    private void CreatePendingAI(PlayerInfo2 player_info)
    {
        NetworkViewID viewId = Network.AllocateViewID();
        AddPlayerNetworkState(player_info.Account, viewId, "9999");
        MarkPlayerReady(player_info.Account);
        Tank tank = CreateAITank(player_info, viewId);

        byte[] rawData = NetworkFoo.CreatePlayerRawData2(tank.Trans.position, 
                                                         tank.Trans.rotation, 
                                                         tank.TurretTrans.rotation, 
                                                         tank.guid,
                                                         tank.SpFireBehaviour.SubWeaponId,
                                                         player_info,
                                                         tank.HP,
                                                         false,
                                                         true);

        PlayerNetworkState[] states = Instance.GetAllPlayerNetworkState();

        // Goes to the owner of each state except this host, which skips the host's own state and
        // the AI states made here.
        for (int i = 0; i < states.Length; ++i)
        {
            NetworkPlayer player = states[i].ViewID.owner;
            if (!object.Equals(player, Network.player))
            {
                GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC("RefreshPlayer2_V3", player, viewId, rawData);
            }
        }        
    }

    private void Socket_HeloJudge(string value)
    {

    }

    private void Socket_RoomInfo(string value)
    {
        JsonReader reader = new JsonReader(value);
        object[] objList = reader.Deserialize(typeof(object[])) as object[];
        int result;

        string msg = null;

        // A shorter or unparsable array raises no event. Result 0 carries an error message and 1
        // carries room data; any other code raises OnRoomInfo with a null message.
        if (objList != null && objList.Length > 1)
        {
            switch ((result = objList[0].ConvertToInt32(0)))
            {
                case 0:
                    msg = objList[1].ConvertToString(null);
                    break;
                case 1:
                    RefreshRoomInfo(objList[1]);
                    break;
            }

            if (OnRoomInfo != null)
                OnRoomInfo(result, msg);
        }
    }

    private void Socket_PlayerInfo(string value)
    {
        JsonReader reader = new JsonReader(value);
        object[] objList = reader.Deserialize(typeof(object[])) as object[];
        int result;

        string msg = null;

        if (objList != null && objList.Length > 1)
        {
            // Same shape as room_info: [1, player data] adds or replaces the player through
            // AddGamePlayer, and [0, text] passes the text on.
            switch ((result = objList[0].ConvertToInt32(0)))
            {
                case 0:
                    msg = objList[1].ConvertToString(null);
                    break;
                case 1:
                    RefreshPlayerInfo(objList[1]);
                    break;
            }

            if (OnPlayerInfo != null)
                OnPlayerInfo(result, msg);
        }
    }


    private void Socket_GameStartNum(string value)
    {
        JsonReader reader = new JsonReader(value);
        object[] objList = reader.Deserialize(typeof(object[])) as object[];

        // The count keeps its value when the array is missing or empty, yet "!EXTRA" is sent
        // either way.
        if (objList != null && objList.Length > 0)
            mGameStartPlayerCount = objList[0].ConvertToInt32(0);
     
        NetworkManager.Instance.WriteSocket("!EXTRA");
    }

    private void Socket_GetJudgeIp(string value)
    {
        NetworkManager.Instance.WriteSocket("!EXTRA");
    }

    /// <summary>
    /// One player's own settlement, [account, "0"]: that player's battle ends here. The player
    /// leaves the game as RemovePlayer does, and its report stops counting; the roster keeps the
    /// player's info for the settlement.
    /// </summary>
    private void Socket_PrepareSettle(string value)
    {
        JsonReader reader = new JsonReader(value);
        object[] objList = reader.Deserialize(typeof(object[])) as object[];

        if (objList == null || objList.Length < 1)
            return;

        string account = objList[0].ConvertToString(string.Empty);
        PlayerReport report;

        // RemovePlayer leaves an AI account as it is, but the AI's report still has IsPlaying
        // cleared below.
        RemovePlayer(account);

        if (mPlayerReports.TryGetValue(account, out report))
            report.IsPlaying = false;
    }

    private void Socket_ReconnectUserGameStat(string value)
    {
        
    }

    private void Socket_AIInfo(string value)
    {
        JsonReader reader = new JsonReader(value);
        object[] objList = reader.Deserialize(typeof(object[])) as object[];
        List<PlayerInfo2> playerInfos = new List<PlayerInfo2>();

        if (objList != null && objList.Length > 1)
        {
            int result = objList[0].ConvertToInt32(0);

            // Only result 1 is handled; the AIs enter the roster the way players do.
            if (result == 1)
            {
                Dictionary<string, object>[] ais = objList[1] as Dictionary<string, object>[];

                if (ais != null)
                {
                    for (int i = 0; i < ais.Length; ++i)
                    {
                        PlayerInfo2 info = new PlayerInfo2(ais[i], true);
                        AddGamePlayer(info);
                        // Before SceneReady the AIs wait in the roster for SceneReady to spawn
                        // them; after it they are collected and spawned here 0.3 seconds apart.
                        if (mSceneIsReady)
                        {
                            playerInfos.Add(info);
                        }
                    }
                    if (mSceneIsReady)
                    {
                        // Started on NetworkFooBehaviour because Judge is not a MonoBehaviour and
                        // cannot run a coroutine itself.
                        GameFlowMgr.Instance.NetworkFooBehaviour.StartCoroutine(CreatePendingAIs(playerInfos));
                    }
                }
            }
        }
    }

    #endregion
}
