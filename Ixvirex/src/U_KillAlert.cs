/*
 * Shows who made a kill. KillShow fills in the killer's name, flag and tank picture, shows the
 * alert and starts a countdown. When the countdown ends, the alert is hidden and the respawn UI
 * opens if it exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 擊殺提示
/// </summary>
public class U_KillAlert : UGUIContainer
{
    private const int DeadTime = 3;
    public Text UserName;
    public RectTransform StarPanel;
    public Image CountryIcon;
    public RawImage TankIcon;

    protected override void Awake()
    {
        base.Awake();
        // Hidden until KillShow is called.
        IsVisible=false;
    }

    /// <summary>
    /// 懸浮顯示名字
    /// </summary>
    public void KillShow(Tank killer)
    {        
        ObjectEnable = true;
        // The legion name is prepended only when the tank name is non-empty; otherwise the label
        // is blank.
        UserName.text = string.IsNullOrEmpty(killer.TankName) ? string.Empty : killer.LegionName+ killer.TankName;
        UGUISpriteTool.ChangerSprite(CountryIcon, killer.UserCountry);
        // The previous picture is cleared before the killer's 200×200 icon is requested.
        TankIcon.texture = null;
        uGUITools.UGuiLoadingIcon(TankIcon, killer.TankId, Vector2.one * 200);
        // Each call starts its own timer; an earlier timer still running will hide the alert and
        // open the respawn UI when it ends.
        StartCoroutine(DeadTimer(DeadTime));
    }

    private IEnumerator DeadTimer(float t)
    {
        // The loop runs while t ≥ 0, so a DeadTime of 3 waits four one-second steps, about 4 s.
        while (t >=0)
        {
            yield return new WaitForSeconds(1);
            t--;
        }
        ObjectEnable = false;
        if (DfRespawnUI.Instance != null)
           DfRespawnUI.Instance.OpenRespawnUI();
    }
}
