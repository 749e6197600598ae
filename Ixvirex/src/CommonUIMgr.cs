/*
 * Lazily creates a persistent common-UI root from a prefab the first time Instance is read. Its
 * GameObject stays active only while at least one registered CommonBaseUI is displayed. The alert
 * panel is also built on first access, inside the container. The disconnect alert wires its button
 * to Logout, which disconnects, logs out and loads the "NewLoad" scene.
 */
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.V3;
using UnityEngine;

public class CommonUIMgr : MonoBehaviour
{
	const string COMMON_PREFAB = "Prefab/CommonUI/UI Root - Common";
	const string ALERT_PREFAB = "Prefab/CommonUI/AlertUI";

	static CommonUIMgr mInstance = null;
	static public CommonUIMgr Instance
	{
		get
		{
			// This relies on the new object's Awake assigning mInstance, since InstanceCommonUI
			// itself stores nothing.
			if (mInstance == null)
				InstanceCommonUI();

			return mInstance;
		}
		private set
		{
			mInstance = value;
		}
	}

	[SerializeField] dfPanel m_Container;
	[SerializeField] dfSlicedSprite m_BgMask;

	static private void InstanceCommonUI()
	{
		// Instantiate Common UI.
		var reference = Resources.Load(COMMON_PREFAB, typeof( GameObject )) as GameObject;
		Instantiate( reference,
					 new Vector3( 0, 100, 0 ),
			        Quaternion.identity );
	}

	static private T InstanceUI< T >( dfPanel container, string prefabPath)
		where T : MonoBehaviour
	{
		var reference = Resources.Load(prefabPath, typeof( GameObject )) as GameObject;
		var instance = container.AddPrefab( reference );
		return instance.GetComponent< T >();
	}

	AlertUI mAlertUI;
	HashSet< CommonBaseUI > mDisplayList = new HashSet< CommonBaseUI >();

	void Awake()
	{
		Instance = this;
		DisplayCommonUI(false);
		// The root starts hidden and survives scene loads until a UI registers.
		DontDestroyOnLoad(gameObject);
	}

	public void RegisterDisplay(CommonBaseUI commonUI)
	{
		mDisplayList.Add( commonUI );
		DisplayCommonUI( true );
	}
	public void RemoveDisplay(CommonBaseUI commonUI)
	{
		mDisplayList.Remove( commonUI );
		// The set ignores duplicate registrations, so the root hides only after every distinct
		// registered UI has been removed.
		if(mDisplayList.Count == 0)
		{
			DisplayCommonUI(false);
		}
	}
	private void DisplayCommonUI(bool show)
	{
		if( gameObject.activeSelf != show )
			gameObject.SetActive(show);
	}

	public AlertUI AlertUI
	{
		get
		{
			if (mAlertUI == null)
				AlertUI = InstanceUI< AlertUI >(m_Container, ALERT_PREFAB);

			return mAlertUI;
		}

		set
		{
			// A value is accepted only when none is held or it is the same one, so an existing
			// alert panel is never replaced.
			if (mAlertUI == null || mAlertUI == value) {
				mAlertUI = value;
			}
		}
	}

	public static void OpenDisconnectAlert()
	{
		Instance.AlertUI.AlertI18n( "cnt011", "btn001", Logout );
	}

	public static void CloseDisconnectAlert()
	{
		// no method.
	}
	
	public static void Logout()
	{
		NetworkManager.Instance.Disconnect();
		Ixvirex.Tank.UI.V3.Login.Logout();
		SceneMgr.LoadLevel("NewLoad");
	}
}
