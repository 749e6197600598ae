/*
 * Pools bullet objects under one container GameObject. InitFactory creates the container and adds
 * this component, and Awake loads the shared bullet prefab from Resources. Obtain hands out a
 * queued bullet or makes a new child object, and Retrieve puts a bullet back in the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 子彈的物件池
/// </summary>
[AddComponentMenu("Tactics/Perform/TacticBulletFactory")]
public class TacticBulletFactory : MonoSingleton<TacticBulletFactory>
{
    private GameObject mBulletPrefab;

    private Queue<TacticBullet> mBulletQueue = new Queue<TacticBullet>();

    /// <summary>
    /// 初始化物件池
    /// </summary>
    public static TacticBulletFactory InitFactory()
    {
        GameObject container = new GameObject("_BulletContainer");
        TacticBulletFactory factory = container.AddComponent<TacticBulletFactory>();
        return factory;
    }

    protected override void Awake()
    {
        base.Awake();
        mBulletPrefab = Resources.Load<GameObject>(string.Format("Tactics/Effect/b1000"));
    }

    /// <summary>
    /// 拿取抽象的子彈物件
    /// </summary>
    public TacticBullet Obtain()
    {
        var bullet = mBulletQueue.Count > 0 ? GetPools() : CreateNew();

        // A bullet with no model gets one built from the prefab. If the prefab failed to load, the
        // bullet is returned without a model.
        if (bullet.ModelIsNull && mBulletPrefab != null)
        {
            bullet.CreateModel(mBulletPrefab);
        }

        return bullet;
    }

    /// <summary>
    /// 依類型從池子拿子彈出來
    /// </summary>
    /// <returns></returns>
    private TacticBullet GetPools()
    {
        return mBulletQueue.Dequeue();
    }

    private TacticBullet CreateNew()
    {
        GameObject go = new GameObject("bullet");
        GameObjectTools.AddChild(this.gameObject, go, false, false);

        var bullet = go.AddComponent<TacticBullet>();
        return bullet;
    }

    /// <summary>
    /// 子彈回退至物件池
    /// </summary>
    public void Retrieve(TacticBullet bullet)
    {
        // This only enqueues, so a bullet enqueued twice will be handed out twice.
        mBulletQueue.Enqueue(bullet);
    }
}
