/*
 * Shows and hides the panel through its CanvasGroup rather than by deactivating the object, so the
 * close button wired in Awake stays registered. Closing plays the click sound; opening does not.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleScoreInfoPanel : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private CanvasGroup m_SelfPanel;
    [SerializeField]
    private Button m_CloseBtn;

    #endregion

    #region MonoBehavior Methods

    void Awake()
    {
        m_CloseBtn.onClick.AddListener(CloseUI);
    }

    #endregion

    #region Public Methods

    public void OpenUI()
    {
        ShowUI(true);
    }

    public void CloseUI()
    {
        SoundMgr.ClickSound();
        ShowUI(false);
    }

    #endregion

    #region Private Methods

    private void ShowUI(bool visible)
    {
        m_SelfPanel.alpha = (visible) ? 1 : 0;
        m_SelfPanel.interactable = visible;
        m_SelfPanel.blocksRaycasts = visible;
    }

    #endregion
}
