/*
 * Builds a team match result from a string-keyed dictionary: team scores, a ranked alias list for
 * each team, per-player details, team photo entries, and the rematch and invite flags. Numeric
 * keys arrive as strings and are converted with Utility.ConvertToInt32. When a key is missing, its
 * collection stays empty, its flag stays false and the invite message is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class TeamGameStat {

    // TeamID => Score
    public Dictionary<int, int> TeamScore;
    // TeamID => Ranking
    // Ranking => User Alias Name
    public Dictionary<int, List<string>> Rank;
    // Alias Name => Result
    public Dictionary<string, UserGameStat> Details;
    public Dictionary<int, string> Photo; // TeamId, url
    public bool ShowBattleAgain;
    // Account => friend id the player can invite from the result screen.
    public Dictionary<string, object> CanInviteFriends;
    public bool InviteEnable;
    // Why inviting is refused now; empty when it is allowed.
    public string CantInviteMsg;

    public TeamGameStat(Dictionary<string, object> dict, GameMode mode) {

        TeamScore = new Dictionary<int, int>();
        // The same out variable is reused by every lookup below.
        object value;
        if (dict.TryGetValue("team_score", out value)) {
            Dictionary<string, object> dictscore = value as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in dictscore) {
                TeamScore.Add(Utility.ConvertToInt32(kvp.Key), Utility.ConvertToInt32(kvp.Value));
            }
        }

        Rank = new Dictionary<int, List<string>>();
        if (dict.TryGetValue("rank", out value)) {
            Dictionary<string, object> dictrank = value as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in dictrank) {
                List<string> rank = new List<string>();
                object[] rds = kvp.Value as object[];
                int i = 0;
                for (; i < rds.Length; ++i) {
                    // Only entries that are string arrays count, and each one adds its first
                    // element, so entries of other types are skipped and leave no gap in the list.
                    string[] array = rds[i] as string[];
                    if (array != null) {
                        rank.Add(Utility.ConvertToString(array[0]));
                    }
                }
                // The team id still gets its list even when no entry qualified and the list is
                // empty.
                Rank.Add(Utility.ConvertToInt32(kvp.Key), rank);
            }
        }

        Details = new Dictionary<string, UserGameStat>();
        if (dict.TryGetValue("detail", out value)) {
            Dictionary<string, object> dictdetail = value as Dictionary<string, object>;
            if (dictdetail != null) {
                UserGameStat ugs = null;
                foreach (KeyValuePair<string, object> kvp in dictdetail) {
                    // Each player's raw value goes to UserGameStat together with the client's
                    // current game mode.
                    ugs = new UserGameStat(kvp.Value, Client.Instance.InGameMode);
                    Details.Add(Utility.ConvertToString(kvp.Key), ugs);
                }
            }
        }
        if (dict.TryGetValue("show_button_again", out value)) {
            // Only the value 1 turns the rematch button flag on; any other number leaves it false.
            ShowBattleAgain = Utility.ConvertToInt32(value) == 1;
        }

        CanInviteFriends = new Dictionary<string, object>();
        // A value of any other type keeps the empty dictionary created above.
        if (dict.TryGetValue("can_invite_friends", out value) && value is Dictionary<string, object>) {
            CanInviteFriends = (Dictionary<string, object>)value;
        }
        // Inviting is off when the key is absent or its value is not 1.
        InviteEnable = dict.TryGetValue("invite_enable", out value) && Utility.ConvertToInt32(value) == 1;
        // A missing message becomes an empty string, not null.
        CantInviteMsg = dict.TryGetValue("cant_invite_msg", out value) ? Utility.ConvertToString(value) : string.Empty;

        Photo = new Dictionary<int, string>();
        if (dict.TryGetValue("photo", out value)) {
            Dictionary<string, object> obj = value as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in obj) {
                Photo.Add(Utility.ConvertToInt32(kvp.Key), Utility.ConvertToString(kvp.Value, null));
            }
        }
    }
}
