/*
 * Progress panel for the APK download, with a slider driven by SetProgress, a loading image and a
 * setup button that raises OnSetup. It starts hidden with the button off, and ApkDownloadUI turns
 * the button on once the file is written.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 進捗明細を表示するためのUI
/// </summary>
[AddComponentMenu("Tactics/Apk Verify/ProgressUI")]
public class ProgressUI : MonoBehaviour {
    [SerializeField]
    private Canvas m_ProgressCanvas;
    [SerializeField]
    private Slider m_ProgressSlider;
    [SerializeField]
    private Button m_SetupBtn;
    [SerializeField]
    private Image m_Loading;

    public event UnityAction OnSetup;

    void Awake()
    {
        this.Hide();
        SetButtonVisible(false);
        m_SetupBtn.onClick.AddListener(OnSetupHandle);
    }

    void OnDestroy()
    {
        m_SetupBtn.onClick.RemoveListener(OnSetupHandle);
        // Clears subscribers so none outlive this component.
        OnSetup = null;
    }

    void OnSetupHandle()
    {
        if (OnSetup != null)
            OnSetup ();
    }

    public void Show()
    {
        m_ProgressCanvas.enabled = true;
    }

    public void Hide()
    {
        m_ProgressCanvas.enabled = false;
    }

    public void SetProgress(float progress)
    {
        // The value is assigned unscaled, so the slider's range must cover the caller's 0 to 1
        // progress.
        m_ProgressSlider.value = progress;
    }

    public void SetButtonVisible(bool visible)
    {
        m_SetupBtn.gameObject.SetActive (visible);
    }

    public void ShowLoading(bool visible)
    {
        m_Loading.gameObject.SetActive(visible);
    }
}
