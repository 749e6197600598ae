/*
 * Holds an object's name, life points, team and gun power, and lowers life when damaged.
 * Subclasses can override TakeDamage and assign mTeamID.
 */
using UnityEngine;

/// <summary>
/// A computer-controlled scene object with life and a team (a base's defense turret).
/// </summary>
public class AIObject : ManagedObject
{
    public string ObjName = string.Empty;
    public int Life;
    public int MaxLife;
    public DamageBehaviour DamageBehaviour;

    /// <summary>
    /// Stays -1 until a subclass assigns a team; TeamID has no setter, so only subclasses can
    /// change it.
    /// </summary>
    protected int mTeamID = -1;
    private Transform mTrans;

    public int TeamID { get { return mTeamID; } }

    public float GunPower { get; set; }

    public Transform Trans
    {
        get
        {
            // Fills the cache on first use, so the getter also works if it is called before Awake.
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        mTrans = transform;
    }

    public virtual void TakeDamage(int damage, Vector3 firePoint, IFire fireObj, string hitPostion)
    {
        // Life is clamped at zero: 30 life hit for 50 becomes 0, not -20.
        Life = Mathf.Max(0, Life - damage);
    }
}
