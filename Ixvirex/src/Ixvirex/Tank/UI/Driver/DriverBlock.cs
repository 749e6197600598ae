/*
 * Acts as one tile of the virtualized driver scroll panel. The panel passes each tile a backing
 * item through OnScrollPanelItemVirtualize, and Refresh draws either a driver's info or, for a
 * null item, a recruit panel or a buy-space panel, depending on whether the driver count is below
 * the space limit. Button states follow Driver2's ListMode and Selected list, and select clicks go
 * back to Driver2.Select. Each tile also listens to client events and redraws after a level
 * growth, a combine or a space purchase.
 */
using Ixvirex.Tank.UI.V3;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver
{
  [NullCheckable]
  public class DriverBlock : MonoBehaviour, IDFVirtualScrollingTile
  {
    public dfPanel Container;
    public dfPanel InfoPanel;
    public DriverInfo Info;
    public dfButton DetailBtn;
    public dfSprite SelectedFrame;
    public dfButton SelectBtn;
    public dfButton UnSelectBtn;
    public dfSprite RankSprite;
    public dfPanel RecruitPanel;
    public dfButton RecruitNormalBtn;
    public dfButton RecruitEliteBtn;
    public dfPanel ExtendPanel;
    public dfButton ExtendBtn;

    void Start()
    {
      DetailBtn.Click += DetailBtn_Click;
      // Each handler captures its flag, so one factory serves both the select and unselect
      // buttons.
      SelectBtn.Click += GetSelection(true);
      UnSelectBtn.Click += GetSelection(false);
      RecruitNormalBtn.Click += RecruitNormalBtn_Click;
      RecruitEliteBtn.Click += RecruitEliteBtn_Click;
      ExtendBtn.Click += ExtendBtn_Click;

      // Every tile subscribes on its own; OnDestroy removes the same three handlers.
      Client.Instance.OnGrowLevelDriver += Instance_OnGrowLevelDriver;
      Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
      Client.Instance.OnBuyDriverSpace += Instance_OnBuyDriverSpace;
    }

    void OnDestroy()
    {
      Client.Instance.OnGrowLevelDriver -= Instance_OnGrowLevelDriver;
      Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
      Client.Instance.OnBuyDriverSpace -= Instance_OnBuyDriverSpace;
    }

    MouseEventHandler GetSelection(bool selected)
    {
      return (sender, eventArg) =>
      {
        Driver2.Instance.Select(this, selected);
        // After Driver2 updates Selected, the two buttons swap, so the tile offers the opposite
        // action.
        SelectBtn.IsVisible = !selected;
        UnSelectBtn.IsVisible = selected;
      };
    }

    void DetailBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();

      Driver2.Instance.ShowDetail(Driver);
    }

    void RecruitNormalBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
    }

    void RecruitEliteBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      SoundMgr.ClickSound();
    }

    void ExtendBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      Ixvirex.Networking.NetworkManager.Instance.WriteSocket("buy_driver_space");
      // Stays disabled until a buy-space reply arrives; Instance_OnBuyDriverSpace re-enables it
      // whatever the return code.
      ExtendBtn.IsEnabled = false;
    }

    void Instance_OnGrowLevelDriver(int returnCode, string errMsg)
    {
      if (returnCode == 1)
      {
        Refresh(Driver);
      }
    }

    void Instance_OnDriverCombine(int returnCode, List<string> arg2, string arg3, float arg4)
    {
      if (returnCode == 1)
      {
        Refresh(Driver);
      }
    }

    void Instance_OnBuyDriverSpace(int returnCode, int driverSpace, string errMsg)
    {
      ExtendBtn.IsEnabled = true;
      // Only a tile currently showing the extend panel switches, and only once the space limit
      // exceeds the driver count.
      if (ExtendPanel.IsVisible
        && CanDrawCard())
      {
        ExtendPanel.IsVisible = false;
        RecruitPanel.IsVisible = true;
      }
    }

    /// <summary>
    /// Null for the trailing tile that Driver2 appends in V2 List mode.
    /// </summary>
    public global::Driver Driver { get; private set; }

    public void Refresh(global::Driver driver)
    {
      Driver = driver;
      if (Driver == null)
      {
        InfoPanel.IsVisible = false;
        if (CanDrawCard())
        {
          Debug.Log("show recruit panel");
          ExtendPanel.IsVisible = false;
          RecruitPanel.IsVisible = true;
        }
        else
        {
          Debug.Log("show buy space panel");
          RecruitPanel.IsVisible = false;
          ExtendPanel.IsVisible = true;
          ExtendBtn.IsEnabled = true;
        }
      }
      else
      {
        RecruitPanel.IsVisible = false;
        ExtendPanel.IsVisible = false;
        InfoPanel.IsVisible = true;
        Info.Refresh(Driver);

        // Ranks 3 to 5 get their own background; rank 4, for example, gives "bg_driver_4". Every
        // other rank uses "bg_driver_2".
        if (driver.Element.Rank > 2 && driver.Element.Rank < 6)
        {
          RankSprite.SpriteName = "bg_driver_"+driver.Element.Rank;
        }
        else
        {
          RankSprite.SpriteName = "bg_driver_2";
        }
      }

      switch (Driver2.Instance.ListMode)
      {
        case Driver2.Mode.Pick:
          var selected = driver != null
            && Driver2.Instance.Selected.Exists((d) => d.SerialId == driver.SerialId);
          SelectedFrame.IsVisible = selected;
          // Hidden once the maximum is reached, matching the hiding done in Driver2.Select.
          SelectBtn.IsVisible = !selected && !Driver2.Instance.ReachMax;
          UnSelectBtn.IsVisible = selected;
          DetailBtn.IsVisible = false;
          break;
        case Driver2.Mode.List:
          var inTank = driver != null && Lobby2.Instance.CurrentTank.Drivers.Exists((d) => d.SerialId == driver.SerialId);
          SelectedFrame.IsVisible = inTank;
          SelectBtn.IsVisible = false;
          UnSelectBtn.IsVisible = false;
          DetailBtn.IsVisible = true;
          break;
      }
    }

    /// <summary>
    /// With 20 drivers and a space limit of 20, this returns false, so the empty tile offers buying
    /// space.
    /// </summary>
    private bool CanDrawCard()
    {
      return LobbyData.AllDrivers.Count < Client.Instance.SessionInfo.DriverSpace;
    }


    /// <summary>
    /// Set by the scroll panel to the position of this tile's backing item.
    /// </summary>
    public int VirtualScrollItemIndex { get; set; }

    public void OnScrollPanelItemVirtualize(object backingListItem)
    {
      Refresh(backingListItem as global::Driver);
    }

    public dfPanel GetDfPanel()
    {
      return Container;
    }
  }
}
