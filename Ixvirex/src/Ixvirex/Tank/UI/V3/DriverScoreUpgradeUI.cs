/*
 * A panel that lets the player spend driver score (SessionInfo.DriverScore) on a driver's
 * experience with a slider, then sends grow_level_driver to the server. OpenUI creates the prefab
 * on first use and opens it through UIPanelManager with a serial id. OpenPopUI keeps a Driver
 * built from the matching LobbyData entry, resets the slider, sets its range and fills
 * ScoreUpgradeInfo. Slider moves update the preview in ScoreUpgradeInfo, and confirm locks the
 * controls and writes the socket command. Client's OnGrowLevelDriver event unlocks them and, on
 * success, opens DriverLevelUpUI with the kept driver and the current list entry.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;
    using Ixvirex.Networking;
    using Driver = global::Driver;

    /// <summary>
    /// Driver score upgrade UI
    /// </summary>
    public class DriverScoreUpgradeUI : MonoBehaviour, IPopPanel
    {
        //========================================= Static variable =========================================

        private static DriverScoreUpgradeUI mInstance = null;

        /// <summary>
        /// Return the instance
        /// </summary>
        public static DriverScoreUpgradeUI Instance
        {
            get { return mInstance; }
        }

        //========================================= UnityEngine.Serialize variable =========================================

        [SerializeField]
        private Canvas m_Canvas = null;

        [SerializeField]
        private GraphicRaycaster m_Graphic = null;

        [SerializeField]
        private Text m_MaxScore = null;

        [SerializeField]
        private Text m_ChangeValue = null;

        [SerializeField]
        private Slider m_Slider = null;

        [SerializeField]
        private Button m_ConfirmBtn = null;

        [SerializeField]
        private ScoreUpgradeInfo m_ScoreUpgradeInfo = null;

        //========================================= Private variable =========================================

        private Driver mDriverData;
        /// <summary>
        /// Score chosen on the slider; it is sent with the confirm command.
        /// </summary>
        private int mExpPlus;

        //========================================= Unity function =========================================

        private void Awake()
        {
            // OpenUI opens the panel after CreateInstance only if this Awake has run and set
            // mInstance.
            mInstance = this;

            m_Slider.onValueChanged.AddListener(OnSlideValueChanged);
            m_ConfirmBtn.onClick.AddListener(OnConfirmClick);

            // The handler is removed again in OnDestroy so the event does not keep calling a
            // destroyed panel.
            Client.Instance.OnGrowLevelDriver += Instance_OnGrowLevelDriver;
        }

        private void OnDestroy()
        {
            mInstance = null;

            m_Slider.onValueChanged.RemoveListener(OnSlideValueChanged);
            m_ConfirmBtn.onClick.RemoveListener(OnConfirmClick);

            Client.Instance.OnGrowLevelDriver -= Instance_OnGrowLevelDriver;
        }

        //========================================= Static function =========================================

        private static void CreateInstance()
        {
            // Without the prefab nothing is created, and OpenUI then opens nothing.
            GameObject prefab = Resources.Load("Prefab/Lobby3/DriverScoreUpgradeUI/DriverScoreUpgradeUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
            {
                return;
            }

            RectTransform parent = Lobby.Instance.UIRoot;
            if (parent != null)
            {
                parent.AddPrefab(prefab);
            }
        }

        //========================================= IPopPanel member =========================================

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.DRIVER_SCORE_UPGRADE; }
        }

        /// <summary>
        /// Open this UI
        /// </summary>
        public static void OpenUI(string serialId)
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                UIPanelManager.Open(Instance, true, serialId);
            }
        }

        /// <summary>
        /// Close this UI
        /// </summary>
        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            string serialId = string.Empty;
            if (isPush)
            {
                // A push reads the serial id from the first argument; a re-show reuses the kept
                // driver's id. A non-string argument leaves serialId null, no driver matches, and
                // the panel closes.
                serialId = args[0] as string;
            }
            else if (mDriverData != null)
            {
                serialId = mDriverData.SerialId;
            }

            Driver driverData = LobbyData.AllDrivers.Find(d => d.SerialId == serialId);
            if (driverData != null)
            {
                // The kept Driver is built from the list entry and later passed with the list's
                // entry to DriverLevelUpUI as the before and after states.
                mDriverData = new Driver(driverData);
            }
            else
            {
                mDriverData = null;
            }

            if (mDriverData != null)
            {
                Initial();
                SetMaxScore();
                m_ScoreUpgradeInfo.SetDriverInfo(mDriverData);
                ShowUI(true);
            }
            else
            {
                CloseUI();
            }
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        //========================================= Private function =========================================

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        /// <summary>
        /// Initial
        /// </summary>
        private void Initial()
        {
            // Initial variable
            mExpPlus = 0;

            // UI
            m_Slider.value = 0f;
            m_ChangeValue.text = m_Slider.value.ToString();
            m_ConfirmBtn.interactable = false;
            // The slider is locked when the driver's level has already reached NowMaxLevel.
            m_Slider.interactable = mDriverData.Level < mDriverData.NowMaxLevel;
        }

        private void SetMaxScore()
        {
            int serverScore = Client.Instance.SessionInfo.DriverScore;
            // The slider range is the experience still needed to pass the highest allowed level,
            // capped by the player's score. Example: a table value of 5000 at maxLv + 1 and Exp
            // 3200 give diffExp 1800; a score of 1000 caps it at 1000, while a score of 2500
            // leaves 1800.
            int maxLv = mDriverData.Element.LevelToMax + mDriverData.LevelPlus;

            float needExp;
            GameDataDownloader.GrowDriverExpData.TryGetGrowAccumulate(mDriverData.Element.GrowExp, maxLv + 1, out needExp);

            int diffExp = (int)needExp - mDriverData.Exp;
            int maxExp = diffExp > serverScore ? serverScore : diffExp;
            m_MaxScore.text = maxExp.ToString();

            m_Slider.minValue = 0f;
            m_Slider.maxValue = maxExp;
        }

        private void OnSlideValueChanged(float value)
        {
            // The cast truncates, so a slider value of 12.7 spends 12.
            mExpPlus = (int)value;
            m_ChangeValue.text = mExpPlus.ToString();

            // The preview receives total experience (current plus chosen) so ScoreUpgradeInfo can
            // work out the level it reaches.
            m_ScoreUpgradeInfo.SetMaxExp(mDriverData.Exp + mExpPlus);
            m_ScoreUpgradeInfo.SetExpPlus(mExpPlus);

            // Confirm is enabled only when a positive amount is chosen.
            m_ConfirmBtn.interactable = value > 0f;
        }

        private void OnConfirmClick()
        {
            // The wait dialog opened here is closed in Instance_OnGrowLevelDriver.
            ProcessUI.OpenUI("Wait...");
            SoundMgr.ClickSound();

            m_ConfirmBtn.interactable = false;
            m_Slider.interactable = false;

            // Both arguments are sent as quoted strings. Example: serial A1 with 300 gives
            // grow_level_driver ["A1", "300"].
            NetworkManager.Instance.WriteSocket(string.Format("grow_level_driver [\"{0}\", \"{1}\"]", mDriverData.SerialId, mExpPlus));
        }

        //========================================= Event =========================================

        private void Instance_OnGrowLevelDriver(int result, string errMsg)
        {
            // Controls are unlocked and the wait dialog closed whatever the result.
            ProcessUI.CloseUI();
            m_ConfirmBtn.interactable = true;
            m_Slider.interactable = true;

            // A result of 0 is handled as a failure: the error message is shown and no level-up
            // screen opens.
            if (result == 0)
            {
                LobbyAlertUI.AddSocketError(errMsg);
                return;
            }

            // The current list entry is compared with the copy taken when the panel opened.
            Driver serverData = LobbyData.AllDrivers.Find(d => d.SerialId == mDriverData.SerialId);
            if (serverData != null)
            {
                DriverLevelUpUI.OpenUI(mDriverData, serverData, 1f);
            }
        }
    }
}
