/*
 * Handles the lobby and play-again buttons of the result-complete screen. Both stay disabled until
 * the client raises a session-status event. Awake subscribes to four client events and OnDestroy
 * removes the same four, so the client stops calling into a destroyed object. Play again asks the
 * client to auto-join, and the replies to auto-join, solo battle and announcements decide whether
 * to show a message, open the MOTD or close the screen.
 */
using UnityEngine;

public class ResultCompleteUI : MonoBehaviour
{
    public UIImageButton GoToLobby;
    public UIImageButton PlayAgain;
    public GameObject MessageWindow;
    public UILabel MessageLabel;
    public GameObject MessageOKBtn;

    void Awake()
    {
        GoToLobby.isEnabled = false;
        PlayAgain.isEnabled = false;

        Client.Instance.OnSessionStatus += SessionStatusHandler;
        Client.Instance.OnSoloBattle += SoloBattleHandler;
        Client.Instance.OnAutoJoin += AutoJoinHandler;
        Client.Instance.OnTankNotify += TankNotifyHandler;
    }

    void OnDestroy()
    {
        Client.Instance.OnSessionStatus -= SessionStatusHandler;
        Client.Instance.OnSoloBattle -= SoloBattleHandler;
        Client.Instance.OnAutoJoin -= AutoJoinHandler;
        Client.Instance.OnTankNotify -= TankNotifyHandler;
    }

	// Use this for initialization
	void Start () {
        UIEventListener.Get(GoToLobby.gameObject).onClick += GoToLobbyClicked;
        UIEventListener.Get(PlayAgain.gameObject).onClick += PlayAgainClicked;
	}
	
    /// <summary>
    /// Loads the lobby scene, then may show an interstitial ad. An ad count and the start time of
    /// its window persist in PlayerPrefs. At level 5 or higher, with fewer than 3 counted in the
    /// current window, the count rises and both values are saved. This allows at most three counted
    /// ads per day-long window, even when the ad manager object is not found.
    /// </summary>
    public static void GoToLobbyClicked(GameObject go)
    {
        Application.LoadLevel("Lobby");
		
        int interstitial_ad_count = PlayerPrefs.GetInt("interstitial_ad_count", 0);
        int now_time = Ixvirex.Utility.GetUnixTime(System.DateTime.Now);
        // With no stored time, the default is now; it is saved only when an ad is counted.
        int interstitial_ad_time = PlayerPrefs.GetInt("interstitial_ad_time", now_time);
        // After 24 hours the daily count resets; the stored time is set to now.
        if (now_time > interstitial_ad_time + 60 * 60 * 24) // after one day, reset interstitial_ad_count
        {
            interstitial_ad_time = now_time;
            interstitial_ad_count = 0;
        }

        if (Client.Instance.SessionInfo.Level >= 5 && interstitial_ad_count < 3)
        {
            interstitial_ad_count++;
            GameObject adManager = GameObject.Find("/TapjoyPlugin");
            if (adManager != null)
            {
                adManager.GetComponent<AdManager>().ShowAd(MainGame.AdFullHandle, true);
            }
            PlayerPrefs.SetInt("interstitial_ad_count", interstitial_ad_count);
            PlayerPrefs.SetInt("interstitial_ad_time", interstitial_ad_time);
        }

    }

    void PlayAgainClicked(GameObject go)
    {
        Client.Instance.AutoJoinGame();

    }

    /// <summary>
    /// Every session status result, failures included, enables both buttons.
    /// </summary>
    void SessionStatusHandler(int result, params string[] messages)
    {
        GoToLobby.isEnabled = true;
        PlayAgain.isEnabled = true;
    }

    void SoloBattleHandler(int result, params string[] messages)
    {
        // Only result 1 closes the screen; any other result leaves it open.
        if (result == 1)
        {
            Destroy(this.gameObject);
        }
    }

    void AutoJoinHandler(int result, params string[] messages)
    {
        // Result 0 shows messages[0], localized, in the message window. Its OK handler is assigned
        // with = rather than +=, so repeated failures do not stack handlers. Results 1 and 2 open
        // the MOTD and close this screen; any other result does nothing.
        switch (result)
        {
            case 0:
                MessageWindow.SetActive(true);
                MessageLabel.text = Localization2.instance.Get(messages[0]);
                UIEventListener.Get(MessageOKBtn).onClick = delegate(GameObject go)
                {
                    MessageWindow.SetActive(false);
                };
                break;
            case 1:
            case 2:
                MOTD_UI.OpenMOTD();
                Destroy(this.gameObject);
                break;
        }
    }

    /// <summary>
    /// Creates an announcement pop-up under the UI camera found among this object's parents, 100
    /// units toward the viewer. It points every anchor at that camera and fills the pop-up from the
    /// announce.
    /// </summary>
    void TankNotifyHandler(AnnounceVO announce)
    {
        GameObject go = Instantiate(Resources.Load("Prefab/Lobby/PopMsg/AnnounceUI")) as GameObject;
        Camera uiCamera = NGUITools.FindInParents<UICamera>(gameObject).cachedCamera;
        Transform self = go.transform;
        self.parent = uiCamera.transform;
        self.localPosition = Vector3.forward * -100f;
        self.localScale = Vector3.one;
        foreach (UIAnchor anchor in go.GetComponentsInChildren<UIAnchor>())
        {
            anchor.uiCamera = uiCamera;
        }

        AnnounceUI ann = go.GetComponentInChildren<AnnounceUI>();
        ann.Refresh(announce);
    }
}
