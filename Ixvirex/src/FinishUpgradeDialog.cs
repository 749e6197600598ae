/*
 * Shows the progress of a timed upgrade for a tank component or a sub-weapon, and lets the player
 * pay to finish it early. AskTankComponent and AskSubWeapon read the pending upgrade from the
 * session, show the dialog with a countdown and send a count_strengthen_cash_soon request. The
 * cost reply shows the finish button and records whether session cash covers the cost. Clicking
 * finish sends finish_strengthen_by_cash. A paid or a natural completion event for the same id
 * switches the dialog to a done message and clears the stored upgrade through UpgradeHelper.
 * Server replies are ignored while the message label is hidden.
 */
using Ixvirex.Networking;
public class FinishUpgradeDialog : MonoSingleton<FinishUpgradeDialog>, IBackClickHandler
{
  /// <summary>
  /// Text keys passed to dfGuiTools.GetLang; the first four are format strings filled with item
  /// name, component name or level.
  /// </summary>
  private const string UPGRADE_TANK_COMPONENT = "upg001";
  private const string UPGRADE_SUB_WEAPON = "upg002";
  private const string UPGRADE_TANK_COMPONENT_FINISH = "upg003";
  private const string UPGRADE_SUB_WEAPON_FINISH = "upg004";
  private const string FINISH_NOW = "btn009";
  private const string GUN = "inf037";
  private const string TURRET = "inf038";
  private const string HULL = "inf039";
  private const string TRACK = "inf040";
  public dfControl Control;
  public dfLabel MessageLabel;
  public dfButton WaitBtn;
  public CountdownLabel CountdownLabel;
  public dfButton FinishBtn;
  public dfLabel FinishCostLabel;
  public dfButton DoneBtn;

  /// <summary>
  /// Id of the upgrade the dialog shows, set only in Ask; every server reply is compared with it,
  /// so replies for other items are dropped.
  /// </summary>
  private string mTankOrSubId;
  /// <summary>
  /// Cast from the session's StrengthInfo.Type; sent as an integer in the finish request and used
  /// to pick the component label.
  /// </summary>
  public TankComponent TankComponent;
  /// <summary>
  /// Set when the cost reply arrives and read by FinishBtn_Click to choose between sending the paid
  /// request and showing the no-money alert.
  /// </summary>
  private bool mHasMoney;

  private void Start()
  {
    this.DoneBtn.Click += this.CloseDialog;
    this.WaitBtn.Click += this.CloseDialog;
    this.FinishBtn.Click += this.FinishBtn_Click;

    this.Control.IsVisibleChanged += this.Control_IsVisibleChanged;

    Client client = Client.Instance;
    client.OnCountStrengthenCashSoon += this.Instance_OnCountStrengthenCashSoon;
    client.OnFinishStrengthen += this.Instance_OnFinishStrengthen;
    client.OnFinishStrengthenByCash += this.Instance_OnFinishStrengthenByCash;
  }

  private void CloseDialog(dfControl control, dfMouseEventArgs mouseEvent)
  {
    SoundMgr.ClickSound();
    this.Control.IsVisible = false;
    BackClickHandler.Remove(this);
  }

  private void FinishBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
  {
    SoundMgr.ClickSound();
    if (this.mHasMoney)
    {
      // Disabled so repeated clicks cannot send duplicate requests;
      // Instance_OnFinishStrengthenByCash enables it again when a reply for this id arrives,
      // success or not.
      control.IsEnabled = false;
      // For id "abc" and a component cast to 2 this sends finish_strengthen_by_cash ["abc","2"].
      NetworkManager.Instance.WriteSocket(
          string.Format("finish_strengthen_by_cash [\"{0}\",\"{1}\"]", this.mTankOrSubId, (int)this.TankComponent));
      BackClickHandler.Remove(this);
    }
    else
    {
      LobbyAlert.NoMoneyMessage();
    }
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    Client client = Client.Instance;
    // Mirrors the three subscriptions made in Start.
    client.OnCountStrengthenCashSoon -= this.Instance_OnCountStrengthenCashSoon;
    client.OnFinishStrengthen -= this.Instance_OnFinishStrengthen;
    client.OnFinishStrengthenByCash -= this.Instance_OnFinishStrengthenByCash;
  }

  private void Control_IsVisibleChanged(dfControl control, bool value)
  {
    if (!value)
    {
      // Hiding the dialog stops every coroutine running on this component.
      this.StopAllCoroutines();
    }
  }

  private void Instance_OnCountStrengthenCashSoon(bool success, int gold, string errMsg, string itemId)
  {
    if (!this.MessageLabel.IsVisible)
    {
      return;
    }

    if ((itemId == this.mTankOrSubId) && success)
    {
      // The GetLang format receives the cost prefixed by a gold-coin sprite tag.
      this.FinishCostLabel.Text = string.Format(dfGuiTools.GetLang(FINISH_NOW),
          "[sprite lobby_goldcoin] " + gold.ToString());
      this.FinishBtn.IsVisible = true;
      this.FinishBtn.IsEnabled = true;
      // Example: cash 100 and cost 120 give false, so a click only shows the no-money alert.
      this.mHasMoney = Client.Instance.SessionInfo.Cash >= gold;
    }
  }

  private void Instance_OnFinishStrengthen(string tankOrSubId, int tankComponent, int level)
  {
    // A natural completion is handled as a successful paid one with no error and zero cost, so
    // both share the id check and the switch to the done view.
    this.Instance_OnFinishStrengthenByCash(true, tankOrSubId, tankComponent, level, null, 0.0);
  }

  private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level,
      string errMsg, double cost)
  {
    if (!this.MessageLabel.IsVisible)
    {
      return;
    }
    if (tankOrSubId == this.mTankOrSubId)
    {
      this.FinishBtn.IsEnabled = true;
      if (success)
      {
        // Component value 5 takes the sub-weapon path; every other value takes the tank path.
        if (tankComponent != 5)
        {
          this.TankUpgradeComplete(this.mTankOrSubId, tankComponent, level);
        }
        else
        {
          this.SubWeaponUpgradeComplete(this.mTankOrSubId, level);
        }
      }
      else
      {
        // On failure the dialog stays as it is with the button re-enabled, so the player can
        // retry.
        LobbyAlert.AddSocketError(errMsg);
      }
    }
  }

  public void TankUpgradeComplete(string tankId, int tankComponent, int level)
  {
    // The stored level is shown plus one, so level 3 displays as 4.
    this.UpgradeComplete(string.Format(dfGuiTools.GetLang(UPGRADE_TANK_COMPONENT_FINISH),
        dfGuiTools.GetLang(tankId), this.GetComponentTranslatedText((TankComponent)tankComponent), level + 1));
    UpgradeHelper.ClearTankUpgrade();
  }

  public void SubWeaponUpgradeComplete(string subId, int level)
  {
    this.UpgradeComplete(
        string.Format(dfGuiTools.GetLang(UPGRADE_SUB_WEAPON_FINISH), dfGuiTools.GetLang(subId), level + 1));
    UpgradeHelper.ClearSubWeaponUpgrade();
  }

  private void UpgradeComplete(string text)
  {
    // Registers the back handler again, because FinishBtn_Click removed it when the paid request
    // was sent.
    BackClickHandler.Register(this);
    this.WaitBtn.IsVisible = false;
    this.FinishBtn.IsVisible = false;
    this.DoneBtn.IsVisible = true;
    this.Control.IsVisible = true;
    this.MessageLabel.Text = text;
  }

  public void AskTankComponent()
  {
    this.Ask(Client.Instance.SessionInfo.TankStrengthInfo, UPGRADE_TANK_COMPONENT);
  }

  public void AskSubWeapon()
  {
    this.Ask(Client.Instance.SessionInfo.Gun2StrengthInfo, UPGRADE_SUB_WEAPON);
  }

  private void Ask(StrengthInfo strInfo, string key)
  {
    // A null info, meaning nothing is upgrading, leaves the dialog hidden and sends nothing.
    if (strInfo != null)
    {
      BackClickHandler.Register(this);
      this.WaitBtn.IsVisible = true;
      this.FinishBtn.IsVisible = true;
      this.DoneBtn.IsVisible = false;
      this.Control.IsVisible = true;
      // The id must be set before the request and the message, both of which use it.
      this.mTankOrSubId = strInfo.Id;
      this.TankComponent = (TankComponent)strInfo.Type;
      NetworkManager.Instance.WriteSocket("count_strengthen_cash_soon [\"" + this.mTankOrSubId + "\"]");
      this.MessageLabel.Text = string.Format(dfGuiTools.GetLang(key), dfGuiTools.GetLang(this.mTankOrSubId),
          this.GetComponentTranslatedText(this.TankComponent));
      this.CountdownLabel.Countdown(strInfo.FinishTime, null);
      this.FinishBtn.IsVisible = false;
    }
  }

  string GetComponentTranslatedText(TankComponent c)
  {
    switch (c)
    {
      case TankComponent.Gun:
        return dfGuiTools.GetLang(GUN);
      case TankComponent.Hull:
        return dfGuiTools.GetLang(HULL);
      case TankComponent.Track:
        return dfGuiTools.GetLang(TRACK);
      case TankComponent.Turret:
        return dfGuiTools.GetLang(TURRET);
    }
    // Any value other than the four listed, such as the one used for sub-weapons, yields an empty
    // name.
    return string.Empty;
  }

  //IBackClickHandler
  public bool OnBackClick()
  {
    // CloseDialog ignores its arguments, so nulls are passed.
    this.CloseDialog(null, null);
    return true;
  }
}
