/*
 * Drives the driver list's count label, sort-order label and filter button, and mirrors each label
 * and the button's visibility onto a V3 lobby counterpart when one exists. Start finds that
 * counterpart, deactivates the local button when it exists, and subscribes to four Client driver
 * events that each recompute the "owned/space" count. The filter button passes
 * DriverFilter.Initial a callback that refreshes the order label and forwards the resulting list
 * to the callback given by SetFilter. GetDrivers and AddSelectedToHead produce driver lists with
 * the drivers returned by the SetFilter selector moved to the front.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.Driver.Filter
{

  public class DriverFilterBtn : MonoSingleton<DriverFilterBtn>
  {
    [SerializeField]
    private dfLabel DisplayCount;

    [SerializeField]
    private dfLabel OrderByOption;

    [SerializeField]
    private dfButton FilterBtn;

    /// <summary>
    /// Null unless a V3 lobby exists at Start; every setter checks it before mirroring.
    /// </summary>
    private Ixvirex.Tank.UI.V3.DriverFilterBtn FilterBtnV3;

    public void FilterBtnShow(bool show)
    {
      FilterBtn.IsVisible = show;
      if (FilterBtnV3)
      {
        FilterBtnV3.FilterBtnShow(show);
      }
    }

    private void SetDisplayCount(string s)
    {
      DisplayCount.Text = s;
      if (FilterBtnV3)
      {
        FilterBtnV3.SetDisplayCount(s);
      }
    }

    private void SetOrderByOption(string s)
    {
      OrderByOption.Text = s;
      if (FilterBtnV3)
      {
        FilterBtnV3.SetOrderByOption(s);
      }
    }

    private void Start()
    {
      if (global::MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance)
      {
        FilterBtnV3 = global::MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance.Info.DriverFilterBtn;
        // The local button is deactivated in favour of the V3 one, but its Click handler is still
        // attached below.
        Utility.SetActive(FilterBtn, false);
      }

      FilterBtn.Click += this.FilterBtn_Click;
      // The count stays empty until one of the driver events arrives; the order label starts on
      // the same key UpdateOrderByText uses for Rank.
      SetDisplayCount(string.Empty);
      SetOrderByOption(dfGuiTools.GetLang("drv026"));

      Client.Instance.OnSellDriver += Instance_OnSellDriver;
      Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
      Client.Instance.OnBuyDriverSpace += Instance_OnBuyDriverSpace;
      Client.Instance.OnGetDriverAllInfo += Instance_OnGetDriverAllInfo;

    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      Client.Instance.OnSellDriver -= Instance_OnSellDriver;
      Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
      Client.Instance.OnBuyDriverSpace -= Instance_OnBuyDriverSpace;
      Client.Instance.OnGetDriverAllInfo -= Instance_OnGetDriverAllInfo;
    }

    private void Instance_OnSellDriver(bool arg1, System.Collections.Generic.List<string> arg2)
    {
      UpdateDisplayCount();
    }

    private void Instance_OnDriverCombine(int arg1, System.Collections.Generic.List<string> arg2, string arg3, float arg4)
    {
      UpdateDisplayCount();
    }

    private void Instance_OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)
    {
      UpdateDisplayCount();
    }

    private void Instance_OnGetDriverAllInfo(int arg1, System.Collections.Generic.Dictionary<string, object> arg2, string arg3)
    {
      UpdateDisplayCount();
    }

    private void UpdateDisplayCount()
    {
      // The count turns red once drivers fill the space: 20 drivers with space 20 gives "#FF0000".
      var countErrColor = global::LobbyData.AllDrivers.Count >= global::Client.Instance.SessionInfo.DriverSpace ? "#FF0000" : "#01CFF6";
      if (global::MonoSingleton<Lobby2>.Instance.IsLobbyV2)
      {
        // The V2 lobby takes the bracket markup, for example "[color #FF0000]20[/color]/20";
        // otherwise the angle-bracket color tag is used.
        SetDisplayCount(string.Format("[color {0}]{1}[/color]/{2}", countErrColor, global::LobbyData.AllDrivers.Count,
          global::Client.Instance.SessionInfo.DriverSpace));
      }
      else
      {
        SetDisplayCount(string.Format("<color='{0}'>{1}</color>/{2}", countErrColor, global::LobbyData.AllDrivers.Count,
          global::Client.Instance.SessionInfo.DriverSpace));
      }
    }

    private void UpdateOrderByText()
    {
      // Without a DriverFilter instance the label falls back to the Rank text.
      OrderBy orderBy = MonoSingleton<DriverFilter>.Instance == null ? OrderBy.Rank : MonoSingleton<DriverFilter>.Instance.SelectedOrderBy;

      switch (orderBy)
      {
        case (OrderBy.GetTime):
          SetOrderByOption(dfGuiTools.GetLang("drv025"));
          break;
        case (OrderBy.Rank):
          SetOrderByOption(dfGuiTools.GetLang("drv026"));
          break;
        case (OrderBy.Level):
          SetOrderByOption(dfGuiTools.GetLang("drv027"));
          break;
        case (OrderBy.Armor):
          SetOrderByOption(dfGuiTools.GetLang("drv028"));
          break;
        case (OrderBy.Power):
          SetOrderByOption(dfGuiTools.GetLang("drv029"));
          break;
        // An order value not listed leaves the label unchanged.
        default:
          break;
      }
    }

    public void FilterBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      MonoSingleton<Lobby2>.Instance.SysMenu2.OpenUserInteractivePanel(true);
      // The panel and the stored selector go to DriverFilter.Initial, and its result becomes the
      // system menu's close callback.
      MonoSingleton<Lobby2>.Instance.SysMenu2.SetCloseCallback(DriverFilter.Initial(
          MonoSingleton<Lobby2>.Instance.Panels.UserInteractivePanel, mGetSelectedFunc, (List<global::Driver> list) =>
          {
        UpdateOrderByText();
        // The SetFilter callback is optional; when it is null only the label refreshes.
        if (mFilterSelected != null)
        {
          mFilterSelected(list);
        }
      }));
    }

    private Func<List<global::Driver>> mGetSelectedFunc;
    private Action<List<global::Driver>> mFilterSelected;

    /// <summary>
    /// Replaces any earlier pair; either may be null.
    /// </summary>
    public void SetFilter(Func<List<global::Driver>> getSelectedFunc, Action<List<global::Driver>> callback)
    {
      mGetSelectedFunc = getSelectedFunc;
      mFilterSelected = callback;
    }

    public static List<global::Driver> GetDrivers(bool clean = false)
    {
      // When clean is requested or no filter exists, the filter is reset and the full list is
      // rebuilt; otherwise the filter's own data is returned.
      if ((MonoSingleton<DriverFilter>.Instance == null) || clean)
      {
        if (MonoSingleton<DriverFilter>.Instance != null)
        {
          MonoSingleton<DriverFilter>.Instance.SetDefaultFilter();
        }

        // FindAll with an always-true predicate returns a new list, so sorting it leaves
        // LobbyData.AllDrivers in its order.
        List<global::Driver> all = global::LobbyData.AllDrivers.FindAll((global::Driver d) => { return true; });
        all.Sort(DriverSortMethod.DefaultSort);
        List<global::Driver> result = all;

        if (MonoSingleton<DriverFilterBtn>.Instance != null)
        {
          MonoSingleton<DriverFilterBtn>.Instance.AddSelectedToHead(result);
        }

        return result;
      }
      return MonoSingleton<DriverFilter>.Instance.GetData();
    }

    public void AddSelectedToHead(List<global::Driver> list)
    {
      AddToHead(list, mGetSelectedFunc);
    }

    private void AddToHead(List<global::Driver> list, Func<List<global::Driver>> getFunc)
    {
      if (getFunc != null)
      {
        List<global::Driver> tempList;
        // A selector that throws is treated as an empty selection.
        try
        {
          tempList = getFunc();
        }
        catch (Exception)
        {
          tempList = new List<global::Driver>();
        }

        // Walking backwards and inserting each match at index 0 keeps the selector's order at the
        // head. Example: selected [A,B], list [C,B,D]; B moves to give [B,C,D], then A, missing
        // from the list, is found in AllDrivers and inserted, giving [A,B,C,D].
        for (int i = tempList.Count - 1; i > -1; i--)
        {
          if (tempList[i] == null)
          {
            continue;
          }
          // Drivers are matched by SerialId, not by reference; a selected id found in neither list
          // is skipped.
          global::Driver driver = list.Find(d => (d.SerialId == tempList[i].SerialId));
          if (driver != null)
          {
            list.Remove(driver);
          }
          else
          {
            driver = global::LobbyData.AllDrivers.Find(d => d.SerialId == tempList[i].SerialId);
          }

          if (driver != null)
          {
            list.Insert(0, driver);
          }
        }
      }
    }
  }

  /// <summary>
  /// Pairs a checkbox with the sort order it selects.
  /// </summary>
  [NullCheckable]
  public class DriverOrderByCheckbox : MonoBehaviour
  {
    public dfCheckbox CheckBox;

    public OrderBy OrderByOption;
  }
}
