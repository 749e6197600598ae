/*
 * Turns server dictionaries into three leaderboard entry variants: high-score, group and global.
 * The variants share the parsed fields and differ in socket command, sprite, localization keys,
 * qualification rule and which downloaded table GetGroupData searches. Parse builds each variant
 * from its own top-level key, and the constructor takes the entry id from "e_id". Update later
 * reapplies fields only when the incoming "e_id" matches. Time fields arrive as second offsets and
 * become absolute local times at the moment of parsing.
 */
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.Leaderboard
{
    public abstract class LeaderboardData
    {
        public const string LEADERBOARD_GROUP_PREFIX = "";
        private const string KEY_HIGH_SCORE = "HighScore";
        private const string KEY_GROUPS = "groups";
        private const string KEY_GLOBAL = "global";

        public string Id;
        public int League;
        public int Groups;
        public int Score;
        public int Rank;
        public int MilestoneValue;
        public int RankListCount;
        public DateTime FinishTime;
        public DateTime NextGameTime;
        public DateTime LastUpdateTime;

        public abstract string SocketCmd { get; }
        public abstract bool IsQualified { get; }
        public abstract string SpriteName { get; }

        public abstract string GetNameKey();
        public abstract string HintKey { get; }
        public abstract IGroup GetGroupData();

        public LeaderboardData(object value)
        {
            // Precondition: value must be a Dictionary<string, object>, because RefreshInternal
            // calls ContainsKey directly on the cast result.
            var dict = value as Dictionary<string, object>;
            Id = Utility.GetStringValue(dict, "e_id", string.Empty);
            RefreshInternal(dict);
        }

        public void Update(Dictionary<string, object> dict)
        {
            var id = Utility.GetStringValue(dict, "e_id", string.Empty);
            // A payload for a different event id is ignored, so an entry cannot take another
            // event's numbers.
            if (id != Id) return;

            RefreshInternal(dict);
        }

        void RefreshInternal(Dictionary<string, object> dict)
        {
            // League and Groups are read unconditionally, so a payload lacking them resets both to
            // -1. Every later field keeps its previous value when its key is absent, or its
            // default on construction.
            League = Utility.GetIntValue(dict, "league", -1);
            Groups = Utility.GetIntValue(dict, KEY_GROUPS, -1);
            if (dict.ContainsKey("score"))
            {
                Score = Utility.GetIntValue(dict, "score", 0);
            }

            if (dict.ContainsKey("rank"))
            {
                Rank = Utility.GetIntValue(dict, "rank", 0);
            }

            if (dict.ContainsKey("left_time"))
            {
                // Offsets are relative to the current clock: left_time 90 parsed at 12:00:00 gives
                // FinishTime 12:01:30.
                FinishTime = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "left_time", -1));
            }

            if (dict.ContainsKey("next_event_left_time"))
            {
                NextGameTime = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "next_event_left_time", -1));
            }

            if (dict.ContainsKey("last_update"))
            {
                LastUpdateTime = DateTime.Now.AddSeconds(Utility.GetIntValue(dict, "last_update", -1));
            }

            if (dict.ContainsKey("milestone_value"))
            {
                MilestoneValue = Utility.GetIntValue(dict, "milestone_value", 0);
            }

            if (dict.ContainsKey("num_rank_list"))
            {
                RankListCount = Utility.GetIntValue(dict, "num_rank_list", 0);
            }
        }

        public static void Parse(Dictionary<string, object> dict, out LeaderboardData highScore, out LeaderboardData group, out LeaderboardData global)
        {
            // Each out value is null when its key is missing, so callers must handle any of the
            // three being absent.
            if (dict.ContainsKey(KEY_HIGH_SCORE))
            {
                highScore = new HighScoreLeaderboardData(dict[KEY_HIGH_SCORE]);
            }
            else
            {
                highScore = null;
            }

            if (dict.ContainsKey(KEY_GROUPS))
            {
                group = new GroupLeaderboardData(dict[KEY_GROUPS]);
            }
            else
            {
                group = null;
            }

            if (dict.ContainsKey(KEY_GLOBAL))
            {
                global = new GlobalLeaderboardData(dict[KEY_GLOBAL]);
            }
            else
            {
                global = null;
            }
        }
    }

    public class HighScoreLeaderboardData : LeaderboardData
    {
        public HighScoreLeaderboardData(object value) : base(value) { }

        public override bool IsQualified
        {
            get
            {
                // High-score entries count as qualified unconditionally, so LeaderboardBtn never
                // shows the disqualify label for them.
                return true;
            }
        }

        public override string SocketCmd
        {
            get
            {
                return "rank_HighScore";
            }
        }

        public override string SpriteName
        {
            get
            {
                return "icon_highscore";
            }
        }

        public override string GetNameKey()
        {
            return "rak046";
        }

        public override string HintKey
        {
            get
            {
                return "rak045";
            }
        }

        public override IGroup GetGroupData()
        {
            // Looks Id up in the downloaded single-score table and returns null when it is absent.
            if (GameDataDownloader.SingleScoreRankData.ContainsKey(Id))
            {
                return GameDataDownloader.SingleScoreRankData[Id];
            }
            return null;
        }
    }

    public class GroupLeaderboardData : LeaderboardData
    {
        public GroupLeaderboardData(object value) : base(value) { }

        public override bool IsQualified
        {
            get
            {
                // Qualified unless the id is exactly "0".
                return Id != "0";
            }
        }

        public override string SocketCmd
        {
            get
            {
                return "rank_groups";
            }
        }

        public override string SpriteName
        {
            get
            {
                // League values 1 through 5 pick a sprite. Any other value, including the -1 set
                // when "league" is missing, yields an empty name.
                switch (League)
                {
                    case 1: return "icon_training";
                    case 2: return "icon_bronze";
                    case 3: return "icon_silver";
                    case 4: return "icon_gold";
                    case 5: return "icon_platinum";
                    default: return string.Empty;
                }
            }
        }

        public override string GetNameKey()
        {
            var data = GetGroupData();
            // The group's name key is the Title of its downloaded RankEventElement, which
            // LeaderboardBtn passes to GetLang. An unknown id or another IGroup type gives an
            // empty key.
            if (data != null && data is RankEventElement)
            {
                return ((RankEventElement)data).Title;
            }
            return string.Empty;
        }

        public string GetLeague(Func<string, string> getLang)
        {
            // Example: League 3 and Groups 12 look up key "rak003" through getLang and append
            // "-12".
            return getLang.Invoke("rak00" + League.ToString()) + "-" + Groups.ToString();
        }

        public override string HintKey
        {
            get
            {
                return "rak032";
            }
        }

        public override IGroup GetGroupData()
        {
            // Looks Id up in the downloaded rank-event table and returns null when it is absent.
            if (GameDataDownloader.RankEventData.ContainsKey(Id))
            {
                return GameDataDownloader.RankEventData[Id];
            }
            return null;
        }
    }

    public class GlobalLeaderboardData : LeaderboardData
    {
        public GlobalLeaderboardData(object value) : base(value) { }

        public override bool IsQualified
        {
            get
            {
                return true;
            }
        }

        public override string SocketCmd
        {
            get
            {
                return "rank_global";
            }
        }

        public override string SpriteName
        {
            get
            {
                return "icon_global";
            }
        }

        public override string GetNameKey()
        {
            return "rak011";
        }

        public override string HintKey
        {
            get
            {
                return "rak031";
            }
        }

        public override IGroup GetGroupData()
        {
            // Looks Id up in the downloaded global-rank table and returns null when it is absent.
            if (GameDataDownloader.GlobalRankData.ContainsKey(Id))
            {
                return GameDataDownloader.GlobalRankData[Id];
            }
            return null;
        }
    }
}
