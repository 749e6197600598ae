/*
 * Controls one effect instance: where it sits, when it plays, and when it hides or goes back to
 * EffectMaker. EffectParam holds the state shared by all methods. Append or SetConfig copies
 * lifetime, animator, loop type and tank part from the first EffectSetting found. A Set method
 * chooses Fixed, Follow or Embed placement. PlayEffect fires the animator trigger and, for
 * once-only effects, starts a timer. When that timer ends, or when StopEffect's timer ends, the
 * object is deactivated and, if it is retrievable, reset and handed to EffectMaker.Retrieve.
 */
using UnityEngine;
using System.Collections;

public class EffectMgr : MonoBehaviour 
{
    #region Variable  

    /// <summary>
    /// The number of seconds of real time that CoPlayEffect waits for a Setting to appear before it
    /// gives up.
    /// </summary>
    private const float SCAN_TIME_MAX = 1;

    #region Effect Base
    private EffectSetting mSetting;
    #endregion
      
    #region #Transform
    private Transform mLocalTs;
    #endregion Transform 

    #region TestData
   
    [SerializeField]
    private EffectParam m_EffectParam = new EffectParam();

    #endregion TestData
       
    /// <summary>
    /// The hashes are computed once. The animator needs triggers with exactly these names for
    /// SetTrigger to have any effect.
    /// </summary>
    static int PLAY_HASH = Animator.StringToHash("startTrigger");
    static int STOP_HASH = Animator.StringToHash("endTrigger");

    #endregion Variable

    #region Property

    public EffectSetting Setting
    {
        get
        {
            return mSetting;
        }

        private set
        {
            // A null value is ignored, so once a Setting exists it can be replaced by another one
            // but never cleared.
            if (value != null)
            {
                mSetting = value;
            }
        }
    }

    public string Id
    {
        get
        {
            return m_EffectParam.Id;
        }
    }

    public Transform LocalTs
    {
        get
        {
            if (mLocalTs == null)
            {
                // Caches the transform on first read.
                mLocalTs = base.transform;
            }
            return mLocalTs;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return m_EffectParam.IsPlaying;
        }
    }

    public bool IsOnce
    {
        get
        {
            return (m_EffectParam.LoopType == EffectSetting.emType.Once);
        }
    }

    public bool IsLooping
    {
        get
        {
            return (m_EffectParam.LoopType == EffectSetting.emType.Looping);
        }
    }

    public Tank.Part TankPart
    {
        get { return m_EffectParam.TankPart; }
    }
    #endregion Property

    #region Method

    private void LateUpdate()
    {
        FollowUpdate();
    }

    public void SetId(string id)
    {
        m_EffectParam.Id = id;
    }

    public void Append(GameObject go)
    {
        EffectTools.AddChild(LocalTs, go);
        
        // The search includes inactive children and uses the first EffectSetting found. When there
        // is none, the earlier parameters stay unchanged.
        EffectSetting[] ets = go.GetComponentsInChildren<EffectSetting>(true);
        int len = ets.Length;
        if (len > 0)
        {
            Setting = ets[0];
            m_EffectParam.LifeTime = Setting.LifeTime;
            m_EffectParam.Ani = Setting.Ani;
            m_EffectParam.LoopType = Setting.LoopType;
            m_EffectParam.TankPart = Setting.TankPart;

            // An effect that was asked to play before its content arrived starts now that the
            // animator and lifetime are known.
            if (IsPlaying)
            {
                PlayEffect();
            }
        }
    }

    // 初始化設定字段,從擺設(配置)上取得參數
    public void SetConfig(GameObject go)
    {
        EffectSetting[] ets = go.GetComponentsInChildren<EffectSetting>(true);
        if (ets.Length > 0)
        {
            Setting = ets[0];
            // Scene-placed effects are marked Embed and retrieval is turned off, so finishing only
            // hides them and never hands them to EffectMaker.
            m_EffectParam.SiteType = emSiteType.Embed;            
            m_EffectParam.TankPart = Setting.TankPart;
            m_EffectParam.LifeTime = Setting.LifeTime;
            m_EffectParam.Ani = Setting.Ani;
            m_EffectParam.LoopType = Setting.LoopType;
            m_EffectParam.IsRetrieve = false;
        }
    }
    
    public void SetFixed(Vector3 point, Quaternion rot)
    {
        m_EffectParam.SiteType = emSiteType.Fixed;

        m_EffectParam.FollowPoint = point;
        m_EffectParam.FollowRot = rot;

        LocalTs.position = point;
        LocalTs.rotation = rot;
    }

    public void SetFollow(Transform followTs, Vector3 offset)
    {
        // The offset is stored first because SetFollow immediately calls FollowUpdate, which reads
        // it.
        SetOffset(offset);
        SetFollow(followTs);
    }

    public void SetFollow(Transform followTs)
    {
        m_EffectParam.SiteType = emSiteType.Follow;
        m_EffectParam.FollowTs = followTs;

        // Placing the effect at once avoids one frame at the old position before LateUpdate runs.
        FollowUpdate();
    }

    public void SetEmbed(Transform parent, Vector3 offset)
    {
        // The offset must be stored before SetEmbed, which applies it right after reparenting.
        SetOffset(offset);
        SetEmbed(parent);
    }

    // localPosition,localRotation設定成(0,0,0),
    // localScale 不做設定
    public void SetEmbed(Transform parent)
    {
        m_EffectParam.SiteType = emSiteType.Embed;

        // After reparenting, the effect's own axes match the parent's, so Translate in Space.Self
        // moves it along the parent's axes. For example, an offset of (0, 1, 0) moves it along the
        // parent's y.
        EffectTools.AddChild(parent, LocalTs);
        LocalTs.Translate(m_EffectParam.Offset, Space.Self);
    }
    
    // 用於設定特效要不要被回收
    public void SetRetrieve(bool retrieve)
    {
        m_EffectParam.IsRetrieve = retrieve;
    }

    public void SetOffset(Vector3 offset)
    {
        m_EffectParam.Offset = offset;
    }

    public void PlayEffect()
    {
        m_EffectParam.IsPlaying = true;
        // The object is activated before SetTrigger, which only fires while the object is active.
        gameObject.SetActive(true);

        SetTrigger(PLAY_HASH);
        // Cancels any pending fade from an earlier play or stop, so replaying restarts the
        // lifetime timer from zero.
        StopAllCoroutines();
        StartCoroutine(CoPlayEffect());
    }

    private IEnumerator CoPlayEffect()
    {
        float lastTime = Time.realtimeSinceStartup;
        // Waits up to SCAN_TIME_MAX for a Setting from Append. If none arrives in that time, no
        // fade timer is started.
        while (Setting == null)
        {
            if (Time.realtimeSinceStartup - lastTime > SCAN_TIME_MAX)
            {                
                yield break;
            }
            yield return null;
        }

        // Only once-only effects end by themselves after LifeTime. Looping effects keep running
        // until StopEffect is called.
        if (IsOnce)
        {
            StartCoroutine(CoFadeOut());            
        }        
    }

    public void StopEffect()
    {
        m_EffectParam.IsPlaying = false;

        // An inactive object cannot start coroutines, so stopping it only clears the playing flag.
        if (gameObject.activeInHierarchy == false)
        {
            return;
        }

        SetTrigger(STOP_HASH);
        // Deactivation in ImmediateHide stops every coroutine on this object, so when an earlier
        // fade is also running, only the first timer to end hides the effect.
        StartCoroutine(CoFadeOut());
    }

    // 設定animator動畫中的參數
    private void SetTrigger(int animHash)
    {
        // activeSelf is checked rather than activeInHierarchy, so the trigger is still sent when
        // only a parent is inactive.
        if ((m_EffectParam.Ani != null) && (gameObject.activeSelf))
        {
            m_EffectParam.Ani.SetTrigger(animHash);
        }
    }

    private IEnumerator CoFadeOut()
    {
        yield return new WaitForSeconds(m_EffectParam.LifeTime);
        OnAnimFinish();
    }

    // 是特效動畫播放結束的回呼
    private void OnAnimFinish()
    {
        ImmediateHide(m_EffectParam.IsRetrieve);
    }

    private void ImmediateHide(bool retrieve)
    {
        // Deactivating first also stops this object's running coroutines.
        gameObject.SetActive(false);

        if (retrieve)
        {
            Reset();
            EffectMaker.Instance.Retrieve(this);
        }
    }

    private void FollowUpdate()
    {
        // Only Follow mode is updated every frame. Fixed and Embed leave the transform as it was
        // set.
        if (m_EffectParam.SiteType != emSiteType.Follow)
        {
            return;
        }

        // Unity's null check treats a destroyed target as null too. In that case the last stored
        // point and rotation are held.
        if (m_EffectParam.FollowTs != null)
        {            
            // The offset is rotated by the effect's current rotation, which was copied from the
            // target on the previous update. For example, a target at (10, 0, 0) turned 90° about
            // y, with offset (0, 0, 1), puts the effect at (11, 0, 0) once the two rotations
            // match.
            Vector3 worldOffset = LocalTs.rotation * m_EffectParam.Offset;
            m_EffectParam.FollowPoint = m_EffectParam.FollowTs.position + worldOffset;

            m_EffectParam.FollowRot = m_EffectParam.FollowTs.rotation;
        }

        LocalTs.position = m_EffectParam.FollowPoint;
        LocalTs.rotation = m_EffectParam.FollowRot;        
    }

    /// <summary>
    /// Unlike CoPlayEffect, this wait has no time limit and ends only when a Setting is assigned.
    /// </summary>
    public IEnumerator WaitSetting()
    {
        while (Setting == null)
        {
            yield return null;
        }
    }

    private void Reset()
    {
        m_EffectParam.Reset();
    }

    public enum emSiteType
    {
        Fixed,
        Follow,
        Embed,
    }    

    [System.Serializable]
    public class EffectParam
    {
        public string Id = string.Empty;
        public emSiteType SiteType;
        public Transform FollowTs;
        public bool IsPlaying;
        public EffectSetting.emType LoopType;
        public float LifeTime;
        public Animator Ani;        
        public Tank.Part TankPart = Tank.Part.TotalPartsCount;
        /// <summary>
        /// True by default, so effects created at runtime go back to EffectMaker when they finish,
        /// unless SetRetrieve or SetConfig turns this off.
        /// </summary>
        public bool IsRetrieve = true;
        public Vector3 Offset = Vector3.zero;
        [HideInInspector]
        public Vector3 FollowPoint = Vector3.zero;
        [HideInInspector]
        public Quaternion FollowRot = Quaternion.identity;

        /// <summary>
        /// Restores only placement and retrievability. Id, IsPlaying, LoopType, LifeTime, Ani and
        /// TankPart keep their values.
        /// </summary>
        public void Reset()
        {
            SiteType = emSiteType.Fixed;
            FollowTs = null;
            IsRetrieve = true;
            Offset = Vector3.zero;
        }
    }

    #endregion Method
}
