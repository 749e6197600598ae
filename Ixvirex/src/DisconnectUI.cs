/*
 * Shows or hides a disconnect notice, but only while a TankInput instance exists. The first
 * Show(true) instantiates the prefab, and later calls only toggle it. Awake parents it under
 * TankInput's first child, or destroys it outside battle. OnDestroy clears the cache so the next
 * Show(true) loads the prefab again.
 */
using UnityEngine;

public class DisconnectUI : MonoBehaviour
{
	const string PREFAB_PATH = "Prefab/Disconnect";
	static DisconnectUI mInstance;

	public static void Show (bool show)
	{
		//大廳不用顯示
		if (TankInput.Instance == null)
		{
			return;
		}

		if (mInstance == null)
		{
			// Show(false) before any instance exists does nothing.
			if (show)
				mInstance = ((GameObject)UnityEngine.Object.Instantiate (Resources.Load (PREFAB_PATH))).GetComponent<DisconnectUI> ();
		} else
		{
			mInstance.gameObject.SetActive (show);
		}
	}

	void Awake ()
	{
		//大廳不用顯示
		if (TankInput.Instance != null)
		{
			transform.parent = TankInput.Instance.transform.GetChild (0);
			transform.localPosition = new Vector3 (0, 0, -100);
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			GetComponent<UIAnchor> ().uiCamera = transform.parent.GetComponent<Camera> ();
		} else
		{
			Destroy (gameObject);
		}
	}

	void OnDestroy ()
	{
		mInstance = null;
	}
}
