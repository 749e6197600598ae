/*
 * Keeps a lazily created scene-wide bullet registry with two stores: per-key queues of inactive
 * bullets for reuse, and a map of live bullets keyed by their Guid. Bullets are recorded when
 * fired and returned with RetrieveBullet, which moves them from the live map into the queue for
 * their type-and-model key and deactivates them. GetBulletFromPool then hands queued ones back
 * out. Startup and explode events go out through the network behaviour and are applied on receipt
 * by looking the Guid up in the live map. GetAllJson and ReviewObjects turn live bullets into
 * compressed JSON and build bullets from such entries.
 */
using Ixvirex;
using System.Collections.Generic;
using UnityEngine;

public class BulletRecorder : MonoBehaviour {

    #region Singleton
    private static BulletRecorder mInstance = null;
    /// <summary>
    /// Creating the GameObject with this component type runs Awake at once, which assigns
    /// mInstance, so the first access returns the new component. OnDestroy clears the field, so the
    /// next access after destruction makes a fresh one.
    /// </summary>
    public static BulletRecorder Instance {
        get {
            if (mInstance == null) {
                GameObject go =  new GameObject("_BulletRecorder", typeof(BulletRecorder));
            }
            return mInstance;
        }
    }
    #endregion

    /// <summary>
    /// Resolved on every access, so bullets go under whatever container the pool manager exposes at
    /// that moment.
    /// </summary>
    private Transform mContainer { get { return ObjectPoolManager.Instance.BulletContainer; } }

    private void Awake() {
        mInstance = this;
    }

    private void OnDestroy() {
        mInstance = null;
    }

    public static void PutInBulletContainer(Transform bulletTs) {
        Instance.InsPutInBulletContainer(bulletTs);
    }

    private void InsPutInBulletContainer(Transform bulletTs) {
        bulletTs.parent = mContainer;
    }

    /// <summary>
    /// Inactive bullets waiting for reuse, keyed by GetKey of bullet type and model id. A queue is
    /// created the first time a bullet with that key is retrieved, and it is kept even after it
    /// empties.
    /// </summary>
    private Dictionary<string, Queue<BulletBase>> mBulletDict = new Dictionary<string, Queue<BulletBase>>();

    public static BulletBase GetBulletFromPool(BulletData bulletData) {
        return Instance.InsGetBulletFromPool(bulletData);
    }

    /// <summary>
    /// Returns null both when no queue exists for the key and when the queue is empty. Nothing here
    /// reactivates the dequeued bullet.
    /// </summary>
    private BulletBase InsGetBulletFromPool(BulletData bulletData) {
        string key = GetKey(bulletData.BulletType, bulletData.ModelId);
        Queue<BulletBase> bulletQue = null;
        if (mBulletDict.TryGetValue(key, out bulletQue) && bulletQue.Count > 0) {
            return bulletQue.Dequeue();
        }
        return null;
    }
    
    public static bool CheckRemain(BulletData bulletData) {
        return Instance.InsCheckRemain(bulletData);
    }

    /// <summary>
    /// Uses the same key as InsGetBulletFromPool, so true means the next GetBulletFromPool call for
    /// the same type and model returns a bullet.
    /// </summary>
    private bool InsCheckRemain(BulletData bulletData) {
        string key = GetKey(bulletData.BulletType, bulletData.ModelId);
        Queue<BulletBase> bulletQue = null;
        if (!mBulletDict.TryGetValue(key, out bulletQue)) {
            return false;
        }
        return bulletQue.Count > 0;
    }

    public static void RetrieveBullet(BulletBase bullet) {
        Instance.InsRetrieveBullet(bullet);
    }

    /// <summary>
    /// The key and Guid are read from the bullet's data before Reset runs at the end. Removing the
    /// Guid from the live map makes later startup or explode messages for it do nothing. The bullet
    /// is queued even if it was never recorded, and retrieving the same bullet twice queues it
    /// twice.
    /// </summary>
    private void InsRetrieveBullet(BulletBase bullet) {
        BulletData bulletData = bullet.BulletInfo;
        string key = GetKey(bulletData.BulletType, bulletData.ModelId);
        if (!mBulletDict.ContainsKey(key)) {
            mBulletDict.Add(key, new Queue<BulletBase>());
        }
        mBulletDict[key].Enqueue(bullet);
        mBulletMap.Remove(bulletData.Guid);
        bullet.gameObject.SetActive(false);
        bullet.Reset();
    }

    /// <summary>
    /// Example: an enum value named A with model id m01 gives "A_m01", and a null model id gives
    /// "A_".
    /// </summary>
    public static string GetKey(emBulletType weaponType, string modeName) {
        return string.Format("{0}_{1}", weaponType.ToString(), modeName);
    }

    /// <summary>
    /// Live bullets keyed by BulletInfo.Guid, used to route network startup and explode events, to
    /// build snapshots and to clean up after a disconnect.
    /// </summary>
    private Dictionary<string, BulletBase> mBulletMap = new Dictionary<string, BulletBase>();

    public static void Record(BulletBase bullet) {
        Instance.InsRecord(bullet);
    }

    /// <summary>
    /// A second record with the same Guid replaces the earlier bullet instead of throwing, so only
    /// the latest object for that Guid is reachable.
    /// </summary>
    private void InsRecord(BulletBase bullet) {
        string guid = bullet.BulletInfo.Guid;
        if (!mBulletMap.ContainsKey(guid)) {
            mBulletMap.Add(guid, bullet);
        }
        else {
            mBulletMap[guid] = bullet;
        }
    }

    /// <summary>
    /// Only forwards the Guid to the network behaviour; a local bullet is started only through
    /// ReceiveStartup.
    /// </summary>
    public void StartupTarget(string guid) {
        GameFlowMgr.Instance.NetworkFooBehaviour.CallBulletStartup(guid);
    }

    /// <summary>
    /// A Guid that is not in the live map, such as one for an already retrieved bullet, causes no
    /// action.
    /// </summary>
    public void ReceiveStartup(string guid) {
        BulletBase bb = null;
        if (mBulletMap.TryGetValue(guid, out bb)) {
            bb.Startup();
        }
        else {

        }
    }

    public static void CallExplode(string guid) {
        Instance.InsCallExplode(guid);
    }

    /// <summary>
    /// Only sends the request over the network; the local Explode call happens in ReceiveExplode.
    /// </summary>
    private void InsCallExplode(string guid) {
        GameFlowMgr.Instance.NetworkFooBehaviour.CallBulletExplode(guid);
    }

    public void ReceiveExplode(string guid) {
        BulletBase bb = null;
        if (mBulletMap.TryGetValue(guid, out bb)) {
            bb.Explode();
        }
        else {

        }
    }


    /// <summary>
    /// Each live bullet becomes a dictionary holding its owner, Guid, gun Id, team, world position
    /// and rotation, with the last two stored as arrays. The rotation is stored under the key
    /// Force, which ReviewObjects reads back as a Quaternion. The whole list is then converted to
    /// JSON and compressed, so an empty map still yields compressed empty-list JSON.
    /// </summary>
    public byte[] GetAllJson() {
        List<object> jsonData = new List<object>();
        foreach (KeyValuePair<string, BulletBase> pair in mBulletMap) {
            BulletBase bb = pair.Value;
            BulletData bd = bb.BulletInfo;
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("OwnerGuid", bd.OwnerGuid);
            dict.Add("Guid", bd.Guid);
            dict.Add("Id", bd.Id);
            dict.Add("Pos", bb.transform.position.ToArray());
            dict.Add("Force", bb.transform.rotation.ToArray());
            dict.Add("TeamId", bd.TeamId);
            jsonData.Add(dict);
        }
        string output = jsonData.ToJson();
        return CompressUtility.EzBzip2.Compress(output);
    }

    /// <summary>
    /// Missing fields fall back to empty strings, empty lists for Pos and Force, and team -1, so
    /// one entry of the GetAllJson list can be passed in even if it is incomplete.
    /// </summary>
    public static void ReviewObjects(Dictionary<string,object> dict) {
        if (dict == null) {
            return;
        }
        string ownerGuid = dict.GetStringValue("OwnerGuid", string.Empty);
        string guid = dict.GetStringValue("Guid", string.Empty);
        string swId = dict.GetStringValue("Id", string.Empty);
        Vector3 pos = dict.GetListValue("Pos", new List<object>()).ToVector3();
        Quaternion force = dict.GetListValue("Force", new List<object>()).ToQuaternion();
        int teamId = dict.GetIntValue("TeamId", -1);
        ReviewObjects(ownerGuid, guid, swId, pos, force, teamId);
    }

    /// <summary>
    /// Bullet settings come from the gun entry for swId: type, explosion effect, keep time and
    /// special value. The model id is taken from sge.Bullet at index 0, and LifeTime is filled from
    /// the entry's BulletCount. Damage type is always special attack. The bullet is created with a
    /// null second argument and started at once.
    /// </summary>
    private static void ReviewObjects(string ownerGuid, string guid, string swId, Vector3 pos, Quaternion force, int teamId) {
        SpGunElement sge = GameDataDownloader.GunData[swId];
        emBulletType type = BulletFactory.ParseType(sge.Type);
        int index = 0;
        string modelId = BulletFactory.GetBulletModelId(sge.Bullet, index);
        string effect = sge.Explosion;
        float keepTime = sge.KeepingTime;
        float lifeTime = sge.BulletCount;
        float special = sge.SpVariable;        
        BulletData bulletData = new BulletData() {
            Id = swId,
            OwnerGuid = ownerGuid,
            TeamId = teamId,
            Guid = guid,
            DamageType = DamageBehaviour.DamageType.SpAtk,
            BulletType = type,
            ShootPos = pos,
            Rotation = force,
            Special = special,
            ModelId = modelId,
            ExplodeEffect = effect,
            KeepTime = keepTime,
            LifeTime = lifeTime
        };
        BulletBase bullet = BulletFactory.CreateBullet(bulletData, null);
        bullet.Startup();
    }

    /// <summary>
    /// Matching bullets are collected first because RetrieveBullet removes entries from mBulletMap,
    /// and removing entries while enumerating its values would throw.
    /// </summary>
    public void DisconnectRetrieveBullet(string ownerGuid) {
        Queue<BulletBase> bulletQue = new Queue<BulletBase>();
        foreach (var bullet in mBulletMap.Values) {
            BulletData data = bullet.BulletInfo;
            if (ownerGuid == data.OwnerGuid) {
                bulletQue.Enqueue(bullet);
            }
        }
        while (bulletQue.Count > 0) {
            RetrieveBullet(bulletQue.Dequeue());
        }
    }

}
