/*
 * Runs the lobby panel where the player assigns drivers to the current tank. Open takes a working
 * copy of the tank's drivers, fills the slot rows, and has TankCalculator recompute stats and
 * buffs; the calculator reads game tables through the CSV interfaces this class implements. A
 * changed pick from the lobby driver picker replaces the copy and marks it dirty, so the next
 * close sends set_driver_designate instead of hiding. The server's reply then updates
 * LobbyData.AllDrivers and closes the panel. While a sub-view is open, a close request dismisses
 * that layer and returns false.
 */
using CsvHelper;
using Ixvirex.Networking;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.Driver;
using Ixvirex.Tank.UI.Driver.Filter;
using Ixvirex.Tank.UI.V3;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DriverFilterBtn = Ixvirex.Tank.UI.Driver.Filter.DriverFilterBtn;

[NullCheckable]
public class SelectTankDriversUI : MonoBehaviour, IDriverComboCsv, IDriverCsv, IDriverEffectCsv, IGrowDriverCsv, IBuffCsv, IDecalCsv, IGrowCsv, ITankCsv
{
    /// <summary>
    /// Number of slot rows built once in Awake; the tank's DriverNum decides how many of them are
    /// visible.
    /// </summary>
    private const int MAX_DRIVER_SLOT = 5;
    /// <summary>
    /// BLUE marks a filled slot index, GRAY an empty one, GREEN a positive or combo buff and RED a
    /// negative buff.
    /// </summary>
    private readonly UnityEngine.Color BLUE = new UnityEngine.Color(0.0f, 0.91764706f, 1f);
    private readonly UnityEngine.Color GRAY = new UnityEngine.Color(0.627451f, 0.627451f, 0.627451f);
    private readonly UnityEngine.Color GREEN = new UnityEngine.Color(0.65882355f, 1f, 0.0f);
    private readonly UnityEngine.Color RED = new UnityEngine.Color(0.95686275f, 0.1764706f, 0.1764706f);
    public dfControl Container;
    [SerializeField]
    private dfPanel m_SelectTankDriversPanel;
    [SerializeField]
    private dfScrollPanel m_ScrollPanel;
    [SerializeField]
    private GameObject m_DriverItem;
    [SerializeField]
    private TankInfoProgressBar m_ArmorProgressBar;
    [SerializeField]
    private TankInfoProgressBar m_DamageProgressBar;
    [SerializeField]
    private TankInfoProgressBar m_ReloadProgressBar;
    [SerializeField]
    private TankInfoProgressBar m_SpeedProgressBar;
    [SerializeField]
    private dfLabel m_TankNameLabel;
    [SerializeField]
    private dfScrollPanel m_BuffScrollPanel;
    [SerializeField]
    private GameObject m_ActiveBuffPrefab;
    [SerializeField]
    private dfLabel m_ComboBuffLabel;
    [SerializeField]
    private dfButton m_OverviewButton;
    [SerializeField]
    private dfButton m_SelectDriverButton;
    [SerializeField]
    private dfSprite m_ChangeAllDriversBtn;
    /// <summary>
    /// Slot rows in display order; row i shows DriversData[i].
    /// </summary>
    private List<DriverItem> mDriverList = new List<DriverItem>();
    /// <summary>
    /// Serial ids the tank had when the working copy was loaded, compared with NewSerialIdList once
    /// the server confirms.
    /// </summary>
    private List<string> CurrentSerialIdList = new List<string>();
    /// <summary>
    /// Serial ids sent in the last commit, rebuilt by CommitDataToServer.
    /// </summary>
    private List<string> NewSerialIdList = new List<string>();
    /// <summary>
    /// Maps each buff label to its buff key for OnBuffClick; the combo label keeps an empty string
    /// while there is no combo, so clicks on it do nothing.
    /// </summary>
    private Dictionary<dfLabel, string> mActiveBuff = new Dictionary<dfLabel, string>();
    private static SelectTankDriversUI mInstance = null;
    /// <summary>
    /// Tank captured when a working copy is created, and still used after the server reply to
    /// update driver records.
    /// </summary>
    private static ClientTankInfo mMyTank;
    /// <summary>
    /// Working copy of the tank's drivers; null means no edit is in progress and the next Open
    /// reloads it from the tank.
    /// </summary>
    private List<Driver> mDriversData;
    private int mMaxDriversNumber;
    /// <summary>
    /// While true, a close request commits to the server instead of hiding; it is cleared only by a
    /// successful reply.
    /// </summary>
    private static bool mIsDataCommit;
    /// <summary>
    /// True while the driver picker is open, which makes Show refuse every request.
    /// </summary>
    private bool mIsSelecting;
    private bool mIsMouseMoving;
    private static bool mIsShowDetail;
    /// <summary>
    /// Closer returned by DriverDetail.OpenDetailView; non-null while the detail view is open, and
    /// Close calls it instead of hiding.
    /// </summary>
    private Func<bool> mDetailCallback;
    private TankCalculator mDriversCalculator;

    /// <summary>
    /// Lazily adds the prefab to the lobby driver control and returns whatever mInstance holds
    /// afterwards. It stays null when there is no control or the prefab fails to load.
    /// </summary>
    public static SelectTankDriversUI Instance
    {
        get
        {
            if (SelectTankDriversUI.mInstance == null)
                SelectTankDriversUI.InstanceSelectUI();
            return SelectTankDriversUI.mInstance;
        }
        set
        {
            SelectTankDriversUI.mInstance = value;
        }
    }

    private List<Driver> DriversData
    {
        get
        {
            return this.mDriversData;
        }
        set
        {
            this.mDriversData = value;
        }
    }

    /// <summary>
    /// These properties forward to GameDataDownloader's shared tables and satisfy the CSV
    /// interfaces that TankCalculator reads.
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

    private void Awake()
    {
        SelectTankDriversUI.Instance = this;
        // The same object is passed once for each of the eight table interfaces the calculator
        // needs.
        this.mDriversCalculator = new TankCalculator(this, this, this, this, this, this, this, this);
        this.m_ComboBuffLabel.Click += new MouseEventHandler(this.OnBuffClick);
        // Seeds the combo label's entry so a click before any combo is computed is ignored.
        this.mActiveBuff[this.m_ComboBuffLabel] = string.Empty;
        this.m_OverviewButton.Click += new MouseEventHandler(this.OpenDriversOverviewUI);
        this.m_SelectDriverButton.Click += new MouseEventHandler(this.BackSelectDriverUI);
        // Reply to the set_driver_designate command sent by CommitDataToServer.
        Client.Instance.OnSetDriverDesignate += new Action<int, string, List<string>, string>(this.Instance_CloseSelectTankDriverUI);
        this.SetDefaultDriverSlot();
    }

    private void OnDestroy()
    {
        // Clearing the static instance lets the next Instance access rebuild the panel. The -=
        // lines remove handlers equal to the ones added in Awake.
        SelectTankDriversUI.Instance = null;
        this.m_ComboBuffLabel.Click -= new MouseEventHandler(this.OnBuffClick);
        this.m_OverviewButton.Click -= new MouseEventHandler(this.OpenDriversOverviewUI);
        this.m_SelectDriverButton.Click -= new MouseEventHandler(this.BackSelectDriverUI);
        Client.Instance.OnSetDriverDesignate -= new Action<int, string, List<string>, string>(this.Instance_CloseSelectTankDriverUI);
    }

    private static void InstanceSelectUI()
    {
        IDFControlHost control = null;
        if (Lobby2.Instance.Driver.Control != null)
            control = Lobby2.Instance.Driver.Control;
        if (control == null)
            return;
        GameObject original = UnityEngine.Resources.Load("Prefab/UI/SelectTankDrivers/SelectTankDriversUI", typeof(GameObject)) as GameObject;
        if (original == null)
            return;
        control.AddPrefab(original);
    }

    /// <summary>
    /// Returns Close as the caller's close callback, or null when there is no current tank or the
    /// panel cannot be created. The working copy is prepared before the panel is shown.
    /// </summary>
    public static Func<bool> Open()
    {
        if (Lobby2.Instance.CurrentTank == null)
            return null;
        if (SelectTankDriversUI.Instance != null)
        {
            SelectTankDriversUI.Instance.SetDriversData();
            SelectTankDriversUI.Instance.LobbyUITweensProcess(false);
            SelectTankDriversUI.Instance.Show(true);
            return new Func<bool>(SelectTankDriversUI.Close);
        }
        return null;
    }

    /// <summary>
    /// Returns true only when the panel actually hid; false means one layer was dismissed or a
    /// commit was started.
    /// </summary>
    public static bool Close()
    {
        if (SelectTankDriversUI.Instance.mDetailCallback != null)
        {
            SelectTankDriversUI.Instance.mDetailCallback();
            return false;
        }
        return SelectTankDriversUI.Instance.Show(false);
    }

    /// <summary>
    /// Each check uses up the close request, in this order: picker open, message box, drivers
    /// overview, pending commit. With the overview open, for example, the call closes the overview,
    /// restores this panel and its tabs, and returns false.
    /// </summary>
    private bool Show(bool visible)
    {
        if (this.Container == null)
            return false;
        if (this.mIsSelecting)
            return false;
        if (MessageBox.IsOpen)
        {
            MessageBox.CloseMessageBox();
            return false;
        }
        if (DriversOverviewUI.isOpen)
        {
            DriversOverviewUI.Close();
            this.m_SelectTankDriversPanel.IsVisible = true;
            this.SetTabStatus(true);
            return false;
        }
        if (!visible)
        {
            if (SelectTankDriversUI.mIsDataCommit)
            {
                this.CommitDataToServer();
                return false;
            }
            // Dropping the working copy here means unsaved picks are lost and the next Open starts
            // again from the tank's drivers.
            this.DriversData = null;
            this.LobbyUITweensProcess(true);
        }
        this.SetDriver2Status(visible);
        this.SetTabStatus(visible);
        this.SelfPanelVisible(visible);
        return true;
    }

    /// <summary>
    /// true brings the lobby's tweened panels back; false hides them while this panel is up. The V2
    /// lobby has extra panels handled the same way.
    /// </summary>
    private void LobbyUITweensProcess(bool visible)
    {
        Lobby2 lobby = Lobby2.Instance;
        if (visible)
        {
            lobby.Tweens.ForEach(t => t.Show(false));
            if (!lobby.IsLobbyV2)
                return;
            lobby.SysMenu2.SubMenuPanelTweenPos.Show(false);
            lobby.ProfilePanelTween.Show(false);
            lobby.HuntEnergyTween.Show(false);
            lobby.CoinTween.Show(false);
        }
        else
        {
            lobby.Tweens.ForEach(t => t.Hide(false));
            if (!lobby.IsLobbyV2)
                return;
            lobby.SysMenu2.SubMenuPanelTweenPos.Hide(false);
            lobby.ProfilePanelTween.Hide(false);
            lobby.HuntEnergyTween.Hide(false);
            lobby.CoinTween.Hide(false);
            lobby.Driver.DriverScoreTween.Hide(false);
        }
    }

    /// <summary>
    /// Sends exactly mMaxDriversNumber quoted entries and pads empty slots with "". For example,
    /// DriverNum 3 with drivers A and B sends set_driver_designate ["A", "B", ""]. The panel stays
    /// open until the reply arrives.
    /// </summary>
    private void CommitDataToServer()
    {
        this.NewSerialIdList.Clear();
        string cmdstring = "set_driver_designate [";
        for (int index = 0; index < this.mMaxDriversNumber; ++index)
        {
            if (index < this.DriversData.Count)
            {
                cmdstring = cmdstring + "\"" + this.DriversData[index].SerialId + "\"";
                this.NewSerialIdList.Add(this.DriversData[index].SerialId);
            }
            else
                cmdstring += "\"\"";
            if (index != this.mMaxDriversNumber - 1)
                cmdstring += ", ";
            else
                cmdstring += "]";
        }
        NetworkManager.Instance.WriteSocket(cmdstring);
    }

    private void Instance_CloseSelectTankDriverUI(int returnCode, string tankId, List<string> drivers, string errMsg)
    {
        // Here a returnCode of 0 means failure: the error is shown, the commit flag stays set, and
        // the panel stays open.
        if (returnCode == 0)
        {
            LobbyAlert.AddSocketError(errMsg);
        }
        else
        {
            // Local driver records are synced before clearing the flag, so the TryClose that
            // follows hides the panel instead of committing again.
            this.UpdateAllDriversData();
            SelectTankDriversUI.mIsDataCommit = false;
            Lobby2.Instance.Driver.TryClose();
        }
    }

    /// <summary>
    /// Applies the committed change to the cached driver records. Dropped drivers lose this tank's
    /// id and newly added ones gain it. Every serial id is assumed to be present in
    /// LobbyData.AllDrivers.
    /// </summary>
    private void UpdateAllDriversData()
    {
        foreach (string currentSerialId in this.CurrentSerialIdList)
        {
            string Id = currentSerialId;
            if (!this.NewSerialIdList.Contains(Id))
                LobbyData.AllDrivers.Find(d => d.SerialId == Id).Tanks.Remove(SelectTankDriversUI.mMyTank.Id);
        }
        foreach (string newSerialId in this.NewSerialIdList)
        {
            string Id = newSerialId;
            if (!this.CurrentSerialIdList.Contains(Id))
                LobbyData.AllDrivers.Find(d => d.SerialId == Id).Tanks.Add(SelectTankDriversUI.mMyTank.Id);
        }
    }

    private void SetDefaultDriverSlot()
    {
        for (int index = 0; index < MAX_DRIVER_SLOT; ++index)
        {
            dfPanel panel = this.m_ScrollPanel.AddPrefab(this.m_DriverItem) as dfPanel;
            DriverItem component = panel.GetComponent<DriverItem>();
            // Slot labels are shown as 1 to 5.
            component.Index.Text = (index + 1).ToString();
            this.mDriverList.Add(component);
        }
    }

    /// <summary>
    /// Loads the working copy only if there is none. Otherwise it redraws the existing copy, as it
    /// does after RefreshUI.
    /// </summary>
    private void SetDriversData()
    {
        if (this.DriversData == null)
        {
            SelectTankDriversUI.mMyTank = Lobby2.Instance.CurrentTank;
            this.DriversData = new List<Driver>(SelectTankDriversUI.mMyTank.Drivers);
            this.CurrentSerialIdList.Clear();
            foreach (Driver driver in this.DriversData)
                this.CurrentSerialIdList.Add(driver.SerialId);
        }
        this.mMaxDriversNumber = SelectTankDriversUI.mMyTank.DriverNum;
        // If the tank holds more drivers than DriverNum allows, the rows are left as they were.
        if (this.DriversData.Count > this.mMaxDriversNumber)
            return;
        // For example, DriverNum 3 with 2 drivers gives rows 0 and 1 with drivers and a blue
        // index, row 2 with the add panel and a gray index, and rows 3 and 4 hidden.
        for (int index = 0; index < MAX_DRIVER_SLOT; ++index)
        {
            if (index < this.DriversData.Count)
                this.mDriverList[index].SetDriverInfo(this.DriversData[index]);
            else
                this.mDriverList[index].RemoveDriverData();
            this.mDriverList[index].AddPanel.IsVisible = index >= this.DriversData.Count;
            this.mDriverList[index].DriverPanel.IsVisible = index < this.DriversData.Count;
            this.mDriverList[index].Index.Color = index >= this.DriversData.Count ? (UnityEngine.Color32)this.GRAY : (UnityEngine.Color32)this.BLUE;
            this.mDriverList[index].Panel.IsVisible = index < this.mMaxDriversNumber;
        }
        this.m_TankNameLabel.Text = dfGuiTools.GetLang(SelectTankDriversUI.mMyTank.Id);
        // UpdateProgressBar must run first, because its GetTank call refreshes the buffs and combo
        // that the next two calls read.
        this.UpdateProgressBar();
        this.SetActiveBuffInfo();
        this.SetComboBuffInfo();
    }

    /// <summary>
    /// Recomputes the tank with the working-copy drivers. Each bar gets the stat without the driver
    /// bonus and the full stat, so the drivers' share shows separately. For example, Armor 2400
    /// with ArmorByDriver 200 passes 2000 and 2400.
    /// </summary>
    private void UpdateProgressBar()
    {
        this.mDriversCalculator.GetTank(SelectTankDriversUI.mMyTank.Id, SelectTankDriversUI.mMyTank.ArmorLv, SelectTankDriversUI.mMyTank.PowerLv, SelectTankDriversUI.mMyTank.ReloadLv, SelectTankDriversUI.mMyTank.SpeedLv, SelectTankDriversUI.mMyTank.Skin, SelectTankDriversUI.mMyTank.Decals, SelectTankDriversUI.mMyTank.Paint, this.DriversData, SelectTankDriversUI.mMyTank.Durability);
        float amount1 = this.mDriversCalculator.Armor - this.mDriversCalculator.ArmorByDriver;
        float amount2 = this.mDriversCalculator.Power - this.mDriversCalculator.PowerByDriver;
        float amount3 = this.mDriversCalculator.Reload - this.mDriversCalculator.ReloadByDriver;
        float amount4 = this.mDriversCalculator.Speed - this.mDriversCalculator.SpeedByDriver;
        this.m_ArmorProgressBar.ShowSelectTankDrivers("tnk001", amount1, this.mDriversCalculator.Armor, 3000f, string.Empty);
        this.m_DamageProgressBar.ShowSelectTankDrivers("tnk002", amount2, this.mDriversCalculator.Power, 600f, string.Empty);
        this.m_ReloadProgressBar.ShowSelectTankDrivers("tnk003", amount3, this.mDriversCalculator.Reload, 8f, "s");
        this.m_SpeedProgressBar.ShowSelectTankDrivers("tnk004", amount4, this.mDriversCalculator.Speed, 70f, "km/h");
    }

    /// <summary>
    /// Destroys every buff label in the scroll panel and empties the whole map, including the combo
    /// label's entry, which SetComboBuffInfo sets again.
    /// </summary>
    private void ClearActiveBuff()
    {
        foreach (dfControl control in this.m_BuffScrollPanel.Controls)
        {
            dfLabel original = control as dfLabel;
            if (original != null)
            {
                original.Click -= new MouseEventHandler(this.OnBuffClick);
                UnityEngine.Object.Destroy(original);
            }
        }
        this.mActiveBuff.Clear();
    }

    private void SetActiveBuffInfo()
    {
        Dictionary<string, int> dictionary = this.mDriversCalculator.Buffs;
        this.ClearActiveBuff();
        foreach (KeyValuePair<string, int> keyValuePair in dictionary)
        {
            dfLabel original = this.m_BuffScrollPanel.AddPrefab(this.m_ActiveBuffPrefab) as dfLabel;
            if (original != null)
            {
                original.Text = dfGuiTools.GetLang(keyValuePair.Key);
                original.Click += new MouseEventHandler(this.OnBuffClick);
                this.mActiveBuff[original] = keyValuePair.Key;
                // A value of zero keeps the prefab's own color.
                if (keyValuePair.Value > 0)
                    original.Color = (UnityEngine.Color32)this.GREEN;
                else if (keyValuePair.Value < 0)
                    original.Color = (UnityEngine.Color32)this.RED;
            }
        }
    }

    /// <summary>
    /// Hides the combo label and blanks its key when no combo applies, so it can't be clicked.
    /// </summary>
    private void SetComboBuffInfo()
    {
        if (string.IsNullOrEmpty(this.mDriversCalculator.DriverComboBuff))
        {
            this.mActiveBuff[this.m_ComboBuffLabel] = string.Empty;
            this.m_ComboBuffLabel.IsVisible = false;
        }
        else
        {
            this.m_ComboBuffLabel.Text = dfGuiTools.GetLang(this.mDriversCalculator.DriverComboBuff);
            this.m_ComboBuffLabel.Color = (UnityEngine.Color32)this.GREEN;
            this.mActiveBuff[this.m_ComboBuffLabel] = this.mDriversCalculator.DriverComboBuff;
            this.m_ComboBuffLabel.IsVisible = true;
        }
    }

    private void OnBuffClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        dfLabel key = control as dfLabel;
        string text;
        if (!this.mActiveBuff.TryGetValue(key, out text) || string.IsNullOrEmpty(text))
            return;
        // The detail text is looked up under the buff key with "1" appended.
        ItemDetailUI.OpenUI(Localization2.Localize(text + "1"));
    }

    public void OnClickAllChange()
    {
        SoundMgr.ClickSound();
        this.SelfPanelVisible(false);
        this.mIsSelecting = true;
        // The picker gets the working copy and the slot limit, and calls RefreshUI with the new
        // list when it finishes.
        Lobby2.Instance.Driver.PickDrivers(this.DriversData, this.mMaxDriversNumber, new Action<List<Driver>>(this.RefreshUI), false);
    }

    /// <summary>
    /// Restores the panel, then ignores lists longer than five slots or identical to the current
    /// one. Otherwise it replaces the working copy, marks it dirty and redraws.
    /// </summary>
    public void RefreshUI(List<Driver> list)
    {
        this.SetDriver2Status(true);
        this.SelfPanelVisible(true);
        this.mIsSelecting = false;
        if (list.Count > MAX_DRIVER_SLOT || this.IsEqual(this.DriversData, list))
            return;
        this.DriversData.Clear();
        this.DriversData = new List<Driver>(list);
        SelectTankDriversUI.mIsDataCommit = true;
        this.SetDriversData();
    }

    /// <summary>
    /// Compares two lists by SerialId in order, so the same drivers in a different order count as a
    /// change.
    /// </summary>
    private bool IsEqual(List<Driver> list1, List<Driver> list2)
    {
        bool flag = true;
        if (list1.Count == list2.Count)
        {
            for (int index = 0; index < list1.Count; ++index)
            {
                if (list1[index].SerialId != list2[index].SerialId)
                {
                    flag = false;
                    break;
                }
            }
        }
        else
            flag = false;
        return flag;
    }

    private void OpenDriversOverviewUI(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        // The panel is hidden only if the overview actually opened; Show reverses this when the
        // overview is closed.
        if (DriversOverviewUI.Open(this.DriversData, MAX_DRIVER_SLOT))
        {
            this.m_SelectTankDriversPanel.IsVisible = false;
            this.SetTabStatus(false);
        }
    }

    private void BackSelectDriverUI(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundMgr.ClickSound();
        SelectTankDriversUI.Close();
    }

    public void ShowDriverDetail(Driver driver)
    {
        if (driver == null)
            return;
        SoundMgr.ClickSound();
        // mDetailCallback set below is what routes the next Close to the detail view.
        SelectTankDriversUI.mIsShowDetail = false;
        this.SelfPanelVisible(false);
        if (Lobby2.Instance.IsLobbyV2)
            Lobby2.Instance.BackPanelTween.Hide(false);
        this.mDetailCallback = DriverDetail.OpenDetailView(driver, new Action<string>(this.OnShowDriverDetailBack));
    }

    /// <summary>
    /// Called by the detail view on return; it restores the lobby back panel and this panel and
    /// clears the closer.
    /// </summary>
    public void OnShowDriverDetailBack(string Id)
    {
        if (Lobby2.Instance.IsLobbyV2)
            Lobby2.Instance.BackPanelTween.Show(false);
        SelectTankDriversUI.mIsShowDetail = true;
        this.SetDriver2Status(true);
        this.SelfPanelVisible(true);
        this.mDetailCallback = null;
    }

    /// <summary>
    /// Showing the panel also hides the lobby tweens again.
    /// </summary>
    private void SelfPanelVisible(bool visible)
    {
        if (visible)
        {
            this.Container.Show();
            this.LobbyUITweensProcess(false);
        }
        else
            this.Container.Hide();
    }

    /// <summary>
    /// While the panel is visible, the lobby driver control is shown and its own driver list and
    /// filter button are hidden; hiding does the reverse.
    /// </summary>
    private void SetDriver2Status(bool visible)
    {
        Lobby2.Instance.Driver.Control.IsVisible = visible;
        Lobby2.Instance.Driver.ScrollPanel.IsVisible = !visible;
        DriverFilterBtn.Instance.FilterBtnShow(!visible);
    }

    /// <summary>
    /// In the selection state the Overview button is enabled; in the overview state the select
    /// button is enabled instead.
    /// </summary>
    private void SetTabStatus(bool isSelectState)
    {
        if (isSelectState)
        {
            this.m_OverviewButton.Enable();
            this.m_SelectDriverButton.Disable();
        }
        else
        {
            this.m_OverviewButton.Disable();
            this.m_SelectDriverButton.Enable();
        }
    }
}
