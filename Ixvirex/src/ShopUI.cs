/*
 * Runs the shop screen as a singleton state machine. Setting Mode shows and hides the menu,
 * content, popup and complete panels and the top buttons. A menu click builds pooled product cards
 * from Client.Instance.StoreInfo and sizes the page dots to match; cards then open item or tank
 * popups. Purchase results arrive through a Client event and lead either to the Complete page or
 * to an error dialog. The subscriptions made in Awake are removed in OnDestroy.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;

public class ShopUI : MonoSingleton<ShopUI>
{
    public enum PageMode
    {
        Menu,
        Content,
        Tank,
        Item,
        Complete
    }

    /// <summary>
    /// Backing field for Mode; write it only through Mode so that the panels and buttons stay in
    /// step.
    /// </summary>
    PageMode mMode;

    /// <summary>
    /// When true, ShopTip shows nothing; Awake resets it to false.
    /// </summary>
    public bool LookShopTip = false;

    public UIButton m_ToLobbyBtn = null;
    public UIButton m_ToGarageBtn = null;
    public UIButton m_ToPrev = null;

    public UIButton m_AD_FreeGold = null;
    public UIButton m_AD_FreeGold_2 = null;
    public GameObject m_AD_Panel = null;

    public GameObject m_MenuScroll = null;
    public GameObject m_MenuListRoot = null;

    public GameObject m_ContentScrollPanel = null;
    public GameObject m_ContentGrid = null;
    public ShopProductPageMgr m_ContentPage = null;
    public GameObject m_Product = null;
    
    public Transform m_PopPanel = null;
    public Transform m_PopItem = null;
    public Transform m_PopTank = null;    

    public Transform m_CompletePanel = null;

    /// <summary>
    /// Set by a successful purchase and consumed once by the garage button, which then asks for
    /// fresh garage info.
    /// </summary>
    bool mUpdateGarageInfo = false;
    /// <summary>
    /// Number of cards placed in the current build, and so the index of the next pooled card to
    /// reuse.
    /// </summary>
    int mProductPoint;

    /// <summary>
    /// Pool of product card objects reused across builds and destroyed by RmoveAllTanks.
    /// </summary>
    List<GameObject> mProductList = new List<GameObject>();
    
    protected override void Awake()
    {
        base.Awake();
        LookShopTip = false;
        // Paired with the removals in OnDestroy so that Client events never call into a destroyed
        // shop.
        Client.Instance.OnStoreBuyComplete += vOnStoreBuyComplete;
        Client.Instance.OnShopTip += ShopTip;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Client.Instance.OnStoreBuyComplete -= vOnStoreBuyComplete;
        Client.Instance.OnShopTip -= ShopTip;
    }

    void OnEnable()
    {
        // Each opening starts at the menu, which also destroys the card pool through the Mode
        // setter.
        Mode = PageMode.Menu;
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_store_info");
        // The escape key goes through the same back-stack logic as the back button.
        LobbyRoot.OnEscapeClick = () => vOnPrevBtnEvnet(null);
    }

    void OnDisable()
    {
        LobbyRoot.OnEscapeClick = null;
    }

    void Start()
    {
        vRegistUIListener();

        UIPanel panel = null;
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        if (root != null)
        {
            if (m_MenuScroll != null)
            {
                panel = m_MenuScroll.GetComponent<UIPanel>();
                if (panel != null)
                {
                    Vector4 clipRange = panel.clipRange;
                    panel.clipping = UIDrawCall.Clipping.AlphaClip;
                    // Multiplying by pixelSizeAdjustment converts the screen width into UI units,
                    // so the clip covers the full width around a centre of 0,0.
                    panel.clipRange = new Vector4(0, 0, Screen.width * root.pixelSizeAdjustment, Screen.height);
                }
            }
            if (m_ContentScrollPanel != null)
            {
                panel = m_ContentScrollPanel.GetComponent<UIPanel>();
                if (panel != null)
                {
                    panel.clipRange = new Vector4(0, 0, Screen.width * root.pixelSizeAdjustment, Screen.height);
                }
            }
        }
    }

    void vRegistUIListener()
    {
        UIEventListener.Get(m_ToLobbyBtn.gameObject).onClick += vOnToLobbyBtnEvent;
        UIEventListener.Get(m_ToGarageBtn.gameObject).onClick += vOnToGarageBtnEvent;
        UIEventListener.Get(m_ToPrev.gameObject).onClick += vOnPrevBtnEvnet;

        UIEventListener.Get(m_AD_FreeGold.gameObject).onClick += vAD_Tapjoy;
        UIEventListener.Get(m_AD_FreeGold_2.gameObject).onClick += vAD_Sponsorpay;

        ShopMenuItem[] menuItems = m_MenuListRoot.GetComponentsInChildren<ShopMenuItem>();
        foreach (ShopMenuItem item in menuItems)
        {
            UIEventListener.Get(item.gameObject).onClick += vOnMenuClick;
        }
    }

    /// <summary>
    /// State 0 shows the server error for msg in a dialog, state 1 moves to the Complete page, and
    /// any other state is ignored.
    /// </summary>
    void vOnStoreBuyComplete(int state, string msg = "")
    {
        switch (state)
        {
            case 0:
                string title = Localization2.instance.Get("dlg0010");
                string desc = CommonTools.ServerErrorCode(msg);
                string button = Localization2.instance.Get("dlg0259");
                MessageUI.Show(title, desc, button);
                break;
            case 1:
                mUpdateGarageInfo = true;
                Mode = PageMode.Complete;
                break;
        }
    }

    void SetScrollPanel()
    {
        if (m_MenuScroll == null || LobbyRoot.Instance == null)
            return;
        
        var panel = m_MenuScroll.GetComponent<UIPanel>();
        if (panel != null)
        {
            var clipRange = panel.clipRange;
            panel.clipping = UIDrawCall.Clipping.AlphaClip;
            // Changes only the clip width, 50 units narrower than the scaled screen width; the
            // centre and height are kept.
            clipRange.z = Screen.width * LobbyRoot.Instance.uiroot.pixelSizeAdjustment - 50;
            panel.clipRange = clipRange;
        }
    }

    void vAD_Tapjoy(GameObject go)
    {
        Funnel.Log(Funnel.Node.freecoin_tapjoy, false);
        SoundEffectManager.ClickSound();
        Reward.ShowTapjoyOfferWall(string.Empty);
    }

    void vAD_Sponsorpay(GameObject go)
    {
        Funnel.Log(Funnel.Node.freecoin_sponsorpay, false);
        SoundEffectManager.ClickSound();
        Reward.ShowSponsorPayOfferWall(string.Empty);
    }

    void vOnToLobbyBtnEvent(GameObject go)
    {
        if (LobbyRoot.Instance != null)
        {
            SoundEffectManager.ClickSound();
            LobbyRoot.Instance.OpenLobbyUI();
            LobbyRoot.Instance.CloseShopUI();
        }
    }

    void vOnToGarageBtnEvent(GameObject go)
    {
        if (LobbyRoot.Instance != null)
        {
            // A garage refresh is requested only after a purchase made since the last trip to the
            // garage.
            if (mUpdateGarageInfo)
            {
                mUpdateGarageInfo = false;
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_garage_info");
            }
            RmoveAllTanks();
            SoundEffectManager.ClickSound();
            LobbyRoot.Instance.CloseShopUI();
            LobbyRoot.Instance.OpenGarage();
        }
    }

    void vOnPrevBtnEvnet(GameObject go)
    {
        SoundEffectManager.ClickSound();

        // Back stack: Menu goes to the lobby, Content goes to Menu, and the two popups and
        // Complete go back to Content.
        switch (Mode)
        {
            case PageMode.Menu:
                vOnToLobbyBtnEvent(null);
                break;
            case PageMode.Content:
                Mode = PageMode.Menu;
                break;
            case PageMode.Tank:
            case PageMode.Item:
            case PageMode.Complete:
                Mode = PageMode.Content;
                break;
        }
    }

    void vOnMenuClick(GameObject go)
    {
        SoundEffectManager.ClickSound();

        // An empty StoreInfo means the store data is not there yet, so the click only logs a
        // warning.
        if (Client.Instance.StoreInfo.Count == 0)
            Debug.LogWarning("沒有商城資料");
        else
        {
            ShopMenuItem item = go.GetComponent<ShopMenuItem>();
            OpenShopItem(item.Type);
        }
    }

    public void OpenShopItem(ShopMenuItem.ButtonType type, int focusTank = 0)
    {
        Mode = PageMode.Content;

        // The enum value is used directly as an index, so the order of ButtonType must match the
        // order of the StoreInfo lists.
        int index = (int)type;
        List<StoreItem> list = Client.Instance.StoreInfo[index];
        vCreateProductList(list, focusTank);
        // One page dot for each product in the chosen list.
        m_ContentPage.Refresh(list.Count);
    }

    void vCreateProductList(List<StoreItem> data, int focusTankID = 0)
    {
        // Pooled cards are hidden and moved out of the grid so that the grid's children are only
        // this build's cards.
        for (int i = 0; i < mProductList.Count; i++)
        {
            mProductList[i].SetActive(false);
            mProductList[i].transform.parent = transform;
        }
        mProductPoint = 0;

        foreach (StoreItem item in data)
        {
            GameObject go;
            // Reuse cards while the pool lasts: with a pool of 6 and 8 items, cards 0 to 5 are
            // reused and 2 new ones are added.
            if (mProductPoint + 1 > mProductList.Count)
            {
                go = NGUITools.AddChild(m_ContentGrid, m_Product);
                mProductList.Add(go);
            }
            else
            {
                go = mProductList[mProductPoint];
                go.transform.parent = m_ContentGrid.transform;
                go.SetActive(true);
            }

            // The focused tank is named "0", so in the name-sorted grid it comes before IDs that
            // start with 1 to 9; with the default focus of 0, an item whose ID is 0 is named "0"
            // as well.
            if (item.GetTankID() == focusTankID)
                go.name = "0";
            else
                go.name = item.GetTankID().ToString();

            // A card without ShopProductInfo keeps its earlier content.
            ShopProductInfo product = go.GetComponent<ShopProductInfo>();
            if (product != null)
            {
                product.Refresh(item);
            }
            ++mProductPoint;
        }

        UIGrid grid = m_ContentGrid.GetComponent<UIGrid>();
        grid.sorted = true;
        grid.Reposition();
        // Sends the scroll back to its start after the layout changes.
        m_ContentScrollPanel.GetComponent<UIDraggablePanel>().ResetPosition();

    }

    public void OpenModuleBox(StoreItemParts data)
    {
        Mode = PageMode.Item;
        // Only one of the two popups is shown at a time.
        m_PopTank.gameObject.SetActive(false);
        m_PopItem.gameObject.SetActive(true);

        ShopPopItem pItem = m_PopItem.GetComponent<ShopPopItem>();
        if (pItem != null)
            pItem.Refresh(data);
    }

    public void OpenTankBox(StoreItem _data)
    {
        Mode = PageMode.Tank;
        m_PopTank.gameObject.SetActive(true);
        m_PopItem.gameObject.SetActive(false);

        ShopPopTank tank = m_PopTank.GetComponent<ShopPopTank>();
        if (tank != null)
            tank.Refresh(_data);
    }

    public void OpenIAP(bool _isGold)
    {
        if (_isGold)
        {
            LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("10005"), 0);
        }
        else
        {
            // For example, with 7 cash the dlg0413 text opens with 0, and with 10 or more the
            // 10023 text opens with 2.
            if (Client.Instance.SessionInfo.Cash < 10)
                LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("dlg0413"), 0);
            else
                LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("10023"), 2);
        }
    }

    void ShopTip()
    {
        // Shown only once the store is unlocked and the tip has not been looked at; an existing
        // tip instance is reactivated, and otherwise the prefab is loaded as a child of the shop.
        if (Client.Instance.SessionInfo.StoreUnlock && !LookShopTip)
        {
            if (TipShopUI.Instance != null)
            {
                TipShopUI.Instance.gameObject.SetActive(true);
            }else
            {
                GameObject Prefab = Resources.Load("Prefab/Lobby/ShopTipPanel") as GameObject;
                if(Prefab != null) 
                    NGUITools.AddChild(gameObject, Prefab);
                else
                    Debug.LogError("找不到 ShopTipPanel");
            }
        }
    }

    /// <summary>
    /// 換模式的時候使用
    /// </summary>
    public PageMode Mode
    {
        get
        {
            return mMode;
        }
        set
        {
            // The field is set before vSetTopLeftButton runs, because that method reads Mode.
            mMode = value;
            vSetTopLeftButton();
            // Tank and Item leave the content panel active under the popup, and Complete also
            // leaves the content panel as it was.
            switch (value)
            {
                case PageMode.Menu:
                    MenuPanel = true;
                    ContentPanel = false;
                    PopPanel = false;
                    CompletePanel = false;
                    // Going back to the menu throws away the whole card pool.
                    RmoveAllTanks();
                    break;
                case PageMode.Content:
                    MenuPanel = false;
                    ContentPanel = true;
                    PopPanel = false;
                    CompletePanel = false;
                    break;
                case PageMode.Tank:
                case PageMode.Item:
                    PopPanel = true;
                    CompletePanel = false;
                    break;
                case PageMode.Complete:
                    PopPanel = false;
                    CompletePanel = true;
                    break;
            }

            if (CommonUI.Instance != null)
            {
                // After the panels are toggled, the shop and common UI panels are sorted again.
                CommonTools.SortPanel(true, new GameObject[] { gameObject, CommonUI.Instance.gameObject });
            }
        }
    }

    /// <summary>
    /// Destroys every pooled card, empties the pool so the next build creates cards again, and then
    /// asks Unity to unload assets nothing references any more.
    /// </summary>
    void RmoveAllTanks()
    {
        foreach (GameObject go in mProductList)
        {
            Destroy(go);
        }
        mProductList.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// The panel properties are write-only switches for their panel objects.
    /// </summary>
    bool MenuPanel
    {
        set
        {
            m_MenuScroll.gameObject.SetActive(value);
        }
    }

    bool ContentPanel
    {
        set
        {
            m_ContentScrollPanel.gameObject.SetActive(value);
            m_ContentPage.gameObject.SetActive(value);
        }
    }

    bool PopPanel
    {
        set
        {
            m_PopPanel.gameObject.SetActive(value);
        }
    }

    bool CompletePanel
    {
        set
        {
            m_CompletePanel.gameObject.SetActive(value);
        }
    }

    void vSetTopLeftButton()
    {
        // On the popups all three buttons are hidden, so only escape, which moves to Content,
        // leaves them from this class.
        switch (Mode)
        {
            case PageMode.Menu:
            case PageMode.Complete:
                m_ToLobbyBtn.gameObject.SetActive(true);
                m_ToGarageBtn.gameObject.SetActive(true);
                m_ToPrev.gameObject.SetActive(false);
                break;
            case PageMode.Content:
                m_ToLobbyBtn.gameObject.SetActive(false);
                m_ToGarageBtn.gameObject.SetActive(true);
                m_ToPrev.gameObject.SetActive(true);
                break;
            case PageMode.Tank:
            case PageMode.Item:
                m_ToLobbyBtn.gameObject.SetActive(false);
                m_ToGarageBtn.gameObject.SetActive(false);
                m_ToPrev.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// A PriceType of 1 is checked against Cash and any other value against GMoney; an equal amount
    /// counts as affordable, so Price 100 with 100 Cash returns true.
    /// </summary>
    public static bool CheckStoreItemPartBuyType(StoreItemParts _parts)
    {
        if (_parts.PriceType == 1)
        {
            return Client.Instance.SessionInfo.Cash >= _parts.Price;
        }
        else
        {
            return Client.Instance.SessionInfo.GMoney >= _parts.Price;
        }
    }
}
