/*
 * Pools damage number cards. Obtain reuses or instantiates a card, enables it and records it as in
 * use. Retrieving a card moves it from the in-use list back to the idle queue. RemoveUseHUD clears
 * every card on screen at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 製作傷害數字卡片的物件池
/// </summary>
public class TacticDamageHUDManager : MonoSingleton<TacticDamageHUDManager>
{
    [SerializeField]
    private GameObject m_DamagePrefab;

    [SerializeField]
    private GameObject m_DamageContainer;

    /// <summary>
    /// 待用佇列
    /// </summary>
    private Queue<TacticDamageHUD> mDamageQueue = new Queue<TacticDamageHUD>();

    /// <summary>
    /// 使用中
    /// </summary>
    private List<TacticDamageHUD> mUseList = new List<TacticDamageHUD>();

    protected override void Awake()
    {
        base.Awake();
    }

    public TacticDamageHUD Obtain()
    {
        var hud = mDamageQueue.Count > 0 ? GetPools() : CreateNew();

        // Cards taken from the queue are enabled again here, and so are newly made ones.
        hud.enabled = true;
        mUseList.Add(hud);
        return hud;
    }

    private TacticDamageHUD GetPools()
    {
        return mDamageQueue.Dequeue();
    }

    private TacticDamageHUD CreateNew()
    {
        // New cards are instantiated from the prefab and parented under the container; the card
        // component must be on the prefab's root object.
        var go = Instantiate(m_DamagePrefab) as GameObject;

        GameObjectTools.AddChild(m_DamageContainer, go, true, true);
        return go.GetComponent<TacticDamageHUD>();
    }

    /// <summary>
    /// 須注意，這是客戶端以外的方法，Editor 下，當 RunTime(客戶端) 時才能使用
    /// </summary>
    /// <param name="damageHUD"></param>
    public static void Retrieve(TacticDamageHUD damageHUD)
    {
        // 系統一開始就會呼叫此，而TacticDamageMgr.Instance是null，會發生錯誤訊息
        if (Instance == null)
        {
            return;
        }
        Instance.InsRetrieve(damageHUD);
    }

    /// <summary>
    /// 使用於 TacticDamageHUD 回收物件到池中
    /// </summary>
    private void InsRetrieve(TacticDamageHUD damageHUD)
    {
        // Remove does nothing for a card that is not in the in-use list, so that card is still
        // enqueued.
        mUseList.Remove(damageHUD);
        mDamageQueue.Enqueue(damageHUD);
    }

    /// <summary>
    /// 回收正在使用中的傷害介面(HUD)
    /// </summary>
    public void RemoveUseHUD()
    {
        // 須先複製，因為傷害數字播放的每個物件的生命週期中，有 Retrieve 回收動作
        var removeAry = mUseList.ToArray();
        foreach (var damageHud in removeAry)
        {
            damageHud.Retrieve();
        }
    }
}
