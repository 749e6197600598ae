/*
 * Extension helpers for Unity uGUI: parenting UI prefabs, shaking a rect, toggling objects, star
 * and frame styling, sibling order, world-to-canvas positioning and asynchronous image loading.
 * The loaders share one pattern. A LoadingIconMgr centres the graphic and shows a spinning
 * placeholder. The image's name is set to the requested id, and a coroutine on the image waits for
 * an AssetLoader bundle or a URL. Hide then restores the layout, and the result is applied only if
 * the object is still active and its name still matches, so a newer request on the same image
 * takes precedence over an older one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class uGUITools
{
    /// <summary>
    /// Indexed by star count minus one through SetDriverFrame_StarBG, so the first entry serves one
    /// star; the one- and two-star colours are the same.
    /// </summary>
    private static Color[] DriverStarBGColor = new Color[]{
        new Color(67/255f, 67/255f, 67/255f)
        ,new Color(67/255f, 67/255f, 67/255f)   //2星
        ,new Color(36/255f, 55/255f, 77/255f)   //3星
        ,new Color(98/255f, 30/255f, 30/255f)   //4星
        ,new Color(61/255f, 31/255f, 0/255f)    //5星
    };

    /// <summary>
    /// Returns null without instantiating when either the parent or the prefab lacks a
    /// RectTransform. Otherwise the clone is parented with worldPositionStays false, so it keeps
    /// the prefab's authored anchors, size and local position instead of being adjusted to keep its
    /// world placement.
    /// </summary>
    public static GameObject AddPrefab(this GameObject parent, GameObject prefab)
    {
        RectTransform parentRect = parent.GetComponent<RectTransform>();
        if (parentRect == null)
        {
            return null;
        }
        if (prefab.GetComponent<RectTransform>() == null)
        {
            return null;
        }
        GameObject obj = Object.Instantiate(prefab) as GameObject;
        RectTransform rtObj = obj.GetComponent<RectTransform>();
        // Only the clone's root object takes the parent's layer; its children keep their own
        // layers.
        obj.layer = parent.layer;
        rtObj.SetParent(parentRect, false);
        return obj;
    }

    /// <summary>
    /// Same as the GameObject overload, except that the parent is already a RectTransform, so only
    /// the prefab is checked.
    /// </summary>
    public static GameObject AddPrefab(this RectTransform parent, GameObject prefab)
    {
        if (prefab.GetComponent<RectTransform>() == null)
        {
            return null;
        }
        GameObject obj = Object.Instantiate(prefab) as GameObject;
        RectTransform rtObj = obj.GetComponent<RectTransform>();
        obj.layer = parent.gameObject.layer;
        rtObj.SetParent(parent, false);
        return obj;
    }

    /// <summary>
    /// Does nothing if the object has no RectTransform. The coroutine runs on the given behaviour,
    /// so disabling or destroying that behaviour stops the shake partway.
    /// </summary>
    public static void Shake(this GameObject obj, MonoBehaviour mono, Vector2 shakeSize, float intervalTime)
    {
        RectTransform rect = obj.GetComponent<RectTransform>();
        if (rect != null)
        {
            mono.StartCoroutine(CoShake(rect, shakeSize, intervalTime));
        }
    }

    /// <summary>
    /// Jitters anchoredPosition around its starting value for 0.5 seconds of real time, then puts
    /// it back. Each step picks x in ±shakeSize.x and y in ±shakeSize.y. For example, with an
    /// intervalTime of 0.05 that gives about ten jumps.
    /// </summary>
    private static IEnumerator CoShake(RectTransform rect, Vector2 shakeSize, float intervalTime)
    {
        // Captured once so that every offset, and the final restore, is relative to the position
        // before the shake rather than to the previous jump.
        Vector3 origin = rect.anchoredPosition;
        float startTime = Time.realtimeSinceStartup;
        Vector3 pos = new Vector3(0, 0, origin.z);
        while (Time.realtimeSinceStartup - startTime < 0.5f)
        {
            pos.x = Random.Range(-shakeSize.x, shakeSize.x);
            pos.y = Random.Range(-shakeSize.y, shakeSize.y);
            rect.anchoredPosition = origin + pos;
            yield return new WaitForSeconds(intervalTime);
        }
        rect.anchoredPosition = origin;
    }

    /// <summary>
    /// Switches the fitter off with a ratio of 1 while loading, then switches it on with the loaded
    /// texture's width over height; a 200 by 100 texture gives 2. Vector2.one is passed as the
    /// size, so the final shape is left to the fitter and its mode.
    /// </summary>
    public static IEnumerator LoadingIcon(this RawImage img, string id, AspectRatioFitter aspect)
    {
        SetAspectRatio(aspect, false, 1f);
        yield return img.StartCoroutine(CoUGUILoadIcon(img, id, Vector2.one));
        float w = img.texture.width;
        float h = img.texture.height;
        SetAspectRatio(aspect, true, w / h);
    }

    private static void SetAspectRatio(AspectRatioFitter aspect, bool enable, float aspectRatio)
    {
        aspect.aspectRatio = aspectRatio;
        aspect.enabled = enable;
    }
    /// <summary>
    /// Starts the load on the image itself, so the image must be active and enabled for the
    /// coroutine to start.
    /// </summary>
    public static void UGUILoadAssetbundleEmotionImage(this Image img, string imageName)
    {
        img.StartCoroutine(CoLoadingEmotion(img, imageName));
    }
    /// <summary>
    /// Loads in two steps: it waits first for the bundle named "Emotion" and then for the bundle
    /// named after the image. The image's name works as a request token. A later call renames the
    /// image, so this call then skips assignment, although the spinner layout is still restored by
    /// Hide.
    /// </summary>
    private static IEnumerator CoLoadingEmotion(this Image img, string imageName)
    {
        LoadingIconMgr loadIcon = new LoadingIconMgr(img);
        img.name = imageName;
        AssetLoader.csBundleUnit tmp = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Emotion, "Emotion");
        yield return img.StartCoroutine(tmp.WaitForLoading());
        // Unity's overloaded null check: this is false once the image has been destroyed during
        // the first wait, and the error is then logged.
        if (img != null)
        { 
            string fileName = imageName;
            AssetLoader.csBundleUnit emtmp = AssetLoader.Instance.Load(AssetLoader.AssetFolder.Emotion, fileName);
            yield return img.StartCoroutine(emtmp.WaitForLoading());
            // Hide runs before the staleness check, so the anchors, pivot and position are
            // restored even when this request's result is discarded.
            loadIcon.Hide();
            if (img.gameObject.activeSelf && img.name == imageName)
            {
                if (emtmp.Target != null)
                {
                    // The sprite is read out of the bundle by the same name as the request.
                    // SetNativeSize replaces the size that the spinner image gave, and the
                    // rotation is overwritten because the spinner has turned the transform.
                    img.overrideSprite = emtmp.Target.Load(imageName, typeof(Sprite)) as Sprite;
                    img.SetNativeSize();
                    img.transform.rotation = new Quaternion(0, 0, 0, 0);
                }
                else
                {
                    // The error texture, loaded from the same Resources path, is used only to size
                    // the rect to its pixel dimensions, while the sprite of that path is the one
                    // shown.
                    Texture m_ErrorTexture = Resources.Load<Texture>("Texture/loadingError");
                    img.overrideSprite = Resources.Load<Sprite>("Texture/loadingError");
                    img.rectTransform.sizeDelta = new Vector2(m_ErrorTexture.width, m_ErrorTexture.height);
                    img.transform.rotation = new Quaternion(0, 0, 0, 0);
                }
            }
        }
        else
        { 
            Debug.LogError("Emotion is Null or Error");
        }
    }
    /// <summary>
    /// The object is activated first because only an active and enabled behaviour can start a
    /// coroutine. If a parent is inactive, IsActive is false and nothing loads. onLoaded gets the
    /// id, the rect and the image once the icon is in place (not on a load error).
    /// </summary>
    public static void UGuiLoadingIcon(this RawImage img, string id, Vector2 size, System.Action<string, RectTransform, RawImage> onLoaded = null)
    {
        // SetActive affects only this object; IsActive also needs every parent active, which is
        // why it is checked afterwards.
        img.SetActive(true);
        img.enabled = true;
        if (img.IsActive())
        {
            img.StartCoroutine(CoUGUILoadIcon(img, id, size, onLoaded));
        }
    }

    /// <summary>
    /// An existing AutoRotate is reused so repeated loads do not stack components; the velocity is
    /// only set when the component is first added. The placeholder goes into texture for a RawImage
    /// and into overrideSprite otherwise, and SetNativeSize fits the rect to it.
    /// </summary>
    private static AutoRotate LoadIconRotate(Graphic img)
    {
        AutoRotate rotate = img.gameObject.GetComponent<AutoRotate>();
        if (rotate == null)
        {
            rotate = img.gameObject.AddComponent<AutoRotate>();
            rotate.Velocity = new Vector3(0, 0, -200);
        }
        if (img is RawImage)
        {
            (img as RawImage).texture = Resources.Load<Texture>("Texture/icon_loading_1");
        }
        else
        {
            (img as Image).overrideSprite = Resources.Load<Sprite>("Texture/icon_loading_1");
        }
        img.SetNativeSize();
        return rotate;
    }

    /// <summary>
    /// Public so callers such as LoadingIcon can yield on it directly. The bundle asset is named
    /// "Icon_" plus the id; for id "1001" it loads "Icon_1001". onLoaded fires only on success,
    /// after the requested size has been applied.
    /// </summary>
    public static IEnumerator CoUGUILoadIcon(RawImage img, string id, Vector2 size, System.Action<string, RectTransform, RawImage> onLoaded = null)
    {
        LoadingIconMgr tempInfo = new LoadingIconMgr(img);
        img.name = id;
        AssetLoader.csBundleUnit tmp = AssetLoader.Instance.LoadIcon(id);
        yield return img.StartCoroutine(tmp.WaitForLoading());
        tempInfo.Hide();
        // Checks activeSelf, not activeInHierarchy, and compares the name so that a newer request
        // started on the same image overrides this one.
        if (img.gameObject.activeSelf && img.name == id)
        {
            if (tmp.Target != null)
            {
                img.texture = tmp.Target.Load("Icon_" + id) as Texture;
                img.rectTransform.sizeDelta = size;
                img.transform.rotation = new Quaternion(0, 0, 0, 0);
                if (onLoaded != null) onLoaded(id, img.rectTransform, img);
            }
            else
            {
                // On failure the rect takes the error texture's pixel size instead of the
                // requested size, and the id is logged.
                Texture m_ErrorTexture = Resources.Load<Texture>("Texture/loadingError");
                img.texture = m_ErrorTexture;
                img.rectTransform.sizeDelta = new Vector2(m_ErrorTexture.width, m_ErrorTexture.height);
                img.transform.rotation = new Quaternion(0, 0, 0, 0);
                Debug.LogError("無法取得 該圖片 : " + id);
            }
        }
    }

    /// <summary>
    /// Reuses the loader component already on the image instead of adding a second one. onLoaded
    /// gets the driver id, the rect and the image once the figure is set.
    /// </summary>
    public static void UGUILoadDriverFigure(this Image image, string driverId, Vector2 size, System.Action<string, RectTransform, Image> onLoaded = null)
    {
        uGUILoadDriverFigure eventTrigTool = image.GetComponent<uGUILoadDriverFigure>();
        if (eventTrigTool == null)
        {
            eventTrigTool = image.gameObject.AddComponent<uGUILoadDriverFigure>();
        }
        // The three-argument callback is adapted to the component's two-argument form by capturing
        // driverId; a null callback stays null instead of being wrapped.
        eventTrigTool.LoadFigure(driverId, size, onLoaded == null ? null : (System.Action<RectTransform, Image>)((rect, img) => onLoaded(driverId, rect, img)));
    }

    public static void UGUILoadTextureUseURL(this RawImage img, string url, AspectRatioFitter aspect)
    {
        img.StartCoroutine(CoUGUILoadTextureUseURL(img, url, aspect));
    }

    /// <summary>
    /// On a download error or a null texture the image and the fitter are left unchanged. The
    /// loading graphic, if given, shows while the download runs.
    /// </summary>
    public static IEnumerator CoUGUILoadTextureUseURL(RawImage img, string url, AspectRatioFitter aspect, Graphic loading = null)
    {
        if (loading != null) loading.SetActive(true);
        // Yielding the WWW suspends the coroutine until the download finishes or fails.
        WWW www = new WWW(url);
        yield return www;
        if (loading != null) loading.SetActive(false);
        // Both early exits leave the previous texture and fitter settings in place; the loading
        // graphic has already been hidden.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        Texture2D tex = www.texture;
        if (tex == null)
        {
            yield break;
        }
        img.texture = tex;
        float w = img.texture.width;
        float h = img.texture.height;
        // The ratio is width over height, so a 1920 by 1080 download gives about 1.78.
        SetAspectRatio(aspect, true, w / h);
    }

    /// <summary>
    /// Toggles the whole GameObject, not only the component, so the object's other components and
    /// children are affected too.
    /// </summary>
    public static void SetActive(this UIBehaviour o, bool isActive)
    {
        o.gameObject.SetActive(isActive);
    }

    public static void Enable(this Canvas c, bool isEnable)
    {
        c.enabled = isEnable;
    }

    public static void SetActive(this RectTransform trans, bool isActive)
    {
        trans.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// Child i is shown at full alpha when i is below num and at half alpha otherwise, and its
    /// colour is kept. With five children and num 3, children 0 to 2 are opaque and 3 and 4 are
    /// faded. A num of zero or less fades them all.
    /// </summary>
    public static void SetStar(this RectTransform trans, int num)
    {
        for (int i = 0; i < trans.childCount; i++)
        {
            Image img = trans.GetChild(i).GetComponent<Image>();
            img.enabled = true;
            Color color = img.color;
            img.color = num > i ? new Color(color.r, color.g, color.b, 1f) : new Color(color.r, color.g, color.b, 0.5f);
            trans.GetChild(i).SetSiblingIndex(i);
        }

    }

    public static void SetDriverFrame_Star(this Image image, int star)
    {
        // The star count is clamped to 2..5 before building the sprite name, so a star count of 1
        // uses "Driver-frame_2star.png" and 9 uses the five-star frame.
        UGUISpriteTool.ChangerSprite(image, string.Format("Driver-frame_{0}star.png", Mathf.Clamp(star, 2, 5)));
    }

    public static void SetDriverFrame_StarBG(this Image image, int star)
    {
        // Clamping to 1..5 keeps the index within the five colours: star 0 maps to index 0, and
        // star 7 maps to index 4.
        image.color = DriverStarBGColor[Mathf.Clamp(star, 1, 5) - 1];
    }

    /// <summary>
    /// Returns the first component on this object that implements the interface, or null when there
    /// is none.
    /// </summary>
    public static IUGUIVisibleNotify GetUGUIVisibleNotify(this Component c)
    {
        Component[] a = c.GetComponents(typeof(IUGUIVisibleNotify));
        if (a.Length > 0)
        {
            return a[0] as IUGUIVisibleNotify;
        }
        return null;
    }

    public static void BringToFront(this GameObject go)
    {
        go.transform.BringToFront();
    }

    /// <summary>
    /// In uGUI later siblings draw over earlier ones, so the last sibling ends up drawn on top.
    /// </summary>
    public static void BringToFront(this Transform rts)
    {
        rts.SetAsLastSibling();
    }

    public static void SendToBack(this GameObject go)
    {
        go.transform.SendToBack();
    }

    /// <summary>
    /// As the first sibling, this draws beneath its siblings.
    /// </summary>
    public static void SendToBack(this Transform ts)
    {
        ts.SetAsFirstSibling();
    }

    /// <summary>
    /// Looks only on the hierarchy's root transform, not on the nearest Canvas, so it returns null
    /// when the root has no CanvasScaler.
    /// </summary>
    public static CanvasScaler GetRootCanvasScaler(this RectTransform trans)
    {
        return trans.root.GetComponent<CanvasScaler>();
    }

    /// <summary>
    /// Projects the world point with the main camera, then maps that screen point into parent's
    /// local space with a null camera. Position is assigned only when rectTrans has a parent and
    /// the mapping succeeds. Otherwise it returns zero, and the returned vector always has z equal
    /// to 0.
    /// </summary>
    public static Vector3 SetWorldToScreenPos(this Vector3 targetPos, RectTransform rectTrans, RectTransform parent)
    {
        Vector3 screenPos = Camera.main.camera.WorldToScreenPoint(targetPos);
        Vector2 pos = Vector2.zero;
        if (rectTrans.parent != null)
        {
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, screenPos, null, out pos))
            {
                rectTrans.anchoredPosition = pos;
            }
        }
        return pos;
    }

    /// <summary>
    /// The constructor and Hide are meant as a pair. The constructor saves the rect's anchors,
    /// pivot and position, centres the graphic and starts the spinner. Hide restores only those
    /// four values and stops the spinner, so the size and image left by the placeholder stay until
    /// the caller sets the real ones.
    /// </summary>
    public class LoadingIconMgr
    {
        /// <summary>
        /// Layout saved by the constructor and written back by Hide.
        /// </summary>
        private Vector2 tempAnchorMax;
        private Vector2 tempAnchorMin;
        private Vector2 tempPivot;
        private Vector2 tempPosition;
        private Graphic tempImg;
        private AutoRotate mAutoRotate;
        public LoadingIconMgr(Graphic img)
        {
            if (img == null)
            {
                return;
            }
            tempImg = img;
            tempAnchorMax = img.rectTransform.anchorMax;
            tempAnchorMin = img.rectTransform.anchorMin;
            tempPivot = img.rectTransform.pivot;
            tempPosition = img.rectTransform.anchoredPosition;
            // Centre anchors and pivot with a zero position keep the spinning placeholder rotating
            // around the middle of its slot.
            img.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            img.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            img.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            img.rectTransform.anchoredPosition = new Vector2(0f, 0f);
            mAutoRotate = LoadIconRotate(img);
            if (mAutoRotate != null)
            {
                mAutoRotate.enabled = true;
            }
            img.enabled = true;
        }

        public void Hide()
        {
            if (mAutoRotate != null)
            {
                mAutoRotate.enabled = false;
            }
            tempImg.rectTransform.anchorMax = tempAnchorMax;
            tempImg.rectTransform.anchorMin = tempAnchorMin;
            tempImg.rectTransform.pivot = tempPivot;
            tempImg.rectTransform.anchoredPosition = tempPosition;
        }
    }
}
