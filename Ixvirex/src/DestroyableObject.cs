/*
 * Makes a scene object breakable. A helper damage component turns hits into events. On server-side
 * damage or on a collision, the object switches its state machine from "normal" to "broken" and
 * broadcasts the new state under its guid. Awake sets all of this up, and incoming network
 * messages and saved data are applied through the same state machine.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Damage receiver that removes no health; it only raises events so the owning object decides the
/// outcome.
/// </summary>
public class DestoryObjectDamage : DamageBehaviour
{
    public event Action OnDamage;
    public event Action OnRecovery;

    private string mGuid;

    void Start()
    {

    }

    public override int TakeDamage(DamageType type, int damage, IFire fireObj, Vector3 firePoint)
    {
        if (OnDamage != null)
            OnDamage();

        // Always reports zero damage dealt, whatever damage value was passed in.
        return 0;
    }

    public override void TakeRecovery(DamageType type, int recovery, IFire fireObj, Vector3 firePoint)
    {
        if (OnRecovery != null)
            OnRecovery();
    }

    public override string guid
    {
        get
        {
            return mGuid;
        }
    }

    public void SetGUID(string guid)
    {
        mGuid = guid;
    }
}

[RequireComponent(typeof(StateMachineBehaviour))]
public class DestroyableObject : ManagedObject
{
    private StateMachineBehaviour mStateMachine;
    private DestoryObjectDamage mDestroyDamage;

    public override ManagedType ObjectType
    {
        get
        {
            return ManagedType.Base;
        }
    }

    void Awake()
    {
        ManagedObject.Add(ManagedObject.NewGuid(), this);

        mStateMachine = gameObject.GetComponent<StateMachineBehaviour>();

        //初始化为正常状态
        mStateMachine.SetInitState("normal");

        // Only the collision child of the initial normal state is subscribed here, so colliders
        // under other states do not reach OnCollision.
        StateObject obj = mStateMachine.CurStateObj;

        CollisionBehaviour cb = null;
        if (obj != null)
        {
            //取的正常状态下的碰撞检测
            cb = obj.gameObject.GetComponentInChildren<CollisionBehaviour>();

            cb.OnCollision += OnCollision;
        }

        mDestroyDamage = gameObject.AddComponent<DestoryObjectDamage>();
        mDestroyDamage.SetGUID(guid);

        // Only damage is forwarded; the helper's OnRecovery event is left without a handler.
        mDestroyDamage.OnDamage += TakeDamage;

    }

    //服务器端检测伤害
    public void TakeDamage()
    {
        // Only the server changes state on damage; other peers learn of it through the
        // DestroyObjStateChange message sent below.
        if (Network.isServer)
        {
            mStateMachine.ChangeState("broken");

            NotifyStateChange("broken");
        }
    }

    public void OnCollision(GameObject go)
    {
        mStateMachine.ChangeState("broken");

        NotifyStateChange("broken");
    }

    //服务器端通知其他客户端状态改变
    public void NotifyStateChange(string state)
    {
        // Sends the state machine's current state name, which is broken after the callers above,
        // keyed by this object's guid.
        GameFlowMgr.Instance.SendNetworkMessage(guid, "DestroyObjStateChange", mStateMachine.CurStateName);
    }


    /// <summary>
    /// Receiving end of the DestroyObjStateChange message, applying whatever state name arrives.
    /// </summary>
    public void DestroyObjStateChange(string state)
    {
        mStateMachine.ChangeState(state);
    }

    public void setDamangeGuid(string guidt)
    {
        this.mDestroyDamage.SetGUID(guidt);
    }

    //序列化物体 name state,guid
    public override string Serialize(JsonWriterSettings settings)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("name", gameObject.name);

        // State and guid are joined by a comma, for example broken,abc.
        dict.Add("data", mStateMachine.CurStateName+","+guid);

        return JsonWriter.Serialize(dict);
    }

    public override void Deserialize(string json, JsonReaderSettings settings)
    {
        var datas = json.Split(',');

        // For "broken,abc", datas[0] is "broken" and datas[1] is "abc"; input without a comma has
        // no datas[1].
        mStateMachine.ChangeState(datas[0]);

        mDestroyDamage.SetGUID(datas[1]);
    }


}
