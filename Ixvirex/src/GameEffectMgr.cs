/*
 * Pools reusable effect objects under this manager: bullet-blow particles are reused once their
 * ParticleSystem has stopped, body-smoke behaviours once they are disabled, and bullet holes are
 * pulled back from a target. Awake creates the pools, so pool calls only work after it has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameEffectMgr : MonoSingleton<GameEffectMgr>
{
    private const int MAX_BULLET_HOLE = 50;
    
    private List<ParticleSystem> mBulletBlowEffectPool;
    private List<NcAttachPrefab> mBodySmokeEffectPool;
    private LinkedList<GameObject> mHolePool;

    protected override void Awake()
    {
        base.Awake();
        mBulletBlowEffectPool = new List<ParticleSystem>();
        mBodySmokeEffectPool = new List<NcAttachPrefab>();
        mHolePool = new LinkedList<GameObject>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        mBulletBlowEffectPool.Clear();
        mBulletBlowEffectPool = null;
        mBodySmokeEffectPool.Clear();
        mBodySmokeEffectPool = null;
    }

    public GameObject GetBulletBlowEffect(GameObject blowEffect)
    {
        return UseEffect(mBulletBlowEffectPool, blowEffect);
    }
    
    private GameObject UseEffect(List<ParticleSystem> listEffect, GameObject prefab)
    {
        // A stopped system is free. Find returns the first one in insertion order, so the oldest
        // finished effect is reused first.
        ParticleSystem effect = listEffect.Find(particle => particle.isStopped);
        if (effect == null)
        {
            // A null prefab cannot grow the pool, so the caller gets null while every pooled
            // effect is still playing.
            if (prefab == null)
            {
                return null;
            }
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.parent = transform;
            listEffect.Add(go.GetComponentInChildren<ParticleSystem>());
            return go;
        }
        // Returns the parent of the pooled ParticleSystem. That parent is the instantiated root
        // when the system sits one level below it.
        return effect.transform.parent.gameObject;
    }

    public NcAttachPrefab GetBodySmokeEffect(NcAttachPrefab prefab)
    {
        return GetAvailable(mBodySmokeEffectPool, prefab);
    }

    private T GetAvailable<T>(List<T> list, T prefab) where T : Behaviour
    {
        foreach (T obj in list)
        {
            // Disabled means free, and the same object keeps being handed out until the caller
            // enables it.
            if (obj.enabled == false)
            {
                return obj;
            }
        }
        
        T newObj = GameObject.Instantiate(prefab) as T;
        list.Add(newObj);
        
        return newObj;
    }

    public void AddBulletHoleByWorld(Vector3 absoluteHitPoint, Vector3 normal)
    {
        AddBulletHoleByLocal(null, absoluteHitPoint, normal);
    }
    
    public void AddBulletHoleByLocal(Transform parent, Vector3 relativeHitPoint, Vector3 normal)
    {
    }
    
    public void ForceRecycleBulletHoles(Transform parent)
    {
        Transform trans;
        // Each pass moves one child named BulletHole under this manager, which takes it out of
        // parent, so Find finally returns null and the loop ends.
        while ((trans = parent.Find("BulletHole")) != null)
        {
            trans.parent = transform;
            GameObject go = trans.gameObject;
            go.SetActive(false);
            if (mHolePool.Contains(go))
            {
                // A hole already in mHolePool is moved to its head. Other holes are only hidden.
                mHolePool.Remove(go);
                mHolePool.AddFirst(go);
            }
        }
    }
}
