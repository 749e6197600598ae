/*
 * Shows the selected tank's model, name, stars and four stat bars, for the lobby, garage, upgrade
 * and decoration screens. Callers pick a tank and mode with ShowTank(info, mode), which either
 * draws at once or asks the server for fresh tank data and draws when the reply event arrives. Two
 * TankCalculator instances share this component as their data source: the first holds the tank's
 * current stats, the second holds next-level or preview stats, so each bar can show a before/after
 * pair. Server events for repair, upgrade completion and decoration changes redraw the view or
 * change the model, but only for the tank in CurrentTank.
 */
using Ixvirex.Networking;
using System.Collections.Generic;
using UnityEngine;

[NullCheckable]
public class TankInfoUI : MonoBehaviour,
        IDriverComboCsv, IDriverCsv, IDriverEffectCsv,
        IGrowDriverCsv, IBuffCsv,
        IDecalCsv, IGrowCsv, ITankCsv
{
    /// <summary>
    /// Id of the tank on display; null or empty means nothing is shown, and ShowTank() and
    /// UpdateTankStars return early in that case.
    /// </summary>
    public string CurrentTank { get; private set; }

    /// <summary>
    /// This and the dictionary properties below pass straight through to GameDataDownloader's
    /// static tables, so the calculators always read whatever data is currently loaded.
    /// </summary>
    public Dictionary<string, TankDataElement> TankData
    {
        get
        {
            return GameDataDownloader.TankData;
        }
    }

    public Dictionary<string, GrowElement> GrowData
    {
        get
        {
            return GameDataDownloader.GrowData;
        }
    }

    public Dictionary<string, DecalElement> DecalData
    {
        get
        {
            return GameDataDownloader.DecalData;
        }
    }

    public Dictionary<string, DriverElement> DriverData
    {
        get
        {
            return GameDataDownloader.DriverData;
        }
    }

    public Dictionary<string, GrowElement> GrowDriverData
    {
        get
        {
            return GameDataDownloader.GrowDriverData;
        }
    }

    public Dictionary<string, DriverComboElement> DriverComboData
    {
        get
        {
            return GameDataDownloader.DriverComboData;
        }
    }

    public Dictionary<string, DriverEffectElement> DriverEffectData
    {
        get
        {
            return GameDataDownloader.DriverEffectData;
        }
    }

    public Dictionary<string, BuffElement> BuffData
    {
        get
        {
            return GameDataDownloader.BuffData;
        }
    }

    public dfLabel TankName;
    /// <summary>
    /// StarFrames sets how many star slots are visible; Stars are the fills inside them, set from
    /// the tank's star count plus its component levels.
    /// </summary>
    public dfSprite[] StarFrames;
    public dfSprite[] Stars;
    /// <summary>
    /// Each bar takes a label key, values and a fixed scale constant; the same constant per bar is
    /// used in every Show call below.
    /// </summary>
    public TankInfoProgressBar ArmorBar;
    public TankInfoProgressBar DamageBar;
    public TankInfoProgressBar ReloadBar;
    public TankInfoProgressBar SpeedBar;
    public dfLabel DriverCountLabel;

    private const string REPAIR_PREFAB = "Art/UIEffect/Repair";

    /// <summary>
    /// Lobby starts at 1, so the default value 0 of mInfoMode matches no member, and until the
    /// first ShowTank(info, mode) call the mode switch does nothing.
    /// </summary>
    public enum Mode
    {
        Lobby = 1,
        Garage,
        Upgrade,
        Painting,
        Decal,
        SubWeapon
    }

    Mode mInfoMode;
    /// <summary>
    /// Component chosen on the upgrade screen; reset to None each time a new tank is shown.
    /// </summary>
    private TankComponent mComponent;
    private TankModelManager mTankModelManager;
    private TankCalculator mCalculator;
    /// <summary>
    /// Holds next-level or preview stats, compared against mCalculator's current stats.
    /// </summary>
    private TankCalculator mCalculator2;

    void Awake()
    {
        mTankModelManager = TankModelManager.EnsureInstance();
        // Both calculators use this component for every data interface, so they read the same
        // downloaded tables.
        mCalculator = new TankCalculator(this, this, this, this, this, this, this, this);
        mCalculator2 = new TankCalculator(this, this, this, this, this, this, this, this);
    }

    void Start()
    {
        // Handlers are added in Start and removed in OnDestroy; each one filters on CurrentTank.
        Client.Instance.OnGetGarageTankNumber += Instance_OnGetGarageTankNumber;
        Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
        Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
        Client.Instance.OnTankRepair += Instance_OnTankRepair;
        Client.Instance.OnSetDecoration += Instance_OnSetDecoration;
    }

    void OnDestroy()
    {
        Client.Instance.OnGetGarageTankNumber -= Instance_OnGetGarageTankNumber;
        Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
        Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
        Client.Instance.OnTankRepair -= Instance_OnTankRepair;
        Client.Instance.OnSetDecoration -= Instance_OnSetDecoration;
    }

    /// <summary>
    /// If the previous mode was Garage, the previous tank's model texture is first reset to its
    /// saved Skin, undoing any unsaved skin preview.
    /// </summary>
    public void ShowTank(ClientTankInfo info, Mode mode, bool forceUpdate = false)
    {
        ClientTankInfo oldTankInfo = Lobby2.GetTank(CurrentTank);
        if (mInfoMode == Mode.Garage && !string.IsNullOrEmpty(CurrentTank))
        {
            mTankModelManager.ChangeTonTex(CurrentTank, oldTankInfo.Skin);
        }

        CurrentTank = info.Id;
        mInfoMode = mode;
        // Without this reset, the upgrade view would open on the component last chosen for another
        // tank.
        mComponent = TankComponent.None;

        // Draws from cached data unless the tank is flagged stale or the caller forces it; a
        // refresh draws later, when the server reply arrives.
        if (info.NeedRefresh || forceUpdate)
            RefreshTank();
        else
            ShowTank();
    }

    public void RefreshTank()
    {
        // Reply comes back through OnGetGarageTankNumber, which calls ShowTank() once the id
        // matches.
        NetworkManager.Instance.WriteSocket(string.Format("get_garage_tank_number [\"{0}\"]", CurrentTank));
    }

    /// <summary>
    /// Draws the current tank in the current mode; Painting, Decal and SubWeapon modes skip the
    /// stat bars but still update model, name, stars and repair button.
    /// </summary>
    public void ShowTank()
    {
        if (string.IsNullOrEmpty(CurrentTank)) return;

        ClientTankInfo info = Lobby2.GetTank(CurrentTank);
        mTankModelManager.ShowTank(info);

        switch (mInfoMode)
        {
            case Mode.Lobby:
                break;
            case Mode.Garage:
                ShowTankDecreaseInfo();
                break;
            case Mode.Upgrade:
                ShowUpgrade();
                break;
        }

        TankName.Text = dfGuiTools.GetLang(info.Id);

        UpdateTankStars();

        // Repair button and cost live on the Lobby2 singleton and follow this tank's RepairFlag
        // and RepairCost.
        MonoSingleton<Lobby2>.Instance.RepairBtn.IsVisible = info.RepairFlag;
        MonoSingleton<Lobby2>.Instance.RepairCostLabel.Text = info.RepairCost.ToString();
        // The info panel slides in for every mode except Lobby.
        if (mInfoMode != Mode.Lobby)
            TweenPos.Show(false);
        else
            TweenPos.Hide(false);
    }

    public Lobby2TweenPosition TweenPos;

    /// <summary>
    /// Garage view: each bar shows the damaged current value against the full value, both taken
    /// from mCalculator after GetTank.
    /// </summary>
    private void ShowTankDecreaseInfo()
    {
        TweenPos.Show(false);

        ClientTankInfo info = Lobby2.GetTank(CurrentTank);
        mCalculator.GetTank(info);

        ArmorBar.ShowGarage("tnk001", mCalculator.ArmorCurrent, mCalculator.Armor, 3000f);
        DamageBar.ShowGarage("tnk002", mCalculator.PowerCurrent, mCalculator.Power, 600f);
        ReloadBar.ShowGarage("tnk003", mCalculator.ReloadCurrent, mCalculator.Reload, 8f);
        SpeedBar.ShowGarage("tnk004", mCalculator.SpeedCurrent, mCalculator.Speed, 70f);

        // Shows assigned drivers over driver capacity, with the first number colored, for example
        // "2/3".
        DriverCountLabel.Text = string.Format("[color #01CFF6]{0}[/color]/{1}", info.Drivers.Count, info.DriverNum);
    }

    private void ShowUpgrade()
    {
        TweenPos.Show(false);
        ShowUpgradeComponent(mComponent);
    }

    /// <summary>
    /// Only the chosen component's bar gets the next-level value; the others get the current value
    /// twice, so they show no change. Hull maps to armor, Gun to power, Turret to reload, Track to
    /// speed.
    /// </summary>
    public void ShowUpgradeComponent(TankComponent c)
    {
        TweenPos.Show(false);
        mComponent = c;
        UpdateTankStars();

        ClientTankInfo info = Lobby2.GetTank(CurrentTank);
        mCalculator.GetTank(info);
        mCalculator2.GetTankNextLevel(info);

        // Reload is the only bar passed true as the last argument.
        ArmorBar.ShowUpgrade("tnk001", mCalculator.Armor, c == TankComponent.Hull ? mCalculator2.Armor : mCalculator.Armor, 3000f, false);
        DamageBar.ShowUpgrade("tnk002", mCalculator.Power, c == TankComponent.Gun ? mCalculator2.Power : mCalculator.Power, 600f, false);
        ReloadBar.ShowUpgrade("tnk003", mCalculator.Reload, c == TankComponent.Turret ? mCalculator2.Reload : mCalculator.Reload, 8f, true);
        SpeedBar.ShowUpgrade("tnk004", mCalculator.Speed, c == TankComponent.Track ? mCalculator2.Speed : mCalculator.Speed, 70f, false);

        DriverCountLabel.Text = string.Format("[color #01CFF6]{0}[/color]/{1}", info.Drivers.Count, info.DriverNum);
    }

    /// <summary>
    /// Compares the current tank with a copy that has the given decoration applied, so all four
    /// bars can change at once.
    /// </summary>
    public void PreviewDecoration(DecorationType decorationType, string itemId)
    {
        ClientTankInfo info = Lobby2.GetTank(CurrentTank);
        mCalculator.GetTank(info);
        mCalculator2.GetTank(info.GetPreviewTank(decorationType, itemId));

        ArmorBar.ShowUpgrade("tnk001", mCalculator.Armor, mCalculator2.Armor, 3000f, false);
        DamageBar.ShowUpgrade("tnk002", mCalculator.Power, mCalculator2.Power, 600f, false);
        ReloadBar.ShowUpgrade("tnk003", mCalculator.Reload, mCalculator2.Reload, 8f, true);
        SpeedBar.ShowUpgrade("tnk004", mCalculator.Speed, mCalculator2.Speed, 70f, false);

        DriverCountLabel.Text = string.Format("[color #01CFF6]{0}[/color]/{1}", info.Drivers.Count, info.DriverNum);
    }

    /// <summary>
    /// Reads the tank from LobbyData.AllTankInfo, not Lobby2.GetTank, and leaves the stars
    /// unchanged if it is not found.
    /// </summary>
    private void UpdateTankStars()
    {
        if (string.IsNullOrEmpty(CurrentTank)) return;
        ClientTankInfo tankInfo = LobbyData.AllTankInfo.Find(t => t.Id == CurrentTank);
        if (tankInfo == null) return;

        // Slots visible equal Star + 4; Star 1 shows slots 0 to 4, five in all.
        for (int i = 0; i < StarFrames.Length; i++)
            StarFrames[i].IsVisible = i < tankInfo.Star + 4;

        // Each ten component levels add one star: Star 2 with levels 3+4+2+1 gives 2 + 10/10 =
        // 3.0.
        float starRating = tankInfo.Star + (tankInfo.PowerLv + tankInfo.ArmorLv + tankInfo.ReloadLv + tankInfo.SpeedLv) / 10f;
        for (int i = 0; i < Stars.Length; i++)
        {
            // With rating 2.5, stars 0 and 1 get lerp 1 (fill 0.9), star 2 gets 0.5 (fill 0.5) and
            // the rest get 0 (fill 0.1), so even empty stars show a small fill.
            float lerp = Mathf.Clamp01(starRating - i);
            Stars[i].FillAmount = Mathf.Lerp(.1f, .9f, lerp);
        }
    }

    /// <summary>
    /// The repair animation plays for the matching tank in any case, but the view is redrawn only
    /// while in the old lobby garage.
    /// </summary>
    private void Instance_OnTankRepair(bool success, string tankId, string errMsg)
    {
        if (success && !string.IsNullOrEmpty(CurrentTank) && CurrentTank == tankId)
        {
            mTankModelManager.RepairFinishAnimation();

            if (MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance.Info.InOldLobbyGarage)
                ShowTank();
        }
    }

    /// <summary>
    /// Redraws only for the tank last asked for, and only outside lobby V2 while in the old lobby
    /// garage.
    /// </summary>
    private void Instance_OnGetGarageTankNumber(bool success, ClientTankInfo socketTankInfo)
    {
        if (success
            && socketTankInfo != null
            && socketTankInfo.Id == CurrentTank
            && !MonoSingleton<Lobby2>.Instance.IsLobbyV2
            && MonoSingleton<Ixvirex.Tank.UI.V3.Lobby>.Instance.Info.InOldLobbyGarage)
            ShowTank();
    }

    /// <summary>
    /// Cash completions that fail are dropped; successful ones take the same path as normal
    /// completions.
    /// </summary>
    private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubWeaponId, int tankComponent, int level, string errMsg, double cost)
    {
        if (success)
            Instance_OnFinishStrengthen(tankOrSubWeaponId, tankComponent, level);
    }

    private void Instance_OnFinishStrengthen(string tankOrSubWeaponId, int tankComponent, int level)
    {
        // Only component values from Hull to Track inclusive redraw the view; any other component
        // number is ignored.
        if (tankComponent >= (int)TankComponent.Hull && tankComponent <= (int)TankComponent.Track)
            ShowTank();
    }

    /// <summary>
    /// Sends the unlock request only; this class handles no reply to it.
    /// </summary>
    public void BuyDecoration(string itemId)
    {
        NetworkManager.Instance.WriteSocket(string.Format("open_lock_decoration [\"{0}\"]", itemId));
    }

    /// <summary>
    /// With updateSocket true the change is sent to the server and applied when OnSetDecoration
    /// confirms it; with false it is previewed on bars and model without being saved.
    /// </summary>
    public void SetDecoration(DecorationType decorationType, string itemId, bool updateSocket)
    {
        ClientTankInfo info = Lobby2.GetTank(CurrentTank);
        // An empty paint id means the tank's default paint, so clearing paint still gives a valid
        // texture.
        if (decorationType == DecorationType.Paint && string.IsNullOrEmpty(itemId))
        {
            itemId = info.DefaultPaint;
        }

        if (updateSocket)
            SetDecoration(decorationType, itemId);
        else
        {
            PreviewDecoration(decorationType, itemId);
            // Calls the server handler directly with success true, so a preview changes the model
            // the same way as a confirmed change.
            Instance_OnSetDecoration(true, CurrentTank, (int)decorationType, itemId, null);
        }
    }

    private void SetDecoration(DecorationType decorationType, string itemId)
    {
        // An empty item id is sent as "0".
        NetworkManager.Instance.WriteSocket(string.Format("set_decoration [\"{0}\",{1},\"{2}\"]", CurrentTank, (int)decorationType, string.IsNullOrEmpty(itemId) ? "0" : itemId));
    }

    /// <summary>
    /// Decoration types other than Paint, Decals and Skin are ignored.
    /// </summary>
    private void Instance_OnSetDecoration(bool success, string tankId, int decorationType, string itemId, string errMsg)
    {
        if (success && tankId == CurrentTank)
        {
            switch ((DecorationType)decorationType)
            {
                case DecorationType.Paint:
                    mTankModelManager.ChangePaintAndSkin(tankId, itemId);
                    break;
                case DecorationType.Decals:
                    mTankModelManager.ChangeDecal(tankId, itemId);
                    break;
                case DecorationType.Skin:
                    mTankModelManager.ChangeTonTex(tankId, itemId);
                    break;
            }
        }
    }

    public void HideTank()
    {
        mTankModelManager.HideTank();
    }
}
