using UnityEngine;

/// <summary>
/// A continuous special weapon added to the tank by SpAtkMapping: subclasses run one burst per
/// Shot and use these helpers for the muzzle effect, sounds and the firing state.
/// </summary>
public abstract class Gun : MonoBehaviour
{
    private Tank mOwner;
    private EffectMgr mFireEffect;
    private SoundUnit mLoopSfx;

    protected abstract emBulletType WeaponType { get; }

    protected Tank Owner
    {
        get
        {
            if (mOwner == null) mOwner = GetComponent<Tank>();
            return mOwner;
        }
    }

    protected Transform FireTs { get { return SpAtkMapping.GetFireTs(Owner); } }

    protected Transform ShotTs { get { return SpAtkMapping.GetShotTs(Owner, WeaponType); } }

    public abstract void Shot(ShotConfig config);

    /// <summary>
    /// Ends a running burst: coroutines, muzzle effect and sounds stop.
    /// </summary>
    protected virtual void Reset()
    {
        StopAllCoroutines();
        StopEffect();
        StopFireSfx();
        SetShoting(false);
    }

    protected virtual void OnDisable()
    {
        Reset();
    }

    /// <summary>
    /// The burst goes on while the owner lives.
    /// </summary>
    protected bool CanShot()
    {
        return Owner != null && Owner.IsAlive;
    }

    /// <summary>
    /// Marks the tank's special weapon as firing, so it cannot fire or switch meanwhile.
    /// </summary>
    protected void SetShoting(bool shoting)
    {
        if (Owner != null && Owner.SpFireBehaviour != null)
        {
            Owner.SpFireBehaviour.Shoting = shoting;
        }
    }

    /// <summary>
    /// Shows the firing sight on the local player's screen while the beam or flame is out.
    /// </summary>
    protected void ApplyShotFlag(bool enable)
    {
        if (Owner != null && Owner == MainGame.RefTank)
        {
            U_FrontSight.ApplyShotFlag(enable);
        }
    }

    protected void PlayFireEffect(Transform fireTs, string fireId)
    {
        StopEffect();
        mFireEffect = SpAtkMapping.PlayFireEffect(fireTs, fireId);
    }

    protected void StopEffect()
    {
        if (mFireEffect != null)
        {
            mFireEffect.StopEffect();
            mFireEffect = null;
        }
    }

    protected void PlayOneSfx(string id)
    {
        SpAtkMapping.PlayOneSfx(id, FireTs.position);
    }

    /// <summary>
    /// A looping fire sound that follows the gun until StopFireSfx.
    /// </summary>
    protected void PlayLoopSfx(string id)
    {
        StopFireSfx();
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        mLoopSfx = SoundMgr.Request();
        mLoopSfx.name = string.Format("Loop:[{0}]", id);
        mLoopSfx.AddChild(gameObject);
        mLoopSfx.Play(new SoundUnit.Setting { ID = id, IsRetrieve = true, Loop = true });
    }

    protected void StopFireSfx()
    {
        if (mLoopSfx != null)
        {
            mLoopSfx.Stop();
            mLoopSfx = null;
        }
    }
}
