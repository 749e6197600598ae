/*
 * Shows a small leaderboard panel in the lobby. It fills from a MiniRankShow JSON payload, taken
 * from the session cache at start or from the later event. A loading spinner turns until the
 * payload parses. At most once per day of the month it requests "rank_button" and keeps the group
 * event data only while that event is active. Clicking the panel opens the full leaderboard.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Leaderboard;

public class MiniRank : MonoSingleton<MiniRank> {
    const string LAST_DAY_LOG_IN = "LAST_DAY_LOG_IN";

    public dfControl Control;
	public dfSprite LoadingSprite;
	public dfLabel LeagueName;
	public dfLabel[] Ranks;
	public dfSprite[] Flags;
	public dfLabel[] Names;
    public Lobby2TweenPosition NewEventTween;

    [System.NonSerialized] public LeaderboardData GroupData;

	void Start() {
		// In case MiniRank is instantiated after MiniRankShow is received
		string miniRankShow = Client.Instance.SessionInfo.MiniRankShow;
		if (miniRankShow != null) {
			Instance_OnMiniRankShow(miniRankShow);
		}
		Control.Click += (c, args) => {
			MonoSingleton<FrontPage>.Instance.LeaderboardBtn_Click(null, null);
		};

        // Only the day of the month is stored, so the same day number in a later month is treated
        // as already checked.
        if (AccountPrefs.GetInt(LAST_DAY_LOG_IN, 0) != System.DateTime.Today.Day) {
            Client.Instance.OnRankButton += Instance_OnRankButton;
            NetworkManager.Instance.WriteSocket("rank_button");
        }

		Client.Instance.OnMiniRankShow += Instance_OnMiniRankShow;
	}

    void Instance_OnRankButton(bool success, Dictionary<string, object> dict, string errMsg) {
        // Unsubscribes at once, so the response is handled only one time.
        Client.Instance.OnRankButton -= Instance_OnRankButton;
        AccountPrefs.SetInt(LAST_DAY_LOG_IN, System.DateTime.Today.Day);
        if (success) {
            LeaderboardData mainData, dealerData;
            LeaderboardData.Parse(dict, out mainData, out GroupData, out dealerData);
            if (GroupData != null) {
                // The event counts as active only if it ends more than 10 seconds from now and its
                // Id is neither empty nor "0".
                bool active = GroupData.FinishTime > System.DateTime.Now.AddSeconds(10.0) && !string.IsNullOrEmpty(GroupData.Id) && GroupData.Id != "0";
                if (active) {
                    NewEventTween.Show(false);
                }
                else {
                    // Clearing GroupData marks that there is no running event to show.
                    GroupData = null;
                }
            }
        }
    }

	protected override void OnDestroy() {
		base.OnDestroy();

		Client.Instance.OnMiniRankShow -= Instance_OnMiniRankShow;
        Client.Instance.OnRankButton -= Instance_OnRankButton;
	}

	void Update() {
		if (LoadingSprite.IsVisible) {
			// Spins at 200 degrees per second until the data arrives.
			LoadingSprite.transform.Rotate(Vector3.back * 200.0f * Time.deltaTime, Space.Self);
		}
	}

	void Instance_OnMiniRankShow(string value) {
		var jsonReader = new JsonFx.Json.JsonReader(value);

		var data = jsonReader.Deserialize(typeof(object[])) as object[];
		var list = new List<object>(data);

		/* [isOK, <data>]
		 *	<data> = { [
		 *		league, 
		 *		[ [rankdCount, url, stageName, schoolName], ...]
		 *	] }
		 */

		// 1 = OK
		if (list != null && list.GetIntValue(0, 0) == 1) {
			// The payload is a two-element array of a status and a dictionary. The spinner stays
			// visible unless the status is 1 and the dictionary is present.
			var dict = list.GetDictionaryValue(1);
			if (dict != null) {
				var league = dict.GetIntValue("league", -1);
				var group = dict.GetIntValue("groups", -1);
				LeagueName.Text = MiniRank.GetLeagueName(league, group);
				var rankList = dict.GetListValue("rank_list");

				// e = [rankCount, url, name]
				for (int i = 0; i < rankList.Count; ++i) {
					// Rows beyond the length of any display array are skipped for that array only.
					var e = rankList.GetListValue(i);
					var rankCount = e.GetIntValue(0, 0);
					var url = e.GetStringValue(1, string.Empty);
					var stageName = e.GetStringValue(2, string.Empty);
					var schoolName = e.GetStringValue(3, string.Empty);
					if (i < Ranks.Length) {
						Ranks[i].Text = rankCount.ToString();
					}
					if (i < Flags.Length) {
						FlagTools.SetFlag(Flags[i], url);
					}
					if (i < Names.Length) {
						// A school name is shown as a prefix, for example "[A] B"; without one
						// only the stage name appears.
						if (string.IsNullOrEmpty(schoolName)) {
							Names[i].Text = stageName;
						}
						else {
							Names[i].Text = string.Format("[{0}] {1}", schoolName, stageName);
						}
					}
				}

				LoadingSprite.IsVisible = false;
			}
		}
	}

	/// <summary>
	/// League -1 maps to "rak011". Otherwise the key is "rak00" plus the league, so league 3 with
	/// group 2 gives the text for "rak003" followed by "-2".
	/// </summary>
	public static string GetLeagueName(int league, int group) {
		if (league == -1) {
			return dfGuiTools.GetLang("rak011");
		}

		string name = dfGuiTools.GetLang("rak00" + league.ToString());
		if (group != -1) {
			name = name + "-" + group.ToString();
		}
		return name;
	}
}
