/*
 * A lobby pop-up that sells one beginner gift pack. OpenUI loads the prefab under the lobby's top
 * UI on first use; its Awake sets the static instance, which is then opened through UIPanelManager
 * with the expiry flag, read by OpenPopUI as args[0]. Buying disables the button until
 * OnBuyComplete hides the lobby button and closes the panel, or OnBuyFailed enables it again.
 * Showing and hiding switch the canvas and raycaster rather than the object, and closing tells
 * WaitingProcessManager that the petty gift pack step is over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The newbie petty gift pack offer (the fourth beginner gift). Opened from the lobby button or
    /// queued by the lobby; near expiry it shows the expiry tip, whose toggle stops later tips.
    /// </summary>
    public class NewbiePettyGiftUI : MonoBehaviour, IPopPanel
    {
        /// <summary>Index of the petty pack among IapDatabase's beginner gifts.</summary>
        private const int GIFT_BOX_INDEX = 3;

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycaster m_Graphic;
        [SerializeField] private Button m_BuyBtn;
        [SerializeField] private Button m_CloseBtn;
        [SerializeField] private GameObject m_ExpireTip;
        [SerializeField] private Toggle m_NoMoreExpireTip;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the static methods do nothing while it is null.
        /// </summary>
        private static NewbiePettyGiftUI mInstance;

        public static bool isOpen
        {
            // Open means the canvas is enabled, not merely that the object exists.
            get { return mInstance != null && mInstance.m_Canvas.enabled; }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.NEWBIE_PETTY_GIFT; } }

        public static void OpenUI(bool isSoonExpire)
        {
            if (mInstance == null)
            {
                GameObject prefab = Resources.Load("Prefab/Lobby3/NewbiePettyGiftUI/NewbiePettyGiftUI", typeof(GameObject)) as GameObject;
                if (prefab != null && MonoSingleton<Lobby>.Instance.UITop != null)
                    uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, prefab);
            }
            // Checked again because the prefab or the lobby's top UI may be missing, leaving no
            // instance.
            if (mInstance != null)
                UIPanelManager.Open(mInstance, false, isSoonExpire);
        }

        /// <summary>The pack was bought: the lobby button goes away with the panel.</summary>
        public static void OnBuyComplete()
        {
            if (mInstance == null)
                return;
            MonoSingleton<Lobby>.Instance.Info.IsShowPettyGiftpackBtn = false;
            MonoSingleton<Lobby>.Instance.Info.ShowPettyGiftpackBtn(false);
            UIPanelManager.Close(mInstance);
        }

        /// <summary>The purchase failed: the pack can be bought again.</summary>
        public static void OnBuyFailed()
        {
            if (mInstance != null)
                mInstance.m_BuyBtn.interactable = true;
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // A missing or false first argument means no expiry tip is shown.
            bool isSoonExpire = args.Length > 0 && (bool)args[0];
            // With no shop data yet, a progress message shows and the pay items are requested; the
            // panel opens anyway.
            if (IapDatabase.DataIsEmpty)
            {
                ProcessUI.OpenUI(Localization2.GetLang("iap110"));
                IapManagerUGUI.RequestPayItems();
            }
            Utility.SetActive(m_ExpireTip, isSoonExpire);
            // The pref defaults to 1; a stored 0 means the player asked for no more tips, shown as
            // the toggle switched on.
            m_NoMoreExpireTip.isOn = AccountPrefs.GetInt("PettyGiftpackExpireTip", 1) == 0;
            m_BuyBtn.interactable = true;
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.PettyGiftpack);
        }

        private void Awake()
        {
            mInstance = this;
            m_BuyBtn.onClick.AddListener(OnBuyClick);
            m_CloseBtn.onClick.AddListener(() => UIPanelManager.Close(this));
            // Stores 0 when the toggle is on and 1 when it is off, matching the read in OpenPopUI.
            m_NoMoreExpireTip.onValueChanged.AddListener(on => AccountPrefs.SetInt("PettyGiftpackExpireTip", on ? 0 : 1));
        }

        private void OnDestroy()
        {
            mInstance = null;
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            // The raycaster is disabled as well, so a hidden panel does not catch clicks.
            m_Graphic.enabled = isShow;
        }

        private void OnBuyClick()
        {
            SoundMgr.ClickSound();
            // A null entry, for example before shop data arrives, leaves the button enabled and
            // buys nothing.
            IapDatabase.IapData iapData = IapDatabase.GetGiftbox(GIFT_BOX_INDEX);
            if (iapData == null)
                return;
            // Disabled so a second purchase cannot start while one is pending.
            m_BuyBtn.interactable = false;
            IapManagerUGUI.BuyGoldOrCoin(iapData);
        }
    }
}
