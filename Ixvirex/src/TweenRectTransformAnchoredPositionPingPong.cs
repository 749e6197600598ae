using UnityEngine;

/// <summary>
/// Moves a RectTransform back and forth between its start position and the start plus Offset
/// while playing (a tutorial arrow that points); Stop puts it back at the start.
/// </summary>
public class TweenRectTransformAnchoredPositionPingPong : MonoBehaviour
{
	[SerializeField] private RectTransform RectTrans;
	[SerializeField] private dfEasingType EasingType = dfEasingType.QuadEaseInOut;
	/// <summary>In factor per second: 2 makes one way take half a second.</summary>
	[SerializeField] private float Speed = 2;
	[SerializeField] private Vector2 Offset = new Vector2(0, 20);

	private bool mPlaying = false;
	private float mTime = 0;
	private Vector2 mStartPos;
	private dfEasingFunctions.EasingFunction mEasingFunction;

	void Awake()
	{
		if (!RectTrans) RectTrans = GetComponent<RectTransform>();
		mStartPos = RectTrans.anchoredPosition;
		mEasingFunction = dfEasingFunctions.GetFunction(EasingType);
	}

	void Update()
	{
		if (!mPlaying)
			return;
		mTime += Speed * Time.deltaTime;
		RectTrans.anchoredPosition = mStartPos + Offset * mEasingFunction(0, 1, Mathf.PingPong(mTime, 1));
	}

	public void Play()
	{
		mPlaying = true;
		mTime = 0;
	}

	public void Stop()
	{
		mPlaying = false;
		RectTrans.anchoredPosition = mStartPos;
	}
}
