/*
 * Plays effects by id on the owning Tank. A coroutine waits for the effect's settings, stops any
 * looping effect already stored under that id, attaches the new effect to its tank part and plays
 * it. Looping effects are kept by id until StopEffect stops and removes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TankEffectMgr : MonoBehaviour 
{
	private Tank mTankRef;
	
	private Dictionary<string, EffectMgr> mEffectDict = new Dictionary<string, EffectMgr>();

	void Awake() {
		mTankRef = GetComponent<Tank>();		
	}

	public void PlayEffect(string id) 
	{
		StartCoroutine(CoPlayEffect(id));
	}

	IEnumerator CoPlayEffect(string id)
	{
		if (string.IsNullOrEmpty(id)) yield break;

		var effectMgr = EffectMaker.Request(id, string.Empty);
		yield return StartCoroutine(effectMgr.WaitSetting());
		
		StopEffect(id);

		effectMgr.SetRetrieve(true);
		effectMgr.SetFollow(GetMountPoint(effectMgr.TankPart));
		effectMgr.PlayEffect();
	
		if (effectMgr.IsLooping) 
		{
			mEffectDict.Add(id, effectMgr);
		}
	}

	public void StopEffect(string id) 
	{
		EffectMgr effect;
		if (mEffectDict.TryGetValue(id, out effect)) {
			effect.StopEffect();
			mEffectDict.Remove(id);
		}
	}
	
	private Transform GetMountPoint( Tank.Part tankPart ) {
		return mTankRef.GetPart(tankPart);
	}
}
