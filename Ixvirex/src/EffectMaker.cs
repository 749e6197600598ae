/*
 * Pools effect objects by id. Request hands back a queued unit for that id, or builds a new
 * inactive GameObject with an EffectMgr; the loader then fetches its asset asynchronously and
 * appends an instance when ready. Retrieve puts a unit back in its id's queue and reparents it
 * under the container. The singleton is created on first access to Instance, Awake records it, and
 * OnDestroy clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EffectMaker : MonoBehaviour
{
	#region Variable
	private static EffectMaker mInstance = null;

	private Transform mConTs;
	public Transform ContainerTs;

	private Dictionary<string, Queue<EffectMgr>> mEffectMap = new Dictionary<string, Queue<EffectMgr>> ();
	private EffectLoader mLoader = new AssetBundleLoader();
	#endregion

	#region Property
	public static EffectMaker Instance {
		get {
			if (mInstance == null) {
				// Adding the component at construction runs Awake at once, so mInstance is set
				// before the return below.
				new GameObject("_EffectMaker", typeof(EffectMaker));
			}

			return mInstance;
		}
	}

	private Transform ConTs {
		get {
			if( mConTs == null )
			{
				// Resolved once and cached, so a ContainerTs assigned after first use is ignored.
				mConTs = ContainerTs != null ? ContainerTs : this.transform;
			}

			return mConTs;
		}
	}
	#endregion

	#region MonoBehaviour
	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		mInstance = null;
	}
	#endregion

	#region Public
	public static void SetLoader( EffectLoader loader )
	{
		Instance.mLoader = loader;
	}

	public static EffectMgr Request( string id, string defaultId = "" )
	{
		return Instance.InsRequest (id, defaultId);
	}
	#endregion

	#region Private
	private EffectMgr InsRequest( string id, string defaultId = "" )
	{
		// A missing or empty queue falls through to building a new unit.
		if( mEffectMap.ContainsKey (id) )
		{
			Queue<EffectMgr> queue = mEffectMap[id];
			if( queue.Count > 0 )
			{
				return queue.Dequeue();
			}
		}

		return CreateEffect (id, defaultId);
	}

	public void Retrieve( EffectMgr unit )
	{
		string id = unit.Id;
		if (false == mEffectMap.ContainsKey (id)) {
			mEffectMap.Add (id, new Queue<EffectMgr> ());
		}

		Queue<EffectMgr> queue = mEffectMap [id];
		// This check keeps a unit retrieved twice from being queued twice and later handed to two
		// callers.
		if (false == queue.Contains(unit)) {
			queue.Enqueue(unit);
		}

		if( false == unit.transform.IsChildOf( ConTs ) )
		{
			EffectTools.AddChild(ConTs, unit.transform, false);
		}
	}

	private EffectMgr CreateEffect( string id, string defaultId )
	{
		GameObject go = new GameObject(string.Format("Effect[{0}]", id));
		go.SetActive(false);
		EffectTools.AddChild(ConTs, go);

		EffectMgr unit = go.AddComponent<EffectMgr>();
		unit.SetId(id);

		// Returns before the asset arrives; the unit stays without content until the coroutine
		// appends it, or for good if loading fails.
		StartCoroutine(CoCreateEffect(unit, defaultId));

		return unit;
	}

	IEnumerator CoCreateEffect( EffectMgr effectMgr, string defaultId )
	{
		GameObject defaultGo = null;
		string id = effectMgr.Id;

		ProcessRef processRef = mLoader.GetProcessRef (id);
		// Suspends until processRef.Wait completes, so Target can be read only after this line.
		yield return StartCoroutine (processRef.Wait ());

		// A failed or missing asset leaves the unit empty.
		if( null == processRef.Target )
		{
			yield break;
		}

		GameObject instanceGo = Instantiate( processRef.Target ) as GameObject;
		effectMgr.Append(instanceGo);

		if( null != defaultGo && defaultGo.activeSelf )
		{
			defaultGo.SetActive(false);
		}

	}

	#endregion
}
