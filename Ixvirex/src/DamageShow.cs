/*
 * Animates a floating UI label: Init resets it to its origin and builds random X and Y curves,
 * then Update advances a timer by ShowSpeed per second and moves the control by Offset scaled by
 * the curves until the timer passes 1.
 */
using UnityEngine;

public class DamageShow : MonoBehaviour {
    AnimationCurve mCurveY;
    AnimationCurve mCurveX;
    dfControl mThisControl;
    float mTimer;
    Vector3 oldVec;
    public bool RandomOffset = true;
    public float ShowSpeed = 1f;
    public Vector2 Offset;

    void Awake() {
        mThisControl = GetComponent<dfControl>();
        Init();
    }

    [ContextMenu("Show")]
    public void Init() {
        mThisControl.RelativePosition = Vector3.zero;
        mCurveX = new AnimationCurve();
        mCurveY = new AnimationCurve();

        // With RandomOffset, peaks are drawn from 0.5 to 2; for example, y of 1.5 and Offset.y of
        // 20 put the label 30 up at timer 0.5.
        float y = RandomOffset ? UnityEngine.Random.Range(0.5f, 2f) : 1f, x = RandomOffset ? UnityEngine.Random.Range(0.5f, 2f) : 1f;
        mCurveY.AddKey(0, 0);
        mCurveY.AddKey(0.5f, y);
        mCurveY.AddKey(1, UnityEngine.Random.Range(y - 0.2f, y));

        mCurveX.AddKey(0, 0);
        mCurveX.AddKey(1, x);

        if(RandomOffset)
            Offset.x = UnityEngine.Random.Range(0, 101) > 50 ? Offset.x : -Offset.x;
        mTimer = 0;
    }

    void Update() {
        if(mThisControl != null && mTimer > 1f)
            return;
        mTimer += ShowSpeed * Time.deltaTime;

        float x = Offset.x * mCurveX.Evaluate(mTimer), y = Offset.y * mCurveY.Evaluate(mTimer);
        mThisControl.RelativePosition = new Vector3(oldVec.x + x, oldVec.y + y, oldVec.z);

    }
}
