/*
 * Keeps a UI element over a 3D transform by projecting the transform through the main camera each
 * LateUpdate and converting the screen point into the container canvas's coordinates. SetParam and
 * SetFollow must both be called before the first LateUpdate, since FollowObject3D uses what they
 * set. The element's own Canvas is hidden while following is disabled or the target is behind the
 * camera, and shown again once the target is in view.
 */
using UnityEngine;

public class UIFollow3DObject : MonoBehaviour
{
    /// <summary>
    /// A point far below the view where a hidden element is parked.
    /// </summary>
    private static readonly Vector2 HIDE_POINT = new Vector2(0, -1000.0f);

    [SerializeField]
    protected Canvas m_SelfCanvas = null;

    private RectTransform mRTs;

    private Camera mMainCam;
    private RectTransform mCanvasContainerTs;
    private Transform mMainCamTs;
    private Transform mFollowTs;
    private bool mEnabled = true;

    /// <summary>
    /// World-space offset added to the target position; SetOffset takes a Vector2, so z stays 0.
    /// </summary>
    private Vector3 mOffset = Vector3.zero;

    private void Awake()
    {
        mRTs = transform as RectTransform;
    }

    private void LateUpdate()
    {
        FollowObject3D();
    }

    public void SetParam(Canvas canvas, Camera mainCam)
    {
        mCanvasContainerTs = canvas.transform as RectTransform;
        mMainCam = mainCam;
        mMainCamTs = mMainCam.transform;
    }

    public void SetFollow(Transform followTs)
    {
        mFollowTs = followTs;
    }

    public void SetOffset(Vector2 offset)
    {
        mOffset = offset;
    }

    public void SetEnabled(bool enable)
    {
        mEnabled = enable;
    }

    private void FollowObject3D()
    {
        if (!mEnabled)
        {
            HideHUD();
            return;
        }

        // A positive dot means the target is in front of the camera; targets beside or behind it
        // are hidden instead of projected.
        bool isRightDir = Vector3.Dot(mMainCamTs.forward, (mFollowTs.position - mMainCamTs.position).normalized) > 0;
        if (!isRightDir)
        {
            HideHUD();
            return;
        }

        var canvasContainerSize = mCanvasContainerTs.sizeDelta;
        mRTs.anchoredPosition = GetScreenPosition(mFollowTs, canvasContainerSize, mMainCam);
        ShowHUD();
    }

    public Vector2 GetScreenPosition(Transform ts, Vector2 canvasSize, Camera cam)
    {
        float canvasWidth = canvasSize.x;
        float canvasHeight = canvasSize.y;

        var point = (Vector2)cam.WorldToScreenPoint(ts.position + mOffset);
        // Turns screen pixels into a 0..1 fraction and re-centres it on the canvas middle. On a
        // 1920x1080 screen with a 1280x720 canvas, (960,540) maps to (0,0) and (1920,1080) to
        // (640,360).
        float relatedX = point.x / Screen.width;
        float relatedY = point.y / Screen.height;
        float x = relatedX * canvasWidth - canvasWidth * 0.5f;
        float y = relatedY * canvasHeight - canvasHeight * 0.5f;
        return new Vector2(x, y);
    }

    private void ShowHUD()
    {
        if (!m_SelfCanvas.enabled)
        {
            m_SelfCanvas.enabled = true;
        }
    }

    /// <summary>
    /// Parks the element only when the canvas switches from enabled to disabled, so repeated hides
    /// do nothing.
    /// </summary>
    private void HideHUD()
    {
        if (m_SelfCanvas.enabled)
        {
            m_SelfCanvas.enabled = false;
            mRTs.anchoredPosition = HIDE_POINT;
        }
    }

    public void Release()
    {
        // Disabling the component stops LateUpdate, so the element stays hidden until it is
        // enabled again.
        this.enabled = false;
        HideHUD();
    }
}
