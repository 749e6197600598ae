/*
 * Runs the driver list screen as a singleton in three modes: List shows the current tank's
 * drivers, Pick lets the player choose up to a maximum, and None backs the portal view. Start
 * subscribes to client server events and OnDestroy removes them; replies rebuild the virtualized
 * scroll panel through GenerateButtons. Open returns Close to its caller, and nested views opened
 * from here store their own close delegate in mCloseCallback, so Close and TryClose unwind the
 * innermost view before the screen itself. DriverBlock tiles share the Selected list and call back
 * into Select and ReachMax.
 */
using Ixvirex.Tank;
using Ixvirex.Tank.UI.Driver.Filter;
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Tank.UI.V3;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.Driver;
using DriverFilterBtn = Ixvirex.Tank.UI.Driver.Filter.DriverFilterBtn;

[NullCheckable]
public class Driver2 : MonoSingleton<Driver2>, IBackClickHandler
{
  /// <summary>
  /// Cleared when an all-info reply succeeds and set again by ResetSocketUpdateFlag.
  /// </summary>
  bool mNeedRefresh = true;
  public dfControl Control;
  public dfControl Overlay;
  public dfScrollPanel ScrollPanel;
  [NonSerialized]
  public Mode ListMode = Mode.List;
  public dfLabel DriverScoreLabel;
  public Lobby2TweenPosition DriverScoreTween;
  [NonSerialized]
  public List<Driver> Selected;
  /// <summary>
  /// When true, a successful lottery requests fresh driver info, and every all-info reply rebuilds
  /// the list.
  /// </summary>
  public bool ReGenerateDriverOnAllDriverInfo;
  /// <summary>
  /// Set after a successful combine, so the next Close that finishes a nested view rebuilds the
  /// list once.
  /// </summary>
  bool mResetScrollingItems;
   public enum Mode
  {
    None,
    Pick,
    List
  }

   /// <summary>
   /// mMaxSelectionCount is 0 until PickDrivers sets it, so before that this is true even when
   /// Selected is empty.
   /// </summary>
   public bool ReachMax
  {
    get
    {
      return Selected.Count >= mMaxSelectionCount;
    }
  }

  protected override void Awake()
  {
    base.Awake();

    Selected = new List<Driver>();
  }

  void Start()
  {
    // Fills the label once before subscribing, so the score shows before the first money update
    // arrives.
    Instance_OnUpdateMoney();

    Control.IsVisibleChanged += Control_IsVisibleChanged;

    Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
    Client.Instance.OnBuyDriverSpace += Instance_OnBuyDriverSpace;
    Client.Instance.OnDriverLottery += Instance_OnDriverLottery;
    Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;
    Client.Instance.OnSellDriver += Instance_OnSellDriver;
    Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();

    Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
    Client.Instance.OnBuyDriverSpace -= Instance_OnBuyDriverSpace;
    Client.Instance.OnDriverLottery -= Instance_OnDriverLottery;
    Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;
    Client.Instance.OnSellDriver -= Instance_OnSellDriver;
    Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
  }

  void Control_IsVisibleChanged(dfControl control, bool value)
  {
    // Swapping the energy and score tweens only applies to the V2 lobby.
    if (!Lobby2.Instance.IsLobbyV2)
    {
      return;
    }

    if (value)
    {
      Lobby2.Instance.HuntEnergyTween.Hide();

      DriverScoreTween.Show();
    }
    else
    {
      Lobby2.Instance.HuntEnergyTween.Show();

      DriverScoreTween.Hide();
    }
  }

  private void Instance_OnUpdateMoney()
  {
    DriverScoreLabel.Text = Client.Instance.SessionInfo.DriverScore.ToString();
  }

  void Instance_OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)
  {
    if (returnCode == 1)
    {
      LobbyAlert.AddMessage(Localization2.GetLang("drv053"));
    }
    else
    {
      LobbyAlert.AddSocketError(errMsg);
    }
  }

  void Instance_OnDriverLottery(int returnCode, DriverData[] drivers, int currency, string errMsg)
  {
    if (returnCode == 1)
    {
      if (ReGenerateDriverOnAllDriverInfo)
      {
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_driver_all_info");
      }
    }
  }

  void Instance_OnGetDriverAllInfo(int returnCode, Dictionary<string, object> dict, string errMsg)
  {
    if (returnCode == 1)
    {
      mNeedRefresh = false;
    }

    // Rebuilds from the filter's cached list even when returnCode is not 1.
    if (ReGenerateDriverOnAllDriverInfo)
    {
      GenerateButtons(DriverFilterBtn.GetDrivers());
    }
  }

  void Instance_OnSellDriver(bool success, List<string> serialId)
  {
    if (success)
    {
      // Skips the rebuild while the sell UI reports IsSells; clearing mCloseCallback drops any
      // nested view's pending close step.
      if (DriverSellUI.Instance == null || (
           DriverSellUI.Instance != null && !DriverSellUI.Instance.IsSells))
      {
        mCloseCallback = null;
        GenerateButtons(DriverFilterBtn.GetDrivers());
      }
    }
  }

  private void Instance_OnDriverCombine(int success, List<string> list, string errorMsg, float expBonus)
  {
    if (success == 1)
    {
      mResetScrollingItems = true;
    }
  }

  public void SelectTankDriversBtn_Click()
  {
    BackClickHandler.Register(this);

    ListMode = Mode.Pick;
    UIPushNumber.Log("B22");
    // Storing the picker's close delegate makes the next back click close the picker first.
    mCloseCallback = SelectTankDriversUI.Open();
    if (Overlay != null)
    {
      Overlay.IsVisible = true;
    }
  }

  public void OpenPortal(DriverPortalEntry entry = DriverPortalEntry.List)
  {
    BackClickHandler.Register(this);

    ListMode = Mode.None;
    Control.IsVisible = true;
    ShowDrivers(false);
    if (DriverFilterBtn.Instance != null)
    {
      DriverFilterBtn.Instance.FilterBtnShow(false);
    }
    DriverPortal.Initial(Control.transform as RectTransform, entry);
    if (!Lobby2.Instance.IsLobbyV2)
    {
      if (Overlay != null)
      {
        Overlay.IsVisible = false;
      }
    }
  }

  /// <summary>
  /// Server data is either fetched, in which case Instance_OnGetDriverAllInfo rebuilds the list on
  /// reply, or taken from the filter's cached list.
  /// </summary>
  public Func<bool> Open(Mode mode, bool forceUpdate = false)
  {
    ShowDrivers(true);
    ListMode = mode;

    if (ListMode == Mode.List)
    {
      ReGenerateDriverOnAllDriverInfo = true;
      Selected.Clear();
    }

    SetFilter();

    if (LobbyData.isDriverNeedRefresh || forceUpdate)
    {
      Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_driver_all_info");
    }
    else
    {
      GenerateButtons(DriverFilterBtn.GetDrivers());
    }

    return Close;
  }

  void SetFilter()
  {
    // The first delegate tells the filter which drivers count as current: the tank's drivers in
    // List mode and Selected otherwise. The second rebuilds the list only while Control is
    // visible.
    DriverFilterBtn.Instance.SetFilter(() =>
    {
      if (ListMode == Mode.List)
      {
        return Lobby2.Instance.CurrentTank.Drivers;
      }
      else
      {
        return Selected;
      }
    }, (list) =>
    {
      if (Control.IsVisible)
      {
        GenerateButtons(list);
      }
    });
  }

  int mMaxSelectionCount;
  /// <summary>
  /// Wraps whatever close callback was already stored. Example with none stored: the first Close
  /// calls the wrapper, which passes the live Selected list (not a copy) to callback, restores null
  /// and returns false, so the screen stays open. The next Close finds null, hides the list and
  /// returns true.
  /// </summary>
  public void PickDrivers(List<Driver> selected, int max, Action<List<Driver>> callback, bool forceUpdate = false)
  {
    ReGenerateDriverOnAllDriverInfo = true;
    mMaxSelectionCount = max;
    Selected.Clear();
    if (selected != null)
    {
      Selected.AddRange(selected);
    }
    Open(Mode.Pick, forceUpdate);
    var closePickDriver = mCloseCallback;
    mCloseCallback = () =>
    {
      callback(Selected);

      mCloseCallback = closePickDriver;
      return false;
    };
  }

  public void Select(DriverBlock block, bool selected)
  {
    // Drivers are matched by SerialId, not by reference.
    var existDriver = Selected.Find((d) => d.SerialId == block.Driver.SerialId);
    if (selected && existDriver == null)
    {
      Selected.Add(block.Driver);

      block.SelectedFrame.IsVisible = true;

      // Going past the maximum drops the oldest entry. With max 2 and [A,B], adding C gives
      // [A,B,C], then [B,C].
      if (Selected.Count > mMaxSelectionCount)
      {
        Selected.RemoveAt(0);
      }

      if (Selected.Count == mMaxSelectionCount)
      {
        // At the maximum, every tile's select button is hidden.
        ScrollPanel.Controls.ForEach((c) =>
        {
          var b = c.GetComponent<DriverBlock>();
          if (b != null)
          {
            b.SelectBtn.IsVisible = false;
          }
        });
      }
    }

    if (!selected && existDriver != null)
    {
      Selected.Remove(existDriver);
      block.SelectedFrame.IsVisible = false;
      // Shows select again only on tiles with neither button visible, which are the unselected
      // tiles hidden by the maximum rule. Selected tiles keep their unselect button.
      ScrollPanel.Controls.ForEach((c) =>
      {
        var b = c.GetComponent<DriverBlock>();
        if (b != null && !b.SelectBtn.IsVisible && !b.UnSelectBtn.IsVisible)
        {
          b.SelectBtn.IsVisible = true;
        }
      });
    }
  }

  void GenerateButtons(List<Driver> filter)
  {
    ShowDrivers(true);
    ScrollPanel.ResetVirtualScrollingData();
    if (Lobby2.Instance.IsLobbyV2 && ListMode == Mode.List)
    {
      // Appends a null entry to the passed list itself; DriverBlock draws it as a recruit or
      // buy-space tile.
      filter.Add(null);
    }
    ScrollPanel.Virtualize(filter);
  }

  public void ShowDetail(Driver driver)
  {
    ShowDrivers(false);

    // The detail view's close delegate replaces mCloseCallback, so back closes the detail first.
    mCloseCallback = DriverDetail.Open(Lobby2.Instance.Driver.Control, driver, DriverDetail.DetailType.Normal);
  }

  public void ResetSocketUpdateFlag()
  {
    mNeedRefresh = true;
  }

  public bool OnBackClick()
  {
    // The lobby back action only runs once TryClose allows leaving.
    if (TryClose())
    {
      ShowDrivers(false);
      Lobby2.Instance.BackBtn_Click(null, null);
      return true;
    }
    return false;
  }

  Func<bool> mCloseCallback;
  /// <summary>
  /// Returns false whenever a nested close delegate existed, even one that finished, and true only
  /// when none was stored and the list was hidden. An exception thrown by the delegate counts as
  /// closed. After a finished close, the filter is reset because nested views such as DriverCombine
  /// install their own.
  /// </summary>
  bool Close()
  {
    if (mCloseCallback != null)
    {
      var closed = true;
      try
      {
        closed = mCloseCallback();
      }
      catch (Exception)
      {
      }
      if (closed)
      {
        mCloseCallback = null;

        ShowDrivers(true);

        SetFilter();

        if (mResetScrollingItems)
        {
          mResetScrollingItems = false;
          GenerateButtons(DriverFilterBtn.GetDrivers());
        }
      }
      return false;
    }
    else
    {
      ShowDrivers(false);
    }
    return true;
  }

  /// <summary>
  /// Returns true when the screen may leave. A Pick callback or an open driver portal keeps it.
  /// </summary>
  public bool TryClose()
  {
    if (ListMode == Mode.Pick
      && mCloseCallback != null)
    {
      // A delegate that returns false stays set; the PickDrivers wrapper instead restores the
      // earlier delegate itself.
      if (mCloseCallback())
      {
        mCloseCallback = null;
      }
      ShowDrivers(false);
      return false;
    }
    var driverPortal = DriverPortal.Instance;
    if (driverPortal != null && UIPanelManager.CheckUIExist(driverPortal.UID))
    {
      // The portal and the view it opened sit on the panel stack: back closes the top one, and
      // the portal closes with its last view. Leaving is allowed once the portal is gone.
      UIPanelManager.CloseLast();
      return !UIPanelManager.CheckUIExist(driverPortal.UID);
    }
    return true;
  }
  
  /// <summary>
  /// The filter button and the scroll panel are always shown or hidden together.
  /// </summary>
  void ShowDrivers(bool s)
  {
    DriverFilterBtn.Instance.FilterBtnShow(s);
    ScrollPanel.IsVisible = s;
  }
}
