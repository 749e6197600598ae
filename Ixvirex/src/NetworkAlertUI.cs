/*
 * Shows a network alert while a TankInput instance exists: Show creates the prefab from Resources
 * on first show and toggles it after that, and Awake parents it under TankInput's first child or
 * destroys it.
 */
using UnityEngine;

public class NetworkAlertUI : MonoBehaviour 
{
	const string PREFAB_PATH = "Prefab/UI/NetworkAlertUI";
	static NetworkAlertUI mInstance = null;

	public static void Show(bool show)
	{
		if (TankInput.Instance == null)
		{
			return;
		}

		if (mInstance == null)
		{
			if (show)
			{
				GameObject go = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
				mInstance = go.GetComponent<NetworkAlertUI>();
			}
		}
		else
		{
			mInstance.gameObject.SetActive(show);
		}
	}

	void Awake()
	{
		if (TankInput.Instance != null)
		{
			transform.parent = TankInput.Instance.transform.GetChild(0);
			transform.localPosition = new Vector3(0, 0, -150);
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			GetComponent<UIAnchor>().uiCamera = transform.parent.GetComponent<Camera>();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Clearing the static reference lets the next Show(true) create a new copy.
	/// </summary>
	void OnDestroy()
	{
		mInstance = null;
	}
}
