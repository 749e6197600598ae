/*
 * Singleton base for the offline tutorial levels. Goooooooooo finds or creates the component,
 * Start lazily loads the level named by TutorialLevel, and OnLevelWasLoaded either spawns the
 * subclass's UI prefab or destroys the component if a different level loaded. Subclasses supply
 * the level name, UI path, fake tank data and enemy setup. The base places the player, shows the
 * registered enemy and mutes HUD input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class TutorialBase : MonoBehaviour
{
    const string TUTORIAL_ACCOUNT = "TUTORIAL_ACCOUNT";

    const string PLAYER_POSITION_NODE = "/SceneRoot/Position/Spawn/Team_1/P_1";

    public bool Skippable;   // 允許略過
    public EnemyTankAI EnemyTank;

    /// <summary>
    /// Incremented by the subclasses' enemy coroutines to choose each enemy's spawn slot.
    /// </summary>
    protected int EnemyCount;

    public abstract string TutorialLevel { get; }
    public abstract string UIPrefabPath { get; }
    public abstract void SetupEnemy(EnemyTankAI tankAI);
    public abstract Dictionary<string, object> GenerateTutorialPlayer(int team);   // 用假資料產生 Tank 需要的資料。因為教學關沒有 GameServer，需要 Client 自己產

    Vector3 PLAYER_POSITION = new Vector3(76, 20, 85);
    Quaternion PLAYER_ROTATION = Quaternion.Euler(0, 100, 0);


    /// <summary>
    /// Reuses any existing Instance, whatever its subclass. Otherwise it finds a T in the scene or
    /// creates one on a new object kept across scene loads, and that object's Awake also sets
    /// Instance. Skippable is set in every case.
    /// </summary>
    public static void Goooooooooo<T>(bool skippable)
        where T : TutorialBase
    {
        if (Instance == null)
        {
            Instance = FindObjectOfType(typeof(T)) as T;
            if (Instance == null)
            {
                GameObject go = new GameObject("_Instance");
                DontDestroyOnLoad(go);
                Instance = go.AddComponent<T>();
            }
        }
        
        Instance.Skippable = skippable;
    }

    public static TutorialBase Instance { get; private set; }

    protected virtual void Awake()
    {
        Instance = this;
    }

    protected virtual void Start()
    {
        LevelLoader.LazyLoad(string.Empty, 12345, TutorialLevel);
    }

    protected virtual void OnLevelWasLoaded()
    {
        // The loaded name is upper-cased before the comparison, so TutorialLevel must be
        // upper-case to match.
        if (Application.loadedLevelName.ToUpper() == TutorialLevel)
        {
            Instantiate(Resources.Load(UIPrefabPath));
        }
        else
        {
            // Loading any other level destroys the component, and OnDestroy then clears Instance.
            Destroy(gameObject);
        }
    }

    protected virtual void Update() { }

    protected virtual void OnDestroy()
    {
        Instance = null;

        if (Network.peerType == NetworkPeerType.Server)
            Network.Disconnect();
    }



    public void SetupPlayer(Tank tank)
    {
        
        // The scene's spawn node takes priority. The fixed position and rotation fields are only
        // used when that node isn't found.
        GameObject posNode = GameObject.Find(PLAYER_POSITION_NODE);

        if (posNode != null)
        {
            tank.transform.position = posNode.transform.position;
            tank.transform.rotation = posNode.transform.rotation;
        }
        else
        {
            tank.transform.position = PLAYER_POSITION;
            tank.transform.rotation = PLAYER_ROTATION;
        }
    }

    public void ShowEnemy()
    {
        EnemyTank.gameObject.SetActive(true);
    }

    /// <summary>
    /// Holds only the fixed tutorial userid; GenerateTutorialPlayer adds team and tanks to it.
    /// </summary>
    public static Dictionary<string, object> GenerateSessionInfo()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["userid"] = TUTORIAL_ACCOUNT;

        return dict;
    }


    /// <summary>
    /// Turns off the pause sprite, tank input functions, the minimap and its button, the HUD, the
    /// game info panel and the sight's aim hint. The FrontSight is returned so the caller holds the
    /// sight it just muted.
    /// </summary>
    public static FrontSight DisableTankInput()
    {

        TankInput.Instance.PauseSprite.gameObject.SetActive(false);

        TankInput.Instance.EnabledFunction = TankInputFunction.None;
        MiniMap.Instance.gameObject.SetActive(false);   // 停掉 HUD 的小地圖
        MiniMap.Instance.MapBtn.enabled = false;
        TankInput.Instance.HUD.SetActive(false);        // 停掉 HUD 上的動態顯示區塊
        TankInput.Instance.GameInfoPanel.SetActive(false);          // 停掉倒數計時秒數

        FrontSight sight = TankInput.Instance.GetComponent<FrontSight>();
        sight.UIAim.gameObject.SetActive(false);            // 停掉介面上的提示

        return sight;
    }
}
