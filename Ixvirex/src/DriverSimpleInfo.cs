/*
 * Displays one driver's portrait with its level and rating stars, or an empty placeholder when
 * given no driver. The panel stays hidden until Refresh has opened it.
 */
using UnityEngine;

/// <summary>
/// 用這個物件來顯示指揮官的大頭貼
/// </summary>
[RequireComponent(typeof(LoadDriverFigure))]
[NullCheckable]
public class DriverSimpleInfo : MonoBehaviour
{
    private const string EMPTY_DRIVER_ICON = "img_driver";

    public dfPanel ThisPanel;

    public dfLabel LvLabel;

    public dfScrollPanel StarPanel;

    public LoadDriverFigure DriverTexture;

    public Driver RefDriver;

    public dfSprite EmptyIcon;

    public bool IsOpen;

    void Awake()
    {
        ThisPanel.IsVisibleChanged += ThisPanel_IsVisibleChanged;
    }

    /// <summary>
    /// Undoes any show that happens while IsOpen is false, so only Refresh, which sets IsOpen
    /// first, can make the panel visible.
    /// </summary>
    void ThisPanel_IsVisibleChanged(dfControl control, bool value)
    {
        if (ThisPanel.IsVisible && !IsOpen)
            ThisPanel.Hide();
    }

    public void Refresh(Driver driver)
    {
        IsOpen = true;
        ThisPanel.Show();

        if (driver == null)
        {
            LvLabel.Hide();
            StarPanel.Hide();
            DriverTexture.SelfPanel.Hide();
            EmptyIcon.Show();
            return;
        }

        LvLabel.Show();
        StarPanel.Show();
        DriverTexture.SelfPanel.Show();
        EmptyIcon.Hide();

        RefDriver = driver;
        // The level is shown one higher, so Level 0 reads LV.1.
        LvLabel.Text = string.Format("LV.{0}", driver.Level + 1);
        Ixvirex.CommonTools.SetRatingStar(StarPanel, driver.Element.Rank);
        DriverTexture.LoadFigure(driver.Id);
    }
}
