/*
 * Drives a weapon's reload countdown and its turret recoil animation. Update counts mNowReloadTime
 * down each frame and reports the remaining fraction through the CoolTime event, then reports 0
 * once FillComplete is restored. OnFire gates a shot on FireCheck, marks the weapon as unloaded
 * and hands off to the overridable DoFire. PlayGunRecoil tweens the turret's local z offset, and
 * when the tween completes StopShot starts a coroutine that eases the offset back to zero. The
 * base FireObj returns null, so bullet spawning and turret lookup depend on an override.
 */
using DaikonForge.Tween;
using System;
using System.Collections;
using UnityEngine;

public class Fire : MonoBehaviour
{
    public bool IsWetAmmoBuffActive;
    protected float mNowReloadTime;
    protected float mDefaultReloadTime;
    protected float mReloadPercent;
    public bool FillComplete = true;
    public float Smooth = 0.05f;
    public float MaxTime = 4f;
    private GameObject mBullet;
    private bool mShots;
    private float mRef = 0f;
    private Tween<float> mTweenGunRecoil;
    private Transform mTurretTs;
    public float Duration;
    public float Recoil;
    public bool PmSet = false;
    public event Action<float> CoolTime;
    public virtual IFire FireObj
    {
        get { return null; }
    }
    protected virtual float DefaultReloadTime
    {
        get { return mDefaultReloadTime; }
    }

    protected virtual void Awake()
    {
        mBullet = Resources.Load("Prefab/Bullet/Bullet_001") as GameObject;
    }

    protected virtual void Update()
    {
        // Reports the remaining reload as a fraction of DefaultReloadTime; for example, with a
        // default of 2 and 1 second left, listeners receive 0.5.
        if (mNowReloadTime > 0)
        {
            mNowReloadTime -= Time.deltaTime;
            mReloadPercent = mNowReloadTime / DefaultReloadTime;
            ProcessCoolTime(mReloadPercent);
        }
        else if (!FillComplete)
        {
            FillComplete = true;
            ProcessCoolTime(0f);
        }
    }

    protected virtual void OnDestroy()
    {
        mShots = false;
        StopAllCoroutines();
        CoolTime = null;
    }

    protected void ProcessCoolTime(float percentage)
    {
        if (CoolTime != null)
            CoolTime(percentage);
    }

    public virtual bool FireCheck()
    {
        var tank = FireObj as Tank;
        if (tank == MainGame.RefTank)
        {
            // Only the tank held in MainGame.RefTank plays the refusal sound and must also be
            // alive to fire; any other owner checks readiness alone.
            if (!FillComplete)
            {
                SoundMgr.PlaySfx2D("cantFire");
                return false;
            }
            return MainGame.RefTank.IsAlive;
        }
        return FillComplete;
    }

    public virtual void OnFire()
    {
        if (!FireCheck())
            return;

        // When the wet ammo buff is active, this returns before FillComplete is cleared, so the
        // attempt uses no reload and DoFire never runs.
        if (IsWetAmmoBuffActive)
            return;

        FillComplete = false;
        DoFire();
    }

    public virtual void DoFire()
    {
    }

    protected Bullet GenerateBullet()
    {
        // The bullet spawns one unit ahead of the launch point along its forward axis, with the
        // launch point's rotation.
        var clone = Instantiate(mBullet, FireObj.FireLaunchPointTrans.position + FireObj.FireLaunchPointTrans.forward, FireObj.FireLaunchPointTrans.rotation) as GameObject;
        return clone.GetComponent<Bullet>();
    }

    #region GunRecoil
    private Transform TurretTs
    {
        get
        {
            // The result is cached after the first successful lookup; it stays null while FireObj
            // is not a Tank, and PlayGunRecoil then does nothing.
            if (mTurretTs == null)
            {
                Tank tank = this.FireObj as Tank;
                if (tank != null)
                {
                    mTurretTs = tank.GetPart(Tank.Part.Turret);
                }
            }
            return mTurretTs;
        }
    }

    public void PlayGunRecoil(string tankId, string weaponId)
    {
        FireRecoilSetElement element;
        // Table values are copied only when PmSet is false; with PmSet true, the Duration, Recoil,
        // Smooth and MaxTime already held in the fields are used. Without PmSet, a missing table
        // entry skips the recoil.
        if (MainGame.TryGetRecoilValue(tankId, weaponId, out element) && !PmSet)
        {
            Duration = element.Duration;
            Recoil = element.Recoil;
            Smooth = element.Smooth;
            MaxTime = element.MaxTime;
        }
        else
        {
            if(!MainGame.TryGetRecoilValue(tankId, weaponId, out element) && !PmSet)
            {
                return;
            }
        }

        if (TurretTs == null)
        {
            return;
        }

        // Stopping the coroutines and raising mShots ends any reset that is still easing the
        // turret back, so it cannot fight the new tween.
        StopAllCoroutines();
        mShots = true;
        mTweenGunRecoil = Tween<float>.Obtain();
        mTweenGunRecoil.SetDuration(Duration);
        // Because the end is relative, Recoil is an offset added to the value at the start of the
        // tween, and each frame's value is written into the z component (index 2) of the turret's
        // local position.
        mTweenGunRecoil.SetEndRelative(true);
        mTweenGunRecoil.SetEndValue(Recoil);
        mTweenGunRecoil.SetEasing(TweenEasingFunctions.Bounce);
        mTweenGunRecoil.SetAutoCleanup(true);
        mTweenGunRecoil.OnExecute(posZ =>
        {
            TurretTs.localPosition = TweenTools.SetVector3(TurretTs.localPosition, 2, posZ);
        });
        mTweenGunRecoil.TweenCompleted += StopShot;
        mTweenGunRecoil.Play();
    }

    void StopShot(TweenBase sender)
    {
        // Unsubscribing here keeps the handler from piling up on tweens that are handed out again
        // by Obtain.
        mTweenGunRecoil.TweenCompleted -= StopShot;
        mShots = false;
        StartCoroutine("ResetTurretTS");
    }

    IEnumerator ResetTurretTS()
    {
        while (!mShots && TurretTs.localPosition.z != 0)
        {
            // SmoothDamp keeps its velocity in mRef between frames, uses Smooth as the smoothing
            // time and MaxTime as the maximum speed, and the loop ends once z reaches 0 or a new
            // shot sets mShots.
            TurretTs.localPosition = new Vector3(TurretTs.localPosition.x, TurretTs.localPosition.y, Mathf.SmoothDamp(TurretTs.localPosition.z, 0, ref mRef, Smooth, MaxTime, Time.deltaTime));
            yield return null;
        }
    }
    #endregion

}
