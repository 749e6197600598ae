/*
 * Keeps a UI control pinned above a world object. Each LateUpdate projects a point above RefTrans
 * to the screen, moves it to a screen edge when it is behind the camera or outside the main
 * camera's pixel rect, then converts it to GUI coordinates. RefTrans must be assigned before the
 * first LateUpdate.
 */
using UnityEngine;

public class ScreenIconCtrl : MonoBehaviour {

	private dfControl mRefControl;
	private Transform mRefTrans;
	
	public Transform RefTrans {
		get { return mRefTrans; }
		set { mRefTrans = value; }
	}
	public Transform Trans { set; get; }

	//Icon在物体的上方位置
	private float mOffsetY = 10f;
	private Rect mMapRect;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		Init ();
	}

	void LateUpdate()
	{
		UpdatePos ();
	}

	protected void Init()
	{
		Trans = gameObject.transform;
		mMapRect = Camera.main.pixelRect;
		mRefControl = GetComponent<dfControl> ();
	}

	//计算出出现在屏幕上的位置
	protected void UpdatePos()
	{
		Vector3 wordPos = new Vector3 (mRefTrans.position.x, mRefTrans.position.y + mOffsetY, mRefTrans.position.z);
		Vector3 screenPos = Camera.main.WorldToScreenPoint (wordPos);
		// A negative z means the point is behind the camera, where the projected x appears
		// mirrored, so it is sent to the opposite edge.
		if(screenPos.z < 0 )
		{
			//额外判断
			if(screenPos.x < Screen.width / 2)
			{
				screenPos.x = Screen.width;
			}else
			{
				screenPos.x = 0f;
			}
		}else if(!CheckScreenOutside(screenPos))
		{
			screenPos = ScreenOutPos2ScreenBoundPos(screenPos);
		}
		screenPos = mRefControl.GetManager ().ScreenToGui (screenPos);
		// Shifting left by half the width centres the control on the point.
		screenPos.x -= mRefControl.Width / 2f;
		mRefControl.RelativePosition = screenPos;
	}

	//判断指定点是否在屏幕内部
	protected bool CheckScreenOutside(Vector3 pos)
	{
		return mMapRect.Contains (pos);
	}

	//将屏幕外点进行处理，移动到屏幕边界
	protected Vector3 ScreenOutPos2ScreenBoundPos(Vector3 outPos)
	{
		Vector3 pos = outPos;
		//先得到屏幕内一点
		float x = mMapRect.width / 2f;
		float y = mMapRect.height / 2f;
		// Using outPos.z here keeps the direction in the screen plane.
		Vector3 mapCenterPos = new Vector3(x, y, outPos.z);
		//获取单位方向向量
		Vector3 dirPos = (outPos - mapCenterPos).normalized;		
		float dis = 0f;
		float refNumber = y;
		float refAngle = 0f;
		// The angle from the centre to a corner, e.g. about 29.4° for 1920x1080; nearer horizontal
		// hits a side edge, otherwise top or bottom.
		float cornerAngle = Mathf.Atan2(y, x) * Mathf.Rad2Deg;
		//角度判断
		float dPos = Vector3.Angle(Vector3.right, dirPos);
		if(dPos <= cornerAngle)
		{
			refNumber = x;
			refAngle = dPos;
		}
		dPos = Vector3.Angle(-Vector3.right, dirPos);
		if(dPos <= cornerAngle)
		{
			refNumber = x;
			refAngle = dPos;
		}
		dPos = Vector3.Angle(Vector3.up, dirPos);
		if(dPos < 90f - cornerAngle)
		{
			refAngle = dPos;
		}
		dPos = Vector3.Angle(-Vector3.up, dirPos);
		if(dPos < 90f - cornerAngle)
		{
			refAngle = dPos;
		}
		// Distance from centre to edge along dirPos, e.g. 1920x1080 at 20° from right: 960 /
		// cos20° ≈ 1022.
		dis = refNumber / Mathf.Cos(refAngle * Mathf.Deg2Rad);
		//计算最终的位置
		pos = new Vector3 (x, y, pos.z) +  dirPos * dis;
		return pos;
	}
}
