/*
 * Runs the upgrade page for the four components of one tank: gun, turret, hull and tracks. Open
 * sets the tank and level labels; a component click fills the upgrade buttons through Refresh and
 * stores the component in mComponent, which later upgrade and finish requests send. Button state
 * is held in BackgroundSprite strings, which the click handlers read back to choose between
 * sending a request, showing a dialog and showing a no-money alert. Server events for upgrade
 * start, upgrade-now cost and completion refresh the page and record transactions, and most
 * handlers act only while Tweens[0] is visible, so Tweens must hold at least one entry. PrevMoney
 * is saved before each paid request so the next money update can compute UpdateNeedGold.
 */
using Ixvirex;
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Upgrade2 : MonoBehaviour, IBackClickHandler
{
    private const string COMPONENT_BTN_DEFAULT = "btn1";
    private const string COMPONENT_BTN_SELECTED = "btn2";
    /// <summary>
    /// Stored levels are zero-based: level 10 and above count as maxed and cannot be upgraded.
    /// </summary>
    private const int MAX_LEVEL = 10;

    /// <summary>
    /// Language key for the alert shown when an upgrade starts.
    /// </summary>
    public const string UPGRADING = "inf057";

    public dfButton UpgradeByCoinBtn;
    public dfLabel UpgradeCostCoinLabel;
    public dfButton UpgradeByCashBtn;
    public dfLabel UpgradeCostCashLabel;

    public dfControl UpgradingPanel;
    public dfLabel UpgradingToLevel;
    public CountdownLabel UpgradingCountdown;
    public dfButton UpgradingFinishBtn;
    public dfLabel UpgradingFinishCostLabel;

    public TankInfoUI TankInfoUI;

    public dfControl Control;
    public dfButton GunBtn;
    public dfLabel GunLevel;
    public dfButton TurretBtn;
    public dfLabel TurretLevel;
    public dfButton HullBtn;
    public dfLabel HullLevel;
    public dfButton TracksBtn;
    public dfLabel TracksLevel;

    public List<Lobby2TweenPosition> Tweens;

    private ClientTankInfo mTankInfo;
    private TankComponent mComponent;
    private int mComponentLevel;
    /// <summary>
    /// Coin cost of the next level for the selected component, set by Refresh through
    /// TryGetGrowCost.
    /// </summary>
    private int mCost;

    /// <summary>
    /// Cash spent by the last paid request: PrevMoney minus cash after the money update; used as
    /// the coin upgrade's transaction value.
    /// </summary>
    private int UpdateNeedGold;
    private int PrevMoney;

    void Start()
    {
        // Each component button runs its own log and camera action, then the shared select logic
        // in TankComponentClick.
        GunBtn.Click += TankComponentClick(TankComponent.Gun, () => { UIPushNumber.Log("B5"); CameraMgr.LookAtGun(); });
        TurretBtn.Click += TankComponentClick(TankComponent.Turret, () => { UIPushNumber.Log("B6"); CameraMgr.LookAtTurret(); });
        HullBtn.Click += TankComponentClick(TankComponent.Hull, () => { UIPushNumber.Log("B7"); CameraMgr.LookAtHull(); });
        TracksBtn.Click += TankComponentClick(TankComponent.Track, () => { UIPushNumber.Log("B8"); CameraMgr.LookAtTracks(); });

        UpgradeByCoinBtn.Click += UpgradeClick(emMoneyType.TankCoin);
        UpgradeByCashBtn.Click += UpgradeClick(emMoneyType.Gold);

        UpgradingFinishBtn.Click += UpgradingFinishBtn_Click;

        Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
        Client.Instance.OnCountStrengthenCashSoon += Instance_OnCountStrengthenCashSoon;
        Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
        Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;

        Client.Instance.OnUpdateMoney += Instance_OnUpdateMoney;
        PrevMoney = Client.Instance.SessionInfo.Cash;
    }

    void OnDestroy()
    {
        Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
        Client.Instance.OnCountStrengthenCashSoon -= Instance_OnCountStrengthenCashSoon;
        Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
        Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
        Client.Instance.OnUpdateMoney -= Instance_OnUpdateMoney;
    }

    /// <summary>
    /// Returns a click handler that highlights the component, updates TankInfoUI's bars, refreshes
    /// the buttons, then stores the component; Refresh receives it as an argument, so setting
    /// mComponent afterwards does not change what it shows.
    /// </summary>
    private MouseEventHandler TankComponentClick(TankComponent component, Action action)
    {
        return (dfControl control, dfMouseEventArgs args) =>
        {
            SoundMgr.ClickSound();

            action();

            SetButtonBackground(component);

            TankInfoUI.ShowUpgradeComponent(component);

            Refresh(component);
            mComponent = component;
        };
    }

    /// <summary>
    /// The button's sprite, set by Refresh, decides the action: "btn_disabled" means another
    /// upgrade is running and asks the finish dialog, "btn_warning" means too little money,
    /// anything else sends do_strengthen for mTankInfo and mComponent.
    /// </summary>
    private MouseEventHandler UpgradeClick(emMoneyType moneyType)
    {
        return (control, args) =>
        {
            SoundMgr.ClickSound();

            if (((dfButton)control).BackgroundSprite == "btn_disabled")
            {
                MonoSingleton<FinishUpgradeDialog>.Instance.AskTankComponent();
            }
            else if (((dfButton)control).BackgroundSprite == "btn_warning")
            {
                LobbyAlert.NoMoneyMessage();
            }
            else
            {
                // Saved before the request so the money update that follows can compute
                // UpdateNeedGold.
                PrevMoney = Client.Instance.SessionInfo.Cash;
                NetworkManager.Instance.WriteSocket(string.Format("do_strengthen [\"{0}\",\"{1}\",\"{2}\"]", mTankInfo.Id, (int)mComponent, (int)moneyType));
            }
        };
    }

    private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
    {
        // Ignores replies while the page is hidden.
        if (!Tweens[0].Control.IsVisible) return;

        if (tankOrSubWeaponId == mTankInfo.Id && success)
        {
            LobbyAlert.AddMessage(dfGuiTools.GetLang(UPGRADING));
            UpgradeHelper.LogTankUpgrade();
            Refresh(mComponent);

            // Only coin upgrades are recorded here; UpdateNeedGold is the value sent.
            if (moneyType == (int)emMoneyType.TankCoin)
            {
                string transactionId = Client.Instance.SessionInfo.Account + "_[強化坦克]" + tankOrSubWeaponId + "_" + tankComponent + "_" + Utility.GetUnixTime(DateTime.UtcNow);
                GoogleTracker.TransactionAction(transactionId, "車庫", Convert.ToDouble(UpdateNeedGold), "Gold", 0, 0);
                GoogleTracker.TransactionItem(transactionId,
                                        "[強化坦克]坦克編號_" + tankOrSubWeaponId + " 零件部位" + tankComponent, "SKU", "強化坦克",
                                        Convert.ToDouble(UpdateNeedGold), 1, "Gold");
            }
        }
    }

    /// <summary>
    /// Reply to the count_strengthen_cash_soon request sent by Refresh; the returned gold price
    /// sets the finish button, and its sprite is "btn_use" only if the player's cash covers it.
    /// </summary>
    private void Instance_OnCountStrengthenCashSoon(bool success, int gold, string errMsg, string itemId)
    {
        if (!Tweens[0].Control.IsVisible) return;
        if (itemId == mTankInfo.Id && success)
        {
            UpgradingFinishBtn.BackgroundSprite = Client.Instance.SessionInfo.Cash >= gold ? "btn_use" : "btn_warning";
            UpgradingFinishCostLabel.Text = string.Format(dfGuiTools.GetLang("btn009"), "[sprite lobby_goldcoin] " + gold);
            UpgradingFinishBtn.IsVisible = true;
        }
    }

    /// <summary>
    /// Normal completion reuses the cash path with success true, no error and cost 0.
    /// </summary>
    private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
    {
        Instance_OnFinishStrengthenByCash(true, tankOrSubId, part, level, null, 0);
    }

    private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
    {
        // Component values outside Hull to Track are not handled by this page.
        if (tankComponent < (int)TankComponent.Hull || tankComponent > (int)TankComponent.Track) return;
        // While the page is hidden, only the lobby menu's upgrade hint is shown.
        if (!Tweens[0].Control.IsVisible)
        {
            MonoSingleton<Lobby2>.Instance.Menu.UpgradeHint.IsVisible = true;
            return;
        }

        if (success)
        {
            FinishUpgradeDialog dialog = MonoSingleton<FinishUpgradeDialog>.Instance;
            // The completion dialog opens only when it is not already showing.
            if (!dialog.Control.IsVisible)
            {
                dialog.TankUpgradeComplete(tankOrSubId, tankComponent, level);
            }

            string transactionId = Client.Instance.SessionInfo.Account + "_[加速強化坦克]" + tankOrSubId + "_" + tankComponent + "_" + Utility.GetUnixTime(DateTime.UtcNow);
            GoogleTracker.TransactionAction(transactionId, "車庫", cost, "Gold", 0, 0);
            GoogleTracker.TransactionItem(transactionId,
                                    "[加速強化坦克]坦克編號_" + tankOrSubId + " 零件部位" + tankComponent, "SKU", "加速強化坦克",
                                    cost, 1, "Gold");

            // Refresh restores the buttons now that the upgrade has ended, and the level labels
            // take the new level.
            Refresh(mComponent);
            UpdateComponentLevel();
        }
    }

    /// <summary>
    /// Uses Control's visibility, not Tweens[0], to decide whether to refresh.
    /// </summary>
    private void Instance_OnUpdateMoney()
    {
        if (Control.IsVisible)
            Refresh(mComponent);

        UpdateNeedGold = PrevMoney - Client.Instance.SessionInfo.Cash;
    }

    private void UpgradingFinishBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // Same sprite check as the upgrade buttons: "btn_use" sends finish_strengthen_by_cash,
        // "btn_warning" shows the no-money alert.
        if (UpgradingFinishBtn.BackgroundSprite == "btn_use")
        {

            PrevMoney = Client.Instance.SessionInfo.Cash;
            NetworkManager.Instance.WriteSocket(string.Format("finish_strengthen_by_cash [\"{0}\",\"{1}\"]", mTankInfo.Id, (int)mComponent));
        }
        else if (UpgradingFinishBtn.BackgroundSprite == "btn_warning")
        {
            LobbyAlert.NoMoneyMessage();
        }
    }

    /// <summary>
    /// Returns early until a tank is open and a component chosen, since value 0 means none. Without
    /// an upgrade running it offers coin or cash upgrade; with one running it disables upgrading
    /// and shows progress for the upgrading component.
    /// </summary>
    private void Refresh(TankComponent tankComponent)
    {
        if (mTankInfo == null || tankComponent == 0) return;
        mComponentLevel = mTankInfo.GetComponentLevel(tankComponent);

        // Despite its name, isMaxLevel is true when the level is below MAX_LEVEL and a cost was
        // found, meaning an upgrade can be bought; mCost is set only then.
        bool isMaxLevel = mComponentLevel < MAX_LEVEL && GameDataDownloader.TryGetGrowCost(mTankInfo.GrowCost, mComponentLevel, out mCost);
        if (isMaxLevel)
        {
            UpgradeCostCoinLabel.Text = mCost.ToString();
        }

        // A null TankStrengthInfo means no upgrade is running for this player.
        StrengthInfo strengthInfo = Client.Instance.SessionInfo.TankStrengthInfo;
        if (strengthInfo == null)
        {
            if (isMaxLevel)
            {
                UpgradeByCoinBtn.IsVisible = true;

                SessionInfo session = Client.Instance.SessionInfo;
                if (mCost <= session.GMoney)
                {
                    UpgradeByCoinBtn.BackgroundSprite = "btn_default";
                    UpgradeByCashBtn.IsVisible = false;
                }
                else
                {
                    UpgradeByCoinBtn.BackgroundSprite = "btn_warning";

                    // Cash price is the coin cost divided by StrengthenRate, rounded up: a cost of
                    // 1000 at rate 4 gives 250; the cash button shows only if the player can pay
                    // it.
                    int cost = Mathf.CeilToInt(mCost / session.StrengthenRate);
                    UpgradeByCashBtn.IsVisible = cost <= session.Cash;
                    UpgradeCostCashLabel.Text = cost.ToString();
                }
            }
            else
            {
                UpgradeByCoinBtn.IsVisible = false;
                UpgradeByCashBtn.IsVisible = false;
            }
            UpgradingPanel.IsVisible = false;
            UpgradingCountdown.IsVisible = false;
        }
        else
        {
            // Only one upgrade runs at a time; this checks whether it is this tank's selected
            // component.
            bool isUpgradingTank = strengthInfo.Id == mTankInfo.Id && strengthInfo.Type == (int)tankComponent;
            // Other components below max keep a visible coin button with the disabled sprite, so
            // clicking it opens the finish dialog instead of sending a request.
            UpgradeByCoinBtn.IsVisible = !isUpgradingTank && mComponentLevel < MAX_LEVEL;
            UpgradeByCoinBtn.BackgroundSprite = "btn_disabled";
            UpgradeByCashBtn.IsVisible = false;

            UpgradingPanel.IsVisible = isUpgradingTank;
            // Shows the running upgrade's target level, its stored level plus one.
            UpgradingToLevel.Text = string.Format(dfGuiTools.GetLang("btn037"), strengthInfo.Level + 1);

            UpgradingCountdown.Countdown(strengthInfo.FinishTime, null);

            if (isUpgradingTank)
            {
                // The finish button stays hidden until the cost reply in
                // Instance_OnCountStrengthenCashSoon sets its price and sprite.
                UpgradingFinishBtn.IsVisible = false;
                NetworkManager.Instance.WriteSocket("count_strengthen_cash_soon [\"" + mTankInfo.Id + "\"]");
            }
        }
    }

    /// <summary>
    /// Open Upgrade2 page.
    /// </summary>
    /// <param name="tankInfo">Tank to upgrade.</param>
    /// <param name="defaultComponent">Default component to upgrade.</param>
    public void Open(ClientTankInfo tankInfo, TankComponent defaultComponent)
    {
        // Registers for back clicks and highlights defaultComponent, but neither Refresh nor
        // mComponent is set, so the upgrade buttons stay hidden until a component is clicked.
        if (tankInfo == null) return;
        BackClickHandler.Register(this);
        Control.IsVisible = true;
        Tweens.ForEach(t => t.Show(false));

        mTankInfo = tankInfo;
        UpdateComponentLevel();
        SetButtonBackground(defaultComponent);

        UpgradeByCoinBtn.IsVisible = false;
        UpgradeByCashBtn.IsVisible = false;
        UpgradingPanel.IsVisible = false;
    }

    /// <summary>
    /// Label mapping: Gun to PowerLv, Turret to ReloadLv, Hull to ArmorLv, Tracks to SpeedLv.
    /// </summary>
    private void UpdateComponentLevel()
    {
        GunLevel.Text = GetLevelString(mTankInfo.PowerLv);
        TurretLevel.Text = GetLevelString(mTankInfo.ReloadLv);
        HullLevel.Text = GetLevelString(mTankInfo.ArmorLv);
        TracksLevel.Text = GetLevelString(mTankInfo.SpeedLv);
    }

    /// <summary>
    /// Shows the level one-based: 0 gives "Lv.1", 9 gives "Lv.10", and 10 or more gives "MAX".
    /// </summary>
    private string GetLevelString(int lv)
    {
        if (lv < MAX_LEVEL)
            return "Lv." + (lv + 1);
        else
            return "MAX";
    }

    private void SetButtonBackground(TankComponent selected)
    {
        GunBtn.BackgroundSprite = selected == TankComponent.Gun ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT;
        TurretBtn.BackgroundSprite = selected == TankComponent.Turret ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT;
        HullBtn.BackgroundSprite = selected == TankComponent.Hull ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT;
        TracksBtn.BackgroundSprite = selected == TankComponent.Track ? COMPONENT_BTN_SELECTED : COMPONENT_BTN_DEFAULT;
    }

    /// <summary>
    /// Hands back navigation to the lobby's back button and returns true to mark the click as
    /// handled.
    /// </summary>
    public bool OnBackClick()
    {
        MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);
        return true;
    }
}
