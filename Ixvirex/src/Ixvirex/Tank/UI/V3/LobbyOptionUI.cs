/*
 * Builds the lobby options panel, which copies the persisted Option settings into toggles and a
 * slider and writes user changes back. OpenUI loads the prefab under the lobby's top UI layer when
 * no instance exists, then hands the instance to UIPanelManager. OpenPopUI and ClosePopUI only
 * call ShowUI. Start runs Initial, which wires every toggle to OnToggleClick through mToggleList
 * and loads the current values. Initial sets mIsPlaySound only after loading, so toggle events
 * raised during loading play no click sound.
 */
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LobbyOptionUI : MonoSingleton<LobbyOptionUI>, IPopPanel
    {
        /// <summary>
        /// These are the keys for mToggleList. OnToggleClick handles Low/Medium/High as one group
        /// and Simple/Realistic as another.
        /// </summary>
        enum SetOptionOnOff
        {
            Music,
            Sound,
            Low,
            Medium,
            High,
            Simple,
            Realistic,
            Singletap,
            AimRelease,
            AutoRecord,
        }

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private ToggleEx m_MusicToggle;
        [SerializeField]
        private ToggleEx m_SoundToggle;
        [SerializeField]
        private ToggleEx m_LowToggle;
        [SerializeField]
        private ToggleEx m_MediumToggle;
        [SerializeField]
        private ToggleEx m_HighToggle;
        [SerializeField]
        private ToggleEx m_SimpleToggle;
        [SerializeField]
        private ToggleEx m_RealisticToggle;
        [SerializeField]
        private ToggleEx m_SingletapToggle;
        [SerializeField]
        private ToggleEx m_AimReleaseToggle;
        [SerializeField]
        private ToggleEx m_AutoRecordToggle;

        [SerializeField]
        private Button m_LogoutBtn;
        [SerializeField]
        private Button m_ButtonPositionBtn;
        [SerializeField]
        private Button m_IxvirexBtn;

        [SerializeField]
        private Slider m_CameraSensitivity;

        [SerializeField]
        private GameObject m_FrameRatePanel;
        [SerializeField]
        private Toggle m_FrameRateToggle24;
        [SerializeField]
        private Toggle m_FrameRateToggle60;

        [SerializeField]
        private OptionButtonPosition m_ButtionEditPanel;

        /// <summary>
        /// Stays false until Initial finishes loading values. It gates the click sound and, for
        /// quality and move mode, whether the change is saved at all.
        /// </summary>
        private bool mIsPlaySound;

        Dictionary<SetOptionOnOff, ToggleEx> mToggleList = new Dictionary<SetOptionOnOff, ToggleEx>();

        void Start()
        {
            Initial();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        static void CreateInstance()
        {
            // If the prefab is missing or AddPrefab returns null, the call ends quietly. Nothing
            // is returned, so OpenUI reads Instance again afterwards.
            GameObject prefab = Resources.Load("Prefab/Lobby3/LobbyOptionUI/LobbyOptionUI", typeof(GameObject)) as GameObject;
            if (prefab == null)
                return;

            var ui_parent = Lobby.Instance.UITop;
            if(ui_parent != null)
            {
                GameObject ob = ui_parent.AddPrefab(prefab);
                if (ob == null)
                {
                    return;
                }
            }
        }
        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.LOBBY_OPTION; } }

        public static void OpenUI()
        {
            if (LobbyOptionUI.Instance == null)
            {
                CreateInstance();
            }
            UIPanelManager.Open(LobbyOptionUI.Instance, false);
        }

        public void CloseUI()
        {
            UIPanelManager.Close(LobbyOptionUI.Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        void ShowUI(bool isShow)
        {
            // Both values are switched together; setting only the canvas would leave handleRaycast
            // in its previous state.
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }
        #endregion

        void Initial()
        {
            m_IxvirexBtn.onClick.AddListener(OnIxvirexClick);
            m_ButtonPositionBtn.onClick.AddListener(OnButtonClick);
            m_LogoutBtn.onClick.AddListener(OnLogoutClick);
            m_CameraSensitivity.onValueChanged.AddListener(OnSliderChange);

            // Clearing first keeps the Add calls below from throwing on duplicate keys if Initial
            // runs more than once.
            mToggleList.Clear();
            mToggleList.Add(SetOptionOnOff.Music, m_MusicToggle);
            mToggleList.Add(SetOptionOnOff.Sound, m_SoundToggle);
            mToggleList.Add(SetOptionOnOff.Low, m_LowToggle);
            mToggleList.Add(SetOptionOnOff.Medium, m_MediumToggle);
            mToggleList.Add(SetOptionOnOff.High, m_HighToggle);
            mToggleList.Add(SetOptionOnOff.Simple, m_SimpleToggle);
            mToggleList.Add(SetOptionOnOff.Realistic, m_RealisticToggle);
            mToggleList.Add(SetOptionOnOff.Singletap, m_SingletapToggle);
            mToggleList.Add(SetOptionOnOff.AimRelease, m_AimReleaseToggle);
            mToggleList.Add(SetOptionOnOff.AutoRecord, m_AutoRecordToggle);

            foreach (var pair in mToggleList)
            {
                // Copying the key into a local gives each listener its own captured value to pass
                // to OnToggleClick.
                SetOptionOnOff type = pair.Key;
                pair.Value.onValueChanged.AddListener(delegate (bool b)
                {
                    OnToggleClick(type, b);
                });
                // Every toggle is forced off first, so SetDefaultOption starts from a known state.
                // Because mIsPlaySound is still false, these changes make no sound.
                pair.Value.isOn = false;
            }

            SetDefaultOption();

            mIsPlaySound = true;
        }

        void SetDefaultOption()
        {
            bool isSimple = true;     // 편한조작 모드
            m_MusicToggle.isOn = Option.MusicEnable;
            m_SoundToggle.isOn = Option.SoundEnable;
            // Quality 0, 1 and 2 select Low, Medium and High. Any other stored value leaves all
            // three toggles off.
            m_LowToggle.isOn = (Option.Quality == 0);
            m_MediumToggle.isOn = (Option.Quality == 1);
            m_HighToggle.isOn = (Option.Quality == 2);
            // Simple is on when SimpleMoveMode equals isSimple (true), and Realistic is on when it
            // is false, so exactly one of the two is set.
            m_SimpleToggle.isOn = (Option.SimpleMoveMode == isSimple);
            m_RealisticToggle.isOn = (Option.SimpleMoveMode == false);
            m_SingletapToggle.isOn = Option.SingleTapShoot;
            m_AimReleaseToggle.isOn = Option.AimAndRelease;
            m_AutoRecordToggle.isOn = Option.AutoRecordVideo;
            m_CameraSensitivity.value = Option.CameraSensitivity;
        }

        #region OnOffToggle
        void OnToggleClick(SetOptionOnOff type, bool isOn)
        {
            switch (type)
            {
                case SetOptionOnOff.Music:
                    OnMusicClick();
                    break;
                case SetOptionOnOff.Sound:
                    OnSoundClick();
                    break;
                case SetOptionOnOff.Low:
                case SetOptionOnOff.Medium:
                case SetOptionOnOff.High:
                    // The three quality toggles share one handler that reads all of them, and the
                    // two move-mode toggles share another.
                    OnQualityClick(isOn);
                    break;
                case SetOptionOnOff.Simple:
                case SetOptionOnOff.Realistic:
                    OnMoveModeClick(isOn);
                    break;
                case SetOptionOnOff.Singletap:
                    OnSingletapClick();
                    break;
                case SetOptionOnOff.AimRelease:
                    OnAimReleaseClick();
                    break;
                case SetOptionOnOff.AutoRecord:
                    OnAutoRecordClick();
                    break;

            }
        }

        void OnMusicClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            // Stores the toggle's current state rather than a flag passed in.
            Option.MusicEnable = m_MusicToggle.isOn;
        }

        void OnSoundClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            Option.SoundEnable = m_SoundToggle.isOn;
        }

        void OnQualityClick(bool isOn)
        {
            // Only the toggle being switched on matters; the turn-off event of the previously
            // selected quality returns early. Before Initial finishes, this handler also returns
            // without saving.
            if (isOn && mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }
            else
            {
                return;
            }

            int value;
            // Low is checked first, then High, with Medium as the fallback. Selecting High while
            // Low is off stores 2; if neither Low nor High is on, the result is 1.
            if (m_LowToggle.isOn)
            {
                value = 0;
            }
            else if (m_HighToggle.isOn)
            {
                value = 2;
            }
            else
            {
                value = 1;
            }

            Option.Quality = value;
        }

        void OnMoveModeClick(bool isOn)
        {
            // Same on-only rule as quality: the newly selected mode's event saves, and the
            // deselected mode's event returns.
            if (isOn && mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }
            else
            {
                return;
            }

            // Simple on stores true; any other state, including Realistic on, stores false.
            bool selectIsSimple = m_SimpleToggle.isOn;
            Option.SimpleMoveMode = selectIsSimple;
        }

        void OnSingletapClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            Option.SingleTapShoot = m_SingletapToggle.isOn;
        }

        void OnAimReleaseClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            Option.AimAndRelease = m_AimReleaseToggle.isOn;
        }

        void OnAutoRecordClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            Option.AutoRecordVideo = m_AutoRecordToggle.isOn;
        }

        void OnLogoutClick()
        {
            // This click sound ignores mIsPlaySound, because this listener is only wired to the
            // logout button's onClick.
            SoundMgr.ClickSound();

            MyAccountUI2.Logout();
        }

        void OnButtonClick()
        {
            // No sound plays here; the edit panel's CloseUI plays one when the layout is
            // confirmed.
            m_ButtionEditPanel.OpenUI();
        }

        void OnIxvirexClick()
        {
            if (mIsPlaySound)
            {
                SoundMgr.ClickSound();
            }

            Platform.showGGCenter(Client.Instance.SessionKey, 0);
        }

        void OnSliderChange(float value)
        {
            // Runs on every slider value change with no mIsPlaySound gate, so loading a value into
            // the slider in SetDefaultOption can also trigger it.
            Option.CameraSensitivity = value;
        }
        #endregion
    }
}
