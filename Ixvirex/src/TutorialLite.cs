/*
 * Single-tank variant of the tutorial on level S000. Its one generated tank carries cosmetic ids
 * and a view range. Enemies are not fixed positions: each one is placed at a spawn spot found near
 * a scene node picked by EnemyCount. The previous enemy is replaced by the newest after a 3-second
 * hidden delay, with the newest taking over EnemyTank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class TutorialLite : TutorialBase
{
    const string ENEMY_POSITION_NODE_PREFIX = "/SceneRoot/Position/Spawn/Enemy/P_";

    public const int TUTORIAL_TANK_ID = 999993;

    /// <summary>
    /// Terrain layer index, read in Awake. It is used both as the spawn search mask and by
    /// CheckOverlay.
    /// </summary>
    int mLayerTerrain;

    public override string TutorialLevel
    {
        get { return "S000"; }
    }

    public override string UIPrefabPath
    {
        get { return "TutorialLiteUI"; }
    }

    protected override void Awake()
    {
        base.Awake();

        mLayerTerrain = LayerMask.NameToLayer("Terrain");
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// base.OnDestroy already disconnects when acting as server; this check runs again after it.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Network.peerType == NetworkPeerType.Server)
            Network.Disconnect();
    }

    /// <summary>
    /// Unlike Tutorial, the tanks array has a single entry, the decal, camouflage and paint fields
    /// carry ids, stars are 3, and the turret adds view_range.
    /// </summary>
    public override Dictionary<string, object> GenerateTutorialPlayer(int team)
    {
        // 因為一開始沒有連上 GameServer，不會收到戰鬥階段的初始化資料
        // 因此由 Client 自己填上自己需要的資料，以初始化 Tank 物件和相關組件

        Dictionary<string, object> dict = GenerateSessionInfo();

        dict["team"] = team;
        Dictionary<string, object>[] tanks = new Dictionary<string, object>[1];

        dict["tanks"] = tanks;
        tanks[0] = new Dictionary<string, object>();
        tanks[0]["serial_no"] = TUTORIAL_TANK_ID;
        tanks[0]["decal"] = "700019";
        tanks[0]["camouflage"] = "600003";
        tanks[0]["paint"] = "500005";
        tanks[0]["designate"] = 1;   // 指定通道 1，也就是用左鍵發射的武器

        // refer to TankStatus
        Dictionary<string, object> cGun = new Dictionary<string, object>();
        cGun["id"] = 123001;
        cGun["type"] = (int)TankWeaponType.TypeDirect;
        cGun["star"] = 3;
        cGun["small_power"] = 64;
        cGun["big_power"] = 74;
        cGun["range"] = 154;
        cGun["small_hit"] = 0.7f;
        cGun["big_hit"] = 2.2f;
        cGun["aim_time"] = 2f;
        cGun["strengthen"] = new string[] { "30", "100" };
        tanks[0]["gun"] = cGun;

        Dictionary<string, object> cTurret = new Dictionary<string, object>();
        cTurret["id"] = 223001;
        cTurret["star"] = 3;
        cTurret["hp"] = 190;
        cTurret["armor"] = 25;
        cTurret["turn"] = 33;
        cTurret["v_turn"] = 33;
        cTurret["reload_time"] = 2f;
        cTurret["view_range"] = 160f;
        tanks[0]["turret"] = cTurret;

        Dictionary<string, object> cHull = new Dictionary<string, object>();
        cHull["id"] = 323001;
        cHull["star"] = 3;
        cHull["hp"] = 100;
        cHull["armor"] = 80;
        cHull["turn"] = 25;   // 暫定
        cHull["speed"] = 35;  // 暫定
        cHull["hide"] = 5;   // 暫定
        cHull["expose"] = 6;   // 暫定
        tanks[0]["hull"] = cHull;

        Dictionary<string, object> cGun2 = new Dictionary<string, object>();
        cGun2["id"] = 423003;
        cGun2["star"] = 3;
        cGun2["small_power"] = 50;
        cGun2["big_power"] = 50;
        cGun2["power_range"] = 35;
        cGun2["reload_time"] = 3;
        cGun2["amount"] = 9999;
        cGun2["w_type"] = 3; // refer to TankWeaponType
        cGun2["strengthen"] = new string[] { "100", "100" };
        tanks[0]["gun2"] = cGun2;

        return dict;
    }


    /// <summary>
    /// EnemyTank isn't touched here; revival and registration happen in the coroutine after
    /// placement and the replacement wait.
    /// </summary>
    public override void SetupEnemy(EnemyTankAI tankAI)
    {

        tankAI.RefTank.HP = tankAI.RefTank.MaxHp = 100;
        tankAI.AiIdleBehavior = AI.IdleBehavior.NotRun;
        tankAI.LockAtkPlayerDistance = 0.0f;
        tankAI.AutoAtkPlayer = false;
        StartCoroutine(CoSetupEnemy(tankAI));
    }

    IEnumerator CoSetupEnemy(EnemyTankAI tankAI)
    {

        // The node index is EnemyCount clamped to 1..4. Counts 0 and 1 both use P_1, count 2 uses
        // P_2, and counts 4 and up all use P_4.
        int c = Mathf.Clamp(EnemyCount, 1, 4);
        GameObject node = GameObject.Find(ENEMY_POSITION_NODE_PREFIX + c);

        // Searches around the node with a terrain-only layer mask and CheckOverlay, which returns
        // true for any collider not on the Terrain layer. The position is set before the
        // replacement wait.
        Vector3 pos = MainGame.GetSpawnSpot(node.transform.position, node.transform.position, 7, (1 << mLayerTerrain), CheckOverlay);
        tankAI.transform.position = pos;

        TankReplace r = tankAI.RefTank.GetComponent<TankReplace>();
        while (!r.ReplaceDone)
        {
            yield return null;
        }

        // The first enemy is registered at once. Later ones are hidden for 3 seconds, then shown
        // and revived with an argument of 3 before they replace EnemyTank.
        if (EnemyTank != null)
        {
            tankAI.gameObject.SetActive(false);
            yield return new WaitForSeconds(3);
            tankAI.gameObject.SetActive(true);
            tankAI.Revival(3);
        }
        
        EnemyCount++;

        EnemyTank = tankAI;
    }

    private bool CheckOverlay(Collider c)
    {
        return c.gameObject.layer != mLayerTerrain;
    }
}
