/*
 * A smoke projectile driven by a small state machine. Start enters Move, which shows the model and
 * flies forward at MoveSpeed toward a point MaxMoveDis ahead. On arrival, Invoke hides the model
 * and shows the smoke effect for MaxTime seconds. End stops new particle emission and destroys the
 * object 5 seconds later.
 */
using UnityEngine;

public class SmokeBomb : SpAttackObject
{
	enum State
	{
		Idle, Move, Invoke, End, Max
	};
	
	// Inspector
	public GameObject Effect;
	public GameObject Model;
	public float MaxTime = 10.0f;
	public float MaxMoveDis = 5.0f;
	public float MoveSpeed = 30.0f;
	
	// Property
	public static int Layer
	{
		get {
			return LayerMask.NameToLayer("Smoke");
		}
	}
	
	// private member
	private State mCurState;
	private Transform mTrans;
	
	private float mTimer = 0.0f;
	private Vector3 mTargetPos = Vector3.zero;
	
	protected override void Awake()
	{
		base.Awake();
		mTrans		= this.gameObject.transform;
	}
	
	// Use this for initialization
	void Start ()
	{
		Effect.SetActive(false);
		Model.SetActive(false);
		
		changeState(State.Move);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (mCurState == State.Move)
		{
			float dis = MoveSpeed * Time.deltaTime;
			
			mTrans.position += mTrans.forward * dis;
			
			// Stops when close enough, or once the target is behind it. Example: MoveSpeed 30 at
			// 0.02 s per frame gives dis 0.6. After 8 frames, 4.8 of the 5 units are covered, and
			// the remaining 0.2 squared (0.04) is below 0.6, so the state switches.
			if ((mTargetPos - mTrans.position).sqrMagnitude < dis
				|| Vector3.Dot(mTargetPos - mTrans.position, mTrans.forward) <= 0.0f)
			{
				changeState(State.Invoke);
			}
		}
		else if (mCurState == State.Invoke)
		{
			mTimer += Time.deltaTime;
			
			// mTimer was reset on entering Invoke, so the smoke lasts MaxTime seconds, 10 by
			// default.
			if (mTimer-MaxTime > 0)
			{
				changeState(State.End);
			}
		}
		else if (mCurState == State.End)
		{
			mTimer += Time.deltaTime;
			// Only new emission was stopped, so particles already emitted remain until the object
			// is destroyed.
			if (mTimer - 5.0f > 0)
			{
				Destroy(this.gameObject);
			}
			
		}
	}
	
	private void changeState(State state)
	{
		mCurState = state;
		
		if (mCurState == State.Move)
		{
			Model.SetActive(true);
			// The target is fixed once, from the starting position and facing.
			mTargetPos = mTrans.position + MaxMoveDis * mTrans.forward;
		}
		else if (mCurState == State.Invoke)
		{
			mTimer = 0.0f;
			Model.SetActive(false);
			Effect.SetActive(true);
		}
		else if (mCurState == State.End)
		{
			mTimer = 0.0f;
			Effect.particleEmitter.maxEmission = 0;
		}
	}
}
