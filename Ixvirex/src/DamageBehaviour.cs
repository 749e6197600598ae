/*
 * Abstract base for components that have hit points, take damage and recovery, and show an HP bar.
 * Start waits until the local team is known, then registers the bar with the screen icon
 * container. OnDestroy unregisters the bar. On the server, FillReport credits cross-team damage to
 * the judge's player reports. Find resolves a managed object's guid to its DamageBehaviour, and
 * the virtual properties supply defaults that subclasses override.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;

//此類別為"有血量"物件之基礎類別 - 提供姓名板處理
//各種形式的物件 始實作/繼承此類別 以提努必備之屬性值
//
//Talul Area 可繼承此類別
//坦殺物件 可繼承此類別
//城建物件 可繼承此類別
public abstract class DamageBehaviour : MonoBehaviour
{
    public U_HPUICtrl HPUI;

    public abstract int TakeDamage(DamageType type, int damage, IFire fireObj, Vector3 firePoint);
    public abstract void TakeRecovery(DamageType type, int damage, IFire fireObj, Vector3 firePoint);


    protected virtual void Awake()
    {
        // The tag becomes the type's name, DamageBehaviour, and Unity raises an error if that tag
        // is not defined in the project.
        tag = typeof(DamageBehaviour).ToString();
    }

    IEnumerator Start()
    {
        // Checks once per frame and registers the HP bar only after MainGame.TeamID is no longer
        // -1.
        while (MainGame.TeamID == -1)
            yield return null;

        UGUISingleton<U_ScreenIconContainer>.Instance.AddHpBar(this);
    }

    protected virtual void Update()
    {
    }


    protected virtual void OnDestroy()
    {
        if (UGUISingleton<U_ScreenIconContainer>.Instance != null)
            UGUISingleton<U_ScreenIconContainer>.Instance.RemoveHpBar(this);
    }

    /// <summary>
    /// Calls to this method compile away unless BUILD_AS_JUDGE is defined.
    /// </summary>
    [Conditional("BUILD_AS_JUDGE")]
    public virtual void ApplyBuff(IFire fireObj, string buffId)
    {
    }

    /// <summary>
    /// Judge: a hit from another team counts in the reports as damage the firing player gave and
    /// this object's player (a tank's) received; a same-team report (a recovery) counts for neither.
    /// </summary>
    protected void FillReport(int damage, IFire fireObj, DamageType type = DamageType.Bullet)
    {
        // Leaves reports untouched off the server, for a null firer, or when firer and target
        // share a team. With the default TeamID of -1, a firer whose TeamID is also -1 counts as
        // the same team.
        if (!Network.isServer || fireObj == null || fireObj.TeamID == TeamID)
            return;
        PlayerReport report;
        Tank firer = fireObj as Tank;
        if (firer != null && Judge.Instance.GetPlayerReport(firer.Account, out report))
            report.GaveDamage += damage;
        Tank tank = GetComponent<Tank>();
        if (tank != null && Judge.Instance.GetPlayerReport(tank.Account, out report))
            report.ReceivedDamage += damage;
    }

    public virtual string guid { get { return string.Empty; } }
    public static DamageBehaviour Find(string guid)
    {
        ManagedObject managed = null;
        DamageBehaviour dmgObj = null;

        // Returns null when no managed object has this guid or when that object carries no
        // DamageBehaviour.
        if ((managed = ManagedObject.Get(guid)) != null)
            dmgObj = managed.GetComponent<DamageBehaviour>();

        return dmgObj;
    }
    public virtual bool IsAlive { get { return false; } }

    public virtual int HP { get { return 0; } }

    public virtual int MaxHP { get { return 100; } }

    public virtual int PingTime { get { return 0; } }

    public virtual int TeamID { get { return -1; } }

    public virtual bool IsVisible { get { return true; } }

    public virtual string ObjectName { get { return "Noname"; } }

    public virtual string LegionTag { get { return string.Empty; } }

    public virtual string UserCountry { get { return string.Empty; } }

    public virtual Transform Trans { get { return this.gameObject.transform; } }
    public virtual Vector3 DetectPoint { get { return Trans.position + new Vector3(0f, 1f, 0f); } }

    public virtual ManagedObject.ManagedType ParentType { get { return ManagedObject.ManagedType.Nothing; } }

    public enum DamageType : int
    {
        Bullet = 0,
        SpAtk = 1,
    }
}
