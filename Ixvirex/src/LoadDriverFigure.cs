using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a driver's figure in a DFGUI panel, as uGUILoadDriverFigure does for an Image. The
/// driver bundle holds one prefab per size, named "&lt;id&gt;_&lt;width&gt;x&lt;height&gt;", and the
/// figure is that prefab added under SelfPanel. A newer request wins over one still loading.
/// </summary>
public class LoadDriverFigure : MonoBehaviour
{
	[SerializeField]
	private dfPanel m_SelfPanel;
	public dfPanel SelfPanel { get { return m_SelfPanel; } }

	private dfControl mFigure;
	private string mFinalGetID = string.Empty;

	/// <summary>Loads the figure at the size of SelfPanel.</summary>
	public void LoadFigure(string id)
	{
		LoadFigure(id, m_SelfPanel.Size);
	}

	public void LoadFigure(string id, Vector2 size)
	{
		mFinalGetID = id;
		// Coroutines cannot start on an inactive object, so no load happens while hidden.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(AddDriverFigure(id, size));
		}
	}

	public void UnloadFigure()
	{
		mFinalGetID = string.Empty;
		RemoveFigure();
	}

	private void RemoveFigure()
	{
		if (mFigure != null)
		{
			Destroy(mFigure.gameObject);
			mFigure = null;
		}
	}

	private IEnumerator AddDriverFigure(string id, Vector2 size)
	{
		// Bundles are cached per driver id, so repeated figures share one load.
		AssetLoader.csBundleUnit unit = AssetLibrary.GetDriverBundle(id);
		if (unit == null)
		{
			unit = AssetLoader.Instance.LoadDriverFigure(id);
			AssetLibrary.AddDriverBundle(id, unit);
		}
		if (!unit.IsDone)
		{
			yield return StartCoroutine(unit.WaitForLoading());
		}
		if (mFinalGetID != id)
		{
			yield break;
		}

		string prefabName = string.Format("{0}_{1}x{2}", id, size.x, size.y);
		GameObject prefab = (unit.Target != null) ? unit.Target.Load(prefabName, typeof(GameObject)) as GameObject : null;
		RemoveFigure();
		if (prefab == null)
		{
			Debug.LogError("無法取得 該圖片 : " + prefabName);
			yield break;
		}
		mFigure = m_SelfPanel.AddPrefab(prefab);
		mFigure.SetRelativePosition(Vector2.zero);
		mFigure.transform.localRotation = Quaternion.identity;
	}
}
