/*
 * Builds or reuses bullet objects from BulletData. CreateBullet takes a pooled bullet from
 * BulletRecorder when one remains. Otherwise it makes an empty GameObject on the Bullet layer,
 * attaches the BulletBase subclass mapped from BulletType, and starts a coroutine that attaches
 * the visual model later. The bullet is then given its parameters, placed at ShootPos and
 * Rotation, named, enabled, and recorded if it asks to be. The tools split a '#'-separated model
 * list by upgrade index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletFactory
{
    /// <summary>
    /// Filled once in the static constructor. Several bullet types share one class: MachineGun,
    /// ExpulsionGun and BulletTrail all map to BulletTrail.
    /// </summary>
    static Dictionary<emBulletType, Type> TYPE_MAP;

    static BulletFactory()
    {
        Dictionary<emBulletType, Type> map = new Dictionary<emBulletType, Type>();
        map.Add(emBulletType.Parabola, typeof(ParabolaBullet));
        map.Add(emBulletType.Mortars, typeof(Mortars));
        map.Add(emBulletType.Rocket, typeof(Rocket));
        map.Add(emBulletType.SelfExplode, typeof(SelfExplode));
        map.Add(emBulletType.BeamCannon, typeof(LineLaser));
        map.Add(emBulletType.Landmine, typeof(TimeLandmine));
        map.Add(emBulletType.BulletTrail, typeof(BulletTrail));
        map.Add(emBulletType.FlameBlaze, typeof(FlameBlaze));
        map.Add(emBulletType.MachineGun, typeof(BulletTrail));
        map.Add(emBulletType.Linkage, typeof(BulletLinkage));
        map.Add(emBulletType.ExpulsionGun, typeof(BulletTrail));
        map.Add(emBulletType.Recovery, typeof(BulletRecovery));
        map.Add(emBulletType.TimeBomb, typeof(BulletTimeBomb));
        map.Add(emBulletType.FallBomb, typeof(FallBomb));
        TYPE_MAP = map;
    }
    /// <summary>
    /// Parameters are applied before Enabled because subclasses read them there; TimeLandmine, for
    /// example, compares BulletInfo.TeamId when enabled. When the config has OneToMuch set,
    /// SetConfig is used instead of SetParam.
    /// </summary>
    public static BulletBase CreateBullet(BulletData bulletData, ShotConfig config = null)
    {
        BulletBase bullet = GetBullet(bulletData);
        if (config != null && config.OneToMuch)
        {
            bullet.SetConfig(config);
        }
        else
        {
            bullet.SetParam(bulletData);
        }

        Transform trans = bullet.BulletTs;
        trans.position = bulletData.ShootPos;
        trans.rotation = bulletData.Rotation;
        // Example: ModelId "m1" and Guid "g7" give the name Bullet[m1][g7].
        trans.name = string.Format("Bullet[{0}][{1}]", bulletData.ModelId, bulletData.Guid);
        bullet.Enabled();

        if (bullet.IsRecord)
        {
            BulletRecorder.Record(bullet);
        }
        return bullet;
    }

    static BulletBase GetBullet(BulletData bulletData)
    {
        if (BulletRecorder.CheckRemain(bulletData))
        {
            return BulletRecorder.GetBulletFromPool(bulletData);
        }
        return CreateNewBullet(bulletData);
    }

    static BulletBase CreateNewBullet(BulletData bulletData)
    {
        GameObject bulletEmpty = new GameObject("BulletEmpty");              //new bullet
        bulletEmpty.layer = Layers.Bullet;
        // The model loads on AssetLoader's coroutine runner, so the bullet component exists and
        // can run before any model child is attached. For this reason LineLaser and TimeLandmine
        // poll for their child components.
        AssetLoader.Instance.StartCoroutine(CoPutInBulletModel(bulletEmpty, bulletData.ModelId));
        BulletBase bullet = BehaveMapping(bulletEmpty, bulletData);
        BulletRecorder.PutInBulletContainer(bulletEmpty.transform);
        return bullet;
    }

    /// <summary>
    /// An empty id attaches no model. While the effect asset bundle is not yet in AssetLibrary, a
    /// Resources prefab is shown as a temporary child and is hidden once the bundle finishes
    /// loading. If the named asset is missing from the bundle, the bullet keeps no visible model.
    /// </summary>
    static IEnumerator CoPutInBulletModel(GameObject bulletEmpty, string bulletId)
    {
        if (string.IsNullOrEmpty(bulletId)) { yield break; }

        AssetLoader.AssetFolder asType = AssetLoader.AssetFolder.NewEffect;
        string assetId = asType.ToString();
        string assetKey = AssetLibrary.GetKey(assetId, assetId);
        GameObject tempBulletGo = null;
        if (AssetLibrary.GetAsset(assetKey) == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Prefab/Bullets/b001");
            tempBulletGo = UnityEngine.Object.Instantiate(prefab) as GameObject;
            GameObjectTools.AddChild(bulletEmpty, tempBulletGo, true, false);
        }
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(asType, assetId);
        
        yield return AssetLoader.Instance.StartCoroutine(unit.WaitForLoading());
        if (tempBulletGo != null)
        {
            tempBulletGo.SetActive(false);
        }

        //new Bullet
        AssetBundleRequest resReq = unit.Target.LoadAsync(bulletId, typeof(GameObject));
        yield return resReq;
        if (resReq.asset == null) { yield break; }                         //error：load fail

        GameObject bulletGo = UnityEngine.Object.Instantiate(resReq.asset) as GameObject;                                      //create model
        // Each loaded model gets a TrailEmitCtrl before it is parented under the empty bullet
        // object.
        bulletGo.AddComponent<TrailEmitCtrl>();
        GameObjectTools.AddChild(bulletEmpty, bulletGo, true, false);
        bulletGo.SetActive(true);
    }

    /// <summary>
    /// Returns null when BulletType has no entry in TYPE_MAP. Otherwise the mapped type is added as
    /// a component of the empty object.
    /// </summary>
    static BulletBase BehaveMapping(GameObject bulletEmpty, BulletData bulletData)
    {
        Type type = null;
        if (TYPE_MAP.TryGetValue(bulletData.BulletType, out type))
        {
            return bulletEmpty.AddComponent(type) as BulletBase;
        }
        return null;
    }

    #region Tools
    /// <summary>
    /// A plain cast. An int matching no member still yields an emBulletType value, and TYPE_MAP
    /// will not contain it.
    /// </summary>
    public static emBulletType ParseType(int type)
    {
        return (emBulletType)type;
    }

    /// <summary>
    /// Example: "a#b#c#d#e#f" with upgrade 2 returns "c"; upgrade 6 or -1 returns an empty string.
    /// A list with fewer than six entries only logs a warning, and indices that exist are still
    /// returned.
    /// </summary>
    public static string GetBulletModelId(string bullets, int upgrade)
    {
        if (string.IsNullOrEmpty(bullets)) { return string.Empty; }
        string[] list = bullets.Split('#');
        int listLen = list.Length;
        if (listLen < 6)
        {
            WarningLog.Instance.WriteWarLog("[BulletFactory] bullets '{0}' is invalid.", bullets);
        }
        if (upgrade < 0 || upgrade >= listLen)
        {
            return string.Empty;
        }
        return list[upgrade];
    }
    #endregion
}
