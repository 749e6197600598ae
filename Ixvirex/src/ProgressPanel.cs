/*
 * Shows a slider that eases toward a progress target instead of jumping. ShowProgress resets the
 * slider to zero and starts a per-frame coroutine. SetProgress only updates the target
 * mCurrProgress, which the coroutine follows with SmoothDamp. Hide deactivates the slider and
 * stops the coroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// プログレスパネル
/// </summary>
[AddComponentMenu("Tactics/Modal/ProgressPanel")]
public class ProgressPanel : MonoBehaviour
{
    /// <summary>
    /// スライダー
    /// </summary>
    [SerializeField]
    private Slider m_Progress = null;

    /// <summary>
    /// 現在のプログレス
    /// </summary>
    private float mCurrProgress;

    /// <summary>
    /// プログレスを進めるコルーチン
    /// </summary>
    private IEnumerator mRunProgressIE = null;

    /// <summary>
    /// プログレスバーの表示
    /// </summary>
    public void ShowProgress()
    {
        mCurrProgress = 0.0f;
        m_Progress.value = mCurrProgress;
        m_Progress.gameObject.SetActive(true);

        StartCoroutine(mRunProgressIE = RunProgress());
    }

    /// <summary>
    /// プログレスバーの非表示
    /// </summary>
    public void Hide()
    {
        m_Progress.gameObject.SetActive(false);

        if (mRunProgressIE != null)
        {
            StopCoroutine(mRunProgressIE);
            mRunProgressIE = null;
        }
    }

    /// <summary>
    /// 現在のプログレスの設定
    /// </summary>
    /// <param name="progress">現在の値</param>
    /// <param name="max">最大値</param>
    public void SetProgress(float progress, int max)
    {
        // Converted to a fraction; for example, progress 30 with max 120 gives 0.25.
        mCurrProgress = progress / max;
    }

    /// <summary>
    /// プログレスを進めるコルーチン
    /// </summary>
    private IEnumerator RunProgress()
    {
        float currentVelocity = 0.0f;
        float smoothTime = 0.3f;
        float maxSpeed = 1.0f;

        while (true)
        {
            // With smoothTime 0.3 s and maxSpeed 1.0, covering the full range from 0 to 1 takes at
            // least a second. The velocity carries over between frames through ref.
            m_Progress.value = Mathf.SmoothDamp(m_Progress.value, mCurrProgress, ref currentVelocity, smoothTime, maxSpeed);

            yield return null;
        }
    }
}
