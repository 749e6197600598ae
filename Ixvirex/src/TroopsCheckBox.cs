/*
 * Shows a message box by enabling its canvas and keeps a one-shot close callback; OnCloseClick
 * plays the cancel sound, hides the canvas, and then invokes and clears that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TroopsCheckBox : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Text m_Text;

    public bool isOpen { get; private set; }

    public Action Close;

    public void OpenCheckBox(string text, Action closeCallBack)
    {
        m_Canvas.enabled = true;
        isOpen = true;
        m_Text.text = text;
        Close = closeCallBack;
    }

    public void OnCloseClick()
    {
        TacticsUI.PlayCancelSound();

        m_Canvas.enabled = false;
        isOpen = false;

        if (Close != null)
        {
            Close();
            Close = null;
        }
    }
}
