/*
 * Drives one stage card in the experience mode menu. StageDataSet fills the texts from server
 * strings, decides whether the stage can be entered, and slides the card in from the right. Only
 * when that tween ends does OnMoveEnd enable the battle button. A click raises OnItemClick with
 * the card's item code. For a level 3 stage paid with gold instead of cards, a cash check runs
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Ixvirex.Tank.UI.V3
{
    public class ExperienceModeItem : MonoBehaviour
    {
        public enum Level { Level3 = 3, Level2 = 2, Level1 = 1, }

        public event Action<string> OnItemClick;

        public Level StageLevel;

        [SerializeField]
        private Button m_GoBattleBtn;

        [SerializeField]
        private Text m_TipsText;

        [SerializeField]
        private Text m_InfoText;

        [SerializeField]
        private Text m_BattleText;

        [SerializeField]
        private Text m_HaveCardNumText;

        [SerializeField]
        private Text m_NeedCardNumText;

        [SerializeField]
        private Text m_NeedGoldText;

        [SerializeField]
        private GameObject m_CardTip;

        [SerializeField]
        private GameObject m_GoldTip;

        [SerializeField]
        private DaikonForge.Tween.Components.TweenVector2Property m_PosTween;

        [SerializeField]
        private RectTransform m_Rect;

        /// <summary>
        /// Set by StageDataSet but applied to the button only in OnMoveEnd, so the button stays
        /// disabled while the card is moving.
        /// </summary>
        private bool mCanOpen = false;

        /// <summary>
        /// True only for a level 3 card that lacks cards, which means entry costs the gold shown in
        /// m_NeedGoldText.
        /// </summary>
        private bool mCheckGold = false;

        private string mItemLevel = string.Empty;

        void Awake()
        {
            m_CardTip.SetActive( false );
            m_GoldTip.SetActive( false );

            m_PosTween.TweenCompleted += OnMoveEnd;
            m_GoBattleBtn.onClick.AddListener( ClickAction );
            m_GoBattleBtn.interactable = false;

            // StageLevel is set in the inspector. The item code maps Level3 to 7, Level2 to 6 and
            // Level1 to 5, and ExperienceModeUI.ItemClickAction maps the code back to 3, 2 or 1.
            switch ( StageLevel )
            {
                case Level.Level3 :
                    mItemLevel = "7";
                    break;

                case Level.Level2 :
                    mItemLevel = "6";
                    break;

                case Level.Level1 :
                    mItemLevel = "5";
                    break;
            }
		}

        private void ClickAction()
        {
            SoundMgr.ClickSound();
            if ( StageLevel == Level.Level3 && mCheckGold )
            {
                // The shown gold cost is parsed here, so m_NeedGoldText must hold the plain number
                // passed as level3Cost. With less cash, the no-money alert replaces the click
                // event.
                if ( Client.Instance.SessionInfo.Cash < int.Parse( m_NeedGoldText.text ) )
                {
                    LobbyAlertUI.NoMoneyMessage();
                }
                else
                {
                    OnItemClick.Invoke( mItemLevel );
                }
            }
            else
            {
                OnItemClick.Invoke( mItemLevel );
            }
        }

        public void StageDataSet( string exp, string gmoney, string needCardNum,string haveCardNum, string level3Cost = "" )
        {
            m_CardTip.SetActive( false );
            m_GoldTip.SetActive( false );
            Utility.SetActive( m_TipsText, false );
            mCheckGold = false;
            // Grey battle text marks the card as locked until OnMoveEnd turns it white for an
            // enterable stage.
            m_BattleText.color = new Color32( 120, 120, 120, 255 );

            m_InfoText.text = Localization2.Localize( "mod020" ) + Environment.NewLine + string.Format( Localization2.Localize( "mod021" ), exp ) + " " + string.Format( Localization2.Localize( "mod022" ), gmoney );

            // The owned card count shows yellow when above zero and red at zero or below.
            m_HaveCardNumText.text = int.Parse( haveCardNum ) > 0 ? string.Format( "<color=#FFFF00>{0}</color>", haveCardNum ) : string.Format( "<color=#FF0000>{0}</color>", haveCardNum );
            // Example: owning 1 of 3 needed cards locks a level 1 or level 2 card and shows the
            // tip text, while a level 3 card stays enterable for gold.
            if ( int.Parse( haveCardNum ) < int.Parse( needCardNum ) )
            {
                if ( StageLevel == Level.Level3 )
                {
                    m_CardTip.SetActive( false );
                    m_GoldTip.SetActive( true );
                    m_NeedGoldText.text = level3Cost;
                    mCheckGold = true;
                    mCanOpen = true;
                }
                else
                {
                    Utility.SetActive( m_TipsText, true );
                    m_TipsText.text = Localization2.Localize( "mod024" );
                    mCanOpen = false;
                }
            }
            else
            {
                mCanOpen = true;
            }

            // The card starts 1000 units to the right of its laid-out position and slides back to
            // it.
            m_PosTween.StartValue = new Vector2( m_Rect.anchoredPosition.x + 1000, m_Rect.anchoredPosition.y );
            m_PosTween.EndValue = m_Rect.anchoredPosition;
            // Delay example: Level3 starts at once, Level2 after 0.1 seconds and Level1 after 0.2
            // seconds, so the cards arrive one after another.
            m_PosTween.StartDelay = ( 3 - ( int )StageLevel ) * 0.1f;
            m_PosTween.Play();
        }

        void OnMoveEnd( DaikonForge.Tween.Components.TweenPlayableComponent sender )
        {
            m_GoBattleBtn.interactable = mCanOpen;
            if ( mCanOpen )
            {
                m_BattleText.color = new Color32( 255, 255, 255, 255 );
            }
        }
    }
}
