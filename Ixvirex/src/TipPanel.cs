/*
 * Cycles localized tips in one text field. ShowTip stops any running cycle, enables and clears the
 * text, then starts a coroutine that shows each tip for 5 s in turn and wraps around indefinitely.
 * Hide stops the cycle and disables the text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Ixvirex;

/// <summary>
/// ティップスパネル
/// </summary>
[AddComponentMenu("Tactics/Modal/TipPanel")]
public class TipPanel : MonoBehaviour
{
    /// <summary>
    /// ローカライズフォーマットテキスト
    /// </summary>
    [SerializeField]
    private LocalizeTextFormat m_LocalizeTextFormat = null;

    /// <summary>
    /// ティップのリストを表示するコルーチン
    /// </summary>
    private IEnumerator mRunTipIE = null;

    /// <summary>
    /// ティップのリストの表示
    /// </summary>
    /// <param name="tipAry">ティップのリスト</param>
    /// <param name="shuffle">シャッフルするかどうか</param>
    public void ShowTip(string[] tipAry, bool shuffle = false)
    {
        StopTip();
        m_LocalizeTextFormat.Text.enabled = true;
        m_LocalizeTextFormat.Text.text = string.Empty;

        StartCoroutine(mRunTipIE = RunTip(tipAry, shuffle));
    }

    /// <summary>
    /// ティップのリストの非表示
    /// </summary>
    public void Hide()
    {
        StopTip();
        m_LocalizeTextFormat.Text.enabled = false;
    }

    /// <summary>
    /// ティップの停止
    /// </summary>
    private void StopTip()
    {
        if (mRunTipIE != null)
        {
            StopCoroutine(mRunTipIE);
            mRunTipIE = null;
        }
    }

    /// <summary>
    /// ティップのリストを表示するコルーチン
    /// </summary>
    /// <param name="tipAry">ティップのリスト</param>
    /// <param name="shuffle">シャッフルするかどうか</param>
    private IEnumerator RunTip(string[] tipAry, bool shuffle)
    {
        // tipAry needs at least one entry, because index 0 is read first and the modulo below
        // divides by its length.
        int tipNum = tipAry.Length;
        int tipIndex = 0;
        if(shuffle)
        {
            Utility.Shuffle(tipAry);
        }

        while (true)
        {
            // ティップの表示
            m_LocalizeTextFormat.SetLangFormat("Tip:{0}", new string[] { tipAry[tipIndex] });

            yield return new WaitForSeconds(5);

            // ティップの項目数の分だけループさせる
            tipIndex = (tipIndex + 1 + tipNum) % tipNum;
        }
    }
}
