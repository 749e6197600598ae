/*
 * Loads a driver portrait sprite of a requested size into an Image from a driver asset bundle,
 * sharing bundles through AssetLibrary. LoadFigure records the latest requested id and starts a
 * coroutine only while the image is active in the hierarchy. The coroutine waits for the bundle
 * and applies its result only if that id is still the latest request, so a slower earlier load
 * cannot overwrite a newer one. The sprite is chosen by a name built from the size, and the error
 * sprite is used when none matches or the bundle has no target.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[NullCheckable]
[RequireComponent(typeof(Image))]
public class uGUILoadDriverFigure : MonoBehaviour {

    [SerializeField]
    private Image m_DriverImage;
    public Image DriverImage { get { return m_DriverImage; } }

    [SkipNullCheck]
    [SerializeField]
    private Sprite m_ErrorSprite = null;

    /// <summary>
    /// Preset sizes for LoadFigure; each corresponds to a sprite name such as 150x190 in the
    /// bundle.
    /// </summary>
    public static readonly Vector2 SIZE_60x70 = new Vector2(60, 70);
    public static readonly Vector2 SIZE_120x140 = new Vector2(120, 140);
    public static readonly Vector2 SIZE_150x190 = new Vector2(150, 190);
    public static readonly Vector2 SIZE_180x220 = new Vector2(180, 220);
    public static readonly Vector2 SIZE_260x450 = new Vector2(260, 450);
    public static readonly Vector2 SIZE_500x640 = new Vector2(500, 640);

    protected AutoRotate mAutoRotate;
    /// <summary>
    /// Id of the most recent LoadFigure call; pending loads for any other id discard their results.
    /// </summary>
    protected string mFinalGetID = string.Empty;

    private void Awake() {
        m_DriverImage = GetComponent<Image>();
    }

    public void LoadFigure(string id, Vector2 size, Action<RectTransform, Image> successCallback = null)
    {
        mFinalGetID = id;

        // mFinalGetID is set first, so even when this early return skips a reload, any pending
        // load for another id still drops its result.
        if (m_DriverImage != null &&
            m_DriverImage.sprite != null &&
            m_DriverImage.mainTexture.name == id)
        {
            return;
        }
                
        // On an inactive object no coroutine starts and the request is dropped, though mFinalGetID
        // has already changed.
        if (m_DriverImage.gameObject.activeInHierarchy){
            StartCoroutine(emAddDriverTexture(id, size, successCallback));
        }
    }

    private IEnumerator emAddDriverTexture(string _id, Vector2 size, Action<RectTransform, Image> successCallback = null) {
        //顯示 Loading 圖
        uGUITools.LoadingIconMgr loadingIcon = new uGUITools.LoadingIconMgr(m_DriverImage);

        // The first request for an id starts the load and registers the bundle unit, and later
        // requests reuse that same unit while it loads or after it is done.
        AssetLoader.csBundleUnit tmp = AssetLibrary.GetDriverBundle(_id);
        if (tmp == null) {
            tmp = AssetLoader.Instance.LoadDriverFigure(_id);
            AssetLibrary.AddDriverBundle(_id, tmp);
        }

        if (tmp.IsDone == false) {
            yield return StartCoroutine(tmp.WaitForLoading());
        }

        // Results apply only when this id is still the latest request and the image is enabled.
        if (mFinalGetID == _id && DriverImage.enabled == true) {
            loadingIcon.Hide();
            if (tmp.Target != null) {
                // Example: size (150, 190) searches for a sprite named 150x190, since whole-number
                // floats print without decimals.
                string sizeText = size.x.ToString() + "x" + size.y.ToString();
                UnityEngine.Object[] tempSprite = tmp.Target.LoadAll(typeof(Sprite));
                bool isFind = false;

                foreach (UnityEngine.Object item in tempSprite) {
                    if (item.name == sizeText) {
                        isFind = SetDriverImage(item, size, successCallback);
                        break;
                    }                          
                }

                if (!isFind) {
                    // With no match, the error sprite is shown at its native size instead of the
                    // requested size.
                    m_DriverImage.overrideSprite = m_ErrorSprite;
                    m_DriverImage.SetNativeSize();
                    m_DriverImage.transform.rotation = new Quaternion(0, 0, 0, 0);
                }
                
                // The image stays visible if a sprite was found or an error sprite exists.
                DriverImage.enabled = isFind || m_ErrorSprite != null;
            } else {
                Debug.LogError("無法取得 該圖片 : " + _id);

                DriverImage.enabled = m_ErrorSprite != null;
                m_DriverImage.overrideSprite = m_ErrorSprite;
                m_DriverImage.SetNativeSize();
                m_DriverImage.transform.rotation = new Quaternion(0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Returns false without touching the image when the object is not a Sprite, so the caller
    /// falls back to the error sprite; the callback runs only on success.
    /// </summary>
    private bool SetDriverImage(UnityEngine.Object obj, Vector2 size, Action<RectTransform, Image> successCallback) {
        Sprite tempSprite = (obj as Sprite);
        if (tempSprite != null)
        {
            m_DriverImage.overrideSprite = tempSprite;
            m_DriverImage.rectTransform.sizeDelta = size;
            m_DriverImage.transform.rotation = new Quaternion(0, 0, 0, 0);
            DriverImage.enabled = true;

            if (successCallback != null) {
                successCallback(m_DriverImage.rectTransform, m_DriverImage);
            }

            return true;
        }

        return false;
    }
}
