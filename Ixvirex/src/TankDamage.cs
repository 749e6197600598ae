/*
 * Acts as the damage target for a tank and forwards team, hit points, identity and visibility to
 * the linked Tank. It adds a timed invincibility window after revival. Invincible starts the
 * window and its follow effect, Update counts it down every frame, and while it lasts incoming
 * damage and healing are passed on as zero. The ping stored by UpdatePingTime is reported through
 * PingTime.
 */
using UnityEngine;

public class TankDamage : DamageBehaviour
{
    public Tank TankBehaviour;
    
    private bool mIsInvincible = false;
    private float mRevivalTimer = 0;
    private int mPingTime;

    EffectMgr mInvincibleEffectMgr;

    public float RevivalTimer
    {
        get { return mRevivalTimer; }
        set { mRevivalTimer = value; }
    }

    public void Invincible(float ravivalTime)
    {
        // A second call while invincible is ignored, so it neither restarts the timer nor replays
        // the sound.
        if (mIsInvincible)
            return;
        // The rebirth sound plays only for the tank held in MainGame.RefTank.
        if (TankBehaviour == MainGame.RefTank)
        {
            SoundMgr.PlaySfx2D("rebirth");
        }
        PlayInvincibleEffect();
        mRevivalTimer = ravivalTime;
        mIsInvincible = true;
    }

    private void PlayInvincibleEffect()
    {
        // Stopping the previous effect first keeps two invincibility effects from running at once.
        StopInvincibleEffect();
        mInvincibleEffectMgr = EffectMaker.Request("E0028", string.Empty);
        mInvincibleEffectMgr.SetFollow(TankBehaviour.Trans);
        mInvincibleEffectMgr.PlayEffect();
    }
    
    private void StopInvincibleEffect()
    {
        if (mInvincibleEffectMgr != null)
        {
            mInvincibleEffectMgr.StopEffect();
        }
    }
    
    protected override void Update()
    {
        base.Update();
        if (mIsInvincible)
        {
            mRevivalTimer -= Time.deltaTime;
            // The window ends on the first frame the timer drops below zero. For example, 3
            // seconds at 60 frames per second lasts about 180 frames.
            if (mRevivalTimer < 0)
            {
                StopInvincibleEffect();
                mIsInvincible = false;
            }
        }
    }

    public void UpdatePingTime(int pingTime)
    {
        mPingTime = pingTime;
    }

    public override int TakeDamage(DamageType type, int damage, IFire fireObj, Vector3 firePoint)
    {
        int realDamage = 0;
        // Only fire from another team hurts, and same-team fire returns 0. While invincible the
        // Tank receives 0, but the report still records the full incoming amount.
        if (fireObj.TeamID != TankBehaviour.TeamId)
        {
            realDamage = TankBehaviour.TakeDamage(type, mIsInvincible ? 0 : damage, firePoint, fireObj);
            FillReport(damage, fireObj, type);
        }
        return realDamage;
    }

    public override void TakeRecovery(DamageType type, int recovery, IFire fireObj, Vector3 firePoint)
    {
        // Healing applies only from the same team. It is also zeroed while invincible, and the
        // report keeps the original amount.
        if (fireObj.TeamID == TankBehaviour.TeamId)
        {
            TankBehaviour.TakeRecovery(type, mIsInvincible ? 0 : recovery, firePoint, fireObj);
            FillReport(recovery, fireObj, type);
        }
        else
        {
            //not support
        }
    }

    public override void ApplyBuff(IFire fireObj, string buffId)
    {
        if (fireObj.TeamID != TankBehaviour.TeamId)
        {
            
        }
    }

    public override string guid
    {
        get { return TankBehaviour.guid; }
    }

    public override bool IsAlive
    {
        get { return TankBehaviour.IsAlive; }
    }

    public override int HP
    {
        get { return TankBehaviour.HP; }
    }

    public override int MaxHP
    {
        get { return TankBehaviour.MaxHp; }
    }

    public override int TeamID
    {
        get { return TankBehaviour.TeamId; }
    }
    
    public override string ObjectName
    {
        get { return TankBehaviour.PlayerName; }
    }

    public override string LegionTag
    {
        get { return TankBehaviour.LegionName; }
    }

    public override Transform Trans
    {
        get { return TankBehaviour.Trans; }
    }

    public override bool IsVisible
    {
        get { return TankBehaviour.Visible; }
    }

    public override ManagedObject.ManagedType ParentType
    {
        get { return TankBehaviour.ObjectType; }
    }

    public override string UserCountry
    {
        get { return TankBehaviour.UserCountry; }
    }

    public override int PingTime
    {
        get { return mPingTime; }
    }

    public bool IsMainTankCanSee
    {
        get { return TankBehaviour.IsMainTankCanSee; }
    }
}
