/*
 * Central audio service: a lazily created singleton owning one background music source, one 2D
 * effect source and a queue of idle SoundUnit objects for positioned or looping effects. Each
 * public music play or fade call stops this object's coroutines before acting, so two fades never
 * fight over the volume. SoundUnits go out through Request or the Play helpers and come back via
 * RetrieveSfx3D when stopped with IsRetrieve set. Clips load by id from the Resources folders
 * Sound/Music and Sound/Effect, and the Option switches gate playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SoundMgr : MonoBehaviour
{
    public const string DEFAULT_NAME = "Sfx3D";

    private Transform mConTs;
    [SerializeField]
    private AudioSource m_BgMusic;

    [SerializeField]
    private AudioSource m_Sfx2D;

    private Queue<SoundUnit> m3DSfxList = new Queue<SoundUnit>();

    private static SoundMgr mInstance = null;
    public static SoundMgr Instance
    {
        get
        {
            // AddComponent runs Awake at once on the new active object, and Awake assigns
            // mInstance, so it is set before being returned.
            if (mInstance == null)
            {
                CreateInstance();
            }
            return mInstance;
        }
        private set { mInstance = value; }
    }

    private Transform ConTs
    {
        get
        {
            if (mConTs == null)
            {
                mConTs = transform;
            }
            return mConTs;
        }
    }

    #region Main

    private static void CreateInstance()
    {
        var go = new GameObject("SoundMgr");
        go.AddComponent<SoundMgr>();
    }

    private void Awake()
    {
        mInstance = this;
        // This is a static event, so OnDestroy must unsubscribe or the event would keep calling a
        // destroyed manager.
        Option.OnMusicEnable += OnMusicEnable;
    }

    private void OnDestroy()
    {
        mInstance = null;
        Option.OnMusicEnable -= OnMusicEnable;
    }

    #endregion

    #region Music

    private AudioSource BgMusic
    {
        get
        {
            // Created on first use when none was assigned in the Inspector, and parented under the
            // manager.
            if (m_BgMusic == null)
            {
                var bgMusicGo = new GameObject("Music");
                m_BgMusic = bgMusicGo.AddComponent<AudioSource>();
                GameObjectTools.AddChild(ConTs.gameObject, bgMusicGo, false, false);
            }
            return m_BgMusic;
        }
    }

    public static bool MusicEnable
    {
        get { return Option.MusicEnable; }
    }

    public static bool IsMusicPlay
    {
        get { return (Instance.BgMusic == null) ? false : Instance.BgMusic.isPlaying; }
    }

    private void OnMusicEnable(bool enable)
    {
        // Nothing to do when the play state already matches; enabling replays the clip last
        // assigned.
        if (enable == IsMusicPlay)
            return;

        if (enable)
            InsPlayMusic(BgMusic.clip);
        else
            InsStopMusic();
    }

    public static void PlayMusic(string id, bool loop = true)
    {
        // Cancels any fade in progress and restores full volume, so a half-done fade-out cannot
        // leave the new track quiet.
        Instance.StopAllCoroutines();
        Instance.BgMusic.loop = loop;
        Instance.BgMusic.volume = 1f;
        Instance.InsPlayMusic(id);
    }

    public static void PlayMusicFadeIn(string id, bool loop = true, float speed = 0.75f)
    {
        Instance.BgMusic.loop = loop;
        MusicFadeOutIn(id, speed);
    }

    public static void MusicFadeOutIn(string id, float speed)
    {
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.WaitForMusicFadeOutIn(id, speed));
    }

    public static void MusicFadeIn(float speed = 0.75f)
    {
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.CoMusicFadeIn(speed));
    }

    public static void MusicFadeOut(float speed = 0.75f)
    {
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.WaitForMusicFadeOut(speed));
    }

    #region Private

    private void InsPlayMusic(string id)
    {
        InsPlayMusic(GetMusicAudio(id));
    }

    private void InsPlayMusic(AudioClip clip)
    {
        if (clip == null)
            return;

        BgMusic.clip = clip;
        // The clip is assigned even while music is off, so turning music on later plays it; a
        // missing clip changes nothing.
        if (MusicEnable)
        {
            BgMusic.Play();
        }
    }

    private void InsStopMusic()
    {
        BgMusic.Stop();
    }

    IEnumerator WaitForMusicFadeOutIn(string id, float speed)
    {
        yield return StartCoroutine(WaitForMusicFadeOut(speed));
        InsPlayMusic(id);
        // MusicFadeIn stops all coroutines here, this one included, which costs nothing because it
        // is the last step.
        MusicFadeIn();
    }

    IEnumerator CoMusicFadeIn(float speed)
    {
        // Volume rises by speed per second on scaled Time.deltaTime: at 0.75, going from 0 to 1
        // takes about 1.33 s. A speed of zero or less never finishes.
        while (BgMusic.volume < 1f)
        {
            BgMusic.volume += Time.deltaTime * speed;
            yield return null;
        }
        BgMusic.volume = Mathf.Min(1f, BgMusic.volume);
    }

    IEnumerator WaitForMusicFadeOut(float speed)
    {
        while (BgMusic.volume > 0f)
        {
            BgMusic.volume -= Time.deltaTime * speed;
            yield return null;
        }
        BgMusic.volume = Mathf.Max(0f, BgMusic.volume);
    }

    #endregion

    #endregion

    #region Sfx 2D

    private AudioSource Sfx2D
    {
        get
        {
            if (m_Sfx2D == null)
            {
                var go = new GameObject("Sfx2D");
                m_Sfx2D = go.AddComponent<AudioSource>();
                GameObjectTools.AddChild(ConTs.gameObject, go, false, false);
            }
            return m_Sfx2D;
        }
    }

    #region Play

    public static bool SoundEnable
    {
        get { return Option.SoundEnable; }
    }

    public static void ClickSound()
    {
        PlaySfx2D("click");
    }

    public static void ClickMainMenuSound()
    {
        PlaySfx2D("LobbyV3Button");
    }

    public static void PlaySfx2D(string id)
    {
        Instance.InsPlaySfx2D(id);
    }

    /// <summary>
    /// A looping sound goes through PlayLoopSfx2D; otherwise the clip plays once at volumeScale.
    /// </summary>
    public static void PlaySfx2D(string id, bool loop, float volumeScale)
    {
        if (loop)
            PlayLoopSfx2D(id);
        else
            Instance.InsPlaySfx2D(id, volumeScale);
    }

    #endregion

    private void InsPlaySfx2D(string id, float volumeScale = 1f)
    {
        if (!SoundEnable)
            return;

        var clip = Get2DSfxAudio(id);
        // PlayOneShot lets clips overlap on one source; a missing clip only logs an error.
        if (clip != null)
            Sfx2D.PlayOneShot(clip, volumeScale);
        else
            L.Error("Not Find ClickSound audio.");
    }

    public static void StopSfx2D()
    {
        Instance.InsStopSfx2D();
    }

    private void InsStopSfx2D()
    {
        Sfx2D.Stop();
    }

    #endregion

    #region Sfx 3D

    /// <summary>
    /// Plays a looping clip on a pooled SoundUnit placed at the manager's origin; the caller keeps
    /// the returned unit and must Stop it, which also returns it to the pool. An empty id returns
    /// null.
    /// </summary>
    public static SoundUnit PlayLoopSfx2D(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        var setting = new SoundUnit.Setting
        {
            ID = id,
            IsRetrieve = true,
            Loop = true,
        };
        return PlaySfx3D(setting);
    }

    public static void SimplePlaySfx3D(string id, Vector3 pos, float minDis = 0f, float maxDis = 0f)
    {
        if (string.IsNullOrEmpty(id))
            return;

        var setting = new SoundUnit.Setting
        {
            ID = id,
            IsRetrieve = true,
            LocalPos = pos,
        };

        // pos is the unit's local position under the manager; zero or negative distances keep the
        // Setting defaults of 10 and 150.
        if (minDis > 0f)
            setting.MinDistance = minDis;
        if (maxDis > 0f)
            setting.MaxDistance = maxDis;

        PlaySfx3D(setting);
    }

    public static SoundUnit PlaySfx3D(SoundUnit.Setting setting)
    {
        return Instance.InsPlaySfx3D(setting);
    }

    private SoundUnit InsPlaySfx3D(SoundUnit.Setting setting)
    {
        var unit = InsRequest();
        unit.Play(setting);
        return unit;
    }

    public static SoundUnit Request()
    {
        return Instance.InsRequest();
    }

    private SoundUnit InsRequest()
    {
        // Reuses an idle unit when one is queued, otherwise creates one; the caller owns it until
        // it stops.
        if (m3DSfxList.Count > 0)
            return m3DSfxList.Dequeue();

        return Create3dSfx();
    }

    private SoundUnit Create3dSfx()
    {
        var go = new GameObject(DEFAULT_NAME);
        // AddComponent runs SoundUnit.Awake here, adding its AudioSource and default distances.
        var unit = go.AddComponent<SoundUnit>();
        GameObjectTools.AddChild(ConTs.gameObject, unit.gameObject, false, false);
        return unit;
    }

    public static void RetrieveSfx3D(SoundUnit unit)
    {
        // Reads mInstance rather than Instance so a unit stopping after the manager is gone does
        // not create a new manager.
        if (mInstance != null)
        {
            mInstance.InsRetrieveSfx3D(unit);
        }
    }

    private void InsRetrieveSfx3D(SoundUnit unit)
    {
        // IsAlive is false for a destroyed unit, which must not re-enter the pool.
        if (unit == null || !unit.IsAlive)
            return;

        // Moving the unit back under the manager keeps it from being destroyed with a former
        // parent such as a gun.
        GameObjectTools.AddChild(ConTs, unit.CacheTs, false, true);
        // The Contains check keeps a repeated Stop from queuing one unit twice, which would hand
        // it to two callers.
        if (!m3DSfxList.Contains(unit))
            m3DSfxList.Enqueue(unit);
    }
    #endregion

    #region Static function

    public static bool CheckAudioIsExist(string id)
    {
        var clip = Resources.Load<AudioClip>(string.Format("Sound/Effect/{0}", id));
        return clip != null;
    }

    /// <summary>
    /// Music to load ahead of use, with the progress a loading screen reads. A clip that takes
    /// longer than TimeOut seconds is skipped, so a missing sound cannot stall the loading.
    /// </summary>
    public class PreloadInfo
    {
        public string[] MusicIds;
        public float TimeOut;
        public int ProgressIndex;
        public float SubProgress;

        public PreloadInfo(string[] musicIds, float timeOut)
        {
            MusicIds = musicIds;
            TimeOut = timeOut;
        }

        public int Total { get { return MusicIds.Length; } }
        public bool IsAllDone { get { return ProgressIndex >= Total; } }
    }

    public static IEnumerator Preload(PreloadInfo info)
    {
        // Each id advances ProgressIndex once, loaded or timed out, and the clip is not stored; an
        // empty list leaves IsAllDone true at once. Example: with 3 ids while the second loads,
        // ProgressIndex is 1 and SubProgress is that request's progress.
        foreach (string id in info.MusicIds)
        {
            float start = Time.realtimeSinceStartup;
            ResourceRequest request = Resources.LoadAsync(string.Format("Sound/Music/{0}", id), typeof(AudioClip));
            while (!request.isDone && Time.realtimeSinceStartup - start < info.TimeOut)
            {
                info.SubProgress = request.progress;
                yield return null;
            }
            info.SubProgress = 1f;
            info.ProgressIndex++;
        }
    }

    public static AudioClip GetMusicAudio(string id)
    {
        return Resources.Load<AudioClip>(string.Format("Sound/Music/{0}", id));
    }

    public static AudioClip Get2DSfxAudio(string id)
    {
        return Resources.Load<AudioClip>(string.Format("Sound/Effect/{0}", id));
    }

    public static AudioClip Get3DSfxAudio(string id)
    {
        // Uses the same effect folder as Get2DSfxAudio.
        return Resources.Load<AudioClip>(string.Format("Sound/Effect/{0}", id));
    }
    #endregion
}
