/*
 * Base for thrown special attacks. Fire places this object, stops it colliding with the thrower's
 * colliders, records owner, damage, range and buff, and launches it with an instant velocity
 * change. Start finds the Bullet and Explosive children and hides the explosion. Update counts the
 * fuse, and on the server OnExplode deals damage once and asks the owner tank to broadcast
 * LandmineExplode. Explode, which subclasses extend with sound, shows the blast and destroys the
 * object 2 seconds later.
 */
using UnityEngine;

public class ThrowBomb : SpAttackObject
{
    /// <summary>
    /// Downward acceleration used by subclasses' FixedUpdate; Fire overwrites it with mGravity,
    /// which is 10 by default.
    /// </summary>
    public float Gravity = 20.0f;
    public float ExplodeTime = 2.0f;
    public bool HaveDamage = false;
    protected float mTimer = 0.0f;
    protected bool isExplode = false;
    protected bool mIsCollision = false;
    protected Vector3 Ex;

    // Use this for initialization
    protected virtual void Start()
    {
        GetModelIsReady();
        // Explosive must exist after the lookup, or this line fails.
        Explosive.SetActive(false);
        mTimer = 0.0f;
    }

    private void GetModelIsReady()
    {
        // find object
        if (Explosive == null)
        {
            Explosive = TankTools.FindGameObject(this.gameObject, "Explosive");
        }

        if (Bullet == null)
        {
            Bullet = TankTools.FindGameObject(this.gameObject, "Bullet");
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        if (!isExplode)
        {
            mTimer += Time.deltaTime;

            // On clients OnExplode returns without setting isExplode, so this check repeats every
            // frame once the fuse has passed.
            if (mTimer > ExplodeTime)
            {
                OnExplode();
            }
        }
    }

    protected bool IsOwner(Collision collision)
    {
        Tank tank = Tank.GetTank(collision.transform, false);

        // A hit counts as the owner's only when the collider belongs to a tank whose guid matches
        // the owner's.
        if (tank != null && Owner != null && tank.guid == Owner.guid)
            return true;

        return false;
    }

    public void Fire(string guid, Tank tank, Vector3 pos, Vector3 force, int dmg, float powerRange, string buffJson)
    {
        GameObject newObj = this.gameObject;
        newObj.transform.position = pos;

        // Ignoring every enabled collider on the thrower keeps the bomb from hitting its own tank
        // at launch. This runs only when the bomb has an enabled collider and a tank is given.
        if (newObj.collider != null && newObj.collider.enabled && tank != null)
        {
            Collider[] tcops = tank.GetComponentsInChildren<Collider>();
            for (int i = 0; i < tcops.Length; ++i)
            {
                if(tcops[i].enabled)
                    Physics.IgnoreCollision(newObj.collider, tcops[i]);
            }
        }

        if(!string.IsNullOrEmpty(buffJson))
        {
            BuffData = new BuffData(buffJson);
        }
        SaveInformation(tank, guid);

        Rigidbody rig = newObj.GetComponent<Rigidbody>();
        // Facing is aligned with the throw, and VelocityChange ignores mass, so force (0,5,10)
        // becomes exactly that velocity.
        transform.forward = force;
        Gravity = mGravity;
        Damage = dmg;
        PowerRange = powerRange;
        // Zero damage makes OnExplode skip the damage pass.
        HaveDamage = (dmg > 0);
        rig.AddForce(force, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Server only; clients explode when LandmineExplode arrives. isExplode is set here, so
    /// Update calls this only once.
    /// </summary>
    protected void OnExplode()
    {
        if (!Network.isServer)
            return;
        isExplode = true;
        Ex = this.transform.position;

        if (HaveDamage)
        {
            GetDamageBehavioursInRadius();
        }

        if (mOwnerBehaviour is Tank)
        {
            if (Network.connections.Length == 0)
            {
                ((Tank)mOwnerBehaviour).SendMessage("LandmineExplode", guid);
            }
            else
            {
                ((Tank)mOwnerBehaviour).MoveNetworkView.RPC("LandmineExplode", RPCMode.All, guid);
            }
        }

    }

    /// <summary>
    /// Presentation side of the explosion. Setting isExplode stops the fuse, and Invoke calls
    /// destroy by name, so renaming that method would break removal.
    /// </summary>
    public virtual void Explode()
    {
        isExplode = true;

        if (Bullet != null)
        {
            Bullet.SetActive(false);
        }

        if (Explosive != null)
        {
            Explosive.SetActive(true);
        }

        Invoke("destroy", 2.0f);
    }

    private void destroy()
    {
        Destroy(this.gameObject);
    }
}
