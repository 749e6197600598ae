/*
 * Keeps the daily-mission panel's rows in step with Client.Instance.EveryDayMission. The list is
 * rebuilt each time the panel is enabled and whenever Client raises OnEveryDayMission. Row objects
 * are pooled: existing ones are reused, new ones are made only when the list grows, and extras are
 * hidden. While the panel is enabled, the lobby's escape action closes it and reopens the lobby.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionUI : MonoSingleton<MissionUI> {

    public UIButton m_BackToLobbyBtn;
    public UIGrid m_ListGrid;
    public GameObject m_MissionListPrefab;

    List<GameObject> mListArray = new List<GameObject>();

    protected override void Awake() {
        base.Awake();
        RegisterListen();
        // Subscribed here rather than in OnEnable, so rows stay current while the panel is hidden;
        // OnDestroy removes it.
        Client.Instance.OnEveryDayMission += Socket_OnEveryDayMission;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Client.Instance.OnEveryDayMission -= Socket_OnEveryDayMission;
    }

    void OnEnable() {
        Socket_OnEveryDayMission();
        LobbyRoot.OnEscapeClick = () =>
            {
                vBackToLobbyClick(null);
            };
    }

    void OnDisable() {
        LobbyRoot.OnEscapeClick = null;
    }

    void Socket_OnEveryDayMission() {
        int validCount = 0;
        // A null or empty list returns early and leaves the earlier rows showing.
        if ( Client.Instance.EveryDayMission == null || Client.Instance.EveryDayMission.Count == 0 ) {
            return;
        }

        foreach ( var item in Client.Instance.EveryDayMission ) {
            validCount++;
            GameObject go;
            // With 3 pooled rows and 5 missions, rows 1–3 are reused and 2 new ones are added;
            // with 2 missions, the loop below hides row 3.
            if ( validCount > mListArray.Count ) {
                go = NGUITools.AddChild( m_ListGrid.gameObject, m_MissionListPrefab );
                mListArray.Add( go );
            } else {
                go = mListArray[validCount - 1];
                go.SetActive( true );
            }
            MissionList ml = go.GetComponent<MissionList>();
            ml.Refresh( item );
        }

        for ( int i = validCount; i < mListArray.Count; i++ ) {
            mListArray[i].SetActive( false );
        }
        // Reposition lays the grid out again after rows are shown, hidden or added.
        m_ListGrid.Reposition();
    }

    private void RegisterListen() {
        UIEventListener.Get( m_BackToLobbyBtn.gameObject ).onClick += vBackToLobbyClick;
    }

    void vBackToLobbyClick( GameObject go ) {
        // With no LobbyRoot instance the click does nothing, not even the sound.
        if ( LobbyRoot.Instance != null )
        {
            SoundEffectManager.ClickSound();
            LobbyRoot.Instance.CloseMissionUI();
			LobbyRoot.Instance.OpenLobbyUI();
        }
    }

}
