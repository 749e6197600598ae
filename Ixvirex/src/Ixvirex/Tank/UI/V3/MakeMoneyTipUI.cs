/*
 * Popup with one tab for each way of earning money. Each tab shows a banner and a localized tip,
 * and a "go to" button jumps to the matching screen. A single static instance is created on demand
 * from a prefab under the lobby's top UI, then opened and closed through UIPanelManager.
 * UIPanelManager in turn calls OpenPopUI and ClosePopUI, which toggle the canvas and raycaster.
 * The selected tab is held in mCurrentType. The button and the driver-count check both read it.
 * That check launches Tactics mode only while the popup is visible.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class MakeMoneyTipUI : MonoBehaviour, IPopPanel
    {
        /// <summary>
        /// Values equal the tab page indices; OnTabClick casts the page number straight to this
        /// enum.
        /// </summary>
        public enum MakeMoneyType
        {
            DailyMission = 0,
            Battle = 1,
            ActivityMission = 2,
            Store = 3,
            Tactics = 4,
        }

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycaster m_Graphic;
        [SerializeField] private RectTransform m_SelfPanel;
        [SerializeField] private RawImage m_Content;
        [SerializeField] private Text m_ContentText;
        [SerializeField] private Button m_GotoBtn;

        [SerializeField] private Tab m_Tab;

        /// <summary>
        /// Last selected tab. It starts as DailyMission (0), is restored when the popup is pushed
        /// open, and picks the goto target.
        /// </summary>
        private MakeMoneyType mCurrentType;

        #region Singleton

        private static MakeMoneyTipUI mInstance = null;

        public static MakeMoneyTipUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        #endregion

        private void Awake()
        {
            // Registering here is what lets OpenUI find the instance after CreateInstance adds the
            // prefab.
            mInstance = this;

            m_Tab.OnTabCallback += OnTabClick;
            m_GotoBtn.onClick.AddListener(OnGotoBtnClick);
            Client.Instance.OnDriverFullCheck += Instance_OnCheckDriverNum;
        }

        private void OnDestroy()
        {
            mInstance = null;
            m_Tab.OnTabCallback -= OnTabClick;
            m_GotoBtn.onClick.RemoveListener(OnGotoBtnClick);
            Client.Instance.OnDriverFullCheck -= Instance_OnCheckDriverNum;
        }

        /// <summary>
        /// Returns without creating anything if the prefab is missing or the lobby has no UITop.
        /// OpenUI then finds mInstance still null and does not open.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject prefab = Resources.Load("Prefab/Lobby3/MakeMoneyTipUI/MakeMoneyTipUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            RectTransform root = Lobby.Instance.UITop;

            if (root != null)
            {
                uGUITools.AddPrefab(root, prefab);
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.MAKE_MONEY_TIP; }
        }

        public static void OpenUI()
        {
            if (mInstance == null) CreateInstance();

            if (mInstance != null)
            {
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

            // On push, reopens the tab last selected, so the first open shows DailyMission.
            if (isPush)
            {
                m_Tab.Open((int)mCurrentType, true);
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            // Hides by disabling the Canvas and raycaster rather than the GameObject. The instance
            // and its event subscriptions stay alive while hidden.
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
            if (isShow)
            {
                // Moves the panel to the last sibling so it draws above the others under the same
                // parent.
                m_SelfPanel.SetAsLastSibling();
            }
        }

        private void OnTabClick(TabButton button)
        {            
            MakeMoneyType type = (MakeMoneyType)button.page;

            string imageKey = string.Empty;
            string messageKey = string.Empty;

            // A page outside 0–4 leaves both keys empty, so the banner and text get empty keys.
            switch (type)
            {
                case MakeMoneyType.DailyMission:
                    imageKey = "banner_earned01";
                    messageKey = "inf156";
                    break;

                case MakeMoneyType.Battle:
                    imageKey = "banner_earned02";
                    messageKey = "inf157";
                    break;

                case MakeMoneyType.ActivityMission:
                    imageKey = "banner_earned03";
                    messageKey = "inf158";
                    break;

                case MakeMoneyType.Store:
                    imageKey = "banner_earned04";
                    messageKey = "inf159";
                    break;

                case MakeMoneyType.Tactics:
                    imageKey = "banner_earned05";
                    messageKey = "inf160";
                    break;
            }

            uGUITools.UGuiLoadingIcon(m_Content, imageKey, new Vector2(760f, 400f));

            m_ContentText.text = Localization2.Localize(messageKey);

            // Battle has no destination, so its button is hidden; OnGotoBtnClick has no Battle
            // case either.
            m_GotoBtn.SetActive(type != MakeMoneyType.Battle);

            mCurrentType = type;
        }

        private void OnGotoBtnClick()
        {
            switch (mCurrentType)
            {
                case MakeMoneyType.DailyMission:
                    CloseUI();
                    AchievementLink.OpenLink(AchievementLink.Link.RandomMission);
                    break;

                case MakeMoneyType.ActivityMission:
                    CloseUI();
                    AchievementLink.OpenLink(AchievementLink.Link.Mission);
                    break;

                case MakeMoneyType.Store:
                    CloseUI();
                    AchievementLink.OpenLink(AchievementLink.Link.Iap);
                    break;

                // Unlike the other cases the popup stays open. Instance_OnCheckDriverNum ignores
                // results while the canvas is disabled.
                case MakeMoneyType.Tactics:
                    AchievementLink.OpenLink(AchievementLink.Link.WeakBattle);
                    break;
            }
        }

        private void Instance_OnCheckDriverNum(int result, string msg)
        {
            // Results that arrive while the popup is hidden are ignored.
            if (!m_Canvas.enabled) { return; }
            if (result == 1)
            {
                if (mCurrentType == MakeMoneyType.Tactics)
                {
                    StartCoroutine(GoTacticsMode());
                }
            }
            else
            {
                // On failure, msg is treated as a localization key and shown as a lobby alert.
                LobbyAlertUI.AddMessage(Localization2.Localize(msg));
            }
        }

        private System.Collections.IEnumerator GoTacticsMode()
        {
            // Locks UIPanelManager before loading Tactics; this coroutine does not unlock it.
            UIPanelManager.Lock();
            GameObject obj = Instantiate(Resources.Load("Tactics/Prefabs/Tactics")) as GameObject;
            Tactics.Instance.Modal.LoadingPanel.Show("Now Loading...");
            // Waits 0.3 seconds after showing the loading panel before Tactics.Instance.Begin
            // runs.
            yield return new WaitForSeconds(0.3f);
            Tactics.Instance.Begin();
        }
    }
}
