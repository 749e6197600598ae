/*
 * Shows the special-attack charge on a fill image. Collect(true) shows the bar and starts the fill
 * tween, and the color tween follows when the fill completes. Collect(false) hides the bar, stops
 * both tweens and restores the start color. Each Update writes BarColor to the image and moves an
 * easing factor toward 1 while charging or toward 0 otherwise, stopping at either end.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;
using DaikonForge.Tween.Components;

/// <summary>
/// 大絕招蓄力的顯示
/// </summary>
public class U_SPGunCollect : UGUIContainer
{
    public Image CollectSlider;

    /// <summary>
    /// 控制顏色亮暗用
    /// </summary>
    public dfEasingType EasingType;
    private bool mIsCollect = false;

    public TweenFloatProperty TweenValue;
    public TweenColorProperty TweenColor;

    /// <summary>
    /// 能量槽顏色
    /// </summary>
    public Color BarColor;

    /// <summary>
    /// Set in Start from EasingType; it maps mFactor to the bar's alpha.
    /// </summary>
    private dfEasingFunctions.EasingFunction mEasingFunction;
    float mFactor = 0.0f;

    [Range(0.01f, 99)]
    public float Speed = 1.0f;

    /// <summary>
    /// Reads the image's current fill amount.
    /// </summary>
    public float AccumulateValue
    {
        get
        {
            return CollectSlider.fillAmount;
        }
    }

    private void Start()
    {
        mEasingFunction = dfEasingFunctions.GetFunction(EasingType);
        TweenValue.TweenCompleted += TweenValue_TweenCompleted;
    }

    void TweenValue_TweenCompleted(TweenPlayableComponent sender)
    {
        TweenColor.Play();
    }

    private void Update()
    {
        SetColor(gameObject, BarColor);

        // Ends charging once the player's tank is dead and the game has ended.
        if (mIsCollect && MainGame.RefTank != null && !MainGame.RefTank.IsAlive && MainGame.GameEnded)
        {
            Collect(false);
        }
        if (mFactor == 1f || mFactor == 0f)
            return;

        mFactor = Mathf.Clamp01(mFactor + (mIsCollect ? Speed : -Speed) * Time.deltaTime);
        BarColor.a = mEasingFunction(0f, 1f, mFactor);
    }

    /// <summary>
    /// 是否為蓄力顯示
    /// </summary>
    public void Collect(bool isCollect)
    {
        ObjectEnable = isCollect;
        mIsCollect = isCollect;
        // Starting just inside 0 or 1 lets Update animate. At Speed 2, 0.01 reaches 1 in about 0.5
        // seconds; at Speed 5, 0.99 reaches 0 in about 0.2 seconds.
        mFactor = mIsCollect ? 0.01f : 0.99f;
        Speed = mIsCollect ? 2f : 5f;
        GroupContainer.alpha = mIsCollect ? 1 : 0;
        if (isCollect && !TweenValue.IsPlaying)
        {
            TweenValue.Play();
        }
        else if (!isCollect)
        {
            BarColor = TweenColor.StartValue;
            TweenValue.Stop();
            TweenColor.Stop();
        }
    }

    void SetColor(GameObject obj, float opacity)
    {
        GroupContainer.alpha = opacity;
    }

    void SetColor(GameObject obj, Color color)
    {
        CollectSlider.color = color;
    }
}
