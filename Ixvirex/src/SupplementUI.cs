/*
 * Popup that lets the player refill the session's Rob count with cash. Showing it registers with
 * PopManager2 for back handling and asks the server for the price with count_renew_rob_by_cash;
 * the reply sets CostGold and refreshes the buy button. Buying sends renew_rob_by_cash when cash
 * covers the price and otherwise opens the purchase UI, and the reply either closes the user panel
 * or re-enables the button. A current Rob update re-queries the price while the panel is visible.
 */
using UnityEngine;
using System;
using Ixvirex.Networking;

public class SupplementUI : MonoBehaviour, IPopBackClickHandler
{
    private static SupplementUI mInstance = null;
    public static SupplementUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                InstanceInboxUI();
            }
            return mInstance;
        }
        private set
        {
            mInstance = value;
        }
    }

    [SerializeField]
    dfPanel m_SelfPanel;

    [SerializeField]
    dfButton m_BuyBtn;
    [SerializeField]
    dfLabel m_TitleLabel;
    [SerializeField]
    dfLabel m_MessageLabel;

    /// <summary>
    /// Price from the last count reply; 0 until the first reply arrives.
    /// </summary>
    int CostGold = 0;
    string mBtnText = string.Empty;

    /// <summary>
    /// Returns the Close delegate for the caller, or null when the panel could not be created.
    /// </summary>
    public static Func<bool> Open()
    {
        if (Instance != null)
        {
            Instance.Show(true);
            return Close;
        }
        return null;
    }

    public bool OnBackClick()
    {
        return Close();
    }

    private static bool Close()
    {
        Instance.Show(false);
        return true;
    }

    /// <summary>
    /// Adds the prefab under the lobby's user panel; without a lobby, that panel or the prefab,
    /// Instance stays null.
    /// </summary>
    private static void InstanceInboxUI()
    {
        IDFControlHost host = null;
        if (Lobby2.Instance != null)
        {
            host = Lobby2.Instance.Panels.UserInteractivePanel;
        }
        if (host == null)
        {
            return;
        }

        GameObject uiPrefab = Resources.Load("Prefab/Supplement/SupplementUI", typeof(GameObject)) as GameObject;
        if (uiPrefab == null)
        {
            return;
        }
        host.AddPrefab(uiPrefab);
    }

    private bool GoldNotEnough
    {
        get
        {
            // With 40 cash and a price of 50 this is true and the button turns to the warning
            // sprite.
            return OwnGold < CostGold;
        }
    }

    private int OwnGold
    {
        get
        {
            var sessionInfo = Client.Instance.SessionInfo;
            // Counts as 0 cash when there is no session.
            return sessionInfo != null ? sessionInfo.Cash : 0;
        }
    }

    void Awake()
    {
        Instance = this;

        m_BuyBtn.Click += OnBuyClick;

        Client.Instance.OnCurrentRob += OnCurrentRob;
        Client.Instance.OnRenewRobResult += OnRenewRobResult;
        Client.Instance.OnCountRenewRobResult += OnCountRenewRobResult;

    }

    void Start()
    {
        // The message is two localized strings joined together, and the button caption is cached
        // for BuyBtnStatusUpdate to format.
        m_MessageLabel.Text = dfGuiTools.GetLang("inf002") + dfGuiTools.GetLang("inf003");
        mBtnText = dfGuiTools.GetLang("btn031");
        BuyBtnStatusUpdate();
    }

    void OnDestroy()
    {
        Instance = null;

        m_BuyBtn.Click -= OnBuyClick;

        Client.Instance.OnCurrentRob -= OnCurrentRob;
        Client.Instance.OnRenewRobResult -= OnRenewRobResult;
        Client.Instance.OnCountRenewRobResult -= OnCountRenewRobResult;
    }

    /// <summary>
    /// Registers with or removes from PopManager2 to match visibility; every show also asks for a
    /// new price.
    /// </summary>
    private void Show(bool visible)
    {
        m_SelfPanel.IsVisible = visible;
        if (visible) {
            PopManager2.Register(m_SelfPanel, this);
            SendCountRenewRob();
        } else {
            PopManager2.Remove(this);
        }
    }

    private void BuyBtnStatusUpdate()
    {
        var sessionInfo = Client.Instance.SessionInfo;
        if (sessionInfo == null)
        {
            return;
        }
        int magnet = sessionInfo.Rob;
        int magnetMax = sessionInfo.RobMax;
        // Rob 3 of RobMax 5 shows an enabled button priced at CostGold; at 5 of 5 the button is
        // disabled and hidden.
        bool magnetNotFull = magnet < magnetMax;
        if (magnetNotFull)
        {
            m_BuyBtn.BackgroundSprite = GoldNotEnough ? "btn_warning" : "common_btn2";
            m_BuyBtn.Text = string.Format("{0} {1} {2}", mBtnText, "[sprite \"lobby_goldcoin\"]", CostGold);
            m_BuyBtn.Enable();
            m_BuyBtn.Show();
        }
        else
        {
            m_BuyBtn.Disable();
            m_BuyBtn.Hide();
            StopAllCoroutines();
        }
    }

    private void OnBuyClick(dfControl control, dfMouseEventArgs mouseEvent)
    {
        FillMagnet();
    }

    private void FillMagnet()
    {
        // Lacking cash closes this panel's host and opens the purchase UI instead of sending
        // anything.
        if (GoldNotEnough)
        {
            Lobby2.Instance.SysMenu2.CloseUserInteractive();
            Lobby2.Instance.SysMenu2.OpenIapUI();
        }
        else
        {
            // Disabled until OnRenewRobResult arrives so the request cannot be sent twice.
            m_BuyBtn.Disable();
            SendRenewRob();
        }
    }

    private void OnCurrentRob()
    {
        if (m_SelfPanel.IsVisible)
        {
            SendCountRenewRob();
        }
    }

    private void SendCountRenewRob()
    {
        NetworkManager.Instance.WriteSocket("count_renew_rob_by_cash");
    }

    /// <summary>
    /// On success the result is read as the price; on failure it is shown as a localized alert key.
    /// </summary>
    private void OnCountRenewRobResult(bool success, string result)
    {
        if (success)
        {
            CostGold = Ixvirex.Utility.ConvertToInt32(result, 0);
            BuyBtnStatusUpdate();
        }
        else
        {
            LobbyAlert.AddMessage(dfGuiTools.GetLang(result));
        }
    }

    private void SendRenewRob()
    {
        NetworkManager.Instance.WriteSocket("renew_rob_by_cash");
    }

    /// <summary>
    /// Success closes the user panel and shows a confirmation; failure re-enables the button and
    /// shows the server's message.
    /// </summary>
    private void OnRenewRobResult(bool success, string msg)
    {
        if (success)
        {
            Lobby2.Instance.SysMenu2.CloseUserInteractive();
            LobbyAlert.AddMessage(dfGuiTools.GetLang("inf058"));
        }
        else
        {
            m_BuyBtn.Enable();
            LobbyAlert.AddMessage(dfGuiTools.GetLang(msg));
        }
    }
}
