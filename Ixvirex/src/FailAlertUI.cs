/*
 * Failure dialog that starts hidden. Its close button hides it and raises OnTryAgain, which
 * ApkDownloadUI uses to show the download button again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 意外を処理するためのUI
/// </summary>
[AddComponentMenu("Tactics/Apk Verify/FailAlertUI")]
public class FailAlertUI : MonoBehaviour {
    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private Button m_CloseBtn;

    public event UnityAction OnTryAgain;

    void Awake()
    {
        Hide();
        m_CloseBtn.onClick.AddListener(OnClose);
    }

    void OnDestroy()
    {
        m_CloseBtn.onClick.RemoveListener(OnClose);
        // Drops all subscribers so the destroyed dialog keeps no references to its listeners.
        OnTryAgain = null;
    }

    void OnClose()
    {
        this.Hide();
        NotifyTryAgain();
    }

    void NotifyTryAgain ()
    {
        if (OnTryAgain != null)
            OnTryAgain();
    }

    public void Show ()
    {
        m_Canvas.enabled = true;
    }

    void Hide ()
    {
        m_Canvas.enabled = false;
    }
}
