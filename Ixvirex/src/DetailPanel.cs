/*
 * Holds the detail page of the battle point info and chooses which of its two sub-panels fits a
 * point's status. RefreshByData fills only the sub-panel for that status, and SetShowType hides
 * both and then shows that same sub-panel, so any status outside the listed ones leaves both
 * hidden and unfilled. Show and Hide switch the whole page through its CanvasGroup, changing alpha
 * and raycast blocking without deactivating the object.
 */
using UnityEngine;

[AddComponentMenu("Tactics/BattlePointInfo/Detail/DetailPanel")]
public class DetailPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private PointBattleInfoPanel m_PointBattleInfoPanel;

    [SerializeField]
    private PreviousBattleDetailPanel m_PreviousBattleDetailPanel; 

    public PointBattleInfoPanel PointBattleInfoPanel
    {
        get { return m_PointBattleInfoPanel; }
    }

    public PreviousBattleDetailPanel PreviousBattleDetailPanel
    {
        get { return m_PreviousBattleDetailPanel; }
    }

    private void HideAll()
    {
        m_PointBattleInfoPanel.Visible = false;
        m_PreviousBattleDetailPanel.Visible = false;
    }
    
    /// <summary>
    /// Show immediate
    /// </summary>
    public void Show()
    {
        // Full opacity together with raycast blocking lets the page's controls receive clicks
        // again.
        m_CanvasGroup.alpha = 1.0f;
        m_CanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Hide immediate
    /// </summary>
    public void Hide()
    {
        m_CanvasGroup.alpha = 0.0f;
        m_CanvasGroup.blocksRaycasts = false;
    }

    public void RefreshByData(TacticsBattlePointData data)
    {
        switch (data.Status)
        {
            case TacticsBattlePointData.STATUS_BATTLE:
            case TacticsBattlePointData.STATUS_OCCUPY:
            case TacticsBattlePointData.STATUS_REINFORCE:
            case TacticsBattlePointData.STATUS_ENSURE:
                m_PointBattleInfoPanel.RefreshByData(data);
                break;
            case TacticsBattlePointData.STATUS_FINISHED:
                m_PreviousBattleDetailPanel.RefreshByData(data);
                break;
        }
    }

    public void SetShowType(int type)
    {
        // Clearing both first means at most one sub-panel is visible after this call.
        HideAll();

        switch (type)
        {
            case TacticsBattlePointData.STATUS_FINISHED:
                m_PreviousBattleDetailPanel.Visible = true;
                break;
            case TacticsBattlePointData.STATUS_BATTLE:
            case TacticsBattlePointData.STATUS_OCCUPY:
            case TacticsBattlePointData.STATUS_REINFORCE:
            case TacticsBattlePointData.STATUS_ENSURE:
                m_PointBattleInfoPanel.Visible = true;
                break;
        }
    }
}
