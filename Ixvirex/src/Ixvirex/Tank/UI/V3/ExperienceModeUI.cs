/*
 * Runs the experience mode menu as a MonoSingleton panel. OpenUI creates the panel under the
 * lobby's top UI layer if needed, stores the per-stage arrays on the instance and hands it to
 * UIPanelManager. OpenPopUI then makes the canvas group visible and pushes one array entry per
 * stage into each ExperienceModeItem in ModeList. Item clicks come back through ItemClickAction,
 * which records the chosen code, starts battle preparation in experience mode, logs the choice and
 * advances the tutorial when one is running.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class ExperienceModeUI : MonoSingleton<ExperienceModeUI>, IPopPanel
    {
        private const string PREFAB_PATH = "Prefab/Lobby3/ExperienceModeUI/ExperienceModeUI";
        private const string ITEM_PREFAB_PATH = "Prefab/Lobby3/ExperienceModeUI/ExperienceModeItem";

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Button m_MainOverlay;

        [SerializeField]
        private Button m_CloseBtn;

        /// <summary>
        /// Set when the menu opens and cleared only when the panel object is destroyed; closing the
        /// panel leaves it true.
        /// </summary>
        public static bool EXPERIENCE_MODE_CHECK = false;

        private string[] mExpArr;

        private string[] mGmoneyArr;

        private string[] mNeedCardNumArr;

        private string[] mCardNumArr;

        private string mLevel3Cost = string.Empty;

        /// <summary>
        /// Holds the raw item code 5, 6 or 7, not the stage level 1 to 3, and is 0 before any
        /// choice; ChoseExpLevel exposes the same value.
        /// </summary>
        private int mChoseLevel = 0;

        /// <summary>
        /// Order matters: item i receives entry i of every stage array.
        /// </summary>
        public List<ExperienceModeItem> ModeList;

        #region IPop
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.EXPERIENCE_MODE_UI; }
        }

        public void OpenPopUI( bool isPush, params object[] args )
        {
            IsVisible = true;
            EXPERIENCE_MODE_CHECK = true;

            ShowStageData();
            if ( TeachManager.Guideing )
            {
                TeachManager.StepEndGoNext( 1101 );
            }
        }

        public void ClosePopUI()
        {
            IsVisible = false;
        }

        private static void InstanceUI()
        {
            if ( MonoSingleton<ExperienceModeUI>.Instance == null )
            {
                if ( MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null )
                {
                    uGUITools.AddPrefab( MonoSingleton<Lobby>.Instance.UITop, Resources.Load( PREFAB_PATH ) as GameObject );
                }
                else
                {
                    Debug.LogError( "LobbyCanvas is Null Not Create" );
                    return;
                }

                // Instance is expected to be set by the instantiated prefab's own Awake, which is
                // why it is checked again after the prefab is added.
                if ( MonoSingleton<ExperienceModeUI>.Instance == null )
                {
                    Debug.LogError( "Prefab/Lobby3/ExperienceModeUI/ExperienceModeUILoading Is Null" );
                }
            }
        }

        /// <summary>
        /// Visibility is the canvas group's alpha. Hiding also turns off interaction and raycast
        /// blocking, so the invisible panel takes no clicks. Both accessors go through the
        /// singleton Instance rather than this.
        /// </summary>
        private bool IsVisible
        {
            get
            {
                return MonoSingleton<ExperienceModeUI>.Instance.m_CanvasGroup != null && MonoSingleton<ExperienceModeUI>.Instance.m_CanvasGroup.alpha > 0;
            }
            set
            {
                MonoSingleton<ExperienceModeUI>.Instance.m_CanvasGroup.alpha = value ? 1.0f : 0.0f;
                MonoSingleton<ExperienceModeUI>.Instance.m_CanvasGroup.interactable = value;
                MonoSingleton<ExperienceModeUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
            }
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();

            m_CloseBtn.onClick.AddListener( () =>
            {
                SoundMgr.ClickSound();
                UIPanelManager.Close( MonoSingleton<ExperienceModeUI>.Instance );
            } );

            m_MainOverlay.onClick.AddListener( () =>
            {
            } );

            // Every item reports to ItemClickAction; Awake runs once per panel object, so each
            // item is subscribed once.
            for ( int i = 0; i < ModeList.Count; i++ )
            {
                ModeList[i].OnItemClick += ItemClickAction;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            EXPERIENCE_MODE_CHECK = false;
        }

        public static void OpenUI( string[] expArr, string[] gmoneyArr, string[] needCardNumArr, string[] cardNumArr, string level3Cost )
        {
            if ( MonoSingleton<ExperienceModeUI>.Instance == null )
            {
                InstanceUI();
            }
            
            // ShowStageData reads these arrays in OpenPopUI, so they must be stored before the
            // panel opens; each call replaces the previous set.
            MonoSingleton<ExperienceModeUI>.Instance.mExpArr = expArr;
            MonoSingleton<ExperienceModeUI>.Instance.mGmoneyArr = gmoneyArr;
            MonoSingleton<ExperienceModeUI>.Instance.mNeedCardNumArr = needCardNumArr;
            MonoSingleton<ExperienceModeUI>.Instance.mCardNumArr = cardNumArr;
            MonoSingleton<ExperienceModeUI>.Instance.mLevel3Cost = level3Cost;

            UIPanelManager.Open( MonoSingleton<ExperienceModeUI>.Instance, true );
        }

        private void CloseUI()
        {
            UIPanelManager.Close( MonoSingleton<ExperienceModeUI>.Instance );
        }

        private void ShowStageData()
        {
            // Each array needs at least ModeList.Count entries; a shorter one throws
            // IndexOutOfRangeException here.
            for ( int i = 0; i < ModeList.Count; i++ )
            {
                // Only the level 3 item gets the gold cost; the other items get an empty string.
                if ( ModeList[i].StageLevel == ExperienceModeItem.Level.Level3 )
                {
                    ModeList[i].StageDataSet( mExpArr[i], mGmoneyArr[i], mNeedCardNumArr[i], mCardNumArr[i], mLevel3Cost );
                }
                else
                {
                    ModeList[i].StageDataSet( mExpArr[i], mGmoneyArr[i], mNeedCardNumArr[i], mCardNumArr[i], string.Empty );
                }
            }
        }

        private void ItemClickAction( string levelStr )
        {
            mChoseLevel = int.Parse( levelStr );
            BattlePrepare.Initial( MonoSingleton<Lobby>.Instance.UIRoot, SingleModeUI.GameMode.ExperienceMode );
            int level = 0;

            // Example: code 7 becomes level 3 for the analytics label; a code outside 5 to 7
            // leaves level at 0.
            switch ( mChoseLevel )
            {
                case 7:
                    level = 3;
                    break;
                case 6:
                    level = 2;
                    break;
                case 5:
                    level = 1;
                    break;
            }
            GoogleTracker.PlayModeEvent( string.Format( "選擇 {0}級磁卡關卡", level ), string.Empty );

            if ( TeachManager.Guideing )
            {
                TeachManager.StepEndGoNext( 1102 );
            }
        }

        public int ChoseExpLevel
        {
            get
            {
                return mChoseLevel;
            }

            set
            {
                mChoseLevel = value;
            }
        }
    }
}
