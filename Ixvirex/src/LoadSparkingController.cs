/*
 * Slides this element along x in a loop across a bar, wrapping after the bar's width plus its own,
 * so each pass takes Duration seconds.
 */
using UnityEngine;

public class LoadSparkingController : MonoBehaviour {

    public RectTransform BarRectTransform;


    private RectTransform mCachedRectTrans;
    private float mLength;
    public float Duration = 2;
	// Use this for initialization
	void Start () {
        mCachedRectTrans = GetComponent<RectTransform>();
        mLength = BarRectTransform.sizeDelta.x + mCachedRectTrans.sizeDelta.x;
        // pivot should be right-mid
        if (mCachedRectTrans.pivot.x != 1)
            DebugHelper.LogError("LoadSparkingController: pivot.x should be 1");
	}
	
	// Update is called once per frame
	void Update () {
        // The speed is mLength / Duration units per second; for example, widths 300 and 50 with
        // Duration 2 move 175 per second, and Repeat wraps x back into 0 to 350.
        mCachedRectTrans.anchoredPosition = Vector2.right * Mathf.Repeat(mCachedRectTrans.anchoredPosition.x + (mLength / Duration)*Time.deltaTime, mLength);
	}


}
