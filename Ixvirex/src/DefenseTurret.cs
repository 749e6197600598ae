/*
 * Runs a base defence turret that fires at tanks, takes damage and reports its life over the
 * network. Damage applied locally in TakeDamage is sent as an "S2C_RefreshLife" message, and
 * S2C_RefreshLife applies the reported life and shows the hit. While alive, the turret is
 * subscribed to its base's OnAttack event so that attacks on the base make its AI lock onto the
 * attacker. Serialize and Deserialize carry only team, life and max life.
 */
using JsonFx.Json;
using UnityEngine;
using System.Text;

public class DefenseTurret : AIObject, IFire
{
    public TurretAI AIBehaviour;
    public TurretObecjt TurretObj;   //砲塔 基本資料
    public Transform LaunchPoint;    //砲塔 發射點 基本資料
    public TurretFire FireBehaviour;
    public Base DefenseBase;

    [SerializeField]
    private float mGunDistance = 200f;	// 主炮射程
    [SerializeField]
    private float mGunMinPower = 1f;	// 主砲最小射擊力道
    [SerializeField]
    private float mGunMaxPower = 2f;	// 主砲最大射擊力道
    [SerializeField]
    private float mMainGunReloadSpeed = 1f;	// 主炮填彈速度
    public float GunMaxHit = 15f;   //最大誤差  砲火
    public float GunMinHit = 10f;   //最小誤差  砲火

    #region IFire Implement
    public string FireName { get { return ObjName; } }
    public int DestroyNum { get; set; }//擊殺數

    public Transform Trans { get { return base.Trans; } }
    public Transform FireMainGunTrans { get { return TurretObj.MainGunTrans; } }
    public Transform FireLaunchPointTrans { get { return LaunchPoint; } }
    /// <summary>
    /// Recomputed on every read from the launch point and the current GunMaxHit/GunMinHit spread,
    /// so changing those fields changes later shots.
    /// </summary>
    public Vector3 FireVector { get { return TurretRotate.FireVector(LaunchPoint, GunMaxHit, GunMinHit); } }
    string IFire.guid { get { return guid; } }
    #endregion
    public float MainGunReloadSpeed
    {
        get { return this.mMainGunReloadSpeed; }
        set { this.mMainGunReloadSpeed = value; }
    }

    public float MainGunDistance
    {
        get { return this.mGunDistance; }
        set { this.mGunDistance = value; }
    }

    public float MainGunMinPower
    {
        get { return this.mGunMinPower; }
        set { this.mGunMinPower = value; }
    }

    public float MainGunMaxPower
    {
        get { return this.mGunMaxPower; }
        set { this.mGunMaxPower = value; }
    }
    public override ManagedObject.ManagedType ObjectType { get { return ManagedType.BaseTurret; } }

    protected override void Awake()
    {
        base.Awake();
    }   


    private void Start()
    {
        Initial();
    }    

   

    #region IFire 的實作
    public override void TakeDamage(int damage, Vector3 firePoint, IFire fireObj, string hitPostion)
    {        
        // Once life is at or below zero, further hits are ignored, so the death branch below runs
        // at most once.
        if (this.Life <= 0) 
            return;

        this.Life -= damage;
        if (this.Life <= 0)
        {
            // Unsubscribing stops the base from asking a dead turret to lock onto attackers.
            this.DefenseBase.OnAttack -= this.AIBehaviour.LockFireTank;
            SoundEffectManager.Play("Sound/Effect/towerpop", this.Trans.position);
        }
      
        // Only a surviving turret retaliates; it targets whoever just hit it.
        if (this.Life > 0)
            this.AIBehaviour.LockFireTank(fireObj, damage);
        // The payload is life, damage and attacker guid joined by '_', e.g. life 470 after a 30
        // hit gives "470_30_" plus the guid; S2C_RefreshLife splits it in that order.
        GameFlowMgr.Instance.SendNetworkMessage(this.guid, "S2C_RefreshLife", this.Life.ToString() + "_" + damage.ToString()+"_"+ fireObj.guid);
    }

    public void KilledSomeone(Tank tank, DamageBehaviour.DamageType type = DamageBehaviour.DamageType.Bullet)
    {

    }

    #endregion

    /// <summary>
    /// 參數初始化
    /// </summary>
    public void Init(Base baseBehavour)
    {
        this.ObjName = string.Empty;
        this.AIBehaviour = this.GetComponent<TurretAI>();
        this.DefenseBase = baseBehavour;
        this.DefenseBase.OnAttack += this.AIBehaviour.LockFireTank;
        this.mGunMinPower = 30f;
        this.mGunMaxPower = 40f;
        this.mMainGunReloadSpeed = 3f;
        this.GunMaxHit = 10f;
        this.GunMinHit = 3f;
    }

    /// <summary>
    /// Nests the turret data as a JSON string under "data", next to the GameObject name under
    /// "name", inside an outer JSON object.
    /// </summary>
    public override string Serialize(JsonWriterSettings settings)
    {
        DefenseTurretData data = new DefenseTurretData();
        data.TeamID = TeamID;
        data.Life = Life;
        data.MaxLife = MaxLife;

        StringBuilder sb = new StringBuilder();
        JsonWriter writer = new JsonWriter(sb, settings);
        writer.Write(data);

        System.Collections.Generic.Dictionary<string, string> container = new System.Collections.Generic.Dictionary<string, string>();
        container.Add("name", gameObject.name);
        container.Add("data", sb.ToString());
        return JsonWriter.Serialize(container);
    }

    /// <summary>
    /// Parses json directly as DefenseTurretData, with no name/data wrapper.
    /// </summary>
    public override void Deserialize(string json, JsonReaderSettings settings)
    {
        JsonReader reader = new JsonReader(json, settings);
        DefenseTurretData data = reader.Deserialize(typeof(DefenseTurretData)) as DefenseTurretData;
        base.mTeamID = data.TeamID;
        this.Life = data.Life;
        base.MaxLife = data.MaxLife;
    }

    #region private
    //初始化
    void Initial()
    {
        MaxLife = 500;

        // The main gun child is looked up by name; LaunchPoint below is searched under it, so this
        // must be built first.
        TurretObj = new TurretObecjt(Trans, Trans, Trans.FindChild("MainGun"),
                                     Trans.FindChild("MainGun"), 20f, 30f,
                                      0f, 360f, true, 180f);
        LaunchPoint = TurretObj.MainGunTrans.FindChild("LaunchPoint");
        DamageBehaviour = GetComponent<TurretDamage>();
        FireBehaviour = GetComponent<TurretFire>();
        AIBehaviour = GetComponent<TurretAI>();

        this.mGunDistance = 200f;
        this.mGunMinPower = 10f;
        this.mGunMaxPower = 20f;
        this.mMainGunReloadSpeed = 3f;
        this.GunMaxHit = 15f;
        this.GunMinHit = 10f;

    }

    void S2C_RefreshLife(string data)
    {
        this.DefenseBase.TurretUnderAttack(this);
        string[] values = data.Split('_');
        // values[0] is the life, values[1] the damage and values[2] the attacker guid, as packed
        // by TakeDamage.
        this.Life = System.Convert.ToInt32(values[0]);
        if (this.Life <= 0)
        {
            // A negative life is clamped to zero, and the turret's fire, damage and own components
            // are disabled before the object is deactivated.
            this.Life = 0; //show 0 on UILabel instead
            this.FireBehaviour.enabled = false;
            this.DamageBehaviour.enabled = false;
            this.enabled = false;
            this.gameObject.SetActive(false);
        }

        ManagedObject mo = ManagedObject.Get(values[2]);
        // The last argument is true only when the attacker is the local player's tank.
        ScreenIconMgr.Instance.HpDamage(this.DamageBehaviour, System.Convert.ToInt32(values[1]), mo == MainGame.RefTank);
    }

    #endregion
 
    public class DefenseTurretData
    {
        [JsonName("TeamID")]
        public int TeamID;
        [JsonName("Life")]
        public int Life;
        [JsonName("MaxLife")]
        public int MaxLife;


    }
}
