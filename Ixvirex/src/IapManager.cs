/*
 * A lazily created singleton that runs the in-app purchase screen. Open shows the panel, registers
 * it with PopManager2, starts the countdowns and returns Close for the caller. On Start it uses
 * the cached catalog, or it shows a progress overlay and sends request_bill_options. The reply
 * comes back through ReceiveStoreListForAndroid, which builds IapDatabase and links the selector
 * to the menu. While the coupon dialog is open, its close function sits in mCloseChildFunc, and
 * close or back requests go to it first. OnDestroy clears the singleton and the catalog.
 */
using UnityEngine;
using Ixvirex;
using Ixvirex.Networking;

public class IapManager : MonoBehaviour, IPopBackClickHandler, IPopBecameTop
{
    private const string PREFAB_PATH = "Prefab/UI/Iap/IapUI2";

    private static IapManager mInstance = null;
    public static IapManager Instance
    {
        get
        {
            // Stays null when there is no lobby host or prefab, so callers such as Open then
            // throw.
            if (mInstance == null)
            {
                // InstanceUI does not assign the field; it relies on the new prefab's Awake
                // setting Instance during AddPrefab.
                InstanceUI();
            }
            return mInstance;
        }
        private set { mInstance = value; }
    }

    [SerializeField]
    private dfPanel m_SelfPanel;

    private System.Func<bool> mCloseChildFunc;

    [SerializeField]
    private IapMenu m_IapMenu;
    [SerializeField]
    private IapContent m_IapContent;
    [SerializeField]
    private IapSelector m_IapSelector;
    [SerializeField]
    private CountdownUI m_ExpUI;
    [SerializeField]
    private CountdownUI m_MagnetUI;
    [SerializeField]
    private IapCouponTip m_IapCouponTip;

    private int PaymentIndex { get { return m_IapSelector.PaymentIndex; } }

    public static System.Func<bool> Open()
    {
        Instance.OpenPanel();
        return Close;
    }

    /// <summary>
    /// Returns true only when the panel actually closed.
    /// </summary>
    public bool OnBackClick()
    {
        return Close();
    }

    public void OnBecameTop()
    {
        // Called when the coupon dialog closes; drops the child and shows this panel again.
        mCloseChildFunc = null;
        m_SelfPanel.Show();
    }

    private static bool Close()
    {
        return Instance.ClosePanel();
    }

    private static void InstanceUI()
    {
        IDFControlHost uiHost = null;
        if (Lobby2.Instance != null)
        {
            uiHost = Lobby2.Instance.Panels.UserInteractivePanel;
        }

        if (uiHost == null)
        {
            return;
        }

        var prefab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            return;
        }

        // The prefab is added to the lobby's user panel and stretched to fill it.
        var ui = uiHost.AddPrefab(prefab);
        ui.FitToParent();
    }

    private void OpenPanel()
    {
        m_SelfPanel.Show();
        PopManager2.Register(m_SelfPanel, this);

        SetCountdown(true);
    }

    private bool ClosePanel()
    {
        // While a child dialog is open, a close request goes to the child; this panel reappears if
        // the child closed, and returns false either way.
        if (mCloseChildFunc != null)
        {
            var canClose = mCloseChildFunc();
            if (canClose)
            {
                mCloseChildFunc = null;
                OnBecameTop();
            }
            return false;
        }

        m_SelfPanel.Hide();
        PopManager2.Remove(this);

        SetCountdown(false);

        return true;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // HasData is true only if a catalog was built and not removed since.
        if (IapDatabase.HasData)
        {
            Initial();
        }
        else
        {
            // The overlay is closed by ReceiveStoreListForAndroid or AnalyticBillDoneForAndroid.
            ProcessUI.Open("取得資料儲值列表");
            GetPayItems();
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        m_IapSelector.SelectedIndexChanged -= OnIapSelectorChanged;
        // Clearing the catalog means the next instance requests the list again.
        IapDatabase.RemoveData();
    }

    #region Analytic JSON Message

    public static void ReceiveStoreListForAndroid(object[] objs)
    {
        ProcessUI.Close();
        // The catalog must exist before Initial, because the selector reads PaymentIconItems.
        IapDatabase.Initial(objs);
        Instance.Initial();
    }
    
    private void Initial()
    {
        // Items and the first selection are set up before subscribing, so that first selection
        // does not also arrive through the event.
        m_IapSelector.UpdateItems();
        SetIapSelected(PaymentIndex);
        m_IapSelector.SelectedIndexChanged += OnIapSelectorChanged;
    }

    public static void AnalyticBillDoneForAndroid(object[] objs)
    {
        ProcessUI.Close();
        // The first element is the status; a value that cannot be converted becomes -1.
        var statusCode = Utility.ConvertToInt32(objs[0], -1);
        switch (statusCode)
        {
            case -1:
                Debug.LogError("儲值失敗!");
                break;
            // 54 and 999 fall into a branch that logs nothing.
            case 54:
            case 999:
                break;
            default:
                Debug.LogError("未知的儲值失敗!");
                break;
        }
    }
    #endregion

    private void OnIapSelectorChanged(dfControl control, int paymentIndex)
    {
        SetIapSelected(paymentIndex);
    }

    private void SetIapSelected(int paymentIndex)
    {
        m_IapMenu.PaymentSelectedChanged(paymentIndex);
    }

    #region TopDown!
    private void SetCountdown(bool visible)
    {
        SetExpCountdown(visible);
        SetMagentCountdown(visible);
        SetCouponCountdown(visible);
    }

    private void SetExpCountdown(bool visible)
    {
        // VipExpire is converted to local time; the countdown runs only if it lies ahead, and it
        // hides itself when it ends.
        var date = Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime();
        if (visible && date > System.DateTime.Now)
        {
            m_ExpUI.Countdown(date, () => {
                m_ExpUI.Hide();
            });
        }
        else
        {
            m_ExpUI.Hide();
        }
    }

    private void SetMagentCountdown(bool visible)
    {
        // The magnet countdown is hidden whatever visible is.
        m_MagnetUI.Hide();
    }

    private void SetCouponCountdown(bool visible)
    {
        m_IapCouponTip.SetVisible(visible, OpenCouponUI);
    }

    private void OpenCouponUI()
    {
        m_SelfPanel.Hide();
        // This panel stays hidden while the coupon dialog is open; the stored close function sends
        // later close requests to it.
        mCloseChildFunc = CouponUI.Open(CouponUI.ButtonNum.One);
    }

    private static void GetPayItems()
    {
        // Sends the platform's payment bits as a one-element array.
        var code = string.Format("request_bill_options [\"{0}\"]", Platform.getPaymentBits());
        NetworkManager.Instance.WriteSocket(code);
    }
    #endregion
}
