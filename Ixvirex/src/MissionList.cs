/*
 * Shows one daily-mission row and lets the player claim its reward. Refresh copies a MissionVO
 * into the labels, icon and claim button, choosing the button look from the mission's Flag and the
 * reward icon from its RType. A click on the claim button sends the mission ID to the server and
 * waits for one reply. A result of 1 marks the mission as Receive, redraws the row and calls
 * MissionVO.CheckHaveAccomplish.
 */
using UnityEngine;

public class MissionList : MonoBehaviour {
    public UILabel m_Title;
    public UILabel m_Tip;
    public UILabel m_StaticProgress;
    public UILabel m_Progress;
    public UILabel m_StateLabel;

    public UISprite m_MissionIcon;

    public GameObject m_ClaimBtn;
    public GameObject m_Done;

    [System.Serializable]
    public class ClaimBtn {
        public UISprite claim;
        public UISprite disable;
        public UISprite icon;
        public UILabel label;
    }

    public ClaimBtn m_Btn;

    /// <summary>
    /// The mission last passed to Refresh; it stays null until the first Refresh, and clicks are
    /// ignored until then.
    /// </summary>
    MissionVO mData;

    void Awake() {
        UIEventListener.Get(m_ClaimBtn.gameObject).onClick += vOnClaimClick;
    }

    void vOnClaimClick( GameObject go ) {
        SoundEffectManager.ClickSound();

        if ( mData == null ) {
            return;
        }

        // The handler removes itself when the reply arrives, so each click is paired with a single
        // response.
        Client.Instance.OnEveryDayMissionAcceptReward += Socket_OnEveryDayMissionAcceptReward;

        // The ID goes out as a one-element JSON string array after the command name.
        string jsonstr = JsonFx.Json.JsonWriter.Serialize( new System.Collections.Generic.List<string>() { mData.ID } );
        Ixvirex.Networking.NetworkManager.Instance.WriteSocket( "everyday_accept_reward " + jsonstr);
        
    }

    void Socket_OnEveryDayMissionAcceptReward( int result ) {
        Client.Instance.OnEveryDayMissionAcceptReward -= Socket_OnEveryDayMissionAcceptReward;

        // Any result other than 1 leaves the row as it was.
        if ( result == 1 ) {
            mData.Flag = MissionVO.MissionType.Receive;
            Refresh( mData );
            MissionVO.CheckHaveAccomplish();
        }
    }

    public void Refresh( MissionVO vo ) {
        mData = vo;

        m_Title.text = vo.Name;
        m_Tip.text = vo.Tip;

        // A finished mission hides the counter; an unfinished one, e.g. Progress 3 and Complete 5,
        // shows "(3/5)".
        if ( vo.Progress >= vo.Complete ) {
            m_Progress.enabled = m_StaticProgress.enabled = false;
        } else {
            m_Progress.enabled = m_StaticProgress.enabled = true;
            m_Progress.text = string.Format( "({0}/{1})", vo.Progress, vo.Complete );
        }

        m_MissionIcon.spriteName = vo.ID;


        // For UnAccomplish the switch below shows the button again, greyed out; a flag outside the
        // switch keeps only these two lines' visibility.
        m_ClaimBtn.SetActive( vo.Flag == MissionVO.MissionType.Accomplish );
        m_Done.SetActive( vo.Flag == MissionVO.MissionType.Receive );

        switch ( vo.Flag ) {
            case MissionVO.MissionType.UnAccomplish:
                m_ClaimBtn.SetActive( true );
                // Turning off the collider stops clicks while the disabled sprite is shown.
                m_ClaimBtn.collider.enabled = false;
                m_Btn.claim.enabled = false;
                m_Btn.disable.enabled = true;
                m_StateLabel.enabled = false;
                m_Btn.label.color = Color.white;
                break;
            case MissionVO.MissionType.Accomplish:
                m_ClaimBtn.SetActive( true );
                m_ClaimBtn.collider.enabled = true;
                m_Btn.claim.enabled = true;
                m_Btn.disable.enabled = false;
                m_Btn.label.color = Color.black;
                m_StateLabel.enabled = true;
                Ixvirex.LocalizeTools.SetTextWithLocalize( m_StateLabel, "dlg0006" );
                break;
            case MissionVO.MissionType.Receive:
                m_ClaimBtn.SetActive( false );
                m_StateLabel.enabled = false;
                // A claimed mission hides the counter even if the progress check above showed it.
                m_Progress.enabled = m_StaticProgress.enabled = false;
                break;
            default:
                break;
        }

        // Cash shows the gold icon and GMoney the coin icon; any other reward type shows only the
        // label text.
        switch ( vo.RType ) {
            case RewardBase.RewardType.Cash:
                m_Btn.icon.enabled = true;
                m_Btn.icon.spriteName = "icon_gold";
                break;

            case RewardBase.RewardType.GMoney:
                m_Btn.icon.enabled = true;
                m_Btn.icon.spriteName = "icon_coin";
                break;

            default:
                m_Btn.icon.enabled = false;
                break;
        }

        m_Btn.label.text = vo.Reward;
    }
}
