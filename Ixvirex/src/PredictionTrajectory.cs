/*
 * Draws the aiming arc for a tank's shot with a LineRenderer and places an aim marker effect where
 * the shot is predicted to land. Each frame while the tank lives, UpdateVelocity derives a
 * starting velocity from either a fixed target distance and height or the firing component's
 * charge value. The selected line type's method then samples PredictionTools points into mList,
 * raycasting between samples to stop at the first hit, and DrawPredictionLine copies them to the
 * renderer. Disabling clears the line, stops the marker and halts Update until
 * EnablePredictionLine.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// 主戰坦克的軌跡預測線
/// </summary>
public class PredictionTrajectory : MonoBehaviour {
    public enum PredictionType { None, Line1, Line2 }

    private const string LINE_MATERIAL = "Effect/Material/PredictionLineMat";

    private System.Action mPredictionCallback;
    private Dictionary<PredictionType, System.Action> mPredictionDict;

    [SerializeField]
    private bool m_UseTargetMode = false;

    private TankSpFire mTankSpFire;
    private LineRenderer mPredictionLine;
    private float mHorizontalOffset;
    private EffectMgr mAimFlat;

    public float AngleMin = 45f;
    public float AngleMax = 70f;
    public float DistanceMin = 20f;
    public float DistanceMax = 50f;

    [SerializeField]
    private PredictionType m_LineType = PredictionType.Line2;
    private PredictionType mUseLineType = PredictionType.Line1;

    [SerializeField]
    private float m_Distance = 20f;
    [SerializeField]
    private float m_Height = 10f;
    [SerializeField]
    private float m_Lob = 0.75f;

    [Range(100, 1000)]
    [SerializeField]
    private int m_LineNodeNum = 300;

    [SerializeField]
    private Color m_Start = new Color(0, 1, 0, 1f);
    [SerializeField]
    private Color m_End = new Color(1, 0, 0, 0.2f);
    [SerializeField]
    private float m_LengthV = 1;

    private float mDistanceSpace = 5;

    private Vector3 mStartingVelocity = Vector3.zero;
    public Vector3 StartingVelocity {
        get { return mStartingVelocity; }
    }
    private Transform SpawnTarget {
        // Fetched from the firing component on every access, so the line follows the muzzle as it
        // moves.
        get { return mTankSpFire.GetShotTs(); }
    }
    public Vector3 TargetPoint { get; private set; }
    private List<Vector3> mList = new List<Vector3>();
    public float mLineWidth = 0.2f;  // 線段寬度
    public float mLineWidth2 = 5f;  // 線段寬度
  
    private Vector3 m_AimFlatOffset = new Vector3(0f, 0.01f, 0f);

    private EffectMgr AimFlat {
        get {
            // Requested on first use and cached; the DisablePredictionLine call at the end of
            // Awake is what first creates it.
            if (mAimFlat == null) {
                mAimFlat = EffectMaker.Request("a001", string.Empty);
            }
            return mAimFlat;
        }
    }

    public bool Enabled {
        get { return enabled; }
    }

    public Tank TankRef {
        get { return mTankSpFire.TankBehaviour; }
    }

    private void Awake() {
        mTankSpFire = GetComponent<TankSpFire>();

        // The LineRenderer is added at runtime, so the object needs none beforehand; width and
        // colour run from the start values to the end values along the line.
        mPredictionLine = gameObject.AddComponent<LineRenderer>();
        mPredictionLine.SetWidth(mLineWidth, mLineWidth2);
        mPredictionLine.SetColors(m_Start, m_End);
        mPredictionLine.material = Resources.Load<Material>(LINE_MATERIAL);

        // Each PredictionType maps to its drawing method; UpdatePredictionLine looks up the
        // current type every frame, so every enum value needs an entry here or the lookup throws.
        mPredictionDict = new Dictionary<PredictionType, System.Action>();
        mPredictionDict.Add(PredictionType.None, ParabolaEmpty);
        mPredictionDict.Add(PredictionType.Line1, ParabolaLine);
        mPredictionDict.Add(PredictionType.Line2, ParabolaHalfLine);

        // Starting disabled means Update does not run until EnablePredictionLine is called.
        DisablePredictionLine();
    }

    private void Update() {
        // TankRef comes through TankSpFire, which Awake must have found on the same object.
        if (TankRef.IsAlive) {
            UpdateVelocity();
            UpdatePredictionLine();
        } else {
            DisablePredictionLine();
        }
    }

    public void EnablePredictionLine() {
        enabled = true;
        AimFlat.PlayEffect();

    }

    public void DisablePredictionLine() {
        // Clearing enabled also stops Unity's Update calls, so the line is not redrawn until
        // re-enabled.
        enabled = false;
        RemoveLine();
        AimFlat.StopEffect();
    }
 
    private void UpdateVelocity() {
        if (m_UseTargetMode) {
            // 固定距離模式 ex. 迫擊砲
            TargetPoint = PredictionTools.GetTargetPosition(SpawnTarget.position, SpawnTarget.forward, m_Distance, m_Height);
            mStartingVelocity = PredictionTools.GetTrajectoryVelocity(SpawnTarget.position, TargetPoint, m_Lob);
        } else {
            // 蓋力模式 ex. 戰車本身
            Transform firePos = mTankSpFire.GetShotTs();
            float accumulateValue = mTankSpFire.GetAccumulateValue();
            float angle = PredictionTools.GetAccumulateAngle(accumulateValue);
            float distance = PredictionTools.GetAccumulateDistance(accumulateValue);
            // The charge value picks a pitch and a length; the rotation from GetPredictionAngle
            // turns a forward vector of that length into the launch velocity, so a distance of 30
            // gives speed 30 along the rotated direction.
            mStartingVelocity = PredictionTools.GetPredictionAngle(firePos, angle) * (Vector3.forward * distance);
        }
    }

    private void UpdatePredictionLine() {
        // m_LineType is serialized, so a change made in the inspector takes effect on the next
        // frame.
        if (mUseLineType != m_LineType) {
            mUseLineType = m_LineType;
        }

        mPredictionCallback = mPredictionDict[mUseLineType];
        mPredictionCallback();
    }

    private void ParabolaEmpty() {
        DisablePredictionLine();
    }

    /// <summary>
    /// 軌跡預測線 (迫砲專用)
    /// </summary>
    private void ParabolaLine() {
        // Clearing first keeps points from piling up across frames.
        RemoveLine();
        Vector3 previous = SpawnTarget.position;

        for (int i = 0; i < m_LineNodeNum; ++i) {
            // 軌跡點
            Vector3 point = PredictionTools.GetTrajectoryPoint(SpawnTarget.position, mStartingVelocity, i, 1f, Physics.gravity);
            Vector3 direction = point - previous;
            direction.Normalize();
            float distance = Vector3.Distance(point, previous);

            RaycastHit aHitObj;
            // On a hit the hit point ends the line and the aim marker moves there; if no segment
            // hits, all m_LineNodeNum points are drawn and the marker stays where it last was.
            if (Physics.Raycast(previous, direction, out aHitObj, distance)) {
                // 第一個撞到的物件
                previous = AddPoint(aHitObj.point);
                SetAimFlatPosition(previous);
                break;
            }
            // 直線飛行，未撞到任何物件
            previous = AddPoint(point);
        }


        DrawPredictionLine();
    }

    /// <summary>
    /// 下墜的軌跡(迫砲)(不會撞牆)
    /// </summary>
    private void ParabolaHalfLine() {
        RemoveLine();
        Vector3 previous = SpawnTarget.position;

        for (int i = 0; i < m_LineNodeNum; ++i) {
            // 軌跡點
            Vector3 point = PredictionTools.GetTrajectoryPoint(SpawnTarget.position, mStartingVelocity, i, 1f);
            // 往下了代表落地，就不用畫了
            if (point.y < previous.y) {
                break;
            }

            Vector3 direction = (point - previous).normalized;
            float distance = Vector3.Distance(point, previous);

            RaycastHit aHitObj;
            // A hit also ends the arc, and the vertical drop then starts from the hit point.
            if (Physics.Raycast(previous, direction, out aHitObj, distance)) {
                // 第一個撞到的物件
                previous = AddPoint(aHitObj.point);
                break;
            }
            // 直線飛行，未撞到任何物件
            previous = AddPoint(point);
        }
        SetVerticalLine(previous);
    }

    /// <summary>
    /// 設置垂直方向的弧度
    /// </summary>
    private void SetVerticalLine(Vector3 previous) {
        RaycastHit aHitObj = new RaycastHit();
        Vector3 endPoint = Vector3.zero;
        float range = 1000f;

        // Only ObstacleMask layers count as ground, searched up to 1000 units; with no hit the end
        // point is placed 1000 units straight below.
        if (Physics.Raycast(previous, Vector3.down, out aHitObj, range, (int)Layers.ObstacleMask)) {
            // 第一個撞到的物件
            endPoint = aHitObj.point;
        } else {
            endPoint = previous + (Vector3.down * range);
        }

        SetAimFlatPosition(endPoint);

        range = Vector3.Distance(previous, endPoint);
        // Nodes are m_LengthV apart and the loop below runs iteration + 1 times: a 4.5 unit drop
        // with m_LengthV 1 gives iteration 5 and 6 nodes, the last 6 units below the start.
        int iteration = Mathf.CeilToInt(range / m_LengthV);

        for (int i = 0; i <= iteration; ++i) {
            Vector3 realNode = previous + (Vector3.down * m_LengthV);
            Color color = new Color(0, 0, 0, 1);
            // Colour indexes 0, 1 and 2 are red, green and blue, so the debug segments cycle
            // through those colours.
            color[i % 3] = 1;
            Debug.DrawLine(previous, realNode, color);
            previous = AddPoint(realNode);
        }

        DrawPredictionLine();
    }

    /// <summary>
    /// 放入一個有效點
    /// </summary>
    /// <param name="point"></param>
    private Vector3 AddPoint(Vector3 point) {
        mList.Add(point);
        return point;
    }

    /// <summary>
    /// 聯結點
    /// </summary>
    private void DrawPredictionLine() {
        int count = mList.Count;
        // The vertex count is set to the list size before positions are written, so the renderer
        // shows exactly this frame's points.
        mPredictionLine.SetVertexCount(count);
        for (int i = 0; i < count; ++i) {
            mPredictionLine.SetPosition(i, mList[i]);
        }
    }

    private void SetAimFlatPosition(Vector3 point) {
        AimFlat.SetFixed(point + m_AimFlatOffset, Quaternion.identity);
    }

    private void RemoveLine() {
        mList.Clear();
        mPredictionLine.SetVertexCount(0);
    }
}
