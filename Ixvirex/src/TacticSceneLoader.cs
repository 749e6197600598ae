/*
 * Loads a tactic battle map from asset bundles, then instantiates the PerformScript prefab that
 * runs the battle. The steps run in a fixed order: scene info, textures, meshes and level, light
 * probes and lightmaps. The scene info fixes how many items the loading panel counts, and each
 * loaded item advances that count. Texture bundles are kept in BundleList until RemoveBundleList
 * is called when the battle ends; the other bundles are unloaded as soon as their contents are
 * applied.
 */
using Ixvirex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

[AddComponentMenu("Tactics/Perform/TacticSceneLoader")]
public static class TacticSceneLoader
{
    /// <summary>
    /// Localization keys of the tips the loading panel shows during loading.
    /// </summary>
    private static readonly string[] TIP_ARRAY =
    {
        "tip014",
        "tip015",
        "tip016",
        "tip017",
        "tip018",
        "tip019",
    };

    #region MemberFileds
    private static SceneInfo mSceneInfo = null;
    /// <summary>
    /// Texture bundles that stay loaded for the whole battle.
    /// </summary>
    private static List<AssetLoader.csBundleUnit> BundleList = new List<AssetLoader.csBundleUnit>();
    //已經Clone過的材質,在載入角色時重複利用,不需要再重新Clone
    private static HashSet<Material> mMatList = new HashSet<Material>();

    //View用
    private static int Progress = 0;
    /// <summary>
    /// The base of 2 counts the scene info load and the level load.
    /// </summary>
    private static int ProgressMax = 2;
    #endregion

    //簡化使用
    private static AssetLibrary InstanceLib { get { return AssetLibrary.Instance; } }

    #region 進入其他地圖場景
    public static void EnterBattleScene()
    {
        // Does nothing unless the perform database allows entering the game.
        bool allow = MonoSingleton<Tactics>.Instance.PerformDatabase.AllowEnterGame;
        if (!allow)
        {
            return;
        }
        EnterBattleScene(TacticsPerformDatabase.GetMapID());
    }

    public static void EnterBattleScene(string sceneID)
    {
        InstanceLib.StartCoroutine(WaitLoadBattlefield(sceneID));
    }

    private static IEnumerator WaitLoadBattlefield(string sceneID)
    {
        //開啟Modal
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Show(Localization2.GetLang("cnt001"),false);
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.ShowTip(TIP_ARRAY,true);
        //下載光照和材質
        yield return InstanceLib.StartCoroutine(SceneInfoLoad(sceneID));
        yield return InstanceLib.StartCoroutine(PreloadTex(sceneID));
        yield return InstanceLib.StartCoroutine(SceneLoad(sceneID));
        yield return InstanceLib.StartCoroutine(LightmapLoad(sceneID));


        // Instantiated only after the level has loaded, so the TacticPerformManager Awake runs
        // against the loaded scene.
        GameObject instanceGo = Object.Instantiate(Resources.Load<GameObject>("Tactics/Prefabs/PerformScript")) as GameObject;
        TacticPerformManager performMgr = instanceGo.GetComponent<TacticPerformManager>();
    }

    private static IEnumerator SceneInfoLoad(string sceneID)
    {
        string infoBundleName = sceneID + "_SceneInfo";
        var sceneInfoBundle = TacticMapAssetLoad(sceneID, infoBundleName);
        yield return InstanceLib.StartCoroutine(sceneInfoBundle.WaitForLoading());
        mSceneInfo = sceneInfoBundle.Target.Load(infoBundleName, typeof(SceneInfo)) as SceneInfo;
        CalculateDownloadNum();
        AssetLibrary.UnLoad(sceneInfoBundle, false);
        // The progress bar is shown only after CalculateDownloadNum has set the total; this step
        // then counts as 1.
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.ShowProgress();
        IncreaseProgress();
    }
    /// <summary>
    /// Total is 2 + textures + light probes if set + each non-empty Far and Near. Example: 3
    /// textures, light probes set, and 2 lightmaps with both Far and one Near gives 2 + 3 + 1 + 3 =
    /// 9.
    /// </summary>
    private static void CalculateDownloadNum()
    {
        ProgressMax = 2;
        Progress = 0;
        ProgressMax += mSceneInfo.TextureArray.Length;
        if (!string.IsNullOrEmpty(mSceneInfo.LightProbes))
        {
            ProgressMax++;
        }
        var infoArray = mSceneInfo.LightmapArray;
        int lightmapsLength = infoArray.Length;
        for (int In = 0; In < lightmapsLength; In++)
        {
            SceneInfo.csLightmap lightmap = infoArray[In];
            if (!string.IsNullOrEmpty(lightmap.Far))
            {
                ProgressMax++;
            }
            if (!string.IsNullOrEmpty(lightmap.Near))
            {
                ProgressMax++;
            }
        }
    }
    private static IEnumerator SceneLoad(string sceneID)
    {

        string sceneBundleName = sceneID + "_Meshes";
        var sceneBundle = TacticMapAssetLoad(sceneID, sceneBundleName);
        yield return InstanceLib.StartCoroutine(sceneBundle.WaitForLoading());
        // Loads the level by name after its mesh bundle is ready, polling each frame until it is
        // done.
        AsyncOperation op = Application.LoadLevelAsync(sceneID);
        while (!op.isDone)
        {
            yield return null;
        }
        AssetLibrary.UnLoad(sceneBundle, false);
        IncreaseProgress();
    }
    /// <summary>
    /// Bundle names are the texture paths' file names without extension; these bundles are kept in
    /// BundleList, not unloaded.
    /// </summary>
    private static IEnumerator PreloadTex(string sceneID)
    {
        string[] texArr = mSceneInfo.TextureArray;
        int num = texArr.Length;
        for (int a = 0; a < num; a++)
        {
            string path = texArr[a];
            string fileName = GetNameWithoutExtension(path);
            var texBundle = TacticMapAssetLoad(sceneID, fileName);
            yield return InstanceLib.StartCoroutine(texBundle.WaitForLoading());
            BundleList.Add(texBundle);
            IncreaseProgress();
        }
    }
    private static IEnumerator LightmapLoad(string levelName)
    {
        List<AssetLoader.csBundleUnit> bundles = new List<AssetLoader.csBundleUnit>();
        // The light probes bundle is loaded only when LightProbes is set, as the progress
        // total only counts it when it is set.
        if (!string.IsNullOrEmpty(mSceneInfo.LightProbes))
        {
            string fileName = GetNameWithoutExtension(mSceneInfo.LightProbes);
            var lightProbesbundle = TacticMapAssetLoad(levelName, fileName);
            bundles.Add(lightProbesbundle);
            yield return InstanceLib.StartCoroutine(lightProbesbundle.WaitForLoading());
            LightmapSettings.lightProbes = lightProbesbundle.Target.mainAsset as LightProbes;
            IncreaseProgress();
        }
        // One LightmapData per entry, even with neither Far nor Near set, so lightmap indices stay
        // aligned with the scene info.
        int count = mSceneInfo.LightmapArray.Length;
        LightmapData[] datas = new LightmapData[count];
        for (int a = 0; a < count; a++)
        {
            datas[a] = new LightmapData();
            SceneInfo.csLightmap lightMapInfo = mSceneInfo.LightmapArray[a];
            //有ligthMap
            if (!string.IsNullOrEmpty(lightMapInfo.Far))
            {
                var farBundle = TacticMapAssetLoad(levelName, GetNameWithoutExtension(lightMapInfo.Far));
                bundles.Add(farBundle);
                yield return InstanceLib.StartCoroutine(farBundle.WaitForLoading());
                datas[a].lightmapFar = farBundle.Target.mainAsset as Texture2D;
                IncreaseProgress();
            }
            if (!string.IsNullOrEmpty(lightMapInfo.Near))
            {
                var nearBundle = TacticMapAssetLoad(levelName, GetNameWithoutExtension(lightMapInfo.Near));
                bundles.Add(nearBundle);
                yield return InstanceLib.StartCoroutine(nearBundle.WaitForLoading());
                datas[a].lightmapNear = nearBundle.Target.mainAsset as Texture2D;
                IncreaseProgress();
            }
        }
        // Every lightmap is applied as non-directional.
        LightmapSettings.lightmapsMode = LightmapsMode.NonDirectional;
        LightmapSettings.lightmaps = datas;

        UnloadList(bundles, false);
    }
    /// <summary>
    /// Drops the scene info and the cached material set, and unloads the held texture bundles with
    /// unloadAll true.
    /// </summary>
    public static void RemoveBundleList()
    {
        mSceneInfo = null;
        mMatList.Clear();

        UnloadList(BundleList, true);
    }
    #endregion
    static void IncreaseProgress()
    {
        // Progress advances even when no Tactics instance exists to display it.
        Progress++;
        if (MonoSingleton<Tactics>.Instance == null) { return; }
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.SetProgress(Progress, ProgressMax);
    }
    private static AssetLoader.csBundleUnit TacticMapAssetLoad(string sceneID, string fileName)
    {
        return AssetLoader.Instance.LoadTacticMapAsset(sceneID, fileName);
    }
    private static string GetNameWithoutExtension(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }
    private static void UnloadList(List<AssetLoader.csBundleUnit> bundles, bool unloadAll)
    {
        AssetLibrary.UnloadList(bundles, unloadAll);
        // The list is cleared after unloading, so the same bundles are not unloaded twice.
        bundles.Clear();
    }
}
