/*
 * Runs the driver-selling screen: it lists sellable drivers through a DriverSelectManager, tracks
 * the chosen ones, asks for confirmation with a price summary and then sends a sell_driver request
 * over the socket. Open creates the prefab under the given parent when no instance exists, fills
 * the list and returns Close for the caller to invoke on back. The sell result arrives through
 * Client.OnSellDriver. On success the selection is dropped and the list is rebuilt from fresh
 * DriverFilterBtn data, and on failure the first returned string is shown as a socket error.
 * Selection changes from the manager flow into mSelectDriver and update the title and the sell
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Driver.Filter;
using UnityEngine;

public class DriverSellUI : MonoSingleton<DriverSellUI>
{
    public dfPanel ThisPanel;

    public DriverSelectManager SelectManager;

    public dfLabel SellTitle;

    public dfButton SellButton;

    public bool IsSells;

    private List<Driver> mSelectDriver;

    public static Func<bool> Open(dfControl parent)
    {
        if (MonoSingleton<DriverSellUI>.Instance == null && parent != null)
        {
            parent.AddPrefab(Resources.Load("Prefab/Lobby/Driver/DriverSellUI") as GameObject);
        }
        MonoSingleton<DriverFilterBtn>.Instance.SetFilter(null, null);
        MonoSingleton<DriverSellUI>.Instance.ThisPanel.Show();
        MonoSingleton<DriverSellUI>.Instance.RefreshUI();
        MonoSingleton<DriverSellUI>.Instance.RefreshDriver(DriverFilterBtn.GetDrivers(true));
        // The returned Close serves as the caller's back handler, and it returns false while a
        // driver detail view is still open.
        return MonoSingleton<DriverSellUI>.Instance.Close;
    }

    protected override void Awake()
    {
        base.Awake();
        mSelectDriver = new List<Driver>();
    }

    void Start()
    {
        Client.Instance.OnSellDriver += Instance_OnSellDriver;
        SelectManager.OnSelected += OnSelected;
        SellButton.Click += SellButton_Click;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnSellDriver -= Instance_OnSellDriver;
        SelectManager.OnSelected -= OnSelected;
        SellButton.Click -= SellButton_Click;
    }

    /// <summary>
    /// serialID is read only on failure, where its first element is passed to the socket error
    /// display.
    /// </summary>
    private void Instance_OnSellDriver(bool success, List<string> serialID)
    {
        if (success)
        {
            // The success message appears only when the screen is visible, but the list is rebuilt
            // either way.
            if (ThisPanel.IsVisible)
            {
                LobbyAlert.AddMessage(dfGuiTools.GetLang("drv047"));
            }
            SelectManager.Reset();
            mSelectDriver.Clear();
            RefreshUI();
            RefreshDriver(DriverFilterBtn.GetDrivers(true));
        }
        else
        {
            LobbyAlert.AddSocketError(serialID[0]);
        }
    }

    /// <summary>
    /// Closing takes two stages when a detail view was opened by holding an item. The first call
    /// only closes that view and returns false. The next call clears the selection, hides the panel
    /// and returns true.
    /// </summary>
    private bool Close()
    {
        if (SelectManager.CallBack != null)
        {
            SelectManager.CallBack();
            SelectManager.CallBack = null;
            return false;
        }

        SelectManager.Reset();
        mSelectDriver.Clear();
        IsSells = false;
        ThisPanel.Hide();

        return true;
    }

    private void OnSelected(List<Driver> obj)
    {
        // Stores the list passed by the manager, which is the manager's own selection list, so
        // later changes there are seen here too.
        mSelectDriver = obj;
        RefreshUI();
    }

    private void RefreshUI()
    {
        IsSells = true;
        SellTitle.Text = string.Format(dfGuiTools.GetLang("drv068"), SelectManager.SelectedDriver.Count);
        SellButton.IsEnabled = mSelectDriver.Count > 0;
    }

    void RefreshDriver(List<Driver> drivers)
    {
        // Removes locked drivers from the passed list. OrderBy on a bool then puts drivers not
        // used in a tank first, since false sorts before true, and it keeps the relative order of
        // equal entries.
        drivers.RemoveAll(d => d.IsLock);
        var orderDriver = drivers.OrderBy(d => d.IsUseInTank);
        SelectManager.Refresh(orderDriver.ToList());
    }

    private void SellButton_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        List<string> ids = new List<string>();
        List<string> resources = new List<string>();
        bool have7Diamond = false;
        int goldPrice = 0;
        int ticketPrice = 0;
        int recruitPrice = 0;
        // Sums prices per MoneyType. Codes 3, 4 and 6 each have their own total, and any other
        // code adds nothing to the shown price.
        foreach (Driver driver in mSelectDriver)
        {
            ids.Add(driver.SerialId);
            switch (driver.Element.MoneyType)
            {
                case 3:
                    goldPrice += driver.Element.Price;
                    break;
                case 4:
                    ticketPrice += driver.Element.Price;
                    break;
                case 6:
                    recruitPrice += driver.Element.Price;
                    break;
            }
            // Any selected driver with Rank 3 or above appends the drv070 text to the
            // confirmation.
            if (!have7Diamond && driver.Element.Rank >= 3)
            {
                have7Diamond = true;
            }
        }

        // Only non-zero totals get a line. For example, a first total of 300 with the other two at
        // 0 yields a single sprite line reading 300.
        string sellPrice = string.Empty;
        if (goldPrice > 0)
        {
            sellPrice += ("[sprite lobby_goldcoin] " + goldPrice + "\n");
        }
        if (ticketPrice > 0)
        {
            sellPrice += ("[sprite lobby_Tcoin] " + ticketPrice + "\n");
        }
        if (recruitPrice > 0)
        {
            sellPrice += ("[sprite icon_recruit] " + recruitPrice + "\n");
        }

        string allDriver = string.Join(",", ids.ToArray());
        string hint = string.Format(dfGuiTools.GetLang("drv069"), mSelectDriver.Count, sellPrice);
        if (have7Diamond)
            hint += dfGuiTools.GetLang("drv070");

        // The sell request goes out only when the user confirms. The list itself is refreshed
        // later by Instance_OnSellDriver.
        CheckBoxUI.OpenCheckBox(
            string.Empty,
            hint,
            () => NetworkManager.Instance.WriteSocket(string.Format("sell_driver [{0}]", allDriver)),
            null);
    }
}
