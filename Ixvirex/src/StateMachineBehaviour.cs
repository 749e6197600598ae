/*
 * Finite state machine that gathers the StateObject components under its GameObject and switches
 * between them by name. On each switch it calls StateExit on the old state before StateEnter on
 * the new one.
 */
using System.Collections.Generic;
using UnityEngine;

///有限状态机
public class StateMachineBehaviour : MonoBehaviour
{
    private StateObject mCurStateObj;
    public StateObject CurStateObj
    {
        get{ return mCurStateObj; }
    }
    public string CurStateName
    {
        get { return mCurStateObj == null ? string.Empty : mCurStateObj.StateName; }
    }
    private Dictionary<string, StateObject> mStateDict = new Dictionary<string, StateObject>();

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        // The true argument includes inactive children. Each StateName must be unique, because
        // Dictionary.Add throws on a repeated key.
        StateObject[] stateObjArr = base.gameObject.GetComponentsInChildren<StateObject>(true);
		
        foreach (var stateObj in stateObjArr)
        {
            mStateDict.Add(stateObj.StateName, stateObj);
        }
    }

    // 改变状态
    public void ChangeState(string stateName)
    {
        if(mCurStateObj != null && mCurStateObj.StateName == stateName)
        {
            return;
        }

        StateObject newStateObj;
        mStateDict.TryGetValue(stateName, out newStateObj);
        // An unknown name leaves the current state running untouched.
        if(newStateObj == null)
            return;

        if(mCurStateObj != null)
        {
            mCurStateObj.StateExit();
        }
        mCurStateObj = newStateObj;

        mCurStateObj.StateEnter();
    }

	public void SetInitState(string stateName)
	{
        this.ChangeState(stateName);
	}
}
