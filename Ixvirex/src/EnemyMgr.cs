/*
 * Creates AI enemy tanks on the server and rebuilds them on every peer under one shared network
 * view ID and guid. Tutorial and camp enemies are broadcast to all peers through RPC_RefreshEnemy.
 * Team AIs are first built on the server by CreateTeamAI_OnJudge and then sent to the other peers.
 * A peer that builds a team tank asks the server for its owner, country and level, and the server
 * answers with UTF-8 JSON handled by RPC_RefreshEnemy_2. Two fields carry state between calls:
 * nameNo, which cycles through mAIName, and mAITeamID, which CreateEnemy(int) sets before
 * CreateEnemy(null) reads it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 敵人控制
/// </summary>
public class EnemyMgr : MonoSingleton<EnemyMgr>
{
    #region Private Fields

    /// <summary>
    /// Index into mAIName for the next AI name; with 8 names it wraps from 7 back to 0.
    /// </summary>
    private int nameNo = 0;

    private NetworkView mNetworkView;

    private static readonly string[] COUNTRY_LIST = new string[]
    {
        "AM", "AU", "BH", "BR", "BW", "CA", "CN", "CZ", "DE", "ES",
        "FI", "HK", "ID", "IE", "IL", "IN", "IQ", "IR", "IS", "IT",
        "JE", "JP", "KR", "MA", "MO", "MX", "NL", "NO", "NZ", "PH",
        "RU", "SE", "SG", "TH", "TR", "TW", "UK", "US", "UA", "VN",
    };

    #endregion Private Fields

    #region Public Fields

    // NPC名稱generator
    public static readonly string[] mAIName = new string[]
    {
        "Marshall",
        "Manstein",
        "Arthur",
        "Guderian",
        "Otto",
        "Kurt",
        "Patton",
        
        "Hopkins",

    };

    #endregion Public Fields

    #region Private Methods

    protected override void Awake()
    {
        base.Awake();
        this.mNetworkView = this.networkView;
    }

    /// <summary>
    /// The team used by the next CreateEnemy(null); the camp overload overwrites it with -1, and
    /// until set it defaults to 0.
    /// </summary>
    private int mAITeamID;

    /// <summary>
    /// 請求在此ClientCreateTutorial AI
    /// </summary>
    public void JudgeCreateTutorialAI()
    {
        if (Network.isServer)
        {
            Judge.Instance.AddTeam(-1);
            Judge.Instance.AddTeam(1);
            CreateEnemy(1);
        }
    }

    private int mPendingAICount = 0;

    /// <summary>
    /// 請求在此ClientCreate AI
    /// </summary>
    public void JudgeCreateAI()
    {
        if (Network.isServer)
        {
            // Each pending unit creates one AI per team, so TeamAICount 3 gives three pairs.
            mPendingAICount = Judge.Instance.TeamAICount;
            Judge.Instance.AddTeam(-1);

            if (mPendingAICount > 0)
                CreatePendingAIs();
        }
    }

    /// <summary>
    /// Creates at most one pair per call and returns whether pairs remain, so callers keep calling
    /// until it returns false. With 3 pending, JudgeCreateAI makes the first pair and leaves 2; two
    /// more calls make the rest, and the last returns false.
    /// </summary>
    public bool CreatePendingAIs()
    {
        if (mPendingAICount > 0)
        {
            CreateTeamAI(0);
            CreateTeamAI(1);
            mPendingAICount--;
        }

        return (mPendingAICount > 0) ? true : false;
    }

    private void CreateTeamAI(int team)
    {
        NetworkViewID viewId = Network.AllocateViewID();
        string guid = ManagedObject.NewGuid();
        Vector3 position = GameFlowMgr.Instance.Map.GetSpawnPosition(team);

        PlayerReport report = null;
        string account = mAIName[nameNo];
        // The account is registered with the Judge before its report is looked up, so the lookup
        // can find it.
        Judge.Instance.AddTeamAIPlayer(account, team);
        if (Judge.Instance.GetPlayerReport(account, out report))
        {
            report.GameStart();
            report.SelectTank(1, -1);
        }

        // The server builds its own copy here, so the RPC below goes to Others only, to avoid
        // building a second tank on the server.
        CreateTeamAI_OnJudge(viewId, guid, position, account, team);

        // 把coords RPC出去給其他client
        mNetworkView.RPC("RPC_RefreshEnemy", RPCMode.Others, viewId, guid, position, Quaternion.identity, 100, 100, string.Empty, team, 0, 1);
        nameNo = (nameNo + 1) % mAIName.Length;
    }

    private void CreateTeamAI_OnJudge(NetworkViewID viewId, string guid, Vector3 position, string account,int team)
    {
        Tank tank = null;
        GameObject tankGameObj = null;
        EnemyTankAI tankAI = null;

        
            // 創造AI
            tankGameObj = new GameObject();
            tankAI = tankGameObj.AddComponent<EnemyTankAI>();
            tankAI.RefTank = tank = tankGameObj.AddComponent<Tank>();

            // Random.Range with int bounds excludes the upper bound, so the level is 1 to 4.
            PlayerInfo2 info = EnemyInfo(account, team, UnityEngine.Random.Range(1, 5), GetRandomCountry(), "311001", 100);
            tank.Initialize(info, info.TankInfo, string.Empty, 100);
            tankAI.AiIdleBehavior = AI.IdleBehavior.RandomRun;
        
        tankGameObj.transform.position = position + Vector3.up * 1.0f;
        tankGameObj.transform.rotation = Quaternion.identity;

 
            tankAI.AIFireType = AIAtkType.Null;

        tank.HP = 100;
        tank.NetworkBehaviour.InitializeWithNetworkViewID(viewId);
        tank.DestroyNum = 0;
        tank.MoveBehaviour.SetRotateSensorEnable(false);
        tank.Rigid.mass = 20.0f;

        tank.Owner = account;
        tank.MainGunReloadSpeed = 2.5f;



        // Every rotate sensor on the tank is switched off, in addition to the
        // SetRotateSensorEnable(false) call above.
        for (int i = 0; i < tank.MoveBehaviour.RotateSensorList.Length; i++)
        {
            tank.MoveBehaviour.RotateSensorList[i].enabled = false;
        }

        // Registering under both the guid and the view ID lets later lookups by either one find
        // this tank.
        ManagedObject.Add(guid, tank);

        GameFlowMgr.Instance.NetworkFooBehaviour.AddTank(viewId, tank);
    }

    public void CreateEnemy(Camp camp)
    {
        // Only the server creates enemies. RPCMode.All then builds the tank on the server as well
        // as on every client.
        if (!Network.isServer)
            return;

        // A null camp spawns on the map's spawn point for mAITeamID; a camp spawns at the camp's
        // spot as team -1 and passes the camp guid so that peers can link the tank to its camp.
        if (camp == null)
        {
            mNetworkView.RPC("RPC_RefreshEnemy", RPCMode.All, Network.AllocateViewID(), ManagedObject.NewGuid(), GameFlowMgr.Instance.Map.GetSpawnPosition(mAITeamID), Quaternion.identity, 100, 100, string.Empty, mAITeamID, 0, 1);
        }
        else
        {
            mAITeamID = -1;
            mNetworkView.RPC("RPC_RefreshEnemy", RPCMode.All, Network.AllocateViewID(), ManagedObject.NewGuid(), camp.GetSpawnSpot(), Quaternion.identity, 100, 100, camp.guid, mAITeamID, 0, 1);
        }
    }

    public void CreateEnemy(int teamID)
    {
        mAITeamID = teamID;
        CreateEnemy(null);
    }

    public void CreateEnemy()
    {
        CreateEnemy(null);
    }


    [RPC]
    private void RPC_RequestEnemyAdditionalData(string guid, NetworkMessageInfo info)
    {
        // Runs on the server; it replies only to the peer that asked, and it sends nothing if the
        // guid is not a known tank.
        Tank tank = ManagedObject.Get(guid) as Tank;
        if (tank != null)
        {
            System.Collections.Generic.Dictionary<string, object> container = new System.Collections.Generic.Dictionary<string, object>();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            JsonFx.Json.JsonWriter writer = new JsonFx.Json.JsonWriter(sb);
            container.Add("guid", tank.guid);
            container.Add("owner", tank.Owner);
            container.Add("country", tank.UserCountry);
            container.Add("level", tank.PlayerLevel);
            writer.Write(container);

            mNetworkView.RPC("RPC_RefreshEnemy_2", info.sender, System.Text.Encoding.UTF8.GetBytes(sb.ToString()));
        }
    }

    [RPC]
    private void RPC_RefreshEnemy_2(byte[] raw)
    {
        string str = null;
        try
        {
            // Bytes that cannot be decoded leave str null, and the method returns quietly.
            str = System.Text.Encoding.UTF8.GetString(raw);
        }
        catch(System.Exception) { }
        if (string.IsNullOrEmpty(str))
            return;

        JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader(str);
        System.Collections.Generic.Dictionary<string, object> container = reader.Deserialize(typeof(System.Collections.Generic.Dictionary<string, object>)) as System.Collections.Generic.Dictionary<string, object>;
        if (container == null)
            return;
        object o;
        // Missing keys fall back to an empty string, or to level 1 for "level".
        string guid = Ixvirex.Utility.ConvertToString(container.TryGetValue("guid", out o) ? o : string.Empty, string.Empty);
        string owner = Ixvirex.Utility.ConvertToString(container.TryGetValue("owner", out o) ? o : string.Empty, string.Empty);
        string country = Ixvirex.Utility.ConvertToString(container.TryGetValue("country", out o) ? o : string.Empty, string.Empty);
        int level = Ixvirex.Utility.ConvertToInt32(container.TryGetValue("level", out o) ? o : (object)1, 1);

        Tank tank = ManagedObject.Get(guid) as Tank;
        // The profile is rebuilt with the tank's existing team, tank id and max HP, and only
        // owner, level and country come from the server.
        if (tank != null)
        {
            tank.Owner = owner;
            tank.SetPlayerInfo(EnemyInfo(owner, tank.TeamID, level, country, tank.TankId, tank.MaxHp));
            if (ScreenIconMgr.Instance)
                ScreenIconMgr.Instance.SetFlag(tank.DamageBehaviour);
        }
    }


    /// <summary>
    /// 建立 Enemy，傳入 guid 和 viewId
    /// </summary>
    [RPC]
    private void RPC_RefreshEnemy(NetworkViewID viewID, string guid, Vector3 position, Quaternion rotation, int maxHp, int hp, string campGuid, int mTeamID, int killCount, int star)
    {
        Tank tank = null;
        GameObject tankGameObj = null;
        EnemyTankAI tankAI = null;

        // create AI
        tankGameObj = new GameObject();
        tankAI = tankGameObj.AddComponent<EnemyTankAI>();
        tankAI.RefTank = tank = tankGameObj.AddComponent<Tank>();

        // Team -1 marks a camp or tutorial enemy, which stands still and loads its look from asset
        // bundles; other teams roam randomly.
        if (mTeamID == -1)
        {
            string turretNo = ((tankAI.m_PriorityNo % 2) == 0) ? "211101" : "211102";
            StartCoroutine(LoadMainTexture(tankAI));
            tankAI.AiIdleBehavior = AI.IdleBehavior.NotRun;
        }
        else
        {
            tankAI.AiIdleBehavior = AI.IdleBehavior.RandomRun;
        }
        tankGameObj.transform.position = position + Vector3.up * 1.0f;
        tankGameObj.transform.rotation = rotation;
        if (TutorialBase.Instance != null)
            TutorialBase.Instance.SetupEnemy(tankAI);

        tankAI.AIFireType = AIAtkType.Null;
        PlayerInfo2 info;
        if (mTeamID != -1)
        {
            // The name comes from this peer's own nameNo, which can differ from the server's; the
            // additional-data request below replaces it with the server's owner.
            nameNo = nameNo % mAIName.Length;
            info = EnemyInfo(mAIName[nameNo], mTeamID, 1, string.Empty, "311001", maxHp);
            nameNo++;
        }
        else
        {
            info = EnemyInfo("Enemy", mTeamID, 1, string.Empty, "311101", maxHp);
        }
        tank.Initialize(info, info.TankInfo, string.Empty, hp);
        tank.HP = hp;
        tank.NetworkBehaviour.InitializeWithNetworkViewID(viewID);
        tank.DestroyNum = killCount;
        tank.MoveBehaviour.SetRotateSensorEnable(false);
        tank.Rigid.mass = 20.0f;


        for (int i = 0; i < tank.MoveBehaviour.RotateSensorList.Length; i++)
        {
            tank.MoveBehaviour.RotateSensorList[i].enabled = false;
        }
        // On clients the tank's rigidbody is made kinematic, so local physics does not move it.
        if (Network.isClient)
            tank.Rigid.isKinematic = true;

        ManagedObject camp = null;
        // An empty or unknown camp guid leaves CampBehaviour unset.
        if ((camp = ManagedObject.Get(campGuid)) != null)
            tank.GetComponent<EnemyTankAI>().CampBehaviour = camp.GetComponent<Camp>();

        ManagedObject.Add(guid, tank);

        GameFlowMgr.Instance.NetworkFooBehaviour.AddTank(viewID, tank);


        // Only tanks with a non-negative TeamID ask the server for owner, country and level; team
        // -1 enemies keep the generic "Enemy" profile.
        if (tank.TeamID >= 0)
        {
            mNetworkView.RPC("RPC_RequestEnemyAdditionalData", RPCMode.Server, guid);
        }
    }


    public void AIRevival(NetworkViewID viewID, int tankType)
    {
        // Revival is broadcast after a fixed 10 seconds. The RPC passes 1 as the tank type instead
        // of tankType.
        StartCoroutine(WaitRevival(10, viewID, tankType));
    }

    private IEnumerator WaitRevival(int waitTime, NetworkViewID viewID, int tankType)
    {
        yield return new WaitForSeconds(waitTime);
        if (Network.isServer == true)
        {
            mNetworkView.RPC("RPC_AIRevival", RPCMode.All, viewID, 1);
        }
    }
    //AI模型替換
    private IEnumerator LoadMainTexture(EnemyTankAI tank)
    {
        AssetLoader.csBundleUnit tmp = AssetLoader.Instance.Load(AssetLoader.AssetFolder.TankPart, "311101");
        yield return StartCoroutine(tmp.WaitForLoading());
        // The AI may be destroyed while the bundle loads; Unity's null check then stops the
        // coroutine before it touches it.
        if (tank == null)
            yield break;

        //body
        Texture m = tmp.Target.Load("311101" + "_M") as Texture;
        Texture n = tmp.Target.Load("311101" + "_N") as Texture;

        //turret
        string turretNo = ((tank.m_PriorityNo % 2) == 0) ? "211101" : "211102";
        tmp = AssetLoader.Instance.Load(AssetLoader.AssetFolder.TankPart, turretNo);
        yield return StartCoroutine(tmp.WaitForLoading());
        if (tank == null)
            yield break;

        Texture tm = tmp.Target.Load(turretNo+ "_M") as Texture;
        Texture tn = tmp.Target.Load(turretNo + "_N") as Texture;

        tank.RefTank.ReplaceBehaviour.ReplacePartMaterial(TankEquipmentType.Body, m, n, null);
        tank.RefTank.ReplaceBehaviour.ReplacePartMaterial(TankEquipmentType.Turret, tm, tn, null);
        // The gun reuses the body textures.
        tank.RefTank.ReplaceBehaviour.ReplacePartMaterial(TankEquipmentType.Gun, m, n, null);
    }

    [RPC]
    private void RPC_AIRevival(NetworkViewID viewID, int tankType)
    {
        // Finds the tank by view ID on each peer and revives it with a 5.0 argument.
        GameFlowMgr.Instance.NetworkFooBehaviour.GetTank(viewID).GetComponent<EnemyTankAI>().Revival(5.0f);
    }


    /// <summary>
    /// 刪除敵人
    /// </summary>
    public void DeleteEnemy()
    {
        // Removes only the first non-player tank it finds. With three AI tanks present, one call
        // removes one of them.
        foreach (Tank tank in GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks())
        {
            if (tank.IsPlayer == false)
            {
                GameFlowMgr.Instance.NetworkFooBehaviour.networkView.RPC("PlayerDisconnected", RPCMode.All, tank.MoveNetworkView.viewID);
                break;
            }
        }
    }

    /// <summary>
    /// The enemy's profile in the keys PlayerInfo2 reads from the Judge's AI info, so that
    /// Tank.Initialize gives it its name, team, level, country, look (tank id) and armour.
    /// </summary>
    private static PlayerInfo2 EnemyInfo(string account, int team, int level, string country, string tankId, int maxHp)
    {
        System.Collections.Generic.Dictionary<string, object> tank = new System.Collections.Generic.Dictionary<string, object>();
        tank.Add("id", tankId);
        tank.Add("armor", maxHp);
        System.Collections.Generic.Dictionary<string, object> info = new System.Collections.Generic.Dictionary<string, object>();
        info.Add("userid", account);
        info.Add("nick", account);
        info.Add("team", team);
        info.Add("lv", level);
        info.Add("flag", country);
        info.Add("tank", tank);
        return new PlayerInfo2(info, true);
    }

    private static string GetRandomCountry()
    {
        // The int overload excludes the upper bound, so any of the 40 codes can be picked, at
        // indices 0 to 39.
        return COUNTRY_LIST[UnityEngine.Random.Range(0, COUNTRY_LIST.Length)];
    }

    #endregion Private Methods

    #region Private Checker

    /// <summary>
    /// Sends an existing enemy's full state to one chosen player instead of to all peers.
    /// </summary>
    public void RefreshEnemy(NetworkPlayer player, NetworkViewID viewID, string guid, Vector3 position, Quaternion rotation, int maxHp, int hp, string campID, int mTeamID, int killCount, int star)
    {
        mNetworkView.RPC("RPC_RefreshEnemy", player, viewID, guid, position, rotation, maxHp, hp, campID, mTeamID, killCount, star);
    }


    #endregion Private Checker
}
