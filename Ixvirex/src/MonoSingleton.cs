using UnityEngine;

/// <summary>
/// Singleton MonoBehaviour base: Instance is the most recently awakened object of T, cleared when
/// that object is destroyed. A subclass whose own Awake does not call base.Awake is found through
/// FindObjectOfType on first use. Instance stays null while no object of T exists; a manager that
/// destroys its object sets it to null.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T mInstance;

	public static T Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = FindObjectOfType(typeof(T)) as T;
			return mInstance;
		}
		set { mInstance = value; }
	}

	protected virtual void Awake()
	{
		mInstance = this as T;
		AutoReferenceAttribute.Bind(this);
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}
}
