/*
 * Runs the combine screen, where one driver (UseDriver) absorbs a chosen set of other drivers as
 * experience. Open adds the prefab to the driver control the first time it runs, points the shared
 * filter at this screen, clears the selection, shows the panel and returns Close for Driver2 to
 * store. SelectManager reports selection changes to RefreshSelectDriver, and RefreshUI previews
 * the cost, the gained experience, the resulting level and cap, and the stat gains, using the grow
 * tables. The combine button sends serial ids over the socket, and a successful reply opens the
 * experience window, whose callback reopens this screen for the updated driver.
 */
using Ixvirex.Tank;
using Ixvirex.Tank.UI.Driver.Filter;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver
{
  public class DriverCombine : MonoSingleton<DriverCombine>, IPopBackClickHandler, IPopBecameTop
  {
    public enum FromPage
    {
      Detail,
      Home
    }
    const string LOAD_PATH = "Prefab/Lobby/CombineUI";
	  /// <summary>
	  /// Coins per consumed driver, multiplied by the receiving driver's level plus one.
	  /// </summary>
	  const int CSOT_COIN = 50;
	  /// <summary>
	  /// Share of a consumed driver's experience within its current level that carries over.
	  /// </summary>
	  const float EXP_RATA = 0.6f;


  	public dfPanel ThisPanel;
	  public DriverInfo UseDriver;
	  public dfScrollPanel DriverSelectPanel;
	  public GameObject CombineItem;
	  public dfLabel SeletedNumLabel;
	  public dfLabel GetExpLabel;
	  public dfLabel AllCostCoinLabel;
	  public dfLabel NowLevelLabel;
	  public dfLabel NextLevelLabel;
	  public dfButton CombineBtn;
	  public DriverSelectManager SelectManager;

	  public dfLabel PowerUp;
	  public dfLabel ArmorUp;
	  public dfLabel Effect1Up;
	  public dfLabel Effect2Up;
	  public dfLabel Effect3Up;

    FromPage mFromPage;
	  int mAllCostCoin;
	  /// <summary>
	  /// Base experience per consumed driver, indexed by rank minus one, so this covers ranks 1 to
	  /// 5.
	  /// </summary>
	  readonly int[] mGetRankExp = {
		  60,
		  90,
		  130,
		  200,
		  300
	  };
	  List<global::Driver> mSelectedDriver = new List<global::Driver>();
    global::Driver mDriver;

    public int SelectedNum
    {
      get { return mSelectedDriver.Count; }
    }

    public List<global::Driver> SelectedDriver
    {
      get { return mSelectedDriver; }
    }

    void Start()
    {
      Client.Instance.OnDriverCombine += Instance_OnDriverCombine;
      SelectManager.OnSelected += RefreshSelectDriver;
      CombineBtn.Click += CombineBtn_Click;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      Client.Instance.OnDriverCombine -= Instance_OnDriverCombine;
      SelectManager.OnSelected -= RefreshSelectDriver;
      CombineBtn.Click -= CombineBtn_Click;
    }

    void CombineBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
      string serialIdList = string.Empty;
      // Builds a comma list; serials a and b give "a,b", and the message becomes "driver_combine
      // [X,[a,b]]" with X the receiving driver's serial.
      for (int i = 0; i < mSelectedDriver.Count; i++)
      {
        serialIdList += mSelectedDriver[i].SerialId;
        if (i < mSelectedDriver.Count - 1)
        {
          serialIdList += ",";
        }
      }

      string socketData = string.Format("driver_combine [{0},[{1}]]", UseDriver.Driver.SerialId, serialIdList);
      Ixvirex.Networking.NetworkManager.Instance.WriteSocket(socketData);
    }

    public static Func<bool> Open(global::Driver driver, FromPage fromPage)
    {
      // The prefab is only added when no instance exists; later opens reuse the existing instance.
      if (MonoSingleton<DriverCombine>.Instance == null && Lobby2.Instance != null)
      {
        var parent = Lobby2.Instance.Driver.Control;
        parent.AddPrefab(Resources.Load(LOAD_PATH) as GameObject);
      }
      // Replaces the filter delegates that Driver2 set; Driver2.Close calls its own SetFilter
      // again to take them back.
      DriverFilterBtn.Instance.SetFilter(MonoSingleton<DriverCombine>.Instance.GetDriverList, MonoSingleton<DriverCombine>.Instance.FilterCallBack);
      MonoSingleton<DriverCombine>.Instance.mFromPage = fromPage;
      MonoSingleton<DriverCombine>.Instance.mSelectedDriver.Clear();
      MonoSingleton<DriverCombine>.Instance.ThisPanel.Show();
      MonoSingleton<DriverCombine>.Instance.UseDriverInfo(driver);
      MonoSingleton<DriverCombine>.Instance.Refresh(DriverFilterBtn.GetDrivers());
      return MonoSingleton<DriverCombine>.Instance.Close;
    }

    public void FilterCallBack(List<global::Driver> driver)
    {
      if (ThisPanel.IsVisible)
      {
        Refresh(driver);
      }
    }

    public void UseDriverInfo(global::Driver driver)
    {
      // Keeps a new Driver built from the pre-combine state; the experience window later receives
      // it as the old driver.
      mDriver = new global::Driver(driver);
      UseDriver.Refresh(driver);
    }

    public void Refresh(List<global::Driver> driver)
    {
      if (driver == null)
      {
        return;
      }

      // Locked drivers and the receiving driver are handed to SelectManager as its locked list.
      var lockDriver = driver.FindAll((d) => d.IsLock);
      lockDriver.Add(UseDriver.Driver);
      SelectManager.Refresh(driver, lockDriver);
      RefreshUI();
    }

    public void RefreshUI()
    {
      HideAllUpLabel();
      SeletedNumLabel.Text = string.Format("({0}/10)", mSelectedDriver.Count);

      int min;
      int targetExp;
      int maxExp;
      // 使用者等級資料 
      var nowGrowLv = DriverInfo.GetExpSector(UseDriver.Driver.Element, GameDataDownloader.GrowDriverExpData, UseDriver.Driver.Exp, out min, out maxExp);

      // A driver at level 4 (shown as LV. 5) consuming 3 drivers costs (4+1)*50*3 = 750.
      mAllCostCoin = (UseDriver.Driver.Level + 1) * CSOT_COIN * mSelectedDriver.Count;
      AllCostCoinLabel.Text = mAllCostCoin.ToString();

      // Needs at least one selected driver and enough GMoney.
      CombineBtn.IsEnabled = Client.Instance.SessionInfo.GMoney >= mAllCostCoin && mSelectedDriver.Count > 0;


      // 初始化數值用
      int nextEnforceStep;
      int nextMaxStep;
      int tempLevelPlus = 0;
      int totalGetExp = 0;

      for (int index = 0; index < mSelectedDriver.Count; index++)
      {
        var driver = mSelectedDriver[index];
        int tempMin = 0;
        int tempManx = 0;
        DriverInfo.GetExpSector(driver.Element, GameDataDownloader.GrowDriverExpData, driver.Exp, out tempMin, out tempManx);

        // A rank 2 driver with 150 exp, whose level starts at 100, adds 90 + (int)(50*0.6) = 120.
        totalGetExp += mGetRankExp[driver.Element.Rank - 1] + (int)(Mathf.Abs(driver.Exp - tempMin) * EXP_RATA);

        // Each consumed driver with the same Id as the receiver raises the cap by one, until
        // LevelPlus plus the gains reaches 10; with LevelPlus 8, three such drivers add only 2.
        if ((driver.Id == UseDriver.Driver.Id)
          && (UseDriver.Driver.LevelPlus + tempLevelPlus) < 10)
        {
          tempLevelPlus ++;
        }
      }

      GetExpLabel.Text = totalGetExp.ToString();
      nextEnforceStep = UseDriver.Driver.Element.LevelToMax + 1;
      // The cap is LevelToMax+1 steps plus the extra steps already gained.
      nextMaxStep = nextEnforceStep + UseDriver.Driver.LevelPlus;
      targetExp = UseDriver.Driver.Exp + totalGetExp;
      var targetGrowLv = DriverInfo.GetExpSector(UseDriver.Driver.Element, GameDataDownloader.GrowDriverExpData, targetExp, out min, out maxExp);

      bool isExtendLevelup = tempLevelPlus > 0;
      // The predicted level is clamped to the new cap. With nextMaxStep 10, one cap raise and a
      // predicted index of 12, 13 >= 11, so the target becomes 10 (shown as LV. 11/11) and the bar
      // is drawn full.
      bool isMaxLevel = targetGrowLv + 1 >= nextMaxStep + tempLevelPlus;

      if (isMaxLevel)
      {
        targetGrowLv = nextMaxStep + tempLevelPlus - 1;
      }

      bool isLevelup = targetGrowLv > nowGrowLv;

      if (isMaxLevel)
      {
        int tempGetExp;
        GrowElementExtension.TryGetGrowAt(GameDataDownloader.GrowDriverExpData, UseDriver.Driver.Element.GrowExp, targetGrowLv, out tempGetExp);
        maxExp = min = tempGetExp;
      }

      UseDriver.ExpBar.MaxValue = maxExp;
      UseDriver.ExpBar.Value = min;
      UseDriver.Exp.Text = string.Format("{0}/{1}", min, maxExp);
      // Level is zero-based, so it is shown plus one.
      NowLevelLabel.Text = string.Format("LV. {0}/{1}", UseDriver.Driver.Level + 1, nextMaxStep);
      NextLevelLabel.IsVisible = isLevelup || isExtendLevelup;

      OpenAllEffectUp(isExtendLevelup);

      if (NextLevelLabel.IsVisible)
      {
        // Green marks values that would change, and white marks values that would stay the same.
        var nextGrowAtColor = string.Format(isLevelup ? "[color #00ff00]{0}[/color]" : "[color #FFFFFF]{0}[/color]", targetGrowLv + 1);
        var nextMaxStepColor = string.Format(isExtendLevelup ? "[color #00ff00]{0}[/color]" : "[color #FFFFFF]{0}[/color]", nextMaxStep + tempLevelPlus);

        NextLevelLabel.Text = string.Format("LV. {0}/{1}", nextGrowAtColor, nextMaxStepColor);
      }

      ArmorUp.IsVisible = isLevelup;
      PowerUp.IsVisible = isLevelup;

      if (isLevelup)
      {
        float tempArmor;
        float tempPower;

        // Each preview stat is the element's base value plus the accumulated growth at the target
        // level, truncated to int.
        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UseDriver.Driver.Element.GrowArmor, targetGrowLv, out tempArmor);
        ArmorUp.Text = (UseDriver.Driver.Element.Armor + (int)tempArmor).ToString();

        GrowElementExtension.TryGetGrowAccumulate(GameDataDownloader.GrowDriverData, UseDriver.Driver.Element.GrowPower, targetGrowLv, out tempPower);
        PowerUp.Text = (UseDriver.Driver.Element.Power + (int)tempPower).ToString();
      }
    }

    public void OnBecameTop()
    {
      ThisPanel.Show();
    }

    public bool OnBackClick()
    {
      return false;
    }

    private void RefreshSelectDriver(List<global::Driver> driver)
    {
      // Takes the list reference from SelectManager, so later Clear calls act on that list.
      mSelectedDriver = driver;
      RefreshUI();
    }

    private List<global::Driver> GetDriverList()
    {
      return mSelectedDriver;
    }

    /// <summary>
    /// If a detail panel is open, it is closed first and false is returned, so Driver2 keeps this
    /// delegate for the next back click. Opened from Home, the screen reopens DriverCombine2 and
    /// also returns false; only a screen opened from Detail returns true.
    /// </summary>
    private bool Close()
    {
      ThisPanel.Hide();
      mSelectedDriver.Clear();
      if (DriverDetail.Instance != null && DriverDetail.Instance.ThisPanelIsOpen)
      {
        DriverDetail.Instance.Close();
        return false;
      }
      else if (mFromPage == FromPage.Home
        && DriverCombine2.Instance != null)
      {
        DriverCombine2.Open(DriverCombine2.Instance.ThisPanel.Parent);
      }
      return mFromPage == FromPage.Detail;
    }

    void HideAllUpLabel()
    {
      PowerUp.Hide();
      ArmorUp.Hide();
      Effect1Up.Hide();
      Effect2Up.Hide();
      Effect3Up.Hide();  
    }

    void OpenAllEffectUp(bool visible)
    {
      // An effect label shows only when the cap is raised and that effect id is set.
      Effect1Up.IsVisible = visible && !string.IsNullOrEmpty(UseDriver.Driver.Element.Effect1Id);
      Effect2Up.IsVisible = visible && !string.IsNullOrEmpty(UseDriver.Driver.Element.Effect2Id);
      Effect3Up.IsVisible = visible && !string.IsNullOrEmpty(UseDriver.Driver.Element.Effect3Id);
    }

    void Instance_OnDriverCombine(int retrunCode, List<string> selectDriver, string errorMsg, float expBonus)
    {
      // Code 1 is success and code 0 shows the error; other codes change nothing.
      if (retrunCode == 1)
      {
        // Looks up the updated driver by serial; if it is not found, the screen stays as it is.
        var newDriver = LobbyData.AllDrivers.Find((d) => d.SerialId == UseDriver.Driver.SerialId);
        if (newDriver == null)
        {
          return;
        }
        ThisPanel.Hide();
        mSelectedDriver.Clear();
        // The window gets the pre-combine copy and the updated driver, and its callback reopens
        // this screen from the same source page.
        DriverDetail.Open_GetExpWindosw(mDriver, newDriver,
        (s) =>
        {
          Open(newDriver, mFromPage);
        },
        DriverDetail.FromPage.Combine, expBonus);


        if (DriverDetail.Instance != null)
        {
          DriverDetail.Instance.DetailUI.Info.Refresh(newDriver);
        }
      }
      else if (retrunCode == 0)
      {
        LobbyAlert.AddSocketError(errorMsg);
      }
    }
  }
}
