/*
 * Keeps a networked tank's hull pose and turret rotation in step across peers.
 * InitializeWithNetworkViewID must run first: it binds the tank's network view, sets the
 * interpolation delay and decides whether this component drives the tank. The owner writes its
 * pose in OnSerializeNetworkView, and other peers store each received pose as a timestamped
 * snapshot. Update then shows a moment slightly in the past by blending the two snapshots around
 * it, which GetSnapshot finds while trimming older ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixvirex;

public class TankNetwork : MonoBehaviour {
	/// <summary>
	/// Once more than this many seconds have passed since the earlier snapshot, Update projects
	/// only this far past it, though never short of the later snapshot.
	/// </summary>
	private const float MAX_EXTRAPOLATION_DURATION = 0.1f;

	public Tank TankBehaviour;
	/// <summary>
	/// Received snapshots in arrival order; GetSnapshot drops old ones as the shown time moves on,
	/// and ResetTrans empties the list.
	/// </summary>
	private readonly LinkedList<TankSnapshot> mSnapshots = new LinkedList<TankSnapshot>();
	private Transform mTransform;
	private Transform mTurretTransform;
	private Vector3 mLastPosition;
	private Quaternion mLastRotation;
	private Quaternion mLastTurretRotation;
	private float mInterpolationDuration;

	private bool mSendingEnabled = true;
	private bool mReceivingEnabled = true;

	public bool SendingEnabled
	{
		set { mSendingEnabled = value; }
	}

	public bool ReceivingEnabled
	{
		// Turning receiving off also clears the stored snapshots, so stale poses are not blended
		// after it is turned back on.
		set
		{
			if (!value)
				ResetTrans();

			mReceivingEnabled = value;
		}
	}

	public void InitializeWithNetworkViewID(NetworkViewID id, bool isAI = false)
	{
		TankBehaviour.MoveNetworkView.viewID = id;
		TankBehaviour.MoveNetworkView.group = 1;
		TankBehaviour.MoveNetworkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
		mTransform = TankBehaviour.Trans;
		mTurretTransform = TankBehaviour.TurretTrans;
		// The delay is two send intervals, so two updates usually enclose the shown time; at a
		// send rate of 15 it is about 0.133 s.
		mInterpolationDuration = 2.0f / Network.sendRate;
		ResetTrans();



		// The local player's own tank is moved by physics and input. With isAI false it is also
		// wired to the camera, HUD and controls, and this component is disabled so Update never
		// overwrites its pose.
		if( TankBehaviour.MoveNetworkView.isMine && TankBehaviour.IsPlayer )
		{
			TankBehaviour.Rigid.isKinematic = false;
			TankBehaviour.Rigid.useGravity = true;
			if( isAI == false )
			{
				MainGame.RefTank = TankBehaviour;
				MainGame.RefTank.SetIsMine();
				
				TankCamera.Instance.SetTank( TankBehaviour );
				TankCamera.Instance.PeriscopeEvent += TankBehaviour.PeriscopeClickHandler;

				UGUISingleton<U_TankUIManager>.Instance.StartUI();
				
				UGUISingleton<U_TankInput>.Instance.OnDragMove += TankBehaviour.MoveBehaviour.Move;
				UGUISingleton<U_TankInput>.Instance.OnPressMove += TankBehaviour.MoveBehaviour.MovePress;
				UGUISingleton<U_TankInput>.Instance.OnFire += TankBehaviour.FireBehaviour.OnFire;
				UGUISingleton<U_TankInput>.Instance.OnSpAttack += TankBehaviour.SpFireBehaviour.OnFire;
				
				TankBehaviour.FireBehaviour.CoolTime += UGUISingleton<U_TankInput>.Instance.AttackCooling;
				TankBehaviour.SpFireBehaviour.CoolTime += UGUISingleton<U_TankInput>.Instance.SPAttackCooling;
				TankBehaviour.SpFireBehaviour.ChangeCoolTime += UGUISingleton<U_TankInput>.Instance.SpChangeCooling;
				
				TankBehaviour.SpFireBehaviour.UpdateAmount();
				TankBehaviour.SpFireBehaviour.UpdateSPAtkIcon();
			}
			enabled = false;
		}
		else
		{
			TankBehaviour.MoveBehaviour.enabled = false;
			TankBehaviour.GunBehaviour.enabled = false;

			// Non-player tanks on the server are not interpolated; every other remote tank is,
			// with its movement and gun scripts off.
			if (Network.isServer && !TankBehaviour.IsPlayer)
			{
				enabled = false;
			}
			else
			{
				enabled = true;
			}
		}

		// Tanks owned elsewhere are kinematic so physics does not fight the poses Update sets.
		if( TankBehaviour.MoveNetworkView.isMine == false )
		{
			TankBehaviour.Rigid.isKinematic = true;
			TankBehaviour.Rigid.useGravity = false;
		}


	}

	public void ResetTrans()
	{
		mTransform = TankBehaviour.Trans;
		mTurretTransform = TankBehaviour.TurretTrans;
		mLastPosition = mTransform.position;
		mLastRotation = mTransform.rotation;
		mSnapshots.Clear();
	}

	private void Update()
	{
		var server_timestamp = Network.time - mInterpolationDuration;
		var snapTo = GetSnapshot(server_timestamp);
		var snapFrom = snapTo != null ? snapTo.Previous : null;

		if (snapTo != null && snapFrom != null)
		{
			var from = snapFrom.Value;
			var to = snapTo.Value;

			var diff = (float) (server_timestamp - from.TimeStamp);
			var duration = (float) (to.TimeStamp - from.TimeStamp);
			var normDiff = diff / duration;

			// Past the later snapshot, so motion is extrapolated. Example: duration 0.05 s and
			// diff 0.2 s give normDiff 4; diff exceeds 0.1, so normDiff becomes max(1, 0.1 / 0.05)
			// = 2.
			if (normDiff > 1.0f)
			{
				if (diff > MAX_EXTRAPOLATION_DURATION)
					normDiff = Mathf.Max(1.0f, MAX_EXTRAPOLATION_DURATION / duration);

				mTransform.position = from.Position + normDiff * (to.Position - from.Position);
				mTransform.rotation = Utility.Sexrp(from.Rotation, to.Rotation, normDiff);
				mTurretTransform.localRotation = Utility.Sexrp(from.TurretRotation, to.TurretRotation, normDiff);
			}
			else
			{
				mTransform.position = Vector3.Lerp(from.Position, to.Position, normDiff);
				mTransform.rotation = Quaternion.Slerp(from.Rotation, to.Rotation, normDiff);
				mTurretTransform.localRotation = Quaternion.Slerp(from.TurretRotation, to.TurretRotation, normDiff);
			}
		}
	}

	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		try
		{
			// Writing and reading use the same order: position, rotation, turret rotation.
			// Changing only one side breaks the stream.
			if (stream.isWriting && mSendingEnabled)
			{
				mLastPosition = TankBehaviour.Trans.position;
				mLastRotation = TankBehaviour.Trans.rotation;
				mLastTurretRotation = TankBehaviour.TurretTrans.localRotation;

				stream.Serialize(ref mLastPosition);
				stream.Serialize(ref mLastRotation);
				stream.Serialize(ref mLastTurretRotation);
			}
			else if (stream.isReading && mReceivingEnabled)
			{
				stream.Serialize(ref mLastPosition);
				stream.Serialize(ref mLastRotation);
				stream.Serialize(ref mLastTurretRotation);

				// info.timestamp is the sender's send time on the network clock, which Update
				// compares with Network.time.
				mSnapshots.AddLast(new TankSnapshot(ref mLastPosition, ref mLastRotation, ref mLastTurretRotation,
					info.timestamp));
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Returns the later node of the first consecutive pair whose timestamps enclose time, and
	/// removes nodes that fall two steps behind the walk. Example: with A,B,C,D and time between C
	/// and D, A and B are removed and D is returned. If no pair encloses time, the last node is
	/// returned. With fewer than two snapshots it returns null, and Update leaves the pose
	/// unchanged.
	/// </summary>
	private LinkedListNode<TankSnapshot> GetSnapshot(double time)
	{
		var prev = mSnapshots.First;
		var next = prev != null ? prev.Next : null;
		LinkedListNode<TankSnapshot> prev2 = null;

		while (prev != null && next != null)
		{
			if (time >= prev.Value.TimeStamp && time <= next.Value.TimeStamp)
				break;

			prev2 = prev;
			prev = next;
			next = next.Next;

			if (next != null)
			{
				if (prev2 != null)
					mSnapshots.Remove(prev2);
			}
			else
			{
				next = prev;
				break;
			}
		}

		return next;
	}
}
