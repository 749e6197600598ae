/*
 * Shows its GameObject on StateEnter, and on StateExit hides it and plays the carpop 3D sound at
 * its position.
 */
using UnityEngine;

public class StateObject : MonoBehaviour 
{
    private string mStateName;
	
	public string StateName
	{
        get { return mStateName; }
        set { mStateName = value; }
	}
	
	public void StateEnter()
    {
        gameObject.SetActive(true);
    }
	
	public void StateExit()
    {
        gameObject.SetActive(false);
        SoundMgr.SimplePlaySfx3D("carpop", transform.position, 0, 0);
    }
}
