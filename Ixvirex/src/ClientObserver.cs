/*
 * Bridges client events and native callbacks to the game: Awake subscribes handlers to
 * Client.Instance events and OnDestroy removes the same ones. Socket events log funnel steps and
 * open the match screen. Before the level loads, they record whether the battle comes from a
 * friend or multi room. They count finished games in two stores, AccountPrefs and a PlayerPrefs
 * entry keyed by account. Methods reached by name through SendMessage forward login tokens, raise
 * OnDatePickerChanged, and turn purchase and banner results into socket commands.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Tank.UI;
using Ixvirex.Tank.UI.V3;
using Ixvirex.Tank.UI.FriendRoom;
using Ixvirex.Networking;
using JsonFx.Json;

public class ClientObserver : MonoBehaviour
{
	/// <summary>
	/// Joined with the session account to form the PlayerPrefs key, so each account keeps its own
	/// overall count; for account "abc" the key is "OVERALL_PLAY_v2_abc".
	/// </summary>
	public const string OVERALL_PLAY_PREFIX = "OVERALL_PLAY_v2_";
    public const string FULL_GAME_PLAY_COUNT = "FULL_GAME_PLAY_COUNT";

	/// <summary>
	/// Static, so one value is shared by every instance and outlives scene loads;
	/// Socket_OnJudgeReady sets it.
	/// </summary>
	public static bool IsFriendRoomMatch = false;

    #region Events

    public event Action<DateTime> OnDatePickerChanged;

    #endregion

    void Awake()
    {
        Client.Instance.OnAutoJoin += Socket_OnAutoJoin;
        Client.Instance.OnJudgeReady += Socket_OnJudgeReady;
        // GameStatHandler hangs on both OnGameStat and OnUserGameStat, so either event adds one to
        // MainGame.GamesCount and to the overall count. FULL_GAME_PLAY_COUNT grows only on
        // OnGameStat, and BeginnerTutorial.Win is set only on OnUserGameStat.
        Client.Instance.OnGameStat += Instance_OnGameStat;
        Client.Instance.OnGameStat += GameStatHandler;
        Client.Instance.OnUserGameStat += GameStatHandler;
        Client.Instance.OnUserGameStat += Instance_OnUserGameStat;

		Client.Instance.OnCreatePush += CreatePushHandler;
		Client.Instance.OnNewRole += SaveTrialName;
		Client.Instance.OnUpdateNameAndFlag += SaveTrialName;

		Client.Instance.OnJoinGameInfoError += Socket_OnJoinGameInfoError;
    }

    void OnDestroy()
    {
        // Every pair subscribed in Awake is removed here; a handler left out would still be called
        // on the destroyed observer.
        Client.Instance.OnAutoJoin -= Socket_OnAutoJoin;
        Client.Instance.OnJudgeReady -= Socket_OnJudgeReady;
        Client.Instance.OnGameStat -= Instance_OnGameStat;
        Client.Instance.OnGameStat -= GameStatHandler;
        Client.Instance.OnUserGameStat -= GameStatHandler;
        Client.Instance.OnUserGameStat -= Instance_OnUserGameStat;

		Client.Instance.OnCreatePush -= CreatePushHandler;
		Client.Instance.OnNewRole -= SaveTrialName;
		Client.Instance.OnUpdateNameAndFlag -= SaveTrialName;

		Client.Instance.OnJoinGameInfoError -= Socket_OnJoinGameInfoError;
    }

    void Socket_OnAutoJoin(int result, params string[] messages)
    {
        // Logs for any session status other than 2, whatever the result.
        if(Client.Instance.SessionStatusCode != 2)
        {
			Funnel.Log(Funnel.Node.new_player_non_ai_auto_join_received);
		}

		if(result == 2)
		{
			Funnel.Log(Funnel.Node.game_match_success);
		}

        // Results 1 and 2 open the match UI with the result unless one is already open; any other
        // result changes nothing beyond the logs above.
        switch (result)
        {
            case 1:
            case 2:
                if(BattleMatchUI.Instance == null)
                    BattleMatchUI.InstanceUI(result);
                break;
        }
    }

    void Socket_OnJudgeReady()
    {
		Funnel.Log(Funnel.Node.game_judge_ready);

		// The test reads as (friendRoom exists and is active) or MULTI_MODE_CHECK, since && binds
		// tighter than ||.
		FriendRoom friendRoom = FriendRoom.Instance;
		// Reassigned on every judge-ready before the level load, so a true from an earlier
		// friend-room match never carries over. The V3 lobby's room is MultiRoomUI.
		IsFriendRoomMatch = friendRoom != null && friendRoom.IsActive || MultiRoomUI.MULTI_MODE_CHECK;

        // Loads the judge host's address, port and scene held by the client; IsFriendRoomMatch is
        // set first so it already holds this battle's value when the load starts.
        LevelLoader.LazyLoad(Client.Instance.JudgeAddress,
                             Client.Instance.JudgePort, 
                             Client.Instance.SceneName);
    }

    void Instance_OnGameStat()
    {
        // Starts from 0, so the first game stores 1; GetFullGamePlayCount reads the same key.
        AccountPrefs.SetInt(FULL_GAME_PLAY_COUNT, AccountPrefs.GetInt(FULL_GAME_PLAY_COUNT, 0) + 1);
    }

    void GameStatHandler()
    {
        MainGame.GamesCount++;
        // Read, add, write on the account's PlayerPrefs key: a stored 4 becomes 5.
        SetOverallPlayCount(GetOverallPlayCount() + 1);
    }

    void Instance_OnUserGameStat()
    {    
        BeginnerTutorial.Win = true;
    }

    void CreatePushHandler(int seconds, string title, string msgId, string pushId, string paraId)
    {
        // The localized msgId text is the message. A non-empty paraId fills its {0} with the
        // localized paraId text. An empty result schedules no alarm.
        string message = Localization2.instance.Get(msgId);
		if(!string.IsNullOrEmpty(paraId))
		{
			message = string.Format(message, Localization2.instance.Get(paraId));
		}
		if(string.IsNullOrEmpty(message))
		{
			return;
		}

		// Passes seconds, the session account, pushId, the built message and the title text from
		// dfGuiTools.GetLang to the platform alarm.
		Platform.setItemAlarm(seconds, Client.Instance.SessionInfo.Account , pushId, message,dfGuiTools.GetLang(title));


    }

	/// <summary>
	/// Subscribed to both OnNewRole and OnUpdateNameAndFlag; the nickname is stored only when the
	/// call succeeded and the session is a trial login.
	/// </summary>
	void SaveTrialName(bool success, string nickName, string country, string errMsg)
	{
		if(success && Client.Instance.IsTrialLogin)
		{
			Ixvirex.Tank.UI.V3.Login.SaveTrialNickName(nickName);
		}
	}

	void Socket_OnJoinGameInfoError()
	{
		Funnel.Log(Funnel.Node.Join_game_info_error);
	}

	#region PlayerPrefs

	public static int GetOverallPlayCount()
	{
		// Both Get and Set build the key from Client.Instance.SessionInfo, so they need the
		// current account in place; an account with no entry reads 0.
		string key = OVERALL_PLAY_PREFIX + Client.Instance.SessionInfo.Account;
		return PlayerPrefs.GetInt(key , 0);
	}

	public static void SetOverallPlayCount(int count)
	{
		string key = OVERALL_PLAY_PREFIX + Client.Instance.SessionInfo.Account;
		PlayerPrefs.SetInt(key , count);
	}

    public static int GetFullGamePlayCount()
    {
        return AccountPrefs.GetInt(FULL_GAME_PLAY_COUNT, 0);
    }

	#endregion

    #region Unity SendMessage

    void CloseGGCenter(string message)
    {
    }

    /// <summary>
    /// Reached by name through Unity SendMessage, so the method names in this region must stay as
    /// they are. The token goes to the account binding while it is open, else to the login; it is
    /// dropped when neither exists.
    /// </summary>
    void getFBString(string token)
    {
        if (Ixvirex.Tank.UI.V3.AccountBindingAction.Instance != null && Ixvirex.Tank.UI.V3.AccountBindingAction.Instance.gameObject.activeInHierarchy)
        {
            Ixvirex.Tank.UI.V3.AccountBindingAction.Instance.GetFBToken(token);
        }
        else if (Ixvirex.Tank.UI.V3.Login.Instance != null)
        {
            Ixvirex.Tank.UI.V3.Login.Instance.GetFBToken(token);
        }
    }

    void getTwitterString(string twitter)
    {
        // Only the login receives Twitter strings; with no login the string is dropped.
        if (Ixvirex.Tank.UI.V3.Login.Instance != null)
        { 
            Ixvirex.Tank.UI.V3.Login.Instance.GetTwitterString(twitter);
        }
    }

    void getDatePickerString(string time)
    {
        // Subscribers get the string read through ConvertToInt32(0) and turned into a DateTime by
        // GetDateTime; with no subscribers nothing happens.
        if (OnDatePickerChanged != null)
        {
            OnDatePickerChanged(time.ConvertToInt32(0).GetDateTime());
        }
    }

    void startSetUserImage(string result)
    {

    }

    void setUserImage(string result)
    {
    }

    void OnAnnouncePrepared(string message)
    {
        // Only a positive number shows the lobby announcement; 0 or a negative number does
        // nothing.
        if (message.ConvertToInt32(0) > 0)
        {
            Platform.showLobbyAnnounce();
        }
    }

    void OnPurchaseSuccessfully(string money)
    {
        // The money argument is not used; the client asks the server for current_money instead.
        NetworkManager.Instance.WriteSocket("current_money");
    }

    void OnPurchaseFinishBill(string finish_bill)
    {
        JsonReader reader = new JsonReader(finish_bill);
        Dictionary<string, object> result = reader.Deserialize() as Dictionary<string, object>;

        // Input that does not deserialize to a dictionary shows no notification at all.
        if (result != null)
        {
            int success = result.GetIntValue("success");
            // On success 1, a non-empty send_back "x" is echoed as finish_bill ["x"], and the
            // success notice shows even when send_back is empty. Any other value shows the failure
            // notice with reason, empty when missing.
            if (success == 1)
            {
                string sendBack = result.GetStringValue("send_back", string.Empty);
                if (!string.IsNullOrEmpty(sendBack))
                {
                    NetworkManager.Instance.WriteSocket(string.Format("finish_bill [\"{0}\"]", sendBack));
                }
                IapManagerUGUI.ShowSuccessNotify();
            }
            else
            {
                string reason = result.GetStringValue("reason", string.Empty);
                IapManagerUGUI.ShowFailNotify(reason);
            }
        }
    }

    void OnPurchaseGoPlay(string message)
    {
    }

    void OnBigBannerPrepared(string message)
    {
        Platform.showLobbyBigBanner();
    }

    void OnBigBannerClicked(string message)
    {
        JsonReader reader = new JsonReader(message);
        Dictionary<string, object> result = reader.Deserialize(typeof(Dictionary<string, object>)) as Dictionary<string, object>;

        if (result != null)
        {
            int type = -1;
            string serial = string.Empty;

            object value;
            // A missing click_type gives -1 and a missing serial an empty string.
            type = result.TryGetValue("click_type", out value) ? value.ConvertToInt32(-1) : -1;
            serial = result.TryGetValue("serial", out value) ? value.ConvertToString(string.Empty) : string.Empty;

            // An empty serial stops everything, the type 1 purchase included; with a serial the
            // click is reported to the server before the type is acted on.
            if (!string.IsNullOrEmpty(serial))
            {
                NetworkManager.Instance.WriteSocket(string.Format("lobby_bigbanner_click [\"{0}\"]", serial));
                switch (type)
                {
                    case 1:
                        // Type 1 starts a purchase with an empty product ID; types 2 to 6 and any
                        // other value only report the click.
                        MobilePurchase.BuyProductByProductID(string.Empty, Client.Instance.SessionKey, NetworkManager.Instance.NeedDrt);
                        break;
                    case 2:
                        break;
                    case 3:
                        break;
                    case 4:
                        break;
                    case 5:
                        break;
                    case 6:
                        break;
                }
            }
        }
    }
    #endregion
}
