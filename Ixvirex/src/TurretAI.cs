using UnityEngine;

/// <summary>
/// A defense turret's targeting: it locks onto the tank that hit it (or attacked its base) and
/// keeps turning toward it and firing while the target lives and is in range.
/// </summary>
public class TurretAI : MonoBehaviour
{
    private DefenseTurret mTurret;
    private Tank mTarget;

    private void Awake()
    {
        mTurret = GetComponent<DefenseTurret>();
    }

    public void LockFireTank(IFire fireObj, float damage)
    {
        Tank tank = fireObj as Tank;
        if (tank != null && mTurret != null && tank.TeamID != mTurret.TeamID)
        {
            mTarget = tank;
        }
    }

    private void Update()
    {
        if (mTarget == null || mTurret == null || mTurret.TurretObj == null)
        {
            return;
        }
        if (!mTarget.IsAlive || Vector3.Distance(mTurret.Trans.position, mTarget.Trans.position) > mTurret.MainGunDistance)
        {
            mTarget = null;
            return;
        }
        TurretRotate.RotateObject(mTurret.TurretObj, mTarget.Trans.position - mTurret.TurretObj.MainGunTrans.position);
        if (mTurret.FireBehaviour != null && mTurret.FireBehaviour.enabled)
        {
            mTurret.FireBehaviour.OnFire();
        }
    }
}
