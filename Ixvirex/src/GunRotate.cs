using UnityEngine;

/// <summary>
/// Turns the tank's turret and gun toward an aim direction and tracks how settled the aim is:
/// HitFactorX (horizontal) and HitFactorY (vertical) jump to 1 while the gun turns and fall back
/// to 0 over the tank's AimTime. The spread of GetFireVector follows them.
/// </summary>
public class GunRotate : MonoBehaviour
{
    public Tank TankBehaviour;

    private TurretObecjt mTurretObj;
    private float mHitFactorX;
    private float mHitFactorY;

    public float HitFactorX { get { return mHitFactorX; } }
    public float HitFactorY { get { return mHitFactorY; } }

    private TurretObecjt TurretObj
    {
        get
        {
            // Made again once the tank's model is replaced: the new model's turret is another transform.
            if (TankBehaviour != null && TankBehaviour.TurretTrans != null && (mTurretObj == null || mTurretObj.TurretTrans != TankBehaviour.TurretTrans))
            {
                Transform gun = TankBehaviour.GetPart(Tank.Part.Turret);
                mTurretObj = new TurretObecjt(TankBehaviour.Trans, TankBehaviour.TurretTrans, gun != null ? gun : TankBehaviour.TurretTrans,
                                              TankBehaviour.MainGunTrans, TankBehaviour.GunRotateSpeedV, TankBehaviour.GunRotateSpeedH,
                                              -10f, 20f, true);
            }
            if (mTurretObj != null)
            {
                mTurretObj.RotateSpeedH = TankBehaviour.GunRotateSpeedH;
                mTurretObj.RotateSpeedV = TankBehaviour.GunRotateSpeedV;
            }
            return mTurretObj;
        }
    }

    private void Update()
    {
        if (TankBehaviour == null)
        {
            return;
        }
        float settle = Time.deltaTime / Mathf.Max(TankBehaviour.AimTime, 0.01f);
        mHitFactorX = Mathf.Max(0f, mHitFactorX - settle);
        mHitFactorY = Mathf.Max(0f, mHitFactorY - settle);
        // The own tank's gun turns toward the camera's aim point (what the screen centre shows).
        if (TankBehaviour == MainGame.RefTank && TankCamera.Instance != null && TankCamera.Instance.MyTank == TankBehaviour)
            RotateGun(TankCamera.Instance.CameraRaycastPoint - TankBehaviour.MainGunTrans.position);
    }

    /// <summary>
    /// One speed-limited turning step toward direction.
    /// </summary>
    public void RotateGun(Vector3 direction)
    {
        if (!enabled || TurretObj == null || direction == Vector3.zero)
        {
            return;
        }
        bool rotatingX, rotatingY;
        float diff;
        TurretRotate.RotateObject(TurretObj, direction, out rotatingX, out rotatingY, out diff);
        if (rotatingX) mHitFactorX = 1f;
        if (rotatingY) mHitFactorY = 1f;
    }

    /// <summary>
    /// The shot direction from the launch point: the spread goes from the standing accuracy when
    /// the aim has settled to the moving accuracy right after turning.
    /// </summary>
    public Vector3 GetFireVector()
    {
        Transform launch = TankBehaviour.LaunchPointTrans;
        float factor = Mathf.Max(mHitFactorX, mHitFactorY);
        float maxHit = Mathf.Lerp(TankBehaviour.StandHit, TankBehaviour.MoveHit, factor);
        return TurretRotate.FireVector(launch, maxHit, 0f);
    }
}
