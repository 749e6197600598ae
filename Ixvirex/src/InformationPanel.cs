/*
 * Hosts the battle-point information sub-panels and shows at most one of them, chosen by battle
 * status. RefreshByData always updates GroundInfoPanel, then passes the data to the sub-panel that
 * matches the status. SetShowType hides everything, then turns on the root canvas and that same
 * sub-panel. Both use one mapping (1 in-battle, 2 and 4 no-battle, 3 previous-battle), so passing
 * the same status to both shows the panel that was just refreshed.
 */
using UnityEngine;
using DaikonForge.Tween.Components;

[AddComponentMenu("Tactics/BattlePointInfo/Information/InformationPanel")]
public class InformationPanel : MonoBehaviour
{
    #region Variable

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private GroundInfoPanel m_GroundInfoPanel;
    [SerializeField]
    private InBattleInfoPanel m_InBattleInfoPanel;
    [SerializeField]
    private NoBattlePanel m_NoBattleInfoPanel;
    [SerializeField]
    private PreviousBattleInfoPanel m_PreviousBattleInfoPanel;

    [SerializeField]
    private TweenFloatProperty m_ShowHideTween;

    #endregion

    #region Property
        
    public GroundInfoPanel GroundInfoPanel
    {
        get { return m_GroundInfoPanel; }
    }
    public InBattleInfoPanel InBattleInfoPanel
    {
        get { return m_InBattleInfoPanel; }
    }
    public NoBattlePanel NoBattleInforPanel
    {
        get { return m_NoBattleInfoPanel; }
    }
    public PreviousBattleInfoPanel PreviousBattleInfoPanel
    {
        get { return m_PreviousBattleInfoPanel; }
    }

    #endregion

    #region Function

    void Awake()
    {
        // Starts fully hidden so nothing appears before SetShowType is called.
        HideAll();
    }
    /// <summary>
    /// Leaves blocksRaycasts unchanged, unlike Hide.
    /// </summary>
    void HideAll()
    {
        m_CanvasGroup.alpha = 0.0f;
        m_Canvas.enabled = false;
        m_InBattleInfoPanel.Visible = false;
        m_NoBattleInfoPanel.Visible = false;
        m_PreviousBattleInfoPanel.Visible = false;
    }
    /// <summary>
    /// Show and Hide switch the root canvas, alpha and raycast blocking together and leave
    /// sub-panel visibility as it was.
    /// </summary>
    public void Show()
    {
        m_Canvas.enabled = true;
        m_CanvasGroup.alpha = 1.0f;
        m_CanvasGroup.blocksRaycasts = true;
    }
    public void Hide()
    {
        m_Canvas.enabled = false;
        m_CanvasGroup.alpha = 0.0f;
        m_CanvasGroup.blocksRaycasts = false;
    }

    public void RefreshByData(TacticsBattlePointData data)
    {
        m_GroundInfoPanel.RefreshByData(data);

        // Statuses outside 1–4 refresh only the ground panel.
        switch(data.Status)
        {
            case 2: // Result
            case 4: // No battle
                m_NoBattleInfoPanel.RefreshByData(data);
                break;
            case 1: // Now battle
                m_InBattleInfoPanel.RefreshByData(data);
                break;
            case 3: // Done
                m_PreviousBattleInfoPanel.RefreshByData(data);
                break;
        }
    }

    public void SetShowType(int type)
    {
        // Cleared first so the sub-panel shown for an earlier type is turned off; any type outside
        // 1–4 leaves everything hidden.
        HideAll();

        switch(type)
        {
            case 3:
                m_CanvasGroup.alpha = 1.0f;
                m_Canvas.enabled = true;
                m_PreviousBattleInfoPanel.Visible = true;
                break;
            case 1:
                m_CanvasGroup.alpha = 1.0f;
                m_Canvas.enabled = true;
                m_InBattleInfoPanel.Visible = true;
                break;
            case 2:
            case 4:
                m_CanvasGroup.alpha = 1.0f;
                m_Canvas.enabled = true;
                m_NoBattleInfoPanel.Visible = true;
                break;            
        }
    }

    #endregion
}
