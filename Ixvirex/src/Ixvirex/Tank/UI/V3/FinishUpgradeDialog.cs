/*
 * Shows one shared dialog for pending and finished tank component or sub-weapon upgrades, and
 * talks to the server about finishing them early. AskTankComponent and AskSubWeapon create the
 * dialog if needed, show the pending upgrade with a Wait button, start a countdown and request the
 * early-finish price over the socket. The price reply reveals the Finish button. Pressing it
 * closes the dialog, marks a finish as pending and sends the cash finish request. The finish
 * reply, or the ordinary finish event, leads to the completion methods, which reuse the dialog
 * with only a Done button and clear the stored upgrade in UpgradeHelper.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class FinishUpgradeDialog : MonoBehaviour, IPopPanel 
	{
        private const string UPGRADE_TANK_COMPONENT = "upg001";
        private const string UPGRADE_SUB_WEAPON = "upg002";
        private const string UPGRADE_TANK_COMPONENT_FINISH = "upg003";
        private const string UPGRADE_SUB_WEAPON_FINISH = "upg004";

        private const string FINISH_NOW = "btn009";

        private const string GUN = "inf037";
        private const string TURRET = "inf038";
        private const string HULL = "inf039";
        private const string TRACK = "inf040";

        private const string PREFAB_PATH = "Prefab/Lobby3/FinishUpgradeDialog/FinishUpgradeDialog";

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycaster m_Graphic;

        [SerializeField]
        private RectTransform m_SelfPanel;

        [SerializeField]
        private Button m_DoneBtn;

        [SerializeField]
        private Button m_FinishBtn;

        [SerializeField]
        private Button m_WaitBtn;

        [SerializeField]
        private Text m_Message;

        [SerializeField]
        private Text m_FinishMoney;

        [SerializeField]
        private CountdownText m_Timer;

        /// <summary>
        /// Set from the price reply by comparing session cash with the quoted gold; it is false
        /// until that reply arrives.
        /// </summary>
        private bool mHasMoney;
        /// <summary>
        /// Lets a finish reply through after the Finish button has closed the dialog, because
        /// replies are otherwise ignored while closed.
        /// </summary>
        private bool mFinishPending;
        /// <summary>
        /// Id of the upgrade the dialog is about; server replies for any other id are ignored.
        /// </summary>
        private string mTankOrSubId;
        public global::TankComponent TankComponent;

        private static FinishUpgradeDialog mInstance = null;
        public static FinishUpgradeDialog Instance
        {
            get
            {
                return mInstance;
            }
        }

        /// <summary>
        /// Open means the canvas is enabled, not just that an instance exists.
        /// </summary>
        public static bool isOpen
        {
            get
            {
                return Instance == null ? false : Instance.m_Canvas.enabled;
            }
        }
        
        /// <summary>
        /// Client events are subscribed here and removed in OnDestroy, so the Client stops calling
        /// into the dialog once it is destroyed.
        /// </summary>
        void Awake()
        {
            mInstance = this;
            m_DoneBtn.onClick.AddListener( OnDoneBtnClick );
            m_FinishBtn.onClick.AddListener( OnFinishBtnClick );
            m_WaitBtn.onClick.AddListener( OnWaitBtnClick );

            Client.Instance.OnCountStrengthenCashSoon += Instance_OnCountStrengthenCashSoon;
            Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
		}

        void OnDestroy()
        {
            mInstance = null;

            m_DoneBtn.onClick.RemoveListener( OnDoneBtnClick );
            m_FinishBtn.onClick.RemoveListener( OnFinishBtnClick );
            m_WaitBtn.onClick.RemoveListener( OnWaitBtnClick );

            Client.Instance.OnCountStrengthenCashSoon -= Instance_OnCountStrengthenCashSoon;
            Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
            Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
        }

        /// <summary>
        /// Returns nothing; callers read Instance afterwards, which relies on Awake having run when
        /// the prefab was added under the lobby's top layer.
        /// </summary>
        private static void CreateInstance()
        {
            GameObject go = ( GameObject )Resources.Load( PREFAB_PATH, typeof( GameObject ) );
            if ( go == null )
            {
                return;
            }

            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if ( parent != null )
            {
                GameObject obj = uGUITools.AddPrefab( parent, go );
                if ( obj == null )
                {
                }
            }
        }

        #region IPop
        public UIEnum.UI UID
        {
            get { return UIEnum.UI.FINISH_UPGRADE_DIALOG; }
        }

        private void OpenUI()
        {
            UIPanelManager.Open( Instance, false );
        }

        public void CloseUI()
        {
            UIPanelManager.Close( Instance );
        }

        public void OpenPopUI( bool isPush, params object[] args )
        {
            ShowUI( true );
        }

        public void ClosePopUI()
        {
            ShowUI( false );
        }

        private void ShowUI( bool isShow )
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;

            if ( isShow )
            {
                // Moving the panel to the last sibling draws it above the other children of its
                // parent.
                m_SelfPanel.SetAsLastSibling();
            }
        }
        #endregion

        public static void AskTankComponent()
        {
            // A dialog that is already open is left as it is, so a second ask cannot replace the
            // upgrade being shown.
            if ( isOpen )
            {
                return;
            }
            if ( Instance == null )
            {
                CreateInstance();
            }
            if ( Instance != null )
            {
                Instance.Ask( Client.Instance.SessionInfo.TankStrengthInfo, UPGRADE_TANK_COMPONENT );
            }
        }

        public static void AskSubWeapon()
        {
            if ( isOpen )
            {
                return;
            }
            if ( Instance == null )
            {
                CreateInstance();
            }
            if ( Instance != null )
            {
                Instance.Ask( Client.Instance.SessionInfo.Gun2StrengthInfo, UPGRADE_SUB_WEAPON );
            }
        }

        public static void TankUpgradeComplete( string tankId, int tankComponent, int level )
        {
            if ( Instance == null )
            {
                CreateInstance();
            }
            if ( Instance != null )
            {
                // The level is shown plus one: a reply with level 2 displays 3. The component
                // number is cast to the enum to pick the part name.
                string msg = string.Format( Localization2.Localize( UPGRADE_TANK_COMPONENT_FINISH ), Localization2.Localize( tankId ), GetComponentTranslatedText( ( global::TankComponent )tankComponent ), level + 1 );
                Instance.OpenFinishUpgradeDialog( msg, true, false, false );

                UpgradeHelper.ClearTankUpgrade();
            }
        }

        public static void SubWeaponUpgradeComplete( string subId, int level )
        {
            if ( Instance == null )
            {
                CreateInstance();
            }
            if ( Instance != null )
            {
                string msg = string.Format( Localization2.Localize( UPGRADE_SUB_WEAPON_FINISH ), Localization2.Localize( subId ), level + 1 );
                Instance.OpenFinishUpgradeDialog( msg, true, false, false );

                UpgradeHelper.ClearSubWeaponUpgrade();
            }
        }

        private void OpenFinishUpgradeDialog( string message, bool done, bool finish, bool wait )
        {
            Utility.SetActive( m_DoneBtn, done );
            Utility.SetActive( m_FinishBtn, finish );
            Utility.SetActive( m_WaitBtn, wait );

            m_Message.text = message;

            // When the dialog is already open, only the message and buttons change, so a
            // completion that arrives while the pending dialog is shown replaces it in place.
            if ( !isOpen )
            {
                OpenUI();
            }
        }

        private void Ask( StrengthInfo strInfo, string key )
        {
            if ( strInfo != null )
            {
                // Id and component are kept for matching later replies and for building the finish
                // request.
                this.mTankOrSubId = strInfo.Id;
                this.TankComponent = ( global::TankComponent )strInfo.Type;

                string message = string.Format( Localization2.Localize( key ), Localization2.Localize( this.mTankOrSubId ), GetComponentTranslatedText( this.TankComponent ) );
                this.OpenFinishUpgradeDialog( message, false, false, true );

                // Asks for the price of finishing now; the reply arrives in
                // Instance_OnCountStrengthenCashSoon.
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket( "count_strengthen_cash_soon [\"" + mTankOrSubId + "\"]" );
                m_Timer.Countdown( strInfo.FinishTime );
            }
        }

        private static string GetComponentTranslatedText( global::TankComponent c )
        {
            switch ( c )
            {
                case global::TankComponent.Gun:
                    return Localization2.Localize( GUN );
                case global::TankComponent.Hull:
                    return Localization2.Localize( HULL );
                case global::TankComponent.Track:
                    return Localization2.Localize( TRACK );
                case global::TankComponent.Turret:
                    return Localization2.Localize( TURRET );
            }
            // Any value outside the four parts yields an empty string in the message.
            return string.Empty;
        }

        private void OnDoneBtnClick()
        {
            SoundMgr.ClickSound();
            CloseUI();
        }

        private void OnFinishBtnClick()
        {
            SoundMgr.ClickSound();
            // Cash is checked on the client before sending; without enough cash, only the no-money
            // alert shows.
            if ( mHasMoney )
            {
                mFinishPending = true;
                CloseUI();
                // The request carries the stored id and the component's integer value.
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket( string.Format( "finish_strengthen_by_cash [\"{0}\",\"{1}\"]", mTankOrSubId, ( int )this.TankComponent ) );
            }
            else
            {
                LobbyAlertUI.NoMoneyMessage();
            }
        }

        private void OnWaitBtnClick()
        {
            SoundMgr.ClickSound();
            CloseUI();
        }

        private void Instance_OnCountStrengthenCashSoon( bool success, int gold, string errMsg, string itemId )
        {
            // Replies that arrive while the dialog is closed are dropped, as are failures and
            // replies for another id.
            if ( !isOpen )
            {
                return;
            }

            if ( itemId == mTankOrSubId && success )
            {
                m_FinishMoney.text = string.Format( Localization2.Localize( FINISH_NOW ), gold );
                Utility.SetActive( m_FinishBtn, true );
                mHasMoney = Client.Instance.SessionInfo.Cash >= gold;
            }
        }

        private void Instance_OnFinishStrengthen( string tankOrSubId, int tankComponent, int level )
        {
            // The ordinary finish is handled as a successful cash finish with no error and zero
            // cost, so both share one path.
            Instance_OnFinishStrengthenByCash( true, tankOrSubId, tankComponent, level, null, 0 );
        }

        private void Instance_OnFinishStrengthenByCash( bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost )
        {
            // Example: after Finish closes the dialog, isOpen is false but mFinishPending is true,
            // so the reply still gets through.
            if ( !isOpen && !mFinishPending )
            {
                return;
            }
            if ( tankOrSubId == mTankOrSubId )
            {
                mFinishPending = false;
                Utility.SetActive( m_FinishBtn, true );
                if ( success )
                {
                    // A component number of 5 goes the sub-weapon path; any other number takes the
                    // tank path.
                    if ( tankComponent != 5 )
                    {
                        TankUpgradeComplete( mTankOrSubId, tankComponent, level );
                    }
                    else
                    {
                        SubWeaponUpgradeComplete( mTankOrSubId, level );
                    }
                }
                else
                {
                    LobbyAlertUI.AddSocketError( errMsg );
                }
            }
        }
	}
}
