/*
 * A thrown smoke grenade. It flies on its rigidbody until it first hits something other than its
 * owner, then plays a smoke sound, swaps the bullet for the explosion visual and starts a timer.
 * After SmokeDuration seconds the object is destroyed. This Update replaces ThrowBomb's fuse
 * logic, so this class never calls OnExplode. The nested LandmineData carries position, rotation
 * and owner guid as short-keyed JSON, like Landmine's but without buff data.
 */
using System.Text;
using JsonFx.Json;
using UnityEngine;

public class SmokeBombN : ThrowBomb
{
    public class LandmineData
    {
        [JsonName("p")]
        public Vector3 position;
        
        [JsonName("r")]
        public Quaternion rotation;
        
        [JsonName("o")]
        public string owner;

        public LandmineData() {}

        public LandmineData(Vector3 position, Quaternion rotation, string ownerGuid)
        {
            this.position = position;
            this.rotation = rotation;
            this.owner = ownerGuid;
        }

        public override string ToString()
        {
            return "p=" + position + " r=" + rotation + " owner=\"" + owner + "\"";
        }
    }

    // Inspector
    public float SmokeDuration = 10.0f;

    /// <summary>
    /// Looks up the "Smoke" layer index on every read; NameToLayer gives -1 if no such layer
    /// exists.
    /// </summary>
    public static int Layer
    {
        get
        {
            return LayerMask.NameToLayer("Smoke");
        }
    }

    public override ManagedObject.ManagedType ObjectType
    {
        get
        {
            return ManagedObject.ManagedType.SmokeBomb;
        }
    }

    /// <summary>
    /// mTimer only advances after the first contact, so it counts time since landing. With
    /// SmokeDuration 10, the object is removed ten seconds after impact.
    /// </summary>
    protected override void Update()
    {
        if (mIsCollision)
        {
            mTimer += Time.deltaTime;

            // A vertical speed of exactly zero counts as resting: the body is put to sleep and the
            // collider disabled so it stops colliding.
            if (rigidbody.velocity.y == 0.0f)
            {
                rigidbody.Sleep();
                collider.enabled = false;
            }

            if (mTimer > SmokeDuration)
            {
                Destroy(this.gameObject);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (mIsCollision || IsOwner(collision))
            return;

        SoundEffectManager.Play("Sound/Effect/smokpop", this.transform.position);

        mIsCollision = true;

        Explosive.SetActive(true);

        Bullet.SetActive(false);
    }

    /// <summary>
    /// Owner must be set before serializing, because Owner.guid is read.
    /// </summary>
    public override string Serialize(JsonWriterSettings settings)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb, settings);
        jw.Write(new LandmineData(transform.position, transform.rotation, Owner.guid));
        return sb.ToString();
    }

    /// <summary>
    /// Only the owner guid is restored; Owner itself is not resolved here.
    /// </summary>
    public override void Deserialize(string json, JsonReaderSettings settings)
    {
        JsonReader jr = new JsonReader(json, settings);
        LandmineData ld = jr.Deserialize(typeof (LandmineData)) as LandmineData;
        transform.position = ld.position;
        transform.rotation = ld.rotation;
        mOwnerGuid = ld.owner;
    }
}
