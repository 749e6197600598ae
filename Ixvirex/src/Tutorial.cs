/*
 * Builds the two-tank S001 tutorial on top of TutorialBase. The client builds its own loadout
 * data, because no GameServer is there to send it. Update hides the camp indicators once, when
 * camps first appear in MainGame.RespawnPoints. SetupEnemy registers each enemy and starts
 * CoSetupEnemy, which waits for the tank's replacement to finish and then hides the tank. It also
 * places the tank in one of three slots by EnemyCount, so enemies stay invisible until the base's
 * ShowEnemy activates EnemyTank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : TutorialBase
{
    /// <summary>
    /// Serial numbers written into the generated tank entries: MT for tanks[0] and TD for tanks[1].
    /// </summary>
    public const int TUTORIAL_TANK_ID_MT = 999991;
    public const int TUTORIAL_TANK_ID_TD = 999992;

    Quaternion PLAYER_ROTATION = Quaternion.Euler(0, 100, 0);


    public override string TutorialLevel
    {
        get { return "S001"; }
    }

    public override string UIPrefabPath
    {
        get { return "TutorialUI"; }
    }

    /// <summary>
    /// Cleared on the first frame that finds a Camp, so the scan stops after that pass. While no
    /// Camp exists yet, the scan repeats every frame.
    /// </summary>
    bool doHideCamp = true;
    protected override void Update()
    {
        base.Update();

        // 跳過顯示畫布營地指標，這是 S001 教學關的特別需求
        if (doHideCamp && MainGame.RespawnPoints != null)
        {
            // The loop keeps running in the pass that finds a camp, so every Camp present in that
            // frame is hidden, not only the first one.
            foreach (RespawnPoint r in MainGame.RespawnPoints)
            {
                Camp c = r as Camp;
                if (c != null)
                {
                    c.ShowIndicator = false;
                    doHideCamp = false;
                }
            }
        }
    }

    /// <summary>
    /// Starts from GenerateSessionInfo's dictionary, which already holds userid, then adds team and
    /// a two-entry tanks array. Each entry carries serial_no, empty decal, camouflage and paint
    /// strings, designate, and the gun, turret, hull and gun2 sub-dictionaries.
    /// </summary>
    public override Dictionary<string, object> GenerateTutorialPlayer(int team)
    {
        // 因為一開始沒有連上 GameServer，不會收到戰鬥階段的初始化資料
        // 因此由 Client 自己填上自己需要的資料，以初始化 Tank 物件和相關組件

        Dictionary<string, object> dict = GenerateSessionInfo();

        dict["team"] = team;
        Dictionary<string, object>[] tanks;
        tanks = new Dictionary<string, object>[2];

        dict["tanks"] = tanks;
        tanks[0] = new Dictionary<string, object>();
        tanks[0]["serial_no"] = TUTORIAL_TANK_ID_MT;
        tanks[0]["decal"] = string.Empty;
        tanks[0]["camouflage"] = string.Empty;
        tanks[0]["paint"] = string.Empty;
        tanks[0]["designate"] = 1;   // 指定通道 1，也就是用左鍵發射的武器

        // refer to TankStatus
        Dictionary<string, object> cGun = new Dictionary<string, object>();
        cGun["id"] = 121001;
        cGun["type"] = (int)TankWeaponType.TypeTraverse;
        cGun["star"] = 1;
        cGun["small_power"] = 35;
        cGun["big_power"] = 43;
        cGun["range"] = 104;
        cGun["small_hit"] = 0.7f;
        cGun["big_hit"] = 2.2f;
        cGun["aim_time"] = 1.3f;
        cGun["strengthen"] = new string[] { "30", "100" };
        tanks[0]["gun"] = cGun;

        Dictionary<string, object> cTurret = new Dictionary<string, object>();
        cTurret["id"] = 221001;
        cTurret["star"] = 1;
        cTurret["hp"] = 50;
        cTurret["armor"] = 25;
        cTurret["turn"] = 35;
        cTurret["v_turn"] = 30;
        cTurret["reload_time"] = 1.5f;
        tanks[0]["turret"] = cTurret;

        Dictionary<string, object> cHull = new Dictionary<string, object>();
        cHull["id"] = 321001;
        cHull["star"] = 1;
        cHull["hp"] = 100;
        cHull["armor"] = 36;
        cHull["turn"] = 27;
        cHull["speed"] = 42;
        cHull["hide"] = 5;
        cHull["expose"] = 6;
        tanks[0]["hull"] = cHull;

        Dictionary<string, object> cGun2 = new Dictionary<string, object>();
        cGun2["id"] = 421003;
        cGun2["star"] = 1;
        cGun2["small_power"] = 23;
        cGun2["big_power"] = 23;
        cGun2["power_range"] = 35;
        cGun2["reload_time"] = 3;
        cGun2["amount"] = 9999;
        cGun2["w_type"] = 3;
        cGun2["strengthen"] = new string[] { "100", "100" };
        tanks[0]["gun2"] = cGun2;



        // The second entry uses the same key layout as the first, but with the TD serial number,
        // an observed-type gun and a turret whose turn value is 0.
        tanks[1] = new Dictionary<string, object>();
        tanks[1]["serial_no"] = TUTORIAL_TANK_ID_TD;
        tanks[1]["decal"] = string.Empty;
        tanks[1]["camouflage"] = string.Empty;
        tanks[1]["paint"] = string.Empty;
        tanks[1]["designate"] = 1;   // 指定通道 1，也就是用左鍵發射的武器

        // refer to TankStatus
        cGun = new Dictionary<string, object>();
        cGun["id"] = 141001;
        cGun["type"] = (int)TankWeaponType.TypeObserved;
        cGun["star"] = 1;
        cGun["small_power"] = 61;
        cGun["big_power"] = 71;
        cGun["range"] = 135;
        cGun["small_hit"] = 0.3f;
        cGun["big_hit"] = 0.9f;
        cGun["aim_time"] = 1.0f;
        cGun["strengthen"] = new string[] { "30", "100" };
        tanks[1]["gun"] = cGun;

        cTurret = new Dictionary<string, object>();
        cTurret["id"] = 241001;
        cTurret["star"] = 1;
        cTurret["hp"] = 45;
        cTurret["armor"] = 28;
        cTurret["turn"] = 0;
        cTurret["v_turn"] = 30;
        cTurret["reload_time"] = 2.0f;
        tanks[1]["turret"] = cTurret;

        cHull = new Dictionary<string, object>();
        cHull["id"] = 341001;
        cHull["star"] = 1;
        cHull["hp"] = 100;
        cHull["armor"] = 32;
        cHull["turn"] = 35;
        cHull["speed"] = 42;
        cHull["hide"] = 5;
        cHull["expose"] = 6;
        tanks[1]["hull"] = cHull;

        cGun2 = new Dictionary<string, object>();
        cGun2["id"] = 442003;
        cGun2["star"] = 1;
        cGun2["small_power"] = 26;
        cGun2["big_power"] = 32;
        cGun2["power_range"] = 15;
        cGun2["reload_time"] = 3;
        cGun2["amount"] = 999;
        cGun2["w_type"] = 3;
        cGun2["strengthen"] = new string[] { "100", "100" };
        tanks[1]["gun2"] = cGun2;

        return dict;
    }


    /// <summary>
    /// If an enemy is already registered, the incoming one is revived with zero delay. Either way
    /// it becomes EnemyTank, gets HP and MaxHp of 100, and has idle running, lock distance and
    /// automatic attacks turned off before placement starts.
    /// </summary>
    public override void SetupEnemy(EnemyTankAI tankAI)
    {
        if (EnemyTank != null)
            tankAI.Revival(0.0f);

        EnemyTank = tankAI;
        tankAI.RefTank.HP = tankAI.RefTank.MaxHp = 100;
        tankAI.AiIdleBehavior = AI.IdleBehavior.NotRun;
        tankAI.LockAtkPlayerDistance = 0.0f;
        tankAI.AutoAtkPlayer = false;
        StartCoroutine(CoSetupEnemy(tankAI));
    }

    /// <summary>
    /// Waits each frame until the tank's TankReplace reports ReplaceDone, then deactivates the
    /// tank. EnemyCount is only bumped after the wait, so slot order follows the order in which
    /// replacements finish, not the order of the SetupEnemy calls.
    /// </summary>
    IEnumerator CoSetupEnemy(EnemyTankAI tankAI)
    {
        while (!(tankAI.RefTank.GetComponent<TankReplace>().ReplaceDone))
        {
            yield return null;
        }

        tankAI.gameObject.SetActive(false);

        EnemyCount++;

        // Counts 1 to 3 map to fixed positions and headings. A fourth or later enemy gets no
        // placement and stays inactive.
        if (EnemyCount == 1)
        {
            tankAI.transform.position = new Vector3(140, 20, 99);
            tankAI.transform.rotation = Quaternion.Euler(0, 161, 0);
        }
        else if (EnemyCount == 2)
        {
            tankAI.transform.position = new Vector3(124, 20, 105);
            tankAI.transform.rotation = Quaternion.Euler(0, 133, 0);
        }
        else if (EnemyCount == 3)
        {
            tankAI.transform.position = new Vector3(140, 21.6f, 129.8f);
            tankAI.transform.rotation = Quaternion.Euler(0, 325, 0);
            // The third enemy tweens over 10 seconds from its start point to the second point.
            // PingPong makes it move back and forth between the two for as long as the tween runs.
            TweenPosition tp = TweenPosition.Begin(tankAI.gameObject, 10, new Vector3(149.1f, 21.6f, 117.3f));
            tp.style = UITweener.Style.PingPong;
        }

        else
        {
            tankAI.gameObject.SetActive(false);
        }
    }

}
