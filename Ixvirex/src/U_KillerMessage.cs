using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the kill feed: killer, killed (optional) and icon. Index is the line's row, 0 the
/// oldest at the top; the line closes itself after SHOW_TIME seconds, and every close moves the
/// remaining lines up a row (the manager calls TweenStart on each).
/// </summary>
public class U_KillerMessage : UGUIContainer
{
    private const float SHOW_TIME = 5f;

    public Text KillerText;
    public Text KilledText;
    public Image Icon;

    /// <summary>
    /// Told when this line closes, so the manager can move the others.
    /// </summary>
    public Action<U_KillerMessage> callback;

    public int Index { get; private set; }

    /// <summary>
    /// order counts the visible lines with this one, so the first line gets row 0.
    /// </summary>
    public void SetMessage(GD_BattlesVO battlesVO, int order)
    {
        ObjectEnable = true;
        Index = order - 1;
        SetLine(KillerText, battlesVO.killer);
        SetLine(KilledText, battlesVO.killed);
        Icon.enabled = !string.IsNullOrEmpty(battlesVO.icon);
        UGUISpriteTool.ChangerSprite(Icon, battlesVO.icon);
        MoveToRow();
        StopAllCoroutines();
        StartCoroutine(CloseLater());
    }

    public void CloseThis()
    {
        if (!IsVisible)
            return;

        StopAllCoroutines();
        ObjectEnable = false;
        if (callback != null)
            callback(this);
    }

    /// <summary>
    /// A visible line moves up one row; hidden ones stay as they are.
    /// </summary>
    public void TweenStart()
    {
        if (!IsVisible)
            return;

        Index = Mathf.Max(0, Index - 1);
        MoveToRow();
    }

    private void SetLine(Text label, GD_BattlesVO.GD_BattleMessageVO line)
    {
        label.text = line != null ? line.Text : string.Empty;
        if (line != null)
            label.color = line.TextColor;
    }

    private void MoveToRow()
    {
        RectTrans.anchoredPosition = new Vector2(RectTrans.anchoredPosition.x, -Index * RectTrans.sizeDelta.y);
    }

    private IEnumerator CloseLater()
    {
        yield return new WaitForSeconds(SHOW_TIME);
        CloseThis();
    }
}
