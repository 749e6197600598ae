using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Use to controller Match settlement UI Animation
/// </summary>
public class MatchUITween_V3 : MonoBehaviour
{
    /// <summary>
    /// UI Display Position
    /// </summary>
    Vector2 mDisplayPosition;

    /// <summary>
    /// Process UI Hide Position
    /// </summary>
    float mScreenHeight;

    /// <summary>
    /// Mian Rect
    /// </summary>
    public RectTransform MainRect;

    /// <summary>
    /// 動畫的總長度
    /// </summary>
    public float Length
    {
        // The whole animation is timed by the position tween alone; the opacity tween's duration
        // is not considered.
        get { return TweenPos.Duration; }
    }

    /// <summary>
    /// 移動時間
    /// </summary>
    public TweenVector2Property TweenPos;
    
    /// <summary>
    /// 透明度
    /// </summary>
    public TweenFloatProperty TweenOpacity;

    /// <summary>
    /// Init UI Data
    /// </summary>
    void Awake()
    {
        // 紀錄位置
        mDisplayPosition = MainRect.anchoredPosition;

        // 紀錄Screen Height
        mScreenHeight = transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
    }

    void Start()
    {
        // Reset runs in Start, after Awake has captured the display position, so the panel begins
        // one reference-height below its place and fully transparent.
        Reset();
    }

    /// <summary>
    /// Reset UI
    /// </summary>
    public void Reset() 
    {
        // 重設位置與透明度
        MainRect.anchoredPosition = mDisplayPosition - (Vector2.up * mScreenHeight);
        // Requires a CanvasGroup on MainRect; alpha 0 hides the panel until FadeIn.
        MainRect.GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Fade in Animation
    /// </summary>
    public void FadeIn()
    {
        // Slides up from one canvas reference height below, e.g. display y 0 and height 1080
        // starts at y -1080.
        TweenPos.StartValue = mDisplayPosition - (Vector2.up * mScreenHeight);
        TweenPos.EndValue = mDisplayPosition;
        TweenPos.Play();

        TweenOpacity.StartValue = 0f;
        TweenOpacity.EndValue = 1f;
        TweenOpacity.Play();
    }

    /// <summary>
    /// Fade out Animation
    /// </summary>
    public void FadeOut()
    {
        // Exits upward, the opposite side from where FadeIn enters, so a later FadeIn still starts
        // from below.
        TweenPos.StartValue = mDisplayPosition;
        TweenPos.EndValue = mDisplayPosition + (Vector2.up * mScreenHeight);
        TweenPos.Play();

        TweenOpacity.StartValue = 1f;
        TweenOpacity.EndValue = 0f;
        TweenOpacity.Play();
    }
}
