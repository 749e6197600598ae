/*
 * Downloads and caches the map asset bundles that CsvDownloader.assetBundleData reports as not
 * ready, in a fixed map priority order, while a blinking indicator shows a smoothed percentage.
 * Initial adds a single prefab copy under the lobby's top UI and keeps it across scene loads.
 * Start builds and sorts the list, then runs CoCacheAssetBundle, or destroys the object when the
 * list is empty. The coroutine sets a target progress that Update eases toward every frame. After
 * the last bundle it plays the fade-out, and completion of the fade-out calls Cancel, which
 * disposes the request and destroys the object. BuiltInMap and the static priority helpers can be
 * used without an instance.
 */
using UnityEngine;
using System;
using System.Collections;
using DaikonForge.Tween.Components;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace Ixvirex.Tank.UI.V3
{
    public class MapDownloader : MonoSingleton<MapDownloader>
    {
        const string PREFAB_PATH = "Prefab/Lobby3/MapDownloader";

        /// <summary>場景尚未下載也不會下載的名單</summary>
        public static List<string> BuiltInMap = new List<string>{"S010"};

        /// <summary>場景下載優先順序</summary>
        private static List<string> MapSequenceList = new List<string>()
        {
            {"S011"},
            {"S013"},
            {"S014"},
            {"S015"},
        };

        /// <summary>淡入動畫元件</summary>
        [SerializeField]
        private TweenVector2Property m_FadeIn;

        /// <summary>淡出動畫元件</summary>
        [SerializeField]
        private TweenVector2Property m_FadeOut;

        /// <summary>下載指示燈</summary>
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        /// <summary>進度文字</summary>
        [SerializeField]
        private Text m_ProgressText;

        /// <summary>
        /// Holds the request in flight, so Cancel can dispose of it in the middle of a download.
        /// </summary>
        private WWW mWWW = null;

        /// <summary>資源目前下載進度</summary>
        private float mCurProgress;

        /// <summary>資源目標下載進度</summary>
        private float mTargetProgress;

        public static void Initial()
        {
            // While an instance exists, further calls do nothing.
            if (MonoSingleton<MapDownloader>.Instance != null)
                return;

            GameObject prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
            GameObject go = uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, prefab);

            if (go != null)
            {
                // Moved to the last sibling so it draws above the other children of UITop.
                go.GetComponent<RectTransform>().SetAsLastSibling();
                DontDestroyOnLoad(go);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Unsubscribed in OnDestroy.
            this.m_FadeOut.TweenCompleted += OnFadeOutTweenCompleted;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.m_FadeOut.TweenCompleted -= OnFadeOutTweenCompleted;
        }

        void Start()
        {
            if (CsvDownloader.assetBundleData == null)
                return;

            // The predicate handed in checks AssetLoader's cache for each bundle's type and name.
            List<AssetBundleData> downloadList = CsvDownloader.assetBundleData .GetNonReadyMapData(d => AssetLoader.IsCached(d.Type, d.Name));
            // Resets the target progress to 0 before any download starts.
            NotifyProgressHandler(0f, 0f, 0, downloadList.Count);

            List<AssetBundleData> downloadListPriority = GetDownloadPriority(downloadList);

            if (downloadListPriority.Count > 0)
            {
                PlayFadeIn();
                StartCoroutine(CoCacheAssetBundle(downloadListPriority));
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

        /// <summary>
        /// 播放閃爍動畫效果
        /// </summary>
        private void FlickerEffect()
        {
            // PingPong over a length of 1 takes alpha from 0 to 1 and back every two seconds.
            m_CanvasGroup.alpha = Mathf.PingPong(Time.time, 1);
        }

        /// <summary>
        /// 更新下載進度值
        /// </summary>
        private void UpdateProgres()
        {
            // Each frame covers 60% of the remaining gap, so a target of 0.5 from 0 gives 0.3,
            // 0.42, 0.468 and so on; the speed depends on frame rate. The text uses the P format,
            // a percent with two decimals, and stops changing once the lerp returns exactly the
            // current value.
            float updateValue = Mathf.Lerp(mCurProgress, mTargetProgress, 0.6f);
            if (mCurProgress != updateValue)
            {
                mCurProgress = updateValue;
                m_ProgressText.text = string.Format("({0:P})", mCurProgress);
            }
        }

        private IEnumerator CoCacheAssetBundle(List<AssetBundleData> downloadList)
        {
            for (int i = 0; i < downloadList.Count; i++)
            {
                AssetBundleData data = downloadList[i];

                // Each bundle is tried at location indexes 0 up to AssetLoader.LocationNum,
                // stopping at the first success. If every location fails, each error is logged and
                // the loop moves on to the next bundle.
                for (
                    int tryIndex = 0;
                    tryIndex <  AssetLoader.LocationNum;
                    tryIndex++)                
                {
                    string url = GetPath(data, tryIndex);
                    // With a version number, Unity returns the cached bundle when that version is
                    // already cached, and otherwise downloads the bundle and caches it.
                    mWWW =  WWW.LoadFromCacheOrDownload(
                        url,
                        data.Version);

                    while (mWWW.isDone == false)
                    {
                        float progress = mWWW.progress;
                        // Overall progress is (bundle index + file progress) / bundle count: the
                        // second of four bundles at half done gives (1 + 0.5) / 4 = 0.375.
                        NotifyProgressHandler(progress, (i + progress) / downloadList.Count, i, downloadList.Count);
                        yield return null;
                    }

                    // 保證進度一定是 (1.0, 1.0)
                    NotifyProgressHandler(1f, (float)(i + 1) / (float)downloadList.Count, i + 1, downloadList.Count);

                    // An empty or null error counts as success; the request is released before the
                    // next bundle starts.
                    if (string.IsNullOrEmpty(mWWW.error))
                    {
                        DisposeWWW();
                        break;
                    }
                    else
                    {
                        DownloadFail(url, mWWW.error);
                        DisposeWWW();
                    }                    
                }
            }

            // Plays whether or not every bundle succeeded.
            PlayFadeOut();
        }

        private void NotifyProgressHandler(float fileProgress, float totalProgress, int completedCount, int fileCount)
        {
            // A NaN total is ignored and the previous target is kept.
            if (float.IsNaN(totalProgress) == false)
            {
                mTargetProgress = totalProgress;
            }
        }

        private void DownloadFail(string url, string error)
        {
            Debug.LogError(string.Format("DownloadFail url:{0} error:{1}", url, error));
        }

        /// <summary>
        /// 播放淡入動畫
        /// </summary>
        private void PlayFadeIn()
        {
            m_FadeIn.Play();
        }

        /// <summary>
        /// 播放淡出動畫
        /// </summary>
        private void PlayFadeOut()
        {
            m_FadeOut.Play();
        }

        private void OnFadeOutTweenCompleted(TweenPlayableComponent sender)
        {
            Cancel();
        }

        /// <summary>
        /// Also called by Start when there is nothing to download, and by the fade-out's
        /// completion.
        /// </summary>
        public void Cancel()
        {
            StopAllCoroutines();
            
            DisposeWWW();
            
            GameObject.Destroy(gameObject);
        }

        private void DisposeWWW()
        {
            if (mWWW != null)
            {
                mWWW.Dispose();
                mWWW = null;
            }
        }

        private string GetPath(AssetBundleData data, int index)
        {
            // For a Type such as Map/S011, the URL is the location's base URL followed by
            // Map/S011/, the bundle name and .unity3d.
            return string.Format("{0}{1}/{2}.unity3d", AssetLoader.GetAssetURL(index), data.Type, data.Name);
        }


        public static  bool IsBuiltInMap(string _levelName)
        {
            // Exact, case-sensitive match against BuiltInMap.
            return BuiltInMap.Exists(c => { return c == _levelName; });
        }

        /// <summary>
        /// 因為場景顯示有優先順序，要把優先順序高的先下載
        /// ---------------------------------------------------
        /// 目前需求  優先順序排序
        /// 1 ) S011 摧毀模式
        /// 2 ) S013 釘牌模式
        /// 3,4 ) S014(海中戰場)S015(空戰)
        /// ---------------------------------------------------
        /// </summary>
        public static List<AssetBundleData> GetDownloadPriority(List<AssetBundleData> _list)
        {
            // The Map/ prefix is removed before ranking. OrderBy is stable, so unlisted maps,
            // which all rank int.MaxValue, keep their input order at the end: S014, S099, S011
            // becomes S011, S014, S099.
            return _list.OrderBy(n => MapDownloader.GetMapPriority(n.Type.Replace("Map/", string.Empty))).ToList();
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
            
            // Any name missing from MapSequenceList ranks last.
            return int.MaxValue;
        }

    }
}
