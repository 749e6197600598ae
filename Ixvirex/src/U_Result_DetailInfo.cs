/*
 * Fills one row of the match result detail table. The owning panel first sets each column's
 * minimum width and then passes one player's stats to Refresh. Refresh writes each stat as plain
 * text and formats the hit rate as a percentage. It then lights the row's highlight image when the
 * row belongs to the player whose Account matches MainGame.RefTank.
 */
using UnityEngine;
using UnityEngine.UI;

public class U_Result_DetailInfo : UGUIContainer
{
#region SerializeField
    [SerializeField]
	private LayoutElement m_FristBloodZone;
    [SerializeField]
    private LayoutElement m_KillZone;
    [SerializeField]
    private LayoutElement m_RevengeZone;
    [SerializeField]
    private LayoutElement m_AssistsZone;
    [SerializeField]
    private LayoutElement m_RobZone;
    [SerializeField]
    private LayoutElement m_SPKillZone;
    [SerializeField]
    private LayoutElement m_GaveDamageZone;
    [SerializeField]
    private LayoutElement m_ReceivedDamageZone;
    [SerializeField]
    private LayoutElement m_RevivalZone;
    [SerializeField]
    private LayoutElement m_HitRateZone;
    [SerializeField]
    private LayoutElement m_HitComboZone;
    [SerializeField]
    private LayoutElement m_PerisZone;
    [SerializeField]
    private LayoutElement m_PrecisionZone;
    [SerializeField]
    private Text m_FristBlood;
    [SerializeField]
    private Text m_KillNum;
    [SerializeField]
    private Text m_Revenge;
    [SerializeField]
    private Text m_AssistsNum;
    [SerializeField]
    private Text m_RobNum;
    [SerializeField]
    private Text m_SPKillNum;
    [SerializeField]
    private Text m_GaveDamage;
    [SerializeField]
    private Text m_ReceivedDamage;
    [SerializeField]
    private Text m_RevivalNum;
    [SerializeField]
    private Text m_HitRate;
    [SerializeField]
    private Text m_HitCombo;
    [SerializeField]
    private Text m_Peris;
    [SerializeField]
    private Text m_Precision;
    [SerializeField]
    private Image m_HighLight;
    #endregion

    /// <summary>
    /// Each width goes into the matching zone's LayoutElement.minWidth, so the argument order must
    /// match the zone order. The panel passes its header buttons' rect widths in this order, which
    /// lines each cell up under its sort header.
    /// </summary>
    public void SetZoneSize(float fristblood_W, float kill_W, float revenge_W, float assists_W, float rob_W, float spkill_W, float gaveDamage_W, float receivedDamage_W, float revival_W, float hitRate_W, float hitCombo_W, float peris_W, float percision_W)
    {
        m_FristBloodZone.minWidth = fristblood_W;
        m_KillZone.minWidth = kill_W;
        m_RevengeZone.minWidth = revenge_W;
        m_AssistsZone.minWidth = assists_W;
        m_RobZone.minWidth = rob_W;
        m_SPKillZone.minWidth = spkill_W;
        m_GaveDamageZone.minWidth = gaveDamage_W;
        m_ReceivedDamageZone.minWidth = receivedDamage_W;
        m_RevivalZone.minWidth = revival_W;
        m_HitRateZone.minWidth = hitRate_W;
        m_HitComboZone.minWidth = hitCombo_W;
        m_PerisZone.minWidth = peris_W;
        m_PrecisionZone.minWidth = percision_W;
    }

    public void Refresh(U_BattleInfoInGame.PlayerData data)
    {
        m_FristBlood.text = data.FirstKill.ToString();
        m_KillNum.text = data.Kills.ToString();
        m_Revenge.text = data.RevengeCount.ToString();
        m_AssistsNum.text = data.AssistKillCount.ToString();
        m_RobNum.text = data.RobCount.ToString();
        m_SPKillNum.text = data.SubWeaponKillCount.ToString();
        m_GaveDamage.text = data.GaveDamage.ToString();
        m_ReceivedDamage.text = data.ReceivedDamage.ToString();
        m_RevivalNum.text = data.Deaths.ToString();
        // HitRate is scaled by 100 before formatting. A value of 0.4567 becomes 45.67, and "F1"
        // rounds it to one decimal, so the cell shows "45.7%".
        float hit = data.HitRate * 100f;
        m_HitRate.text = hit.ToString("F1") + "%";
        m_HitCombo.text = data.MaxHitCombo.ToString();
        m_Peris.text = data.PeriscopeUseCount.ToString();
        m_Precision.text = data.WeaknessHitCount.ToString();
        // The comparison is made again on every Refresh. A reused row moves its highlight when a
        // sort puts a different player into it.
        m_HighLight.enabled = MainGame.RefTank.Account == data.Account;
    }

}
