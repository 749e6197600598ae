/*
 * Pop-up panel that offers three gift boxes, where each button buys the IapDatabase gift box at
 * index 0, 1 or 2. OpenUI adds the prefab under the lobby's UITop when no instance exists, and the
 * added object registers itself as the static instance in Awake before the panel is opened through
 * UIPanelManager. OpenPopUI and ClosePopUI show or hide the panel by toggling its canvas and
 * raycaster. A newbie-giftpack event from the client, or OnBuyComplete, with isShow false hides
 * the lobby button and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
	public class FirstStoreRewardUI : MonoBehaviour,
        IPopPanel
	{
        [SerializeField]
        Canvas m_Canvas;
        [SerializeField]
        GraphicRaycaster m_Graphic;
        [SerializeField]
        Button m_RewardBtn1;
        [SerializeField]
        Button m_RewardBtn2;
        [SerializeField]
        Button m_RewardBtn3;

        private bool mIsInitial = false;

        /// <summary>
        /// Set by Awake and cleared by OnDestroy, so it is non-null only while a panel object
        /// exists.
        /// </summary>
        private static FirstStoreRewardUI mInstance = null;

	    public static FirstStoreRewardUI Instance 
        {
	        get 
            {
	            return FirstStoreRewardUI.mInstance;
	        }
	    }

        /// <summary>
        /// False when no instance exists; otherwise visibility follows the canvas's enabled flag,
        /// not the GameObject's active state.
        /// </summary>
        public static bool IsShow
        {
            get
            {
                if (Instance == null) return false;
                return Instance.m_Canvas.enabled;
            }
        }

        /// <summary>
        /// 創建實例,確定父節點,並添加到prefab中去
        /// </summary>
        static private void CreateInstance()
        {
            // Produces no return value: the instance appears only because the added prefab's Awake
            // assigns mInstance. If the prefab or UITop is missing, Instance stays null and OpenUI
            // does nothing.
            GameObject go = Resources.Load("Prefab/Lobby3/FirstStoreRewardUI/FirstStoreRewardUI", typeof(GameObject)) as GameObject;
            if (go == null)
            {
                return;
            }

            RectTransform root = MonoSingleton<Lobby>.Instance.UITop;
            if (root != null)
            {
                GameObject prefabGo = uGUITools.AddPrefab(root, go);
                if (prefabGo == null)
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.FIRST_STORE_REWARD; } }

        static public void OpenUI()
        {
            if(Instance == null)
            {
                CreateInstance();
            }

            // Checked again because CreateInstance may have failed to load or attach the prefab.
            if (Instance != null)
            {
                UIPanelManager.Open(Instance, false);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // When store data has not arrived yet, a progress panel is shown and the pay items are
            // requested, but the panel is still shown right away.
            if (IapDatabase.DataIsEmpty)
            {
                ProcessUI.OpenUI(Localization2.GetLang("iap110"));
                IapManagerUGUI.RequestPayItems();
            }

            ShowUI(true);

            string log = string.Format("打開新手首儲禮包UI : Level : {0}", Client.Instance.SessionInfo.Level);
            GoogleTracker.NewBieGiftpackEvent("打開新手首儲禮包UI : Level : {0}", log);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

		// Use this for initialization
		void Awake () 
        {
            mInstance = this;

            // Each lambda captures a fixed index, 0 to 2, which OnBuyBtnClick passes to
            // IapDatabase.GetGiftbox.
            m_RewardBtn1.onClick.AddListener(()=> { OnBuyBtnClick(0); });
            m_RewardBtn2.onClick.AddListener(() => { OnBuyBtnClick(1); });
            m_RewardBtn3.onClick.AddListener(() => { OnBuyBtnClick(2); });

            // A new delegate made from the same method compares equal, so the matching removal in
            // OnDestroy unsubscribes this handler.
            Client.Instance.OnNewbieGiftpack += new System.Action<bool, bool>(Instance_OnNewbieGiftpack);
        }

		void OnDestroy () 
        {
            mInstance = null;

            m_RewardBtn1.onClick.RemoveAllListeners();
            m_RewardBtn2.onClick.RemoveAllListeners();
            m_RewardBtn3.onClick.RemoveAllListeners();

            Client.Instance.OnNewbieGiftpack -= new System.Action<bool, bool>(Instance_OnNewbieGiftpack);
        }

       void ShowUI(bool isShow)
        {
            // Hiding disables the canvas and raycaster but keeps the object alive, so the same
            // static instance is reused on the next OpenUI.
            this.m_Canvas.enabled = isShow;
            this.m_Graphic.enabled = isShow;
            
        }

        void OnBuyBtnClick(int giftBoxIndex)
        {
            // When no gift box exists at this index, only an error is logged and nothing is
            // bought.
            IapDatabase.IapData iapData = IapDatabase.GetGiftbox(giftBoxIndex);
            if (iapData != null)
            {
                IapManagerUGUI.BuyGoldOrCoin(iapData);
                string log = string.Format("購買新手首儲禮包 : 購買類型 : {0}", giftBoxIndex);
                GoogleTracker.NewBieGiftpackEvent("購買新手首儲禮包 : 購買類型 : {0}", log);
            }
            else
            {
                Debug.LogError(string.Format("iapData is null, mGiftBoxIndex : {0}", giftBoxIndex));
            }
        }

        /// <summary>
        /// Passing false runs the same close path as a client event that hides the giftpack.
        /// </summary>
        static public void OnBuyComplete()
        {
            if (Instance != null)
            {
                Instance.Instance_OnNewbieGiftpack(false, false);
            }
        }

        void Instance_OnNewbieGiftpack(bool isShow, bool isPettyShow)
        {
            // Only the hide case acts; isShow true and isPettyShow are ignored. The lobby flag is
            // cleared before closing, and the lobby button is hidden afterwards.
            if (!isShow)
            {
                MonoSingleton<Lobby>.Instance.Info.IsShowNewbieGiftpackBtn = false;
                CloseUI();

                MonoSingleton<Lobby>.Instance.Info.ShowNewbieGiftpackBtn(false);
            }
        }

	}
}
