/*
 * Downloads and caches the map asset bundles that are not yet ready, while showing a flickering
 * panel with a smoothed percentage. Initial adds the prefab to the lobby popup panel once and
 * keeps it across scene loads. Start sorts the missing maps by a fixed map order and runs a
 * coroutine that tries each download location in turn. When every file has been tried, the
 * fade-out tween plays, and its completion calls Cancel, which destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using System;

#region Asset Bundle

public class MapDownloader : MonoSingleton<MapDownloader>
{
    /// <summary>内建地图，以资源形式打进工程。</summary>
    public static List<string> BuiltInMap = new List<string>(new string[] {
        "S010"});

    private static List<string> MapSequenceList = new List<string>(new string[] {
        "S011", "S013", "S014", "S015"});

    [SerializeField]
    private dfTweenVector3 m_FadeIn, m_FadeOut;
    [SerializeField]
    private dfPanel m_TweenPanel;
    [SerializeField]
    private dfLabel m_ProgressLabel;

    private WWW mWWW;
    /// <summary>
    /// mTargetProgress is the overall fraction reported by the downloads, and mCurProgress is the
    /// smoothed value shown on the label.
    /// </summary>
    private float mCurProgress, mTargetProgress;

    private const string PREFAB_PATH = "Prefab/Lobby/DfMapDownloader";

    public static void Initial()
    {
        // Returns early if an instance already exists, so repeated calls add only one downloader.
        if (MonoSingleton<MapDownloader>.Instance != null)
        {
            return;
        }

        GameObject prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;

        dfPanel rootPanel = MonoSingleton<Lobby2>.Instance.Panels.PopupPanel;
        dfControl control = rootPanel.AddPrefab(prefab);
        control.SendToBack();

        // Keeps the downloader alive across scene loads so downloads keep running.
        DontDestroyOnLoad(control.gameObject);
    }

    protected override void Awake()
    {
        base.Awake();

        m_FadeOut.TweenCompleted += OnFadeOutTweenCompleted;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_FadeOut.TweenCompleted -= OnFadeOutTweenCompleted;
    }

    void Start()
    {
        // With no bundle data, Start returns without fading in or destroying the object.
        if (CsvDownloader.assetBundleData == null)
        {
            return;
        }

        var downloadList = CsvDownloader.assetBundleData.GetNonReadyMapData(d => AssetLoader.IsCached(d.Type, d.Name));
        NotifyProgressHandler(0, 0, 0, downloadList.Count);

        var prioList = GetDownloadPriority(downloadList);
        if (prioList.Count > 0)
        {
            PlayFadeIn();
            StartCoroutine(CoCacheAssetBundle(prioList));
        }
        else
        {
            Cancel();
        }
    }

    void Update()
    {
        FlickerEffect();
        UpdateProgres();
    }

    void FlickerEffect()
    {
        // PingPong makes the opacity run from 0 to 1 and back, a full cycle every two seconds.
        m_TweenPanel.Opacity = Mathf.PingPong(Time.time, 1);
    }

    void UpdateProgres()
    {
        // Each frame closes 60% of the remaining gap: from 0 toward 0.5 the shown value goes 0.3,
        // then 0.42, then 0.468.
        var value = Mathf.Lerp(mCurProgress, mTargetProgress, 0.6f);
        if (mCurProgress != value)
        {
            mCurProgress = value;
            m_ProgressLabel.Text = string.Format("({0:P})", mCurProgress);
        }
    }



    #region AssetBundle

    IEnumerator CoCacheAssetBundle(List<AssetBundleData> downloadList)
    {
        for (var i = 0; i < downloadList.Count; i++)
        {
            var data = downloadList[i];

            // Tries each download location in order, stopping at the first one with no error; if
            // all of them fail, the file is skipped and the loop moves on.
            for (var tryIndex = 0; tryIndex < AssetLoader.LocationNum; tryIndex++)
            {
                string path = GetPath(data, tryIndex);

                // Passing the version lets Unity reuse a cached bundle of the same version instead
                // of downloading it again.
                mWWW = WWW.LoadFromCacheOrDownload(path, data.Version);

                while (!mWWW.isDone)
                {
                    var progress = mWWW.progress;
                    // Overall progress counts finished files plus the current file's fraction:
                    // with 4 files, i = 1 and progress 0.5, it is 1.5 / 4 = 0.375.
                    NotifyProgressHandler(progress, (i + progress) / downloadList.Count, i, downloadList.Count);

                    yield return null;
                }

                // Progress is reported as complete for this file before the error is checked, so a
                // failed attempt also counts as done.
                NotifyProgressHandler(1, (i + 1f) / downloadList.Count, i + 1, downloadList.Count);

                if (string.IsNullOrEmpty(mWWW.error))
                {
                    DisposeWWW();
                    break;
                }

                DownloadFail(path, mWWW.error);
                DisposeWWW();
            }
        }

        PlayFadeOut();
    }

    #endregion

    void DownloadFail(string url, string error)
    {
        Debug.LogError(string.Format("DownloadFail url:{0} error:{1}", url, error));
    }

    void NotifyProgressHandler(float fileProgress, float totalProgress, int completedCount, int fileCount)
    {
        // A NaN total leaves the previous target unchanged.
        if (!float.IsNaN(totalProgress))
        {
            mTargetProgress = totalProgress;
        }
    }

    void PlayFadeIn()
    {
        m_FadeIn.Play();
    }

    void PlayFadeOut()
    {
        m_FadeOut.Play();
    }

    void OnFadeOutTweenCompleted(dfTweenPlayableBase sender)
    {
        Cancel();
    }

    public void Cancel()
    {
        // Coroutines are stopped first so the download loop cannot touch the WWW after it is
        // disposed.
        StopAllCoroutines();

        DisposeWWW();

        Destroy(gameObject);
    }

    void DisposeWWW()
    {
        if (mWWW != null)
        {
            mWWW.Dispose();
            mWWW = null;
        }
    }

    string GetPath(AssetBundleData data, int index)
    {
        // Builds the location's base URL followed by "Type/Name.unity3d".
        return string.Format("{0}{1}/{2}.unity3d", AssetLoader.GetAssetURL(index), data.Type, data.Name);
    }

    public static bool IsBuiltInMap(string _levelName)
    {
        return BuiltInMap.Exists(c => c == _levelName);
    }

    public static List<AssetBundleData> GetDownloadPriority(List<AssetBundleData> _list)
    {
        // Strips "Map/" from the type, so "Map/S013" ranks as S013 at index 1. OrderBy is stable,
        // so maps with equal rank keep their input order.
        var rtn = _list.OrderBy(n => GetMapPriority(n.Type.Replace("Map/", string.Empty)));
        return rtn.ToList();
    }

    public static int GetMapPriority(string _mapName)
    {
        for (int i = 0; i < MapSequenceList.Count; i++)
        {
            if (MapSequenceList[i] == _mapName)
            {
                return i;
            }
        }

        // Maps that are not in the sequence list get the highest rank, so they download last.
        return int.MaxValue;
    }
}

#endregion
