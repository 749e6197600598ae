/*
 * Fills a small leaderboard widget: rank rows stay hidden and a spinner turns until ranking data
 * comes in. Start uses any ranking already cached in the session, then subscribes to
 * OnMiniRankShow and asks the server for fresh data. The first time the widget starts on a new
 * day, it also sends one rank_button request that can turn on the ranking red dot on the main menu
 * and keep the player's group data.
 */
using System;
using System.Collections.Generic;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.Leaderboard;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3 {
	public class MiniRank : MonoBehaviour {
		private const string LAST_DAY_LOG_IN = "LAST_DAY_LOG_IN";

		[SerializeField] private UGUISpriteScriptable FlagRank;

		[SerializeField] private Button Control;
		[SerializeField] private Image LoadingImage;
		[SerializeField] private Text LeagueName;
		[SerializeField] private Text[] Ranks;
		[SerializeField] private Image[] Flags;
		[SerializeField] private Text[] Names;
		[SerializeField] private Animator MiniRankAnimator;
		[SerializeField] private Lobby2TweenPosition NewEventTween;
		/// <summary>
		/// Holds the player's group data only while the red-dot rule in Instance_OnRankButton
		/// accepts it; otherwise it is set to null.
		/// </summary>
		[NonSerialized] public LeaderboardData GroupData;

		private void Awake() {
			foreach (Text item in Ranks)
				item.gameObject.SetActive(false);
			foreach (Image item in Flags)
				item.gameObject.SetActive(false);
			foreach (Text item in Names)
				item.gameObject.SetActive(false);

			LeagueName.gameObject.SetActive(false);

			LoadingImage.gameObject.SetActive(true);
		}

		private void Start() {
			string miniRank = Client.Instance.SessionInfo.MiniRankShow;
			if (miniRank != null)
				Instance_OnMiniRankShow(miniRank);

			Control.onClick.AddListener(() => { Lobby.Instance.MainMenu.RankingBtn_Click(); });

			// The stored value is only the day of the month, so the request goes out once each
			// time that day changes.
			if (AccountPrefs.GetInt(LAST_DAY_LOG_IN, 0) != DateTime.Today.Day) {
				Client.Instance.OnRankButton += Instance_OnRankButton;
				NetworkManager.Instance.WriteSocket("rank_button");
			}

			Client.Instance.OnMiniRankShow += Instance_OnMiniRankShow;

			NetworkManager.Instance.WriteSocket("mini_rank_2Team");
		}

		/// <summary>
		/// Removes itself at the start so it handles a single reply, and records today's day
		/// whether or not the request succeeded.
		/// </summary>
		private void Instance_OnRankButton(bool success, Dictionary<string, object> dict, string errMsg) {
			Client.Instance.OnRankButton -= Instance_OnRankButton;

			AccountPrefs.SetInt(LAST_DAY_LOG_IN, DateTime.Today.Day);

			if (success) {
				LeaderboardData myData;
				LeaderboardData otherData;
				LeaderboardData.Parse(dict, out myData, out GroupData, out otherData);

				if (GroupData != null) {
					// The dot shows only when the group ends more than 10 seconds from now and has
					// an id that is neither empty nor "0"; in any other case GroupData is cleared.
					bool showRedPoint = GroupData.FinishTime > DateTime.Now.AddSeconds(10)
						&& !String.IsNullOrEmpty(GroupData.Id)
						&& GroupData.Id != "0";
					if (showRedPoint)
						Lobby.Instance.MainMenu.SetRankingNotification(true);
					else
						GroupData = null;
				}
			}
		}

		private void OnDestroy() {
			Client.Instance.OnMiniRankShow -= Instance_OnMiniRankShow;
			Client.Instance.OnRankButton -= Instance_OnRankButton;
		}

		private void Update() {
			if (LoadingImage.gameObject.activeInHierarchy) {
				// Turns the loading spinner at 200 degrees per second for as long as it is
				// visible.
				LoadingImage.transform.Rotate((-Vector3.forward) * 200 * Time.deltaTime, Space.Self);
			}
		}

		private void Instance_OnMiniRankShow(string value) {
			// The payload is a JSON array: element 0 is 1 on success, and element 1 is a
			// dictionary with league, groups and rank_list.
			object[] value_list = new JsonReader(value).Deserialize(typeof (object[])) as object[];
			List<object> list = new List<object>(value_list);
			if (list != null && list.GetIntValue(0, 0) == 1) {
				Dictionary<string, object> dict = list.GetDictionaryValue(1);
				if (dict != null) {
					int league = dict.GetIntValue("league", -1);
					int group = dict.GetIntValue("groups", -1);
					LeagueName.text = GetLeagueName(league, group);
					LeagueName.gameObject.SetActive(true);

					List<object> rankList = dict.GetListValue("rank_list");
					// Each rank_list row is [rank, country, name, legion]. Rows past the length of
					// a UI array are left out for that column only.
					for (int i = 0; i < rankList.Count; i++) {
						List<object> content = rankList.GetListValue(i);
						int rank = content.GetIntValue(0, 0);
						string country = content.GetStringValue(1);
						string name = content.GetStringValue(2);
						string legion = content.GetStringValue(3);
						if (i < Ranks.Length) {
							Ranks[i].text = rank.ToString();
							Ranks[i].gameObject.SetActive(true);
						}
						if (i < Flags.Length) {
							Flags[i].sprite = FlagRank.GetSpritePNG(country, "OT");
							Flags[i].gameObject.SetActive(true);
						}
						if (i < Names.Length) {
							if (string.IsNullOrEmpty(legion))
								Names[i].text = name;
							else
								Names[i].text = string.Format("[{0}] {1}", legion, name);

							Names[i].gameObject.SetActive(true);
						}
					}
					// The spinner is hidden only after a success reply with a dictionary has been
					// parsed.
					LoadingImage.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// League -1 maps to the key "rak011". Otherwise the key is "rak00" plus the league number,
		/// and a group other than -1 is appended; league 3 with group 2 gives the text for "rak003"
		/// followed by "-2".
		/// </summary>
		public static string GetLeagueName(int league, int group) {
			if (league == -1)
				return Localization2.GetLang("rak011");

			string text = Localization2.GetLang("rak00" + league.ToString());
			if (group != -1)
				text = text + "-" + group.ToString();

			return text;
		}
	}
}
