using UnityEngine;

// 實現砲彈拋物線軌跡預測的函式庫
public static class PredictionTools
{
    const float ENERGY_ANGLE_MIN = 45f;
    const float ENERGY_ANGLE_MAX = 50f;
    const float ENERGY_DISTANCE_MIN = 20f;
    const float ENERGY_DISTANCE_MAX = 30f;

    public static Quaternion GetPredictionAngle(Transform shotTs, float angle)
    {
        //用來計算砲彈發射角度的公式(偵錯預測砲彈軌跡用)
        return Quaternion.AngleAxis(angle, -shotTs.right) * shotTs.rotation;
    }

	public static Vector3 GetTargetPosition(Vector3 origin, Vector3 forward, float distance, float height)
	{
		Vector3 tmV1 = forward * distance;
		Vector3 tmV2 = Vector3.up * height;
		Vector3 outV3 = origin + tmV1 + tmV2;
		return outV3;
	}

    /// <summary>
    /// 目標: 已知起始點, 目標位置, 和發射角度, 計算物體的初速度V0
    /// Calculates the velocity needed to throw an object from the 
    /// start point to the target point in a specific amount of time.
    ///
    /// startingPosition - Point the object is thrown from.
    /// targetPosition - Point the object needs to land on.
    /// lob - 入射角
    /// </summary>
    public static Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition, float lob)
    {
        return GetTrajectoryVelocity(startingPosition, targetPosition, lob, Physics.gravity);
    }

    /// <summary>
    /// 目標: 已知起始點, 目標位置, 和發射角度, 計算物體的初速度V0
    /// Calculates the velocity needed to throw an object from the 
    /// start point to the target point in a specific amount of time.
    ///
    /// startingPosition - Point the object is thrown from.
    /// targetPosition - Point the object needs to land on.
    /// lob - 入射角
    /// gravity - 重力加速度的值, bullet自訂的重力加速度
    /// </summary>
    public static Vector3 GetTrajectoryVelocity(Vector3 startingPosition, Vector3 targetPosition, float lob, Vector3 gravity)
    {
        // lob is the flight time in seconds and must be above 0, or the division by n below fails.
        // With dt 0.02, t is 50, and lob 1.5 gives n = 75 steps.
        float  dt = Time.fixedDeltaTime;//50帧
        float t = Mathf.Ceil(1 / dt );//1/0.02=50
        float n = lob * t;//n= lob * t = 分段數 = 執行frame單位數
        // g is the velocity gain per step, measured in distance per step.
        Vector3 g = dt * dt * gravity;

        // Target position = startingPosition + n*velocity --> 已知落地點(目標), 反推初速度V0
        Vector3 S = targetPosition;
        Vector3 S0 = startingPosition;

        // 公式： Vector3 S = S0 + (n + n^2 + n^3.......) * g / 2 + n * v0;

        Vector3 v0 = (S0 + (n*n + n) * g / 2 - S) * -1 / n;
        //代入式3~4: v0是向量, 轉成時間.
        v0 /= dt;
        return v0;
    }


    /// <summary>
    /// 目標: 已知彈道的初速度, 計算彈道軌跡
    /// </summary>
    public static Vector3 GetTrajectoryPoint(Vector3 startingPosition, Vector3 initialVelocity, float timestep, float lob)
    {
        return GetTrajectoryPoint(startingPosition, initialVelocity, timestep, lob, Physics.gravity);
    }

    /// <summary>
    /// 目標: 已知彈道的初速度, 計算彈道軌跡
    /// </summary>
    public static Vector3 GetTrajectoryPoint(Vector3 startingPosition, Vector3 initialVelocity, float timestep, float lob, Vector3 gravity)
    {
        float dt = Time.fixedDeltaTime;
        Vector3 v0 = initialVelocity *  dt;
        Vector3 g = gravity * dt * dt;
        // This uses the same step model as GetTrajectoryVelocity. timestep counts physics steps,
        // so timestep = n lands on the target.
        Vector3 S = startingPosition + timestep * v0 + (timestep * timestep + timestep) * g / 2;
        return S;
    }

	public static float GetAccumulateAngle(float energy)
	{
		// Mathf.Lerp clamps energy to 0..1. For example, 0.5 gives 47.5 degrees and a distance of
		// 25.
		return Mathf.Lerp(ENERGY_ANGLE_MIN, ENERGY_ANGLE_MAX, energy);
	}

	public static float GetAccumulateDistance(float energy)
	{
		return Mathf.Lerp(ENERGY_DISTANCE_MIN, ENERGY_DISTANCE_MAX, energy);
	}
}
