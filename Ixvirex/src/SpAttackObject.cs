/*
 * Shared state for special-attack objects: the bullet and explosion visuals, damage, range,
 * optional buff and owner. GetDamageBehavioursInRadius is the damage pass used by mines and bombs.
 * It finds colliders within half of PowerRange, skipping the terrain layer, damages each distinct
 * enemy DamageBehaviour once and may apply the buff to enemy player tanks. SaveInformation sets
 * the owner and registers the object in ManagedObject under a guid.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpAttackObject : ManagedObject
{
    public GameObject Explosive;
    public GameObject Bullet;
    public BuffData BuffData;

    // protected 
    protected float mForwardV = 40.0f;
    protected float mGravity = 10.0f;
    protected float mAngel;
    protected float mExplodeTime = 2.0f;
    protected string mOwnerGuid = string.Empty;
    // public
    public int Damage;
    public float PowerRange;
    protected IFire mOwnerBehaviour;
    public IFire Owner
    {
        get { return mOwnerBehaviour; }
        set { mOwnerBehaviour = value; }
    }
    public string OwnerGuid
    {
        get { return mOwnerGuid; }
    }

    protected List<DamageBehaviour> GetDamageBehavioursInRadius()
    {
        int mapLayer = 1 << LayerMask.NameToLayer("Terrain");
        int layerMask = ~mapLayer;

        // PowerRange acts as a diameter: a range of 8 searches a sphere of radius 4 around this
        // object.
        Collider[] hitCollider = Physics.OverlapSphere(this.transform.position, PowerRange / 2, layerMask);

        List<DamageBehaviour> lsDmg = new List<DamageBehaviour>();

        for (int i = 0; i < hitCollider.Length; ++i )
        {
            DamageBehaviour dmgH = NGUITools.FindInParents<DamageBehaviour>(hitCollider[i].gameObject);

            // Same-team targets are skipped; mOwnerBehaviour must be set, since its TeamID is read
            // for every hit.
            if (dmgH == null || dmgH.TeamID == mOwnerBehaviour.TeamID)
                continue;

            // Several colliders of one tank resolve to the same DamageBehaviour; this check makes
            // each target take damage only once.
            if (lsDmg.Contains(dmgH) == false)
            {
                lsDmg.Add(dmgH);

                dmgH.TakeDamage(DamageBehaviour.DamageType.SpAtk, Damage, (Tank)Owner, Vector3.zero);
                // Evaluate runs separately for each damaged target, and the buff reaches only
                // enemy tanks flagged IsPlayer.
                if (BuffData != null && BuffData.Evaluate())
                {
                    Tank atkTank = Owner as Tank;
                    Tank defTank = dmgH.GetComponent<Tank>();
                    if (defTank != null && 
                        defTank.TeamID != atkTank.TeamID &&
                        defTank.IsPlayer)
                    {
                        defTank.ApplyBuff(BuffData);
                    }
                }
            }
        }

        return lsDmg;
    }

    protected virtual void SaveInformation(Tank tank, string guid)
    {
        Owner = tank;
        ManagedObject.Add(guid, this);
    }
}
