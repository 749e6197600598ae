/*
 * A support bullet that stays on its owner's shot point, opens a laser effect and plays a recovery
 * effect on the owner and on each linked teammate. SetParam resolves the owner, the shot transform
 * and the linked targets, and Enabled then starts following, the laser and the effects. When the
 * owner disappears, Update triggers a staged shutdown that ends with the bullet being handed back
 * to BulletRecorder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 回复形子弹
/// </summary>
public class BulletRecovery : BulletBase
{
    #region Const & readonly
    private const string RECOVERY_EFFECT = "E0020";                         //回复特效id
    #endregion

    #region Fields
    private Tank mOwner;                                 //子弹发射者
    private EffectConfig mEffectConfig;
    private Transform mShotTs;
    /// <summary>
    /// Filled from the Damage field of the bullet data, so for this bullet type that field carries
    /// a percentage; the default 1 applies until SetParam runs.
    /// </summary>
    private float mPercentage = 1;                                          //回复百分比
    /// <summary>
    /// Starts empty so that GetLinageDB finds no extra targets when no owner was found.
    /// </summary>
    private string[] mLinkageList = new string[] { };
    private List<DamageBehaviour> mDBList = new List<DamageBehaviour>();
    private Coroutine mFollowCoroutine;
    #endregion

    #region Properties
    private bool IsOwnerExist
    {
        get { return (mOwner != null); }
    }

    public override bool IsRecord
    {
        get { return true; }
    }
    #endregion

    public override void SetParam(BulletData bulletData)
    {
        base.SetParam(bulletData);
        mPercentage = bulletData.Damage;
        // Everything else depends on finding a tank owner: without one, the shot transform,
        // trajectory and linked targets stay at their reset values, and Enabled returns early.
        mOwner = ManagedObject.Get(BulletInfo.OwnerGuid) as Tank;
        if (IsOwnerExist)
        {
            mShotTs = SpAtkMapping.GetShotTs(mOwner, emBulletType.Recovery);
            Trajectory = new TrajectoryNull(this);
            mLinkageList = bulletData.LinkageList;
            mDBList = GetLinageDB(mLinkageList);
        }
    }

    public override void Enabled()
    {
        base.Enabled();
        if (!IsOwnerExist)
        {
            return;
        }
        StartBulletFollow();
        OpenRecoveryLaser();
        StartRecovery();
    }

    public override void Reset()
    {
        base.Reset();
        mOwner = null;
        mShotTs = null;
        mLinkageList = new string[] { };
        mDBList.Clear();
    }

    private void Update()
    {
        // Checked every frame; once the owner is gone, the bullet winds down through
        // StopComputeRecovery.
        if (!IsOwnerExist)
        {
            StopComputeRecovery();
        }
    }

    //根据guid数组获取DamageBehaviour列表
    private List<DamageBehaviour> GetLinageDB(string[] guids)
    {
        List<DamageBehaviour> db_list = new List<DamageBehaviour>();
        // A guid that no longer resolves to a DamageBehaviour is skipped, so the result may be
        // shorter than the input.
        foreach (string guid in guids)
        {
            DamageBehaviour db = DamageBehaviour.Find(guid);
            if (db != null)
            {
                db_list.Add(db);
            }
        }
        return db_list;
    }

    /// <summary>
    /// Finds teammates of the given team within the radius around centerPoint, up to num of them,
    /// and returns their guids in search order; no targets gives a zero-length array.
    /// </summary>
    public static string[] GetRecoveryList(string guid, int team, Vector3 centerPoint, float radius, int num)
    {
        List<DamageBehaviour> recover_targets = SearchTools.GetTargetsInRecovery(guid, team, centerPoint, radius, num, SearchTools.emFindType.Teammate, Layers.DamageMask);
        string[] recover_list = new string[recover_targets.Count];
        for (int i = 0; i < recover_targets.Count; i++)
        {
            recover_list[i] = recover_targets[i].guid;
        }
        return recover_list;
    }

    private void StartRecovery()
    {
        List<DamageBehaviour> recover_db_list = new List<DamageBehaviour>();
        // The owner gets the effect first, followed by each resolved linked target.
        recover_db_list.Add(mOwner.DamageBehaviour);
        recover_db_list.AddRange(mDBList);

        foreach (DamageBehaviour db in recover_db_list)
        {
            PlayRecoveryEffect(db);
        }
    }

    public void StopComputeRecovery()
    {
        if (IsAlive)
        {
            StartCoroutine(CoStopComputeRecovery());
        }
    }

    /// <summary>
    /// The laser stops at once and the bullet keeps following the shot point for 0.5 s more. After
    /// another 1.5 s (2 s in total) it is retrieved.
    /// </summary>
    private IEnumerator CoStopComputeRecovery()
    {
        CloseAllEffect();
        yield return new WaitForSeconds(0.5f);
        if (mFollowCoroutine != null)
        {
            StopCoroutine(mFollowCoroutine);
            mFollowCoroutine = null;
        }
        yield return new WaitForSeconds(1.5f);
        BulletRecorder.RetrieveBullet(this);
    }

    private void CloseAllEffect()
    {
        HideLaser();
    }

    #region Effect

    private void StartBulletFollow()
    {
        mFollowCoroutine = StartCoroutine(CoStartBulletFollow());
    }

    private IEnumerator CoStartBulletFollow()
    {
        // Loops until CoStopComputeRecovery stops it, snapping to the shot transform once per
        // frame; a null shot transform leaves the bullet where it is.
        while (true)
        {
            if (mShotTs != null)
            {
                BulletTs.position = mShotTs.position;
            }
            yield return null;
        }
    }

    // 播放接受回复的特效
    private void PlayRecoveryEffect(DamageBehaviour db)
    {
        Transform target_ts = db.transform;
        EffectMgr effect = EffectMaker.Request(RECOVERY_EFFECT, string.Empty);
        effect.SetFollow(target_ts, Vector3.zero);
        effect.PlayEffect();
    }

    private void OpenRecoveryLaser()
    {
        StartCoroutine(CoOpenRecoveryLaser());
    }

    private IEnumerator CoOpenRecoveryLaser()
    {
        // Checks every 0.1 s until an EffectSetting appears among the children, then adds an
        // EffectConfig to it. Reset keeps mEffectConfig, so a reused bullet skips the search and
        // replays the same config.
        while (mEffectConfig == null)
        {
            EffectSetting setting;
            if ((setting = GetComponentInChildren<EffectSetting>()) != null)
            {
                mEffectConfig = setting.gameObject.AddComponent<EffectConfig>();
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        if (mEffectConfig != null)
        {
            mEffectConfig.PlayEffect();
        }
    }

    private void HideLaser()
    {
        if (mEffectConfig != null)
        {
            mEffectConfig.StopEffect();
        }
    }
    #endregion
}
