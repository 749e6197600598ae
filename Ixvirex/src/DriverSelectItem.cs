using System;
using UnityEngine;

/// <summary>
/// One driver tile of a DriverSelectList page. The page reuses tiles for other drivers, so
/// Refresh rebinds the driver each time. A click toggles the selection and reports it through
/// OnSelected; holding the tile opens the driver's detail view through the manager.
/// A driver in a tank is selectable only when the manager has UseInTankDriver, a locked one only
/// when it has UseInLockDriver.
/// </summary>
public class DriverSelectItem : MonoBehaviour
{
    public event Action<bool, Driver> OnSelected;

    public dfPanel ThisPanel;
    public dfLabel Level;
    public dfLabel IsUseLabel;
    public dfScrollPanel StarPanel;
    public LoadDriverFigure DriverTexture;
    public dfSprite LockTexture;
    public dfHoldGesture Hold;

    /// <summary>
    /// False while the tile is hidden and free for another driver; Refresh sets it.
    /// </summary>
    public bool InUse;

    public Driver RefDriver { get; private set; }

    private DriverSelectManager mManager;
    private bool mSelected;

    public bool Selected
    {
        get { return mSelected; }
        set
        {
            mSelected = value;
            ThisPanel.BackgroundSprite = mSelected ? "frame_driver_selected" : "frame_01";
        }
    }

    void Start()
    {
        Hold.HoldGestureStart += Hold_HoldGestureStart;
    }

    void Hold_HoldGestureStart(dfHoldGesture gesture)
    {
        if (mManager != null && RefDriver != null)
        {
            mManager.ItemHold(RefDriver);
        }
    }

    void OnClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        if (!InUse || RefDriver == null || !CanSelect())
        {
            return;
        }
        // A new pick beyond SelectMaxNum is refused; solo select always replaces the one pick.
        if (!mSelected && !mManager.UseSoloSelect && mManager.IsSelectMax)
        {
            return;
        }

        SoundEffectManager.ClickSound();
        // Solo select keeps a tile selected on a second click; the manager unchecks the old one.
        Selected = mManager.UseSoloSelect || !mSelected;
        if (OnSelected != null)
        {
            OnSelected(mSelected, RefDriver);
        }
    }

    private bool CanSelect()
    {
        if (RefDriver.IsUseInTank && !mManager.UseInTankDriver)
        {
            return false;
        }
        if (RefDriver.IsLock && !mManager.UseInLockDriver)
        {
            return false;
        }
        return true;
    }

    public void Refresh(Driver driver, DriverSelectManager manager)
    {
        RefDriver = driver;
        mManager = manager;
        InUse = true;
        ThisPanel.Show();

        Selected = mSelected;
        DriverTexture.LoadFigure(driver.Element.Id, new Vector2(150, 190));
        Ixvirex.CommonTools.SetRatingStar(StarPanel, driver.Element.Rank);
        IsUseLabel.IsVisible = driver.IsUseInTank;
        LockTexture.IsVisible = driver.IsLock;
        // A driver that cannot be picked here is dimmed.
        DriverTexture.SelfPanel.Opacity = CanSelect() ? 1f : 0.3f;
        // Level is stored from zero, so a stored 0 shows as "Lv.1".
        Level.Text = "Lv." + (driver.Level + 1);
    }
}
