/*
 * Shows the end-of-battle result. PlayAnimation opens the canvas, which Awake hides, and picks a
 * sprite by result type. It then builds a fresh tween timeline, a fade plus a shrink for a win and
 * a fade only otherwise, and plays a matching 2D sound. The image is set to its native size before
 * the timeline is built, so the win tween can read that size when it starts.
 */
using System;
using DaikonForge.Tween;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 戰鬥結束時的勝敗動畫
/// </summary>
public class TacticBattleResultUI : MonoBehaviour
{
    #region Serialize Fields
    [SerializeField]
    private Sprite[] m_IconList;

    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private Image m_ResultImage;
    #endregion

    private void Awake()
    {
        CloseCanvas();
    }

    /// <summary>
    /// 畫面開啟
    /// </summary>
    private void OpenCanvas()
    {
        m_Canvas.enabled = true;
    }

    /// <summary>
    /// 關閉畫面
    /// </summary>
    private void CloseCanvas()
    {
        m_Canvas.enabled = false;
    }

    /// <summary>
    /// 設置勝敗結果的圖片
    /// </summary>
    private void SetResultImage(Sprite sp)
    {
        m_ResultImage.overrideSprite = sp;
        m_ResultImage.SetNativeSize();
    }

    /// <summary>
    /// 播放動畫顯示
    /// </summary>
    public void PlayAnimation(int resultType)
    {
        OpenCanvas();
        SetResultImage(GetResultSprite(resultType));

        var timeline = GetTweenTimeline(resultType);
        // After the timeline starts, the sound id is built from the result type; type 2, for
        // example, plays result_2.
        timeline.Play();

        // 播放音效
        SoundMgr.PlaySfx2D(string.Format("result_{0}", resultType));
    }

    /// <summary>
    /// 依結果類型取得圖片
    /// </summary>
    private Sprite GetResultSprite(int resultType)
    {
        // Result types start at 1, so type 1 uses m_IconList[0]. A type past the end of the list
        // yields a null sprite.
        var type = resultType - 1;
        if (type < m_IconList.Length)
        {
            return m_IconList[type];
        }
        return null;
    }

    /// <summary>
    /// 依結果類型取得動畫資訊
    /// </summary>
    private TweenTimeline GetTweenTimeline(int resultType)
    {
        // Types 2 and above use the win timeline; any lower type uses the lose timeline.
        return resultType >= 2 ? GetWinTween() : GetLoseTween();
    }

    /// <summary>
    /// 取得 贏 副本
    /// </summary>
    private TweenTimeline GetWinTween()
    {
        var tl = new TweenTimeline();

        var fadeIn = new Tween<float>()
            .SetStartValue(0)
            .SetEndValue(1)
            .SetDuration(1)
            .SetEasing(TweenEasingFunctions.Linear)
            .OnExecute(alpha =>
            {
                TweenTools.SetColor(m_ResultImage, 3, alpha);
            });
        fadeIn.Rewind();

        var sizeStart = Vector2.one;
        var sizeEnd = Vector2.one;
        var sizeChange = new Tween<float>()
            .SetStartValue(0)
            .SetEndValue(1)
            .SetDuration(0.2f)
            .SetEasing(TweenEasingFunctions.EaseInOutExpo)
            .OnExecute(t =>
            {
                m_ResultImage.rectTransform.sizeDelta = Vector2.Lerp(sizeStart, sizeEnd, t);
            })
            .OnStarted(tweenBase =>
            {
                // The sizes are read when the tween starts, after SetNativeSize, so the image
                // shrinks from twice its native size down to native size. A 300x100 sprite goes
                // from 600x200 to 300x100 over 0.2 seconds.
                sizeEnd = m_ResultImage.rectTransform.sizeDelta;
                sizeStart = sizeEnd * 2;
            });

        tl.Add(0, fadeIn, sizeChange);

        return tl;
    }

    /// <summary>
    /// 取得 輸 副本
    /// </summary>
    private TweenTimeline GetLoseTween()
    {
        var tl = new TweenTimeline();

        var fadeIn = new Tween<float>()
            .SetStartValue(0)
            .SetEndValue(1)
            .SetDuration(1)
            .SetEasing(TweenEasingFunctions.Linear)
            .OnExecute(alpha =>
            {
                TweenTools.SetColor(m_ResultImage, 3, alpha);
            });
        fadeIn.Rewind();

        tl.Add(0, fadeIn);

        return tl;
    }
}
