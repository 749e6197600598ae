/*
 * Drives a recruitment popup with two modes, elite and normal, whose labels and buttons are filled
 * by a per-mode layout action. The static Instance lazily loads the prefab under the lobby's
 * driver control, and the prefab's Awake assigns the singleton, so Instance stays null if the
 * lobby, that control or the prefab is missing. A recruit button opens a confirmation box;
 * confirming sends a driver_lottery socket command with a numeric code and locks the close path
 * until the reply arrives through OnDriverLottery. A successful reply hides the lobby UI and hands
 * the drivers to the recruit flow, and CloseRecruitStage tears that down and unlocks. Money
 * updates re-run the current layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RecruitMenuUI : MonoBehaviour, IPopBecameTop
{
    /// <summary>
    /// Used twice: as the divisor that turns the recruitment value into a recruit count, and as the
    /// cash threshold in ExtendSpace.
    /// </summary>
    private const int EXTEND_DRIVER_COLD = 10;
    private const string DRIVER_FULL_CODE = "10062";
    /// <summary>
    /// Compared with the lottery error message to decide whether to open the purchase UI, and used
    /// as a localization key in ExtendSpace.
    /// </summary>
    private const string MONEY_NOT_ENOUGH = "10023";

    /// <summary>
    /// Values sent as the driver_lottery argument; OnRecruitMulti and OnRecruitOnce pick one from
    /// the mode and, for elite single recruits, from HasRecruitNum.
    /// </summary>
    private const int CODE_ELITE_MUTLI = 5;
    private const int CODE_ELITE_ONCE = 3;
    private const int CODE_GENERAL_MUTLI = 2;
    private const int CODE_GENERAL_ONCE = 1;
    private const int CODE_RECRUIT_COST = 4;

    private static RecruitMenuUI mInstance;

    [SerializeField]
    dfPanel m_SelfPanel;
    /// <summary>
    /// Close callback for a child popup; while set, ClosePanel closes that child instead of this
    /// panel.
    /// </summary>
    private Func<bool> mCloseChildFunc;

    [SerializeField]
    dfSprite m_TitleSp;
    [SerializeField]
    dfLabel m_TitleLabel;

    [SerializeField]
    dfSlicedSprite m_RecruitCostBar;
    [SerializeField]
    dfLabel m_RecruitCostLabel;
    [SerializeField]
    dfLabel m_ContentLabel;

    [SerializeField]
    dfButton m_RecruitMulti;
    [SerializeField]
    dfButton m_RecruitOnce;

    [SerializeField]
    dfLabel m_MultiDescriptionLabel;
    [SerializeField]
    dfLabel m_OnceDescriptionLabel;

    private RecruitType mRecruitType;
    /// <summary>
    /// Set from sending a lottery command until its reply and again for the whole recruit stage;
    /// while set, ClosePanel refuses to close.
    /// </summary>
    private bool mLockCallback;
    /// <summary>
    /// When set, the panel hides as soon as a lottery command is sent.
    /// </summary>
    private bool mCloseAfterRecruit;

    /// <summary>
    /// Filled in Awake; SetLayout does nothing for a mode with no entry.
    /// </summary>
    private Dictionary<RecruitType, Action> mRecruitLayoutMap = new Dictionary<RecruitType, Action>();

    public enum RecruitType
    {
        Elite,
        Normal
    }

    private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitMenuUI";
    public static RecruitMenuUI Instance {
        get {
            if (mInstance == null) {
                InstanceUI ();
            }
            return mInstance;
        }
        private set {
            mInstance = value;
        }
    }

    /// <summary>
    /// Returns the Close delegate so the caller can close the panel later, or null when the panel
    /// could not be created.
    /// </summary>
    public static Func<bool> Open (RecruitType recruitType, bool closeAfterRecruit = false)
    {
        if (Instance != null) {
            Instance.OpenPanel (recruitType);
            Instance.mCloseAfterRecruit = closeAfterRecruit;
            return Close;
        }
        return null;
    }

    /// <summary>
    /// Runs when this popup is on top again: forgets any child closer and re-shows the panel.
    /// </summary>
    public void OnBecameTop ()
    {
        mCloseChildFunc = null;
        m_SelfPanel.Show ();
    }

    /// <summary>
    /// Returns true only when the panel actually hid.
    /// </summary>
    private static bool Close ()
    {
        return Instance.ClosePanel ();
    }

    private static void InstanceUI ()
    {
        dfControl driverPortal = null;
        if (Lobby2.Instance != null) {
            driverPortal = Lobby2.Instance.Driver.Control;
        }
        if (driverPortal == null) {
            return;
        }

        GameObject obj = Resources.Load (PREFAB_PATH, typeof(GameObject)) as GameObject;
        if (obj == null) {
            return;
        }

        driverPortal.AddPrefab (obj);
    }

    private void OpenPanel (RecruitType recruitType)
    {
        mRecruitType = recruitType;
        SetLayout ();
        m_SelfPanel.Show ();
        m_SelfPanel.BringToFront ();
    }

    /// <summary>
    /// Returns false while locked, or when only a child popup was handled; a child closer returning
    /// false keeps both the child and this panel open.
    /// </summary>
    private bool ClosePanel ()
    {
        if (mLockCallback) {
            return false;
        }

        if (mCloseChildFunc != null) {
            bool closePopup = mCloseChildFunc.Invoke ();
            if (closePopup) {
                mCloseChildFunc = null;
                this.OnBecameTop ();
            }
            return false;
        }

        m_SelfPanel.Hide ();
        return true;
    }

    private int RecruitCost {
        get {
            return Client.Instance.SessionInfo.Recruitment;
        }
    }

    private int RecruitNum {
        get {
            // Integer division runs before FloorToInt, so a recruitment value of 25 gives 2 and 9
            // gives 0.
            return Mathf.FloorToInt (RecruitCost / EXTEND_DRIVER_COLD);
        }
    }

    private bool HasRecruitNum {
        get {
            return RecruitNum > 0;
        }
    }

    public bool IsElite {
        get {
            return mRecruitType == RecruitType.Elite;
        }
    }

    /// <summary>
    /// Registers the singleton, the per-mode layouts, the button handlers and the client money and
    /// lottery events; OnDestroy removes each of these again.
    /// </summary>
    void Awake ()
    {
        Instance = this;

        mRecruitLayoutMap.Add (RecruitType.Elite, LayoutRecruitElite);
        mRecruitLayoutMap.Add (RecruitType.Normal, LayoutRecruitGeneral);

        m_RecruitMulti.Click += OnRecruitMulti;
        m_RecruitOnce.Click += OnRecruitOnce;

        Client.Instance.OnUpdateMoney += OnUpdateMoney;
        Client.Instance.OnDriverLottery += OnDriverLottery;
    }

    void OnDestroy() 
    {
        Instance = null;

        Client.Instance.OnUpdateMoney -= OnUpdateMoney;
        Client.Instance.OnDriverLottery -= OnDriverLottery;

        m_RecruitMulti.Click -= OnRecruitMulti;
        m_RecruitOnce.Click -= OnRecruitOnce;
    }

    /// <summary>
    /// Re-runs the current layout so the cost bar and the recruit count follow the new totals.
    /// </summary>
    void OnUpdateMoney()
    {
        SetLayout();
    }

    private void SetLayout()
    {
        Action layout;
        if (!mRecruitLayoutMap.TryGetValue(mRecruitType, out layout))
        {
            return;
        }
        layout();
    }

    private void LayoutRecruitElite()
    {
        m_TitleSp.SpriteName = "icon_elite";
        m_TitleLabel.Text = Localization2.GetLang("drv002");

        // The localized template receives the raw recruitment value.
        m_ContentLabel.Text = string.Format(Localization2.GetLang("drv007"), RecruitCost);
        m_MultiDescriptionLabel.Text = Localization2.GetLang("drv050");
        m_OnceDescriptionLabel.Text = GetEliteOnceDescription();

        m_RecruitMulti.Text = Localization2.GetLang("drv010");
        m_RecruitOnce.Text = Localization2.GetLang("drv009");

        ShowRecruitCostBar(true);
    }

    /// <summary>
    /// With a recruitment value of 30 the count is 3 and the count template is used; below 10 the
    /// fallback text is shown.
    /// </summary>
    private string GetEliteOnceDescription()
    {
        if (HasRecruitNum)
        {
            return string.Format(Localization2.GetLang("drv006"), RecruitNum);
        }
        else
        {
            return Localization2.GetLang("drv049");
        }
    }

    private void LayoutRecruitGeneral()
    {
        m_TitleSp.SpriteName = "icon_regular";
        m_TitleLabel.Text = Localization2.GetLang("drv003");

        m_ContentLabel.Text = Localization2.GetLang("drv008");
        m_MultiDescriptionLabel.Text = Localization2.GetLang("drv052");
        m_OnceDescriptionLabel.Text = Localization2.GetLang("drv051");

        m_RecruitMulti.Text = Localization2.GetLang("drv011");
        m_RecruitOnce.Text = Localization2.GetLang("drv009");

        ShowRecruitCostBar(false);
    }

    private void ShowRecruitCostBar(bool show)
    {
        m_RecruitCostLabel.Text = show ? RecruitCost.ToString() : string.Empty;
        m_RecruitCostLabel.IsVisible = show;
        m_RecruitCostBar.IsVisible = show;
    }

    /// <summary>
    /// Only the confirmation box's accept callback sends the command; cancelling sends nothing.
    /// </summary>
    private void OnRecruitMulti(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundEffectManager.ClickSound();

        switch (mRecruitType)
        {
            case RecruitType.Elite:
                CheckBoxUI.OpenCheckBox(Localization2.GetLang("drv056"),
                    Localization2.GetLang("drv057"),
                    delegate { SendLotteryCommand(CODE_ELITE_MUTLI); },
                    null);
                break;
            case RecruitType.Normal:
                CheckBoxUI.OpenCheckBox(Localization2.GetLang("drv056"),
                    Localization2.GetLang("drv058"),
                    delegate { SendLotteryCommand(CODE_GENERAL_MUTLI); },
                    null);
                break;
        }
    }

    private void OnRecruitOnce(dfControl control, dfMouseEventArgs mouseEvent)
    {
        SoundEffectManager.ClickSound();

        switch (mRecruitType)
        {
            case RecruitType.Elite:
                // With at least one recruit available the code 4 command is sent, otherwise the
                // code 3 command.
                if (HasRecruitNum)
                {
                    CheckBoxUI.OpenCheckBox(Localization2.GetLang("drv056"),
                    Localization2.GetLang("drv059"),
                    delegate { SendLotteryCommand(CODE_RECRUIT_COST); },
                    null);
                }
                else
                {
                    CheckBoxUI.OpenCheckBox(Localization2.GetLang("drv056"),
                    Localization2.GetLang("drv060"),
                    delegate { SendLotteryCommand(CODE_ELITE_ONCE); },
                    null);
                }
                break;
            case RecruitType.Normal:
                CheckBoxUI.OpenCheckBox(Localization2.GetLang("drv056"),
                    Localization2.GetLang("drv061"),
                    delegate { SendLotteryCommand(CODE_GENERAL_ONCE); },
                    null);
                break;
        }
    }

    /// <summary>
    /// Locks closing, shows a progress box and pauses the marquee before sending, e.g. code 5
    /// becomes driver_lottery ["5"]; OnDriverLottery undoes all three.
    /// </summary>
    private void SendLotteryCommand(int code)
    {
        mLockCallback = true;

        ProcessUI.Open(Localization2.GetLang("drv054"));
        SetAnnounce(false);
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("driver_lottery [\"{0}\"]", code));

        // Hiding here does not clear the lock; only the lottery reply does.
        if (mCloseAfterRecruit)
        {
            m_SelfPanel.Hide();
        }
    }

    /// <summary>
    /// Return code 0 is a server error carrying errMsg, 1 is success with the drawn drivers, 2
    /// means driver space is full, and any other code gets a generic message.
    /// </summary>
    private void OnDriverLottery(int returnCode, Ixvirex.Tank.UI.V3.DriverData[] drivers, int currency, string errMsg)
    {
        mLockCallback = false;
        ProcessUI.Close();
        switch (returnCode)
        {
            case 0:
                LobbyAlert.AddMessage(
                    Ixvirex.CommonTools.GetErrorLang(errMsg, "10054"));
                SetAnnounce(true);

                // A not-enough-money error sends the player to the purchase UI as well as showing
                // the alert.
                if (errMsg == MONEY_NOT_ENOUGH)
                {
                    OpenIap();
                }
                break;
            case 1:
                OpenRecruitStage(drivers);
                break;
            case 2:
                SetAnnounce(true);
                WarnSpaceFull();
                break;
            default:
                LobbyAlert.AddMessage(Localization2.GetLang("10054"));
                SetAnnounce(true);
                break;
        }
    }

    /// <summary>
    /// Confirming tries to buy more driver space and cancelling goes to the driver screen; the box
    /// then loses its back-button callback and gets new button labels.
    /// </summary>
    private void WarnSpaceFull()
    {
        Localization2 lang = Localization2.instance;
        CheckBoxUI.OpenCheckBox(lang.Get(DRIVER_FULL_CODE),
            lang.Get("drv014"),
            ExtendSpace,
            Ixvirex.Tank.UI.V3.RecruitMenuUGUI.MarshalDriver);
        CheckBoxUI.CancelBackCallback();
        CheckBoxUI.ChangeBtnText(lang.Get("drv015"), lang.Get("drv055"));
    }

    private void ExtendSpace()
    {
        var sessionInfo = Client.Instance.SessionInfo;
        // With 9 cash this shows the alert and the purchase UI; with 10 or more it sends
        // buy_driver_space.
        if (sessionInfo.Cash < EXTEND_DRIVER_COLD)
        {
            LobbyAlert.AddMessage(Localization2.GetLang(MONEY_NOT_ENOUGH));
            OpenIap();
        }
        else
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("buy_driver_space");
        }
    }

    /// <summary>
    /// Opens the user panel and passes the delegate from IapUI.Open as its close callback.
    /// </summary>
    private void OpenIap()
    {
        Lobby2.Instance.SysMenu2.OpenUserInteractivePanel(true);
        Lobby2.Instance.SysMenu2.SetCloseCallback(IapUI.Open());
    }

    private void OpenRecruitStage(Ixvirex.Tank.UI.V3.DriverData[] drivers)
    {
        // Relocks so the menu cannot be closed while the recruit stage runs; CloseRecruitStage
        // clears it.
        mLockCallback = true;

        ShowLobbyUI(false);
        RecruitFlowMgr.Open(drivers);
    }

    /// <summary>
    /// Closes the flow, results and stage, restores lobby objects and UI, resumes the marquee, and
    /// only then unlocks.
    /// </summary>
    public void CloseRecruitStage()
    {
        RecruitFlowMgr.Close();
        RecruitResultUI.Close();
        RecruitStageMgr.Remove();

        FrontPageCamera.Instance.RestoreLobbyObjects();
        ShowLobbyUI(true);
        SetAnnounce(true);
        mLockCallback = false;
    }

    /// <summary>
    /// Toggles the whole lobby root panel, not just this menu.
    /// </summary>
    public static void ShowLobbyUI(bool visible)
    {
        Lobby2.Instance.Panels.RootPanel.IsVisible = visible;
    }

    private static void SetAnnounce(bool enable)
    {
        AnnounceMarquee.ControlPlay(enable);
    }
}
