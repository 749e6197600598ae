using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads an item or tank icon from its icon bundle into the Image on the same object, like
/// uGUILoadDriverFigure does for driver figures. A newer request wins over one still loading.
/// </summary>
[RequireComponent(typeof(Image))]
public class uGUILoadTankIcon : MonoBehaviour
{
    private Image m_SelfImage;
    private string mFinalGetID = string.Empty;

    public Image SelfImage
    {
        get
        {
            if (m_SelfImage == null)
                m_SelfImage = GetComponent<Image>();
            return m_SelfImage;
        }
    }

    public void LoadFigure(string id, Vector2 size)
    {
        mFinalGetID = id;
        // Coroutines cannot start on an inactive object, so no load happens while hidden.
        if (gameObject.activeInHierarchy)
            StartCoroutine(LoadIcon(id, size));
    }

    private IEnumerator LoadIcon(string id, Vector2 size)
    {
        AssetLoader.csBundleUnit unit = AssetLoader.Instance.LoadIcon(id);
        if (!unit.IsDone)
            yield return StartCoroutine(unit.WaitForLoading());

        if (mFinalGetID != id)
            yield break;
        Sprite sprite = unit.Target != null ? unit.Target.LoadAsset(id, typeof(Sprite)) as Sprite : null;
        SelfImage.overrideSprite = sprite;
        SelfImage.enabled = sprite != null;
        SelfImage.rectTransform.sizeDelta = size;
    }
}
