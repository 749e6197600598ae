/*
 * Loads a battle map and then joins or hosts the Unity network game. The static LazyLoad is the
 * entry point. It ignores calls while mIsLoading is set, reuses a surviving LevelLoader object as
 * a reconnect, or creates the prefab and starts either the built-in coroutine or the asset-bundle
 * coroutine. The bundle path loads the map's SceneInfo, then its textures, meshes and the shared
 * game assets, fades out the match UI and switches scene. OnLevelWasLoaded then releases the old
 * bundles, applies lighting, spawns the camera, UI and effects, waits for their singletons, sets
 * up scene objects and connects. Bundles are tracked in static lists so they outlive the scene
 * change.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;
using Ixvirex;
using DecalSystem;


public class LevelLoader : MonoBehaviour
{
	/************************************************************/

	private static string mLastLevel;
	/// <summary>
	/// Name of the scene that was active when the last full load began; OnLevelWasLoaded compares
	/// it with the new scene to decide whether to release old bundles.
	/// </summary>
	public static string LastLevel { get { return mLastLevel; } }

	/// <summary>
	/// Stays null for built-in maps, which tells OnLevelWasLoaded to skip loading lightmaps and
	/// probes.
	/// </summary>
	private static SceneInfo mCurrentSceneInfo;

	/// <summary>
	/// Bundles from the previous map; UnloadLevel and UnLoadAssetBundle release them and rotate
	/// mCurrentBundles into this list.
	/// </summary>
	public static List<AssetLoader.csBundleUnit> mLastBundles;
	public static List<AssetLoader.csBundleUnit> mCurrentBundles;

	/// <summary>
	/// Static, so after one load the tank effect data is kept and CoLoadTankEffects returns at once
	/// when both fields are set.
	/// </summary>
	public static SmokePlumeData TankSmokeData;
	public static TrailData TankTrackTrailData;

	public GameObject CameraPrefab;
	public GameObject UGUIPrefab;
	public GameObject UIPrefab;
	public GameObject GameEffectPrefab;

    public Canvas m_Canvas;
    public CanvasGroup m_CanvasGroup;

	/************************************************************/

	private string mServerAddress;
	private int mServerPort;
	private bool mIsReconnect;
	private bool mSocketExists;

	/// <summary>
	/// OnFailedToConnect increments this before checking it: failures one and two send
	/// client2judge_err, and the third raises it to 4 and gives up.
	/// </summary>
	private int mConnectCount = 1;

	/// <summary>
	/// Progress counters; mTextureRequest also feeds the denominator in CoLoadGameAssets, so it is
	/// still 0 there for built-in maps.
	/// </summary>
	private int mTextureComplete = 0;
	private int mTextureRequest = 0;

	private GameObject mUICamera;

	/// <summary>
	/// Static guard against overlapping loads; it is cleared right after Application.LoadLevel is
	/// called, or right after reconnect setup.
	/// </summary>
	private static bool mIsLoading = false;

    // 讓 GameDataMgr 能存取正在載入中/已載入 的地圖名稱 
    private static string mLastMap = string.Empty;
    public static string LastMap { get { return mLastMap; } }

	public static void LazyLoad(string ip, int port, string levelName)
	{
		if (mIsLoading == true)
			return;

		mIsLoading = true;
		MainGame.ClearData();
		if (MapDownloader.Instance != null)
			MapDownloader.Instance.Cancel();
        
        // 於事件 init map successful 時，將會把得到的地圖名稱設置給 GameDataMgr 
        mLastMap = levelName;

        // The loader uses DontDestroyOnLoad, so finding an existing object means a previous load
        // is still alive; that case only redoes the network connection.
        bool GoBeReconnected = false;
        string LevelLoaderName = typeof(LevelLoader).ToString();
        GameObject Go = GameObject.Find(LevelLoaderName);
        if (Go == null)
        {
            Go = Instantiate(Resources.Load("Prefab/LevelLoaderV3")) as GameObject;
            Go.name = LevelLoaderName;
        }
        else
        {
            GoBeReconnected = true;
        } // LevelLoaderV3

		// The connection fields are set before any coroutine starts, because SetupUnityNetwork and
		// SceneInit read them later.
		LevelLoader loader = Go.GetComponent<LevelLoader>() ;
		loader.mServerAddress = ip;
		loader.mServerPort = port;
        loader.mIsReconnect = GoBeReconnected;
        
        if (GoBeReconnected == true) 
        {
			loader.SetupUnityNetwork();
			mIsLoading = false;
        }
        else
        {
			// Recorded before switching scenes so OnLevelWasLoaded can tell a real scene change
			// from a reload of the same scene.
			mLastLevel = Application.loadedLevelName;

            if (MapDownloader.IsBuiltInMap(levelName))
            {
                mCurrentSceneInfo = null;
                loader.StartCoroutine(loader.CoLevelLoadBuiltIn(levelName));
            }
            else
            {
                loader.StartCoroutine(loader.CoLevelLoad(levelName));
            }            
        }
	}

	/// <summary>
	/// The bundle lists are created only when null, so lists filled by an earlier loader survive.
	/// The GoToLobby subscription is removed again in OnDestroy.
	/// </summary>
	void Awake()
	{
		if (mLastBundles == null) 
			mLastBundles = new List<AssetLoader.csBundleUnit>();

		if (mCurrentBundles == null)
			mCurrentBundles = new List<AssetLoader.csBundleUnit>();

        DontDestroyOnLoad(this.gameObject);

        if (GameFlowMgr.Instance == null)
        {
            Instantiate(Resources.Load("Prefab/GameFlowMgr"));
        }
        
		Client.Instance.OnSessionStatus += GoToLobby;
	}

	IEnumerator CoLevelLoadBuiltIn(string levelName)
	{
		// Built-in maps skip the map bundles, but they still need the shared effect and scene-item
		// bundles.
		yield return StartCoroutine(CoLoadGameAssets());

		if (BattleMatchUI.Instance != null)
		{
			BattleMatchUI.Instance.FadeOut();

			// Polls each frame until the fade reports Ready, then destroys the match UI.
			while (!BattleMatchUI.Instance.Ready)
			{
				yield return 0;
			}

			Destroy(BattleMatchUI.Instance.BattleMatchUIObj);
		}

        // 讓 Camera 轉場後不會露出來源地圖
        m_CanvasGroup.alpha = 1;
        m_Canvas.sortingOrder = 100;
        
		// 轉場
		Application.LoadLevel(levelName);
		// Cleared as soon as the load is requested, not when the new scene finishes loading.
		mIsLoading = false;
	} // CoLevelLoadBuiltIn

	/// <summary>
	/// Unity calls this after each scene load; as a coroutine it can wait on the lighting and
	/// effect loads.
	/// </summary>
	IEnumerator OnLevelWasLoaded()
	{
        string currentLevel = Application.loadedLevelName;
		// UnloadLevel(false) releases the previous map's bundles and moves this map's bundles into
		// mLastBundles.
		if (mLastLevel != currentLevel)
			UnloadLevel(false);

        // 在 NewLogin/NewLobby 時就不需要讀取場景用的資料
        // 故特別於在 OnLevelWasLoaded 時以 此部分 約略抹掉
        // 以免造成部分情況下 AssetBundleManifest 與 .Assetbundle 檔對應不上
        if (currentLevel == "NewLogin" || 
            currentLevel == "NewLobby") {
            // Leaving for login or lobby destroys the loader, and OnDestroy then unsubscribes
            // GoToLobby.
            Destroy(this.gameObject);
            yield break; 
        }
        
        Funnel.Log(Funnel.Node.enter_game_scene_success);
		GoogleTracker.LogScreen("遊戲場景");
		GoogleTracker.StartMeasureSpeed();

		// Whether a /Socket object exists decides the judge handshakes in OnFailedToConnect and
		// how SceneInit picks the game mode.
		mSocketExists = (GameObject.Find("/Socket") != null);
        
		PlayBattleMusic();
		if (mCurrentSceneInfo != null)
		{
			yield return StartCoroutine(CoLoadSceneLight(currentLevel));
		}

		// These prefabs create the singletons that CoSetupScene waits for.
		Instantiate(CameraPrefab);
		Instantiate(UGUIPrefab);
		Instantiate(GameEffectPrefab);

		ScoreMgr.Initial();
		InitEffectMaker();

		yield return StartCoroutine(CoLoadTankEffects());

		// 可以讀地圖摸資料了，進入遊戲
		StartCoroutine(CoSetupSceneUnityNetwork());

		LevelLoader.UnLoadAssetBundle();
	}

	private void PlayBattleMusic()
	{
		SoundMgr.PlayMusic("battle_OGG", true);
	}

	void InitEffectMaker()
	{
		EffectMaker effectMaker = EffectMaker.Instance;
		effectMaker.ContainerTs = ObjectPoolManager.Instance.EffectContainer;
	}

	/// <summary>
	/// Hosting started successfully, so the loader's work is done.
	/// </summary>
	void OnServerInitialized(NetworkPlayer server)
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Reports success to the judge with [1] before the loader removes itself.
	/// </summary>
	void OnConnectedToServer()
	{
		NetworkManager.Instance.WriteSocket("client2judge_res [1]");
		
		Destroy(gameObject);
	}

	void OnFailedToConnect(NetworkConnectionError error)
	{
		if (mSocketExists)
		{
			mConnectCount++;
			if (mConnectCount < 4)
			{
				NetworkManager.Instance.WriteSocket("client2judge_err");
				return;
			}

			NetworkManager.Instance.WriteSocket("client2judge_res [0]");
			Destroy(gameObject);
			SceneMgr.LoadLevel("NewLogin");
		}
		else
		{
			Destroy(gameObject);
			SceneMgr.LoadLevel("Menu");
		}
	}

	IEnumerator CoLevelLoad(string levelName)
	{
		// Start time for the analytics timing of the map download.
		float time = Time.realtimeSinceStartup;

		string infoBundleName = levelName + "_SceneInfo";
		AssetLoader.csBundleUnit infoBundle = AssetLoader.Instance.LoadSceneAsset(levelName, infoBundleName);
		mCurrentBundles.Add(infoBundle);
		yield return StartCoroutine(infoBundle.WaitForLoading());
		// SceneInfo must be ready before CoLoadSceneTexture, which reads its TextureArray.
		mCurrentSceneInfo = infoBundle.Target.Load(infoBundleName, typeof(SceneInfo)) as SceneInfo;

		yield return StartCoroutine(CoLoadSceneTexture(levelName));

		// Load One asset by LazyLoad
		string sceneBundleName = levelName + "_Meshes";
		AssetLoader.csBundleUnit levelBundle = AssetLoader.Instance.LoadSceneAsset(levelName, sceneBundleName);
		mCurrentBundles.Add(levelBundle);
		yield return StartCoroutine(levelBundle.WaitForLoading());

		yield return StartCoroutine(CoLoadGameAssets());

		GoogleTracker.AssetLoadTiming(Time.realtimeSinceStartup - time, "地圖資源下載", levelName);

		// Loads every asset in the meshes bundle before the scene switch.
		levelBundle.Target.LoadAll();

		if (BattleMatchUI.Instance != null)
		{
			BattleMatchUI.Instance.FadeOut();

			while (!BattleMatchUI.Instance.Ready)
			{
				yield return 0;
			}

			Destroy(BattleMatchUI.Instance.BattleMatchUIObj);
		}

        // 讓 Camera 轉場後不會露出來源地圖
        m_CanvasGroup.alpha = 1;
        m_Canvas.sortingOrder = 100;
		
        // 轉場
		Application.LoadLevel(levelName);
		mIsLoading = false;
	}

	IEnumerator CoLoadTankEffects()
	{
		if(TankSmokeData != null && TankTrackTrailData != null)
			yield break;

		var new_effect = AssetLoader.Instance.Load(AssetLoader.AssetFolder.NewEffect, "NewEffect");
		if (new_effect != null)
		{
			yield return StartCoroutine(new_effect.WaitForLoading());

			if (new_effect.Target != null)
			{
				var bundle = new_effect.Target;
				var req = bundle.LoadAsync("TankSmokeTrail", typeof(SmokePlumeData));
				// Waits for each async load to finish before reading req.asset.
				while(!req.isDone)
					yield return req;

				TankSmokeData = req.asset as SmokePlumeData;

				req = bundle.LoadAsync("TankTrackTrail", typeof(TrailData));
				while(!req.isDone)
					yield return req;

				TankTrackTrailData = req.asset as TrailData;
			}
		}
	}

	IEnumerator CoLoadSceneTexture(string levelName)
	{
		// Textures are loaded one after another, because each bundle is awaited before the next
		// one is requested.
		mTextureRequest = mCurrentSceneInfo.TextureArray.Length;
		foreach (string path in mCurrentSceneInfo.TextureArray)
		{
			AssetLoader.csBundleUnit textureBundle = AssetLoader.Instance.LoadSceneAsset(levelName, GetName(path));
			mCurrentBundles.Add(textureBundle);
			yield return StartCoroutine(CoTextureLoader(textureBundle));
		}

		while (mTextureComplete < mTextureRequest)
		{
			yield return null;
		}
	}

	IEnumerator CoTextureLoader(AssetLoader.csBundleUnit textureBundle)
	{
		while (!textureBundle.IsDone)
		{
			if (BattleMatchUI.Instance != null)
				BattleMatchUI.Instance.SubProgressBar.value = textureBundle.Progress;

			yield return 0;
		}

		yield return textureBundle.WaitForLoading();
		mTextureComplete++;

		if (BattleMatchUI.Instance != null)
		{
			// With 3 textures and 2 game assets, the second finished texture gives 2/5 = 0.4 and
			// the label (2/5).
			BattleMatchUI.Instance.MainProgressBar.value = (float)mTextureComplete / (mTextureRequest + mGameAssets.Length);
			BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", mTextureComplete, mTextureRequest + mGameAssets.Length);
		}
	}

	IEnumerator CoLoadSceneLight(string levelName)
	{
		// GetName strips the folder and extension, so a path's file name is used as its bundle
		// name.
		AssetLoader.csBundleUnit lightProbesbundle = AssetLoader.Instance.LoadSceneAsset(levelName, GetName(mCurrentSceneInfo.LightProbes));
		mCurrentBundles.Add(lightProbesbundle);
		yield return StartCoroutine(lightProbesbundle.WaitForLoading());
		LightmapSettings.lightProbes = lightProbesbundle.Target.mainAsset as LightProbes;

		int count = mCurrentSceneInfo.LightmapArray.Length;

		LightmapData[] datas = new LightmapData[count];

		// Every slot gets a LightmapData even when both Far and Near are empty, so the array
		// length matches LightmapArray.
		for (int i = 0; i < count; ++i)
		{
			datas[i] = new LightmapData();
			SceneInfo.csLightmap lightMapInfo = mCurrentSceneInfo.LightmapArray[i];

			if (!string.IsNullOrEmpty(lightMapInfo.Far))
			{
				AssetLoader.csBundleUnit farBundle = AssetLoader.Instance.LoadSceneAsset(levelName, GetName(lightMapInfo.Far));
				mCurrentBundles.Add(farBundle);
				yield return StartCoroutine(farBundle.WaitForLoading());
				datas[i].lightmapFar = farBundle.Target.mainAsset as Texture2D;
			}

			if (!string.IsNullOrEmpty(lightMapInfo.Near))
			{
				AssetLoader.csBundleUnit nearBundle = AssetLoader.Instance.LoadSceneAsset(levelName, GetName(lightMapInfo.Near));
				mCurrentBundles.Add(nearBundle);
				yield return StartCoroutine(nearBundle.WaitForLoading());
				datas[i].lightmapNear = nearBundle.Target.mainAsset as Texture2D;
			}
		}

		LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
		LightmapSettings.lightmaps = datas;
	}

	IEnumerator CoSetupSceneUnityNetwork()
	{
		yield return StartCoroutine(CoSetupScene());
		SetupUnityNetwork();
	}

	IEnumerator CoSetupScene()
	{
		// Polls once per frame until all four singletons from the instantiated prefabs exist.
		while (TankCamera.Instance == null
			|| UGUISingleton<U_TankInput>.Instance == null
			|| MonoSingleton<GameEffectMgr>.Instance == null
			|| MonoSingleton<ScoreMgr>.Instance == null)
		{
			yield return null;
		}

		SceneInit();
	}

	/// <summary>
	/// Needs both a Position object and a SceneRoot object; if either is missing it returns early
	/// and every later step is skipped.
	/// </summary>
	void SceneInit()
	{
		string path = "Position";
		GameObject positionRoot = GameObject.Find(path);
		if (positionRoot == null)
			return;

		if (mSocketExists)
		{
			// Without a server address this client is the host, so the game mode comes from Judge;
			// otherwise it comes from Client.
			if (string.IsNullOrEmpty(mServerAddress))
			{
				MainGame.InGameMode = Judge.Instance.InGameMode;
			}
			else
			{
				MainGame.InGameMode = Client.Instance.InGameMode;
			}
		}
		else
		{
			MainGame.GameStarted = true;
		}

		path = "SceneRoot";
		GameObject root = GameObject.Find(path);
		if (root == null)
			return;

		// Map is added to the scene root and handed to GameFlowMgr.
		GameFlowMgr.Instance.Map = root.AddComponent<Map>();

		// 設置背景顏色
		StageTextureCollector collector = root.GetComponent<StageTextureCollector>();
		if (collector != null)
		{
			TankCamera.Instance.SetClearColor(collector.Info.CameraClearColor);
		}

		SetupDestroyableObject(root);
	}

	private void SetupBase(GameObject root)
	{
	}

	private void SetupCamp(GameObject root)
	{
	}
	
	/// <summary>
	/// Each child of the Destroy object needs both a normal and a broken child, and the normal one
	/// needs a Collider somewhere below it.
	/// </summary>
	private void SetupDestroyableObject(GameObject root)
	{
		GameObject go = TankTools.FindGameObjectS(root, "Destroy");
		if (go == null)
			return;

		for (int i = 0, count = go.transform.childCount; i < count; ++i)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			// Children are renamed by index, e.g. destroy_0 and destroy_1, so each destroyable
			// object has its own name.
			child.name = "destroy_" + i;

			string stateName = "normal";
			GameObject normal = TankTools.FindGameObject(child, stateName);
			StateObject stateObject = normal.AddComponent<StateObject>();
			stateObject.StateName = stateName;

			Collider collider = normal.GetComponentInChildren<Collider>();
			collider.gameObject.AddComponent<CollisionBehaviour>();

			stateName = "broken";
			GameObject broken = TankTools.FindGameObject(child, stateName);
			stateObject = broken.AddComponent<StateObject>();
			stateObject.StateName = stateName;
			
			child.AddComponent<DestroyableObject>();
		}
	}

	private void SetupUnityNetwork()
	{
        // With an empty address this instance hosts on mServerPort with up to 16 connections and
        // no NAT; otherwise it connects to the given server.
        if (mServerAddress == string.Empty) 
        {
		    Network.InitializeSecurity();
		    Network.InitializeServer(16, mServerPort, false);
        } 
        else 
        {
            Network.Connect(mServerAddress, mServerPort);
        }
	}

	private void GoToLobby(int r, string[] msg)
	{
		// LobbyMain.version < 4.0.0的時候，它不負責通知人數，則不能進入新大廳
		if (Socket.SocketExists)
		{
			SceneMgr.LoadLevel("NewLobby");
		}
	}

	void OnDestroy()
	{
		Client.Instance.OnSessionStatus -= GoToLobby;
	}

	IEnumerator CoLoadGameAssets()
	{
		// Built-in maps have no textures, so the total is 2 and the label starts at (0/2).
		int total = mTextureRequest + mGameAssets.Length;
		if (BattleMatchUI.Instance != null)
			BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", 0, total);

		for (int i = 0; i < mGameAssets.Length; ++i)
		{
			AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(mGameAssets[i], mGameAssets[i].ToString());
			while (!unit.IsDone)
			{
				if (BattleMatchUI.Instance != null)
					BattleMatchUI.Instance.SubProgressBar.value = unit.Progress;

				yield return 0;
			}

			if (BattleMatchUI.Instance != null)
			{
				// With 3 textures, finishing the first game asset (i = 0) gives progress 4 of a
				// total of 5.
				int progress = mTextureRequest + i + 1;
				BattleMatchUI.Instance.SubProgressBar.value = 1.0f;
				BattleMatchUI.Instance.MainProgressBar.value = (float)progress / total;
				BattleMatchUI.Instance.PercentageLabel.text = string.Format("({0}/{1})", progress, total);
			}
		}

		Funnel.Log(Funnel.Node.download_game_asset_end);
	}

	private string GetName(string s)
	{
		return Path.GetFileNameWithoutExtension(s);
	}

	/// <summary>
	/// Releases the previous level's minimap and bundles. When unloadCurrnet is true it also
	/// releases the current bundles. In both cases the current list becomes the new mLastBundles
	/// and a fresh list is started.
	/// </summary>
	public static void UnloadLevel(bool unloadCurrnet)
	{
		if (!string.IsNullOrEmpty(mLastLevel))
		{
			AssetLibrary.UnLoad("MiniMap_" + mLastLevel, true);
		}

		if (mLastBundles != null)
		{
			foreach (var unit in mLastBundles)
			{
				AssetLibrary.UnLoad(unit, true);
			}
		}

		if (unloadCurrnet)
		{
			if (mCurrentBundles != null)
			{
				foreach (var unit in mCurrentBundles)
				{
					AssetLibrary.UnLoad(unit, true);
				}
			}

			mCurrentBundles = new List<AssetLoader.csBundleUnit>();
		}

		mLastBundles = mCurrentBundles;
		mCurrentBundles = new List<AssetLoader.csBundleUnit>();
	}

	public static void UnLoadAssetBundle()
	{
		// Concat keeps references to the two old lists, so replacing the fields below does not
		// change what gets unloaded.
		var allUnregisters = mLastBundles.Concat(mCurrentBundles);

        // clear cache
        mLastBundles = new List<AssetLoader.csBundleUnit>();
        mCurrentBundles = new List<AssetLoader.csBundleUnit>();
        
        AssetLibrary.UnloadList(allUnregisters);
        // Called after the bundle unload so that assets no longer referenced are freed as well.
        Resources.UnloadUnusedAssets();
    }

	/************************************************************/

	private AssetLoader.AssetFolder[] mGameAssets = new AssetLoader.AssetFolder[]
	{
		AssetLoader.AssetFolder.NewEffect,
		AssetLoader.AssetFolder.SceneItem,
	};
}
