/*
 * Wraps one AudioSource as a reusable sound: Play applies a Setting (clip by id, loop, rolloff,
 * local position, distances) and starts it, and a non-looping sound stops itself after its clip
 * length. Stop deactivates the object and, while the retrieve flag is set, hands the unit back to
 * SoundMgr's pool.
 */
using UnityEngine;
using System.Collections;

public class SoundUnit : MonoBehaviour
{
    public class Setting
    {
        public string ID = string.Empty;
        public bool Loop = false;
        public AudioRolloffMode RolloffMode = AudioRolloffMode.Logarithmic;
        public Vector3 LocalPos = Vector3.zero;
        public float MinDistance = SoundUnit.MIN_DISTANCE;
        public float MaxDistance = SoundUnit.MAX_DISTANCE;
        public bool IsRetrieve = false;
    }

    private const int MIN_DISTANCE = 10;
    private const int MAX_DISTANCE = 150;

    private AudioSource mAudio;
    private bool mIsRetrieve = true;
    /// <summary>
    /// Volume is mVol, 1 or 0 from the sound option, times the clamped caller scale mVol2; for
    /// example, 1 × 0.4 = 0.4, or 0 while sound is off. Play does not reset mVol2, so a pooled unit
    /// keeps its last scale.
    /// </summary>
    private float mVol = 1f;
    private float mVol2 = 1f;

    public bool IsAlive
    {
        // Unity's overloaded null check makes a destroyed Transform equal null, so this turns
        // false once the unit is destroyed.
        get { return CacheTs != null; }
    }

    public Transform CacheTs { get; private set; }

    private bool IsLoop
    {
        get { return mAudio.loop; }
    }

    private bool IsOne
    {
        get { return !IsLoop; }
    }

    #region Main

    private void Awake()
    {
        CacheTs = transform;
        mAudio = gameObject.AddComponent<AudioSource>();
        SetDistance(MIN_DISTANCE, MAX_DISTANCE);
        SetVolume(SoundMgr.SoundEnable);
        Option.OnSoundEnable += Option_OnSoundEnable;
    }

    private void OnDestroy()
    {
        Option.OnSoundEnable -= Option_OnSoundEnable;
    }

    private void Option_OnSoundEnable(bool enable)
    {
        SetVolume(enable);
    }

    #endregion

    #region Play

    public void SetParam(Setting setting)
    {
        var clip = SoundMgr.Get3DSfxAudio(setting.ID);
        // A missing clip is logged but still assigned, so Play runs silently and a one-shot stops
        // after a zero wait.
        if (clip == null)
            L.Error("SoundUnit-> Missing SoundID !!!  ID:{0}", setting.ID);

        mAudio.clip = clip;
        mAudio.loop = setting.Loop;
        mAudio.rolloffMode = setting.RolloffMode;
        mIsRetrieve = setting.IsRetrieve;
        CacheTs.localPosition = setting.LocalPos;
        SetDistance(setting.MinDistance, setting.MaxDistance);
    }

    private void SetVolume(bool enable)
    {
        mVol = enable ? 1f : 0f;
        UpdateVolume();
    }

    public void SetVol2(float vol)
    {
        mVol2 = Mathf.Clamp01(vol);
        UpdateVolume();
    }

    private void UpdateVolume()
    {
        var targetVol = Mathf.Clamp01(mVol * mVol2);
        if (mAudio.volume != targetVol)
            mAudio.volume = targetVol;
    }

    public void SetDistance(float min, float max)
    {
        mAudio.minDistance = min;
        mAudio.maxDistance = max;
    }

    public void Play(Setting setting)
    {
        SetParam(setting);
        Play();
    }

    public void Play()
    {
        // Activation comes first: Stop deactivates the object, and a coroutine cannot start on an
        // inactive one.
        gameObject.SetActive(true);
        mAudio.Play();
        if (IsOne)
            WaitForEnd();
    }

    private void WaitForEnd()
    {
        // Cancels an earlier end wait so a replay is not cut short by it.
        StopAllCoroutines();
        StartCoroutine(CoWaitForEnd());
    }

    private IEnumerator CoWaitForEnd()
    {
        if (IsLoop)
            yield break;

        // WaitForSeconds uses scaled time, so Time.timeScale stretches this wait.
        var delayTime = (mAudio.clip == null) ? 0f : mAudio.clip.length;
        yield return new WaitForSeconds(delayTime);
        Stop();
    }

    #endregion

    #region refresh

    public void Stop()
    {
        mAudio.Stop();
        gameObject.SetActive(false);
        if (mIsRetrieve)
            RetrieveToSoundMgr();
    }

    private void RetrieveToSoundMgr()
    {
        SoundMgr.RetrieveSfx3D(this);
    }

    public void AddChild(GameObject parentGo)
    {
        AddChild(parentGo, Vector3.zero);
    }

    public void AddChild(GameObject parentGo, Vector3 localPos)
    {
        var ts = GameObjectTools.AddChild(parentGo, gameObject, false, false);
        if (localPos != Vector3.zero)
            ts.localPosition = localPos;
    }

    private void Reset()
    {
        SetDistance(MIN_DISTANCE, MAX_DISTANCE);
    }
    #endregion
}
