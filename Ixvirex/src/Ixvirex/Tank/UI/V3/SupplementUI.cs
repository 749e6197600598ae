/*
 * A singleton pop-up that offers a cash purchase of a magnet refill or shows fuel information.
 * OpenUI creates the prefab under UITop on first use, records the type and hands the panel to
 * UIPanelManager; OpenPopUI shows the canvas, raises the lobby blocker and fills the content. For
 * magnets the panel asks the server for the price, and the reply sets mCostGold and redraws the
 * buy button. A buy click sends the renewal, or opens the cash shop when cash is short. The
 * renewal reply then closes the panel or re-enables the button. The fuel type sends no request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SupplementUI : MonoBehaviour, IPopPanel
    {
        private static SupplementUI mInstance = null;
        public static SupplementUI Instance { get { return mInstance; } }

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycasterEx m_GraphicEx;

        [SerializeField] private Button m_BuyBtn;

        [SerializeField] private Text m_GoldLabel;

        [SerializeField] private Text m_Title;
        [SerializeField] private Text m_MessageLabel;

        [SerializeField] private Image m_BigIcon;

        public enum SupplementType
        {
            Magnet,
            Fuel,
        }
        private SupplementType mCurrentType;

        /// <summary>
        /// Compares the session's Cash, taken as 0 without a session, with the last price from the
        /// server; e.g. cash 30 against price 50 is not enough.
        /// </summary>
        private bool mGoldNotEnough { get { return OwnGold < mCostGold; } }

        private int OwnGold
        {
            get
            {
                var sessionInfo = Client.Instance.SessionInfo;
                return sessionInfo != null ? sessionInfo.Cash : 0;
            }
        }

        /// <summary>
        /// Magnet refill price from the last count reply; 0 until the first reply and kept across
        /// openings.
        /// </summary>
        private int mCostGold = 0;

        public bool isOpen { get { return m_Canvas.enabled; } }

        public const string MAGNET = "img_magnetInfo.png";
        public const string FUEL = "img_fuel.png";

        void Awake()
        {
            mInstance = this;

            Client.Instance.OnCurrentRob += OnCurrentRob;
            Client.Instance.OnRenewRobResult += OnRenewRobResult;
            Client.Instance.OnCountRenewRobResult += OnCountRenewRobResult;

            m_BuyBtn.onClick.AddListener(OnBuyClick);
        }

        void OnDestroy()
        {
            mInstance = null;

            Client.Instance.OnCurrentRob -= OnCurrentRob;
            Client.Instance.OnRenewRobResult -= OnRenewRobResult;
            Client.Instance.OnCountRenewRobResult -= OnCountRenewRobResult;

            m_BuyBtn.onClick.RemoveListener(OnBuyClick);
        }

        void Start()
        {

        }

        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/SupplementUI/SupplementUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
                return;

            RectTransform parent = Lobby.Instance.UITop;
            if (parent != null)
            {
                GameObject go = parent.AddPrefab(prefab);
                if (go == null)
                    return;
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.SUPPLEMENT; } }

        /// <summary>
        /// The type is stored before opening because UpdateContent reads mCurrentType when the
        /// panel is shown.
        /// </summary>
        public static void OpenUI(SupplementType type = SupplementType.Magnet)
        {
            if (Instance == null)
            {
                CreateInstance();
            }
            
            if (Instance != null)
            {
                Instance.mCurrentType = type;
                UIPanelManager.Open(Instance);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
            Lobby2Blocker.SetBlocker(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            Lobby2Blocker.SetBlocker(false);
        }

        /// <summary>
        /// Canvas and raycast handling switch together; the content is rebuilt only when the panel
        /// is shown.
        /// </summary>
        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;

            //開啟畫面刷新
            if (isShow)
            {
                UpdateContent();
            }
        }

        void UpdateContent()
        {
            if (mCurrentType == SupplementType.Magnet)
            {
                //大型icon
                m_BigIcon.ChangerSprite(MAGNET);
                m_BigIcon.SetNativeSize();

                //標題
                m_Title.text = Localization2.Localize("inf001");

                //內文
                m_MessageLabel.text = Localization2.Localize("inf002") + Localization2.Localize("inf003");

                // The button is not updated here; it changes only when the price reply reaches
                // OnCountRenewRobResult.
                SendCountRenewRob();
            }
            else
            {
                //大型icon
                m_BigIcon.ChangerSprite(FUEL);
                m_BigIcon.SetNativeSize();

                //標題
                m_Title.text = Localization2.Localize("war100");

                //內文
                m_MessageLabel.text = Localization2.Localize("war094");
            }
        }

        /// <summary>
        /// Only the magnet type touches the button. While Rob is below RobMax the button shows the
        /// price, with a warning sprite when cash is short. At or above the maximum the button is
        /// disabled and hidden. E.g. Rob 2 of 3 shows it; 3 of 3 hides it.
        /// </summary>
        private void BuyBtnStatusUpdate()
        {
            var sessionInfo = Client.Instance.SessionInfo;
            if (sessionInfo == null)
                return;

            //更換按鈕顏色
            if (mCurrentType == SupplementType.Magnet)
            {
                int currentRob = sessionInfo.Rob;
                int currentRobMax = sessionInfo.RobMax;
                bool isRobNotFull = currentRob < currentRobMax;

                if (isRobNotFull)
                {
                    m_BuyBtn.gameObject.SetActive(true);
                    m_BuyBtn.image.ChangerSprite(mGoldNotEnough ? "Common-btn_warning.png" : "Common-btn_default.png");
                    m_GoldLabel.text = mCostGold.ToString();
                    m_BuyBtn.interactable = true;
                }
                else
                {
                    m_BuyBtn.interactable = false;
                    m_BuyBtn.gameObject.SetActive(false);
                    StopAllCoroutines();
                }
            }
        }

        public void OnBuyClick()
        {
            SoundMgr.ClickSound();
            SupplementItem();
        }

        /// <summary>
        /// Too little cash closes this panel and opens the cash purchase panel instead. Otherwise
        /// the button is disabled to block repeat sends; a failed renewal re-enables it and a
        /// success closes the panel.
        /// </summary>
        private void SupplementItem()
        {
            if (mGoldNotEnough)
            {
                CloseUI();
                IapManagerUGUI.Open();
            }
            else
            {
                m_BuyBtn.interactable = false;

                if (mCurrentType == SupplementType.Magnet)
                {
                    SendRenewRob();
                }
            }
        }

        void SendCountRenewRob()
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("count_renew_rob_by_cash");
        }

        void SendRenewRob()
        {
            Ixvirex.Networking.NetworkManager.Instance.WriteSocket("renew_rob_by_cash");
        }

        private void OnCountRenewRobResult(bool success, string result)
        {
            if (success)
            {
                // The price arrives as text and is stored before the button is redrawn, so the
                // label and warning sprite use the new value.
                mCostGold = Utility.ConvertToInt32(result, 0);
                BuyBtnStatusUpdate();
            }
            else
            {
                // On failure the result string serves as the localization key of the alert.
                LobbyAlertUI.AddMessage(Localization2.Localize(result));
            }
        }

        private void OnRenewRobResult(bool success, string msg)
        {
            if (success)
            {
                CloseUI();                
                LobbyAlertUI.AddMessage(Localization2.Localize("inf058"));
            }
            else
            {
                m_BuyBtn.interactable = true;
                LobbyAlertUI.AddMessage(Localization2.Localize(msg));
            }
        }

        /// <summary>
        /// Only an open magnet panel fetches the price again, so the button matches the new magnet
        /// count.
        /// </summary>
        private void OnCurrentRob()
        {
            if (isOpen && mCurrentType == SupplementType.Magnet)
            {
                SendCountRenewRob();
            }
        }
    }
}
