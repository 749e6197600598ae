/*
 * Drives a camera rig that follows the player's tank or, after a delay, a fired object. It also
 * keeps the camera out of scenery and turns the rig from drag input. Each LateUpdate moves the rig
 * to its target, pulls the camera agent in when a sphere cast toward its default spot hits
 * something, refreshes the screen-centre raycast point, then applies smoothed yaw. SetTank hooks
 * input events and re-enables the component, which Start disables when no tank is set. Static
 * shake helpers forward to the live Instance.
 */
using System;
using System.Collections;
using UnityEngine;

public class TankCamera : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static shake helpers do nothing while it is null.
	/// </summary>
	public static TankCamera Instance;

	public Camera MainCamera;

	public Transform Trans;

	[SerializeField]
	private CameraEffectManager m_Effect;

	public Tank MyTank;

	public bool UseTween;

	private bool mPeriscopeMode;

	private Transform mMainCamTs;

	private Camera mMainCamera;

	[SerializeField]
	private Transform m_AgentTs;

	private IFire mFollower;

	private bool ShowGizmos;

	private float smoothX;

	private float inputX;

	private float refX;

	private float refY;

	[Range(0f, 0.3f)]
	public float Smooth = 0.1f;

	public float RotationMaxV = 345f;

	public float RotationMinV = 35f;

	public float RotateSpeedH = 15f;

	public float RotateSpeedV = 10f;

	private bool camDragged;

	private Transform mFirstView;

	/// <summary>
	/// Captured from m_AgentTs in Awake and restored when periscope closes or the camera path is
	/// clear.
	/// </summary>
	private Vector3 mMainCamDefaultPos = Vector3.zero;

	private Vector3 mMainCamDefaulEulerAngles = Vector3.zero;

	/// <summary>
	/// Raises the sphere-cast origin 3.66 units above the target so the collision check starts
	/// above the hull.
	/// </summary>
	private Vector3 mSphereCastOffset = new Vector3(0f, 3.66f, 0f);

	private Vector3 mCameraRaycastPoint = Vector3.zero;

	private float mStandardDPI = 180f;

	/// <summary>
	/// Changed only on iPhone with a known DPI, for example 360 dpi gives 180 / 360 = 0.5, halving
	/// drag speed.
	/// </summary>
	private float mDPIRatio = 1f;

	[SerializeField]
	private CameraShakeMgr m_CameraShakeMgr;

	public event Action<bool> PeriscopeEvent;

	public bool IsCameraEffectPlay
	{
		get
		{
			return m_Effect.IsBuffPlay;
		}
	}

	public bool PeriscopeMode
	{
		get
		{
			return mPeriscopeMode;
		}
		set
		{
			mPeriscopeMode = value;
			FrontSight.ApplyPeriscopeFlag(mPeriscopeMode);
		}
	}

	public Transform MainCamTs
	{
		get
		{
			return mMainCamTs;
		}
	}

	public Vector3 CameraRaycastPoint
	{
		get
		{
			return mCameraRaycastPoint;
		}
		set
		{
			mCameraRaycastPoint = value;
		}
	}

	private CameraShakeMgr ShakeMgr
	{
		get
		{
			return m_CameraShakeMgr;
		}
	}

	private void Awake()
	{
		Instance = this;
		Trans = base.transform;
		mMainCamera = Camera.main;
		mMainCamTs = mMainCamera.transform;
		mMainCamDefaultPos = m_AgentTs.localPosition;
		mMainCamDefaulEulerAngles = m_AgentTs.localEulerAngles;
		SetFirstView();
	}

	private void Start()
	{
		// A zero dpi means unknown, and skipping it avoids dividing by zero.
		if (Screen.dpi != 0f && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			mDPIRatio = mStandardDPI / Screen.dpi;
		}
		if (MyTank == null)
		{
			base.enabled = false;
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void LateUpdate()
	{
		// A followed fired object takes priority over the tank while its transform exists.
		if (mFollower != null && mFollower.Trans != null)
		{
			Trans.position = mFollower.Trans.position;
			UpdateCameraPos(mFollower.Trans);
		}
		else
		{
			// Without a living tank the frame ends here, so the raycast point and rotation keep
			// their last values.
			if (!(MyTank != null) || !MyTank.IsAlive)
			{
				return;
			}
			Vector3 position = MyTank.Trans.position;
			if (PeriscopeMode)
			{
				// Periscope lifts the rig to gun height while keeping the hull's horizontal
				// position.
				position.y = MyTank.MainGunTrans.position.y;
			}
			Trans.position = position;
			UpdateCameraPos(MyTank.Trans);
		}
		UpdateCameraRaycastPoint();
		UpadateCameraRotation();
	}

	private void OnDrawGizmos()
	{
		if (!ShowGizmos)
		{
			return;
		}
		Tank myTank = MyTank;
		if (myTank == null)
		{
			return;
		}
		// Editor-only view of the collision cast, drawn from the rig position rather than the
		// offset origin used in UpdateCameraPos.
		int hitTestMask = (int)Layers.BulletHitMask;
		Vector3 vector = Trans.TransformPoint(mMainCamDefaultPos) - Trans.position;
		RaycastHit[] array = Physics.SphereCastAll(Trans.position, 0.25f, vector.normalized, vector.magnitude, hitTestMask);
		int num = array.Length;
		Gizmos.color = Color.yellow;
		Gizmos.DrawRay(Trans.position, vector);
		Gizmos.color = Color.white;
		Gizmos.DrawRay(Trans.position, m_AgentTs.position - Trans.position);
		Gizmos.color = Color.red;
		Gizmos.DrawRay(MyTank.Trans.position + mSphereCastOffset, Vector3.up * 100f);
		Gizmos.color = Color.red;
		for (int i = 0; i < num; i++)
		{
			Tank tank = Tank.GetTank(array[i].collider.transform, false);
			if (!(tank == null) && tank.guid != MyTank.guid)
			{
				Vector3 point = array[i].point;
				Vector3 vector2 = point - Trans.position;
				Gizmos.DrawRay(Trans.position, vector2);
				Vector3 direction = Vector3.Project(vector2, vector);
				Gizmos.color = Color.blue;
				Gizmos.DrawRay(Trans.position, direction);
				break;
			}
		}
	}

	public void SetFollow(IFire fireObj, float delay)
	{
		// A null object clears following at once, while a non-null one is applied only after delay
		// seconds by the coroutine.
		if (fireObj == null)
		{
			mFollower = null;
			ResetRotation();
		}
		else
		{
			StartCoroutine(CoSetFollower(fireObj, delay));
		}
	}

	private IEnumerator CoSetFollower(IFire f, float t)
	{
		yield return new WaitForSeconds(t);
		mFollower = f;
		if (mFollower != null && mFollower.FireMainGunTrans != null)
		{
			// Aligns the rig with the fired object's gun so the view starts along its firing
			// direction.
			Trans.localRotation = mFollower.FireMainGunTrans.rotation;
		}
	}

	public void SetTank(Tank tank)
	{
		MyTank = tank;
		if (UGUISingleton<U_TankInput>.Instance != null)
		{
			// Removing before adding leaves a single subscription when SetTank runs repeatedly;
			// periscope clicks are only wired for MainGame.RefTank.
			UGUISingleton<U_TankInput>.Instance.OnDragCam -= OnDragCam;
			UGUISingleton<U_TankInput>.Instance.OnPeriscopeClick -= PeriscopeClickHandler;
			UGUISingleton<U_TankInput>.Instance.OnDragCam += OnDragCam;
			if (tank == MainGame.RefTank)
			{
				UGUISingleton<U_TankInput>.Instance.OnPeriscopeClick += PeriscopeClickHandler;
			}
		}
		// Every tank change starts with periscope closed and the agent at its default offset.
		PeriscopeClickHandler(false);
		ResetRotation();
		base.enabled = true;
	}

	public void ResetRotation()
	{
		if (MyTank != null)
		{
			Trans.localRotation = MyTank.Trans.rotation;
		}
	}

	public void SetFirstView()
	{
		GameObject gameObject = null;
		// Only a scene root with a Stage supplies a first view; otherwise the rig stays where it
		// is.
		if ((gameObject = GameObject.Find("SceneRoot")) != null)
		{
			Stage component = gameObject.GetComponent<Stage>();
			mFirstView = component.Positions.GetFirstView();
		}
		if (mFirstView != null)
		{
			base.transform.position = mFirstView.position;
			base.transform.rotation = mFirstView.rotation;
			m_AgentTs.localPosition = mMainCamDefaultPos;
			m_AgentTs.localEulerAngles = mMainCamDefaulEulerAngles;
			mMainCamera.fieldOfView = 60f;
		}
	}

	public void SetClearColor(Color color)
	{
		mMainCamera.backgroundColor = color;
	}

	private void PeriscopeClickHandler(bool open)
	{
		// Opening is refused while following a fired object, but closing is still allowed.
		if (MyTank == null || (open && mFollower != null))
		{
			return;
		}
		SoundMgr.PlaySfx2D("Periscope");
		// Open gives 60 - 50 = 10 degrees of field of view, closed gives 60.
		mMainCamera.fieldOfView = 60 - (open ? 50 : 0);
		PeriscopeMode = open;
		if (open)
		{
			m_AgentTs.localPosition = Vector3.zero;
			m_AgentTs.localEulerAngles = Vector3.zero;
		}
		else
		{
			m_AgentTs.localPosition = mMainCamDefaultPos;
			m_AgentTs.localEulerAngles = mMainCamDefaulEulerAngles;
		}
		if (this.PeriscopeEvent != null)
		{
			this.PeriscopeEvent(open);
		}
		if (UGUISingleton<U_TankInput>.Instance != null)
		{
			UGUISingleton<U_TankInput>.Instance.PeriscopeScreenMask.SetActive(open);
		}
	}

	private void UpdateCameraPos(Transform trans)
	{
		if (!PeriscopeMode)
		{
			Vector3 position = trans.position + mSphereCastOffset;
			int hitTestMask = (int)Layers.CamHitMask;
			Vector3 vector = Trans.TransformPoint(mMainCamDefaultPos) - position;
			bool flag = false;
			RaycastHit hitInfo;
			// On a hit, the vector to the hit point is projected onto the cast direction and the
			// agent is placed there plus 0.5 forward in rig space. If the collider belongs to
			// MainGame.RefTank, the agent falls back to its default spot.
			if (Physics.SphereCast(position, 0.25f, vector.normalized, out hitInfo, vector.magnitude, hitTestMask))
			{
				Vector3 point = hitInfo.point;
				Vector3 vector2 = point - position;
				Vector3 direction = Vector3.Project(vector2, vector);
				m_AgentTs.localPosition = Trans.InverseTransformPoint(direction + position) + Vector3.forward * 0.5f;
				flag = Tank.GetTank(hitInfo.transform, false) != MainGame.RefTank;
			}
			if (!flag)
			{
				m_AgentTs.localPosition = mMainCamDefaultPos;
			}
		}
	}

	public static void RendererVisible(Transform trans, bool enable)
	{
		// Passing true includes inactive children, so hidden parts are toggled too.
		Renderer[] componentsInChildren = trans.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer renderer in componentsInChildren)
		{
			renderer.enabled = enable;
		}
	}

	private void UpdateCameraRaycastPoint()
	{
		int mask = (int)Layers.BulletHitMask;
		// Halving pixel size gives the screen centre, for example 1920x1080 casts through 960,
		// 540.
		Ray ray = mMainCamera.ScreenPointToRay(new Vector3(mMainCamera.pixelWidth, mMainCamera.pixelHeight, 0f) / 2f);
		RaycastHit hitInfo = default(RaycastHit);
		if (Physics.Raycast(ray, out hitInfo, mMainCamera.farClipPlane, mask))
		{
			mCameraRaycastPoint = hitInfo.point;
		}
		else
		{
			// A miss places the point at the far clip distance along the camera's forward.
			mCameraRaycastPoint = mMainCamera.transform.position + mMainCamera.transform.forward * mMainCamera.farClipPlane;
		}
	}

	private void OnDragCam(Vector2 vec2)
	{
		// A 100 pixel drag with ratio 1 becomes 2, or 0.3 in periscope mode.
		vec2 *= mDPIRatio;
		vec2 *= 0.02f;
		if (PeriscopeMode)
		{
			vec2 *= 0.15f;
		}
		camDragged = true;
		inputX = vec2.x;
	}

	private void UpadateCameraRotation()
	{
		// Only a drag received since the last frame counts; otherwise the target drops to zero and
		// SmoothDamp eases the turn to a stop.
		if (!camDragged)
		{
			inputX = 0f;
		}
		camDragged = false;
		smoothX = Mathf.SmoothDamp(smoothX, inputX, ref refX, Smooth);
		// Only yaw is kept, and smoothX 2 with RotateSpeedH 15 turns the rig 30 degrees this
		// frame.
		Trans.localEulerAngles = new Vector3(0f, Trans.localEulerAngles.y + smoothX * RotateSpeedH, 0f);
	}

	public static void ShotShake()
	{
	}

	public static void ShakingByDamage()
	{
		if (Instance != null)
		{
			Instance.ShakeMgr.ShakingByDamage();
		}
	}

	public static void ShakingByDeath()
	{
		if (Instance != null)
		{
			Instance.ShakeMgr.ShakingByDeath();
		}
	}

	public static void ShakingByRandom(CameraShakeMgr.ShakeRandomSetting setting)
	{
		if (Instance != null)
		{
			Instance.ShakeMgr.ShakingByRandom(setting);
		}
	}

	/// <summary>
	/// Forwards the status code to the effect manager that IsCameraEffectPlay reads.
	/// </summary>
	public void SetStatus(int status)
	{
		m_Effect.SetBuffEffect(status);
	}
}
