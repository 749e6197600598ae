/*
 * Holds a tank's position, body rotation, turret rotation and timestamp at one moment. The ref
 * arguments are value types copied into fields, so later changes to the caller's variables don't
 * alter the snapshot.
 */
using UnityEngine;



public class TankSnapshot
{
	public TankSnapshot(ref Vector3 position, ref Quaternion rotation, ref Quaternion turretRotation,double timestamp)
	{
		mPosition = position;
		mRotation = rotation;
		mTurretRotation = turretRotation;

		mPacketTimeStamp = timestamp;
	}

	Vector3 mPosition;												//! 탱크 포지션
	Quaternion mRotation;											//! 탱크 로테이션
	Quaternion mTurretRotation;										//! 터래트 로테이션

	double mPacketTimeStamp;											//! 생성시간.


	public Vector3 Position { get { return mPosition; } }
	public Quaternion Rotation { get { return mRotation; } }
	public Quaternion TurretRotation { get { return mTurretRotation; } }
	public double TimeStamp { get { return mPacketTimeStamp; } }
}
