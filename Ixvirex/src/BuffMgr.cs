/*
 * Turns buff messages into components on the tank's GameObject. ApplyBuff parses the JSON into
 * BuffData and keeps one Buff component per buff ID in mBuffPool. AddScript creates the component
 * on first use and it is reused after that. The buff is then set, launched and announced. Awake
 * must run before ApplyBuff, and TankBehaviour must be assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffMgr : MonoBehaviour
{
    /// <summary>
    /// Keyed by buff ID. RemoveAllBuff only disables entries, so the components stay on the
    /// GameObject and in the pool. A later ApplyBuff with the same ID relaunches the same
    /// component.
    /// </summary>
    private Dictionary<string, Buff> mBuffPool;

    public Tank TankBehaviour;

    public Action<Buff> OnApplyBuff;

	void Awake()
    {
        mBuffPool = new Dictionary<string, Buff>();
    }

    void OnDestroy()
    {
        OnApplyBuff = null;
        mBuffPool.Clear();
        mBuffPool = null;
    }

    public void ApplyBuff(string json)
    {
        if(string.IsNullOrEmpty(json)) return;
        BuffData data = new BuffData(json);
        // Only type 1 buffs play a break sound, and only for the three IDs listed. Any other ID
        // plays nothing.
        if (data.Type == 1)
        {
            switch (data.Id)
            {
            case "E0002":
                SoundEffectManager.Play("Sound/Effect/trackbrkn", transform.position);
                break;
            case "E0001":
            case "E0003":
                SoundEffectManager.Play("Sound/Effect/bodybrkn", transform.position);
                break;
            }
        }
        Buff buff = null;
        if (mBuffPool.ContainsKey(data.Id))
        {
            buff = mBuffPool[data.Id];
        }
        else
        {
            buff = AddScript(data.Id);
            mBuffPool.Add(data.Id, buff);
        }
        buff.SetBuff(data, TankBehaviour);
		buff.Launch();
        if (TankBehaviour.DamageBehaviour.HPUI != null)
        {
            TankBehaviour.DamageBehaviour.HPUI.ShowBuff(buff);
        }

        // The buff alert is shown only when a listener is subscribed and this manager's tank is
        // MainGame.RefTank.
        if (OnApplyBuff != null)
        {
            OnApplyBuff(buff);
            if (TankBehaviour == MainGame.RefTank)
            {
                BattleAlertManager.Instance.ShowBuffAlert(buff.RefBuff);
            }
        }
	}

    public void RemoveAllBuff()
    {
        foreach (KeyValuePair<string, Buff> pair in mBuffPool)
        {
            pair.Value.enabled = false;
        }
    }

    private Buff AddScript(string buffID)
    {
        Buff newScript = null;

        // Two IDs can share one Buff subclass, and any unlisted ID gets a plain Buff component.
        switch (buffID)
        {
        case "E0001":
            newScript = gameObject.AddComponent<TurretFractureBuff>();
            break;
        case "E0002":
            newScript = gameObject.AddComponent<TrackFractureBuff>();
            break;
        case "E0003":
            newScript = gameObject.AddComponent<ArmorFractureBuff>();
			break;
        case "E0004":
            newScript = gameObject.AddComponent<StickyBuff>();
			break;
        case "E0005":
            newScript = gameObject.AddComponent<MainGunHotBuff>();
            break;
        case "E0006":
            newScript = gameObject.AddComponent<MapEMIBuff>();
            break;
        case "E0007":
        	newScript = gameObject.AddComponent<WetAmmoBuff>();
        	break;
        case "E0008":
        	newScript = gameObject.AddComponent<ContainBuff>();
        	break;
        case "E0015":
        case "E0016":
            newScript = gameObject.AddComponent<RepairBuff>();
            break;
        case "E0018":
        case "E0019":
            newScript = gameObject.AddComponent<NewbieBuff>();
            break;
        default:
            newScript = gameObject.AddComponent<Buff>();
            break;
        }

        return newScript;
    }
}
