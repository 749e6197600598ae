/*
 * Drives the fuel-charge window. It shows the charge cost from the shared fuel data, lets the
 * player confirm a purchase, and reports progress and outcome through a loading panel and a retry
 * panel. A confirmed purchase starts a 5 second timeout and sends "buy_fuel". A successful Charged
 * event then sends "get_fuel_info", and the Updated event that follows ends the flow; a failed
 * Charged event or the timeout ends it early. The flag mIsUpdateAfterCharge and the
 * mTimeoutCoroutine handle carry the state between these steps, and Hide clears the timeout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Tactics/MainMenu/ChargeMagnetPanel")]
public class ChargeMagnetPanel : PanelEx
{
    #region Properties
    [SerializeField]        private Text                    m_GoldToChargeText;
    [SerializeField]        private UnityEngine.UI.Button   m_ChargeButton;
    [SerializeField]        private GameObject              m_NotEnoughGoldPanel;

    [SerializeField]        private PanelEx                 m_ConfirmWindowPanel;
    [SerializeField]        private PanelEx                 m_LoadingPanel;
    [SerializeField]        private PanelEx                 m_RetryPanel;

    [SerializeField]        private Text                    m_RetryText;
    [SerializeField]        private Text                    m_ConfirmWindowText;
    [SerializeField]        private Text                    m_LoadingPanelText;
    [SerializeField]        private UnityEngine.UI.Image    m_LoadingPanelImage;

                            /// <summary>
                            /// Set only by a successful charge result, so that the next fuel update
                            /// closes the loading panel and ordinary updates leave it alone.
                            /// </summary>
                            private bool                    mIsUpdateAfterCharge;
                            /// <summary>
                            /// Handle of the running TimeoutHandler. Each path that ends a purchase
                            /// stops it and sets it to null, so a late timeout does not bring up
                            /// the retry panel.
                            /// </summary>
                            private Coroutine               mTimeoutCoroutine;
    #endregion

    #region Life Cycle
    protected override void Awake()
    {
        base.Awake();

        // Escape reaches this only while the raycaster's handling is on, which PanelEx turns on
        // once the show tween has completed.
        m_EventRaycaster.EscapeKeyPressed += EscapeKey_Pressed;

        // Subscribed in Awake and removed in OnDestroy, so the shared fuel data holds no handlers
        // of a destroyed panel.
        Tactics.Instance.Status.FuelData.Updated += FuelUpdated;
        Tactics.Instance.Status.FuelData.Charged += FuelCharged;

        mIsUpdateAfterCharge = false;
        m_NotEnoughGoldPanel.SetActive( false );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        m_EventRaycaster.EscapeKeyPressed -= EscapeKey_Pressed;

        Tactics.Instance.Status.FuelData.Updated -= FuelUpdated;
        Tactics.Instance.Status.FuelData.Charged -= FuelCharged;
    }

    protected override void ShowStarted()
    {
        // Stops world dragging while the panel is shown; HideCompleted turns it back on after the
        // hide tween ends.
        TacticsUI.Instance.WorldDragger.AllowDrag = false;
    }

    protected override void HideCompleted()
    {
        TacticsUI.Instance.WorldDragger.AllowDrag = true;
    }
    #endregion

    #region Event Handlers
    private void EscapeKey_Pressed()
    {
        MagnetCharge_CloseButton_OnClicked();
    }

    private void FuelUpdated()
    {
        m_GoldToChargeText.text = Tactics.Instance.Status.FuelData.ChargeCost.ToString() ;
        m_ConfirmWindowText.text = string.Format( Localization2.instance.Get( "war098" ) , Tactics.Instance.Status.FuelData.ChargeCost ) ;
        m_ChargeButton.interactable = Tactics.Instance.Status.FuelData.CanDoRecovery ;

        // Example: ChargeCost 50 with Gold 30 disables the button and shows the not-enough panel,
        // even if CanDoRecovery is true. With Gold 50 the cost is not greater, so the panel hides
        // and CanDoRecovery alone decides the button.
        if( Tactics.Instance.Status.FuelData.ChargeCost > Tactics.Instance.Status.Gold )
        {
            m_ChargeButton.interactable = false ;
            m_NotEnoughGoldPanel.SetActive( true ) ;
        }
        else
        {
            m_NotEnoughGoldPanel.SetActive( false ) ;
        }

        // Only the update requested after a successful charge gets here. It cancels the timeout,
        // hides the spinner image and hides the loading panel after 3 seconds.
        if( mIsUpdateAfterCharge )
        {
            mIsUpdateAfterCharge = false;

            if( mTimeoutCoroutine != null )
                StopCoroutine( mTimeoutCoroutine );

            mTimeoutCoroutine = null;

            m_LoadingPanelImage.enabled = false;
            m_LoadingPanelText.text = Localization2.instance.Get( "war105" );

            StartCoroutine( DelayHideLoadingPanel( 3f ) );
        }
    }

    private void FuelCharged( int result , string msg )
    {
        // A result of 1 counts as success. The timeout keeps running until the requested fuel info
        // arrives through FuelUpdated.
        if( result == 1 )
        {
            mIsUpdateAfterCharge = true ;
            Tactics.Instance.WriteSocket( "get_fuel_info" ) ;

            m_LoadingPanelText.text = Localization2.instance.Get( "war107" ) ;
        }
        else
        {
            // Any other result ends the purchase here: the timeout is cancelled and the server
            // message is formatted into the localized text.
            if( mTimeoutCoroutine != null )
                StopCoroutine( mTimeoutCoroutine );

            mTimeoutCoroutine = null;

            m_LoadingPanelText.text = string.Format( Localization2.instance.Get( "war106" ) , msg ) ;
            m_LoadingPanelImage.enabled = false;

            StartCoroutine( DelayHideLoadingPanel( 3f ) );
        }
    }

    private IEnumerator DelayHideLoadingPanel( float delay )
    {
        yield return new WaitForSeconds( delay );
        m_LoadingPanel.Hide();
    }

    /// <summary>
    /// Runs to the end only if neither FuelUpdated nor a failed FuelCharged stopped it within the
    /// given time. It then swaps the loading panel for the retry panel.
    /// </summary>
    private IEnumerator TimeoutHandler( float timeout )
    {
        yield return new WaitForSeconds( timeout );

        m_LoadingPanel.Hide();

        m_RetryText.text = Localization2.instance.Get( "war123" );
        m_RetryPanel.Show();
    }

    #endregion

    #region Event Callbacks

    public void CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();

        Hide();
    }

    public void ConfirmWindow_ConfirmClicked()
    {
        // Stops any earlier timeout so that repeated confirms, for example from the retry panel,
        // leave a single timer running.
        if( mTimeoutCoroutine != null )
            StopCoroutine( mTimeoutCoroutine );

        mTimeoutCoroutine = StartCoroutine( TimeoutHandler( 5f ) );

        TacticsUI.PlayClickSound();
        m_ConfirmWindowPanel.Hide();
        m_RetryPanel.Hide();
        
        m_LoadingPanelText.text = Localization2.instance.Get( "war108" ) ;
        m_LoadingPanelImage.enabled = true;
        m_LoadingPanel.Show();

        // Sent last, after the timer and loading panel are set up, so that a response is handled
        // against that state.
        Tactics.Instance.WriteSocket( "buy_fuel" ) ;
    }

    public void ConfirmWindow_CancelClicked()
    {
        TacticsUI.PlayCancelSound();
        m_ConfirmWindowPanel.Hide();
    }

    public void MagnetCharge_ChargeButton_OnClicked()
    {
        TacticsUI.PlayClickSound();
        m_ConfirmWindowPanel.Show();
    }

    public void MagnetCharge_CloseButton_OnClicked()
    {
        TacticsUI.PlayCancelSound();

        Hide();
        TacticsUI.Instance.MainMenu.MenuFunctionPanel.Show();
    }
    #endregion

    #region Virtual Methods
    /// <summary>
    /// Closing the window also closes its sub-panels and cancels a pending purchase timeout.
    /// </summary>
    public override void Hide( bool immediate = false )
    {
        base.Hide( immediate );

        m_LoadingPanel.Hide() ;
        m_ConfirmWindowPanel.Hide() ;
        m_RetryPanel.Hide();

        if( mTimeoutCoroutine != null )
            StopCoroutine( mTimeoutCoroutine );

        mTimeoutCoroutine = null;
    }
    #endregion
}
