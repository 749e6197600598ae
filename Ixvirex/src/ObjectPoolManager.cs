/*
 * A lazily created singleton that groups bullets, effects and scene items under three child
 * containers. Reading Instance when none exists creates an "ObjectPool" GameObject. Adding the
 * component runs Awake, which stores the instance, so the getter returns the new component.
 * OnDestroy clears the reference, so the next access builds a fresh pool. Each container is made
 * by GameObjectTools.AddChild on first read and cached. It is rebuilt if Unity reports the cached
 * Transform as destroyed.
 */
using UnityEngine;
using Ixvirex;

public class ObjectPoolManager : MonoBehaviour {
	static ObjectPoolManager mInstance = null;

    Transform mBulletContainer;
    Transform mEffectContainer;
	Transform mSceneItem;

	public static ObjectPoolManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("ObjectPool");
				go.AddComponent<ObjectPoolManager>();
			}
			return mInstance;
		}
	}

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		mInstance = null;
	}

    public Transform BulletContainer
    {
        get
        {
            if (mBulletContainer == null)
                mBulletContainer = GameObjectTools.AddChild(this.gameObject, new GameObject("Bullets"), false);
            return mBulletContainer;
        }
    }

    public Transform EffectContainer
    {
        get
        {
            if (mEffectContainer == null)
                mEffectContainer = GameObjectTools.AddChild(this.gameObject, new GameObject("Effects"), false);
            return mEffectContainer;
        }
    }

	public Transform SceneItem
	{
		get
		{
			if( mSceneItem == null )
				mSceneItem = GameObjectTools.AddChild(gameObject, new GameObject("SceneItems"), false);
			return mSceneItem;
		}
	}
}
