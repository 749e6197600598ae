/*
 * Scrolls a Text sideways inside its parent panel when the text is wider than the panel, and
 * otherwise leaves it resting near the left edge. SetText, and turning IsEnable on, run
 * CheckMarquee. CheckMarquee stops any running scroll, re-anchors the text to the left middle and
 * sizes it to its preferred width before it compares widths. The scroll runs as a coroutine that
 * eases the text toward a point Speed units ahead every frame. Once the text leaves the panel by
 * 20 units, the coroutine wraps it to the opposite side.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 跑馬燈
/// </summary>
[RequireComponent(typeof(Text))]
public class MarqueeText : MonoBehaviour
{
    private Text mText;
    private RectTransform mParentPanel;

    /// <summary>
    /// 協程位置
    /// </summary>
    private IEnumerator mEnumerator;
    /// <summary>
    /// 移動速度
    /// < 0 從左到右
    /// > 0 從右到左
    /// </summary>
    public int Speed = 25;

    /// <summary>
    /// 阻尼用
    /// </summary>
    private Vector2 mVelocity = Vector2.zero;
    /// <summary>
    /// Smoothing time passed to SmoothDamp along with mVelocity, which carries over between frames
    /// so the motion keeps its momentum.
    /// </summary>
    private float mSmoothTime = 0.3f;

    /// <summary>
    /// 需要刷新賦值
    /// </summary>
    public string Text
    {
        get { return mText.text; }
        set { mText.text = value; }
    }

    /// <summary>
    /// Turning the text off stops the scroll first, and turning it on re-runs CheckMarquee after
    /// the text is shown, so the scroll restarts only if it is still needed.
    /// </summary>
    public bool IsEnable
    {
        get { return mText.enabled; }
        set
        {
            if (!value)
                StopMarquee();

            mText.enabled = value;

            if (value)
                CheckMarquee();
        }
    }

    public Color Color
    {
        set { mText.color = value; }
    }

    private void Awake()
    {
        SetComponent();
    }

    private void Initial()
    {
        // Anchor and pivot at the left middle make anchoredPosition.x the text's left edge
        // measured from the panel's left side; the 10 unit offset matches the 10 unit margin in
        // CheckMarquee.
        mText.rectTransform.anchorMin = new Vector2(0, 0.5f);
        mText.rectTransform.anchorMax = new Vector2(0, 0.5f);
        mText.rectTransform.pivot = new Vector2(0, 0.5f);
        mText.rectTransform.anchoredPosition = Vector2.right * 10;

        var fitter = GetComponent<ContentSizeFitter>();
        if (fitter == null)
            fitter = gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        // Forcing a canvas update lets the fitter apply the preferred width now, so CheckMarquee
        // reads the new width in the same call.
        Canvas.ForceUpdateCanvases();
    }

    private void SetComponent()
    {
        mText = GetComponent<Text>();
        mParentPanel = mText.rectTransform.parent.GetComponent<RectTransform>();
    }

    public void SetText(string text)
    {
        // Resolves the components on demand in case SetText runs before Awake has cached them.
        if (mText == null || mParentPanel == null)
        {
            SetComponent();
        }

        Text = text;
        CheckMarquee();
    }

    /// <summary>
    /// 判斷字串大小是否需要跑馬燈
    /// </summary>
    private void CheckMarquee()
    {
        StopMarquee();
        Initial();

        // Example: a 300 wide panel scrolls any text wider than 290, the room left after the 10
        // unit left offset.
        if (mText.rectTransform.rect.width > (mParentPanel.rect.width - 10))
        {
            StopMarquee();
            mEnumerator = CoStart();
            StartCoroutine(mEnumerator);
        }
    }

    private IEnumerator CoStart()
    {
        // Each scroll begins with the text 20 units past the panel's right edge.
        mText.rectTransform.anchoredPosition = new Vector2(mParentPanel.rect.width + 20, 0);

        while (true)
        {
            // The target is recomputed every frame from the current position, so the text chases a
            // point Speed units ahead; a positive Speed moves it left and a negative one moves it
            // right.
            var target = mText.rectTransform.anchoredPosition - Vector2.right * Speed;
            if (Speed > 0)
            {
                // Once the whole text is more than 20 units past the left edge it jumps back to
                // the right start, and the target is reset as well so that SmoothDamp does not
                // pull it back.
                if (mText.rectTransform.anchoredPosition.x < -mText.rectTransform.sizeDelta.x - 20)
                {
                    mText.rectTransform.anchoredPosition = new Vector2(mParentPanel.rect.width + 20, 0);
                    target = new Vector2(mParentPanel.rect.width + 20, 0);
                }
            }
            else
            {
                // Mirror case for a negative Speed: past the right edge, the text reappears wholly
                // left of the panel.
                if (mText.rectTransform.anchoredPosition.x > mParentPanel.rect.width + 20)
                {
                    mText.rectTransform.anchoredPosition = new Vector2(-mText.rectTransform.sizeDelta.x - 20, 0);
                    target = new Vector2(-mText.rectTransform.sizeDelta.x - 20, 0);
                }
            }
            var newPosition = Vector2.SmoothDamp(mText.rectTransform.anchoredPosition, target, ref mVelocity, mSmoothTime);
            mText.rectTransform.anchoredPosition = newPosition;

            yield return null;
        }
    }

    /// <summary>
    /// 停止跑馬燈
    /// </summary>
    public void StopMarquee()
    {
        if (mEnumerator != null)
        {
            StopCoroutine(mEnumerator);
        }
    }
}
