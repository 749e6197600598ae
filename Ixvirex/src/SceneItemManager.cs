using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;

/// <summary>
/// The battle's scene items (airdrops) on a client, as the Judge's S2C_SceneItem_* calls describe
/// them: each dictionary names the item's "guid", its item "id", "show_type" and "pos" ({x,y,z}).
/// An item is made hidden, shown with its spawn animation when dropped, and taken away when got
/// or removed; its model is the item id's prefab in the SceneItem bundle. Taken-away items are
/// kept for reuse. The player who gets an item ("account") sees its reward ("id", "num").
/// </summary>
public class SceneItemManager : MonoBehaviour
{
    public static SceneItemManager Instance { get; private set; }

    private Dictionary<int, ClientSceneItem> mItems = new Dictionary<int, ClientSceneItem>();
    private List<ClientSceneItem> mPool = new List<ClientSceneItem>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void CreateItem(Dictionary<string, object> data)
    {
        if (data == null)
            return;

        int guid = data.GetIntValue("guid");
        ClientSceneItem item;
        if (!mItems.TryGetValue(guid, out item))
        {
            item = Take(data.GetStringValue("id", string.Empty));
            mItems.Add(guid, item);
        }
        Vector3 pos = Float3Converter.CastVector3FromDictionary(data.GetDictionaryValue("pos", new Dictionary<string, object>()));
        item.Initialize(guid, data.GetStringValue("id", string.Empty), data.GetIntValue("show_type"), pos);
        item.gameObject.SetActive(false);
    }

    /// <summary>
    /// An item not made yet is made first.
    /// </summary>
    public void AirdropShow(Dictionary<string, object> data)
    {
        if (data == null)
            return;

        if (!mItems.ContainsKey(data.GetIntValue("guid")))
            CreateItem(data);
        mItems[data.GetIntValue("guid")].PlaySpawnAnim();
    }

    public void GotItem(Dictionary<string, object> data)
    {
        if (data == null)
            return;

        if (data.GetStringValue("account", string.Empty) == Client.Instance.SessionInfo.Account && MonoSingleton<U_BattleMsgManager>.Instance != null)
            MonoSingleton<U_BattleMsgManager>.Instance.AddGetItemMsg(data.GetStringValue("id", string.Empty), data.GetIntValue("num", -1));
        DeleteItem(data);
    }

    public void DeleteItem(Dictionary<string, object> data)
    {
        ClientSceneItem item;
        if (data != null && mItems.TryGetValue(data.GetIntValue("guid"), out item))
        {
            mItems.Remove(item.GUID);
            if (item.gameObject.activeInHierarchy)
                item.PlayRemoveAnim();
            else
                Retrieve(item);
        }
    }

    /// <summary>
    /// Keeps a taken-away item, hidden, for the next item of the same id.
    /// </summary>
    public void Retrieve(ClientSceneItem item)
    {
        item.gameObject.SetActive(false);
        if (!mPool.Contains(item))
            mPool.Add(item);
    }

    private ClientSceneItem Take(string itemId)
    {
        ClientSceneItem item = mPool.Find(i => i.Id == itemId);
        if (item != null)
        {
            mPool.Remove(item);
            return item;
        }

        GameObject go = new GameObject(itemId);
        go.layer = Layers.SceneItem;
        go.transform.parent = transform;
        item = go.AddComponent<ClientSceneItem>();
        StartCoroutine(LoadModel(go.transform, itemId));
        return item;
    }

    private IEnumerator LoadModel(Transform parent, string itemId)
    {
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.SceneItem, AssetLoader.AssetFolder.SceneItem.ToString());
        if (!unit.IsDone)
            yield return unit.WaitForLoading();

        GameObject prefab = unit.Target != null ? unit.Target.LoadAsset(itemId, typeof(GameObject)) as GameObject : null;
        if (prefab != null && parent != null)
        {
            GameObject model = Instantiate(prefab) as GameObject;
            model.transform.SetParent(parent, false);
        }
    }
}
