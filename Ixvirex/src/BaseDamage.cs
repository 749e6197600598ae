/*
 * Routes hits on a base to its Base object. TakeDamage ignores friendly fire, passes enemy damage
 * on to BaseBehaviour and throttles the hurt sound. The identity and HP properties read through to
 * BaseBehaviour, so the base acts as a single damageable target.
 */
using UnityEngine;

public class BaseDamage : DamageBehaviour
{
    public Base BaseBehaviour;
    public GameObject[] AnimationPrefabs;

	private const float SoundIntervalTime = 3f;

    private float lastSoundTime = 0f;

    protected override void Awake()
    {
		base.Awake();
		
		// The inspector array is replaced with a single slot, which stays null until the loading
		// coroutine calls back with the effect object.
		AnimationPrefabs = new GameObject[1]; 
		StartCoroutine(Ixvirex.CommonTools.emLoadEffect("base damaged_1",true,(GameObject value)=>{
			AnimationPrefabs[0] = value;

		}));
    }

    public override int TakeDamage(DamageType type, int damage, IFire fireObj, Vector3 firePoint)
    {
        // fireObj must be non-null. A hit from the base's own team returns 0 and changes nothing.
        if (fireObj.TeamID != BaseBehaviour.TeamID)
        {
            FillReport(damage, fireObj);
            BaseBehaviour.TakeDamage(damage, firePoint, fireObj, string.Empty);

            // The sound plays at most once every three seconds. Because lastSoundTime starts at 0,
            // hits in the first three seconds of play make no sound.
            if (Time.time - lastSoundTime > SoundIntervalTime)
            {
                lastSoundTime = Time.time;
                // The local team hears one clip when its own base is hit and the other clip when
                // an enemy base is hit.
                if (MainGame.TeamID == BaseBehaviour.TeamID)
                {
                    SoundEffectManager.Play("Sound/Effect/base_hurt", Vector3.zero);
                }
                else
                {
                    SoundEffectManager.Play("Sound/Effect/base_hurt2", Vector3.zero);
                }
            }
            return damage;
        }
        return 0;
    }

    // A base is never healed.
    public override void TakeRecovery(DamageType type, int recovery, IFire fireObj, Vector3 firePoint) { }

    public override string guid { get { return BaseBehaviour.guid; } }

    public override int HP { get { return BaseBehaviour.HP; } }

    public override int MaxHP { get { return BaseBehaviour.MaxHp; } }

    public override int TeamID { get { return BaseBehaviour.TeamID; } }

    public override string ObjectName { get { return BaseBehaviour.RespawnPointName; } }

    public override Transform Trans { get { return BaseBehaviour.Trans; } }

    public override  ManagedObject.ManagedType ParentType { get { return BaseBehaviour.ObjectType; } }

    public override bool IsVisible
    {
        get {
            // Falls back to the inherited visibility until both the base and its render sensor are
            // set.
            if (BaseBehaviour == null || BaseBehaviour.RenderSensorBehaviour == null)
                return base.IsVisible;

            return BaseBehaviour.RenderSensorBehaviour.HasRender;
        }
    }
}
