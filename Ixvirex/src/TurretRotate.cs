/*
 * Turns a turret about its own up axis toward a target direction, and builds randomly spread
 * firing directions. TurretObecjt holds the transforms and limits. The shorter RotateObject
 * overloads call the full one, which scales each step by Time.deltaTime, so each call turns one
 * frame's worth.
 */
using UnityEngine;

[System.Serializable]
public class TurretObecjt{
	public Transform	TurretBaseTrans;
	public Transform	TurretTrans;			//水平回轉軸
	public Transform	MainGunTrans;			//砲身基部
	public Transform	BarrelTrans;
	public float		RotateSpeedV;			//垂直回轉速度
	public float		RotateSpeedH;			//水平回轉速度
	public float		GunRotateMinV;
	public float		GunRotateMaxV;
	public float		RotateAngleLimit;		//水平回轉上限
	public bool			RotateV = true;

	public TurretObecjt(Transform turretBaseTrans, Transform turretTrans, Transform mainGunTrans, Transform barrelTrans,
		float rotateSpeedV, float rotateSpeedH, float gunRotateMinV, float gunRotateMaxV, bool rotateV, float rotateAngleLimit = 180){

		TurretBaseTrans = turretBaseTrans;
		TurretTrans = turretTrans;
		MainGunTrans = mainGunTrans;
		BarrelTrans = barrelTrans;
		RotateSpeedH = rotateSpeedH;
		RotateSpeedV = rotateSpeedV;
		GunRotateMinV = gunRotateMinV;
		GunRotateMaxV = gunRotateMaxV;
		RotateV = rotateV;
		RotateAngleLimit = rotateAngleLimit;
	}
}

public class TurretRotate{
	public static void RotateObject(TurretObecjt TurretObj, Vector3 direction, out float f){

		bool b;
		RotateObject (TurretObj, direction, out b, out b, out f);
	}


	public static void RotateObject(TurretObecjt TurretObj, Vector3 direction){

		bool b;
		float f;
		RotateObject (TurretObj, direction, out b, out b, out f);
	}

	/// <summary>
	/// diff returns the full horizontal angle still left to turn. rotatingX is true only when this
	/// frame's step is more than 10 degrees per second.
	/// </summary>
	public static void RotateObject(TurretObecjt TurretObj, Vector3 direction, out bool rotatingX, out bool rotatingY, out float diff){

		rotatingX = rotatingY = false;

		// Removing the part along TurretTrans.up leaves the horizontal aim. For example, up
		// (0,1,0) and direction (3,4,0) give (3,0,0).
		Vector3 reverse = -Vector3.Project (direction, TurretObj.TurretTrans.up);

		Vector3 horizontalDir = direction + reverse;

		diff = Vector3.Angle (TurretObj.TurretTrans.forward, horizontalDir);

		float angle = Mathf.Min(diff, TurretObj.RotateSpeedH * Time.deltaTime);
		// This uses the world y of the cross product. A target to the right of forward gives +1,
		// so the turn is positive about up.
		float sign = Mathf.Sign (Vector3.Cross(TurretObj.TurretTrans.forward, horizontalDir).y);

		// A limit of 180 means no limit. Past the limit, turning further the same way is blocked,
		// but turning back is still allowed.
		if (TurretObj.RotateAngleLimit != 180f) {
			
			float diff2 = Vector3.Angle (TurretObj.TurretBaseTrans.forward, TurretObj.TurretTrans.forward);

			if(diff2 > TurretObj.RotateAngleLimit) {
				
				float sign2 = Mathf.Sign (Vector3.Cross(TurretObj.TurretBaseTrans.forward, TurretObj.TurretTrans.forward).y);

				if(sign2 * sign > 0){
					
					angle = 0;
				}
			}
		}

		rotatingX = angle > 10 * Time.deltaTime;

		// Steps smaller than 1 degree per second are dropped, so a nearly aligned turret holds
		// still.
		if (angle > 1 * Time.deltaTime) {
			
			TurretObj.TurretTrans.Rotate (Vector3.up*sign*angle, Space.Self);
		}
	}

	public static Vector3 FireVector(Transform Trans,float maxHit,float minHit){

		// For each axis, a spread angle between minHit and maxHit sets the range of the random
		// local offset through its tangent. For example, 45° gives tan 1, so the offset falls in
		// [-1, 1].
		float Xangle = Random.Range(maxHit,minHit);
		float Xtan = Mathf.Tan(Xangle * Mathf.Deg2Rad);
		
		float Zangle = Random.Range(maxHit,minHit);
		float Ztan = Mathf.Tan(Zangle * Mathf.Deg2Rad);
		
		Vector3 randomVec = new Vector3(Random.Range(-Xtan,Xtan), Random.Range(-Ztan,Ztan), 1).normalized;
		// Adding Trans.forward before normalizing pulls the result back toward the barrel axis,
		// which narrows the spread.
		Vector3 fireVec = (Trans.forward + Trans.TransformDirection(randomVec)).normalized;
	
		return fireVec;
	}
}
