// Stand-in for the game's server: friends, blacklist, player mail, chat, legions and rankings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Legion
	{
		public string Id, Name, Tag, Info = "", Leader;
		public int Type;
		public List<string> Members = new List<string>(), Applicants = new List<string>();
		// 1 the leader, 3 a member (legion_personnel_changes' default).
		public Dictionary<string, int> Positions = new Dictionary<string, int>();
		public Dictionary<string, DateTime> Applied = new Dictionary<string, DateTime>();
		public int Position(string account) => Positions.GetValueOrDefault(account, 3);
	}

	public partial class Lobby
	{
		// An application waits a day for the leader's answer, then lapses.
		const int MaxFriends = 50, LegionCreateGMoney = 10000, MaxLegionMembers = 30, ApplicationSeconds = 86400;
		readonly Dictionary<string, Legion> legions = new Dictionary<string, Legion>();
		int mailCount, legionCount;

		void AddCommunity()
		{
			var community = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "friend_list", (c, a) => c.Send("friend_list", new object[] { 1, c.Account.Friends.Select(f => PlayerEntry(accounts[f])).ToArray() }) },
				{ "invite_friend_list", (c, a) => c.Send("invite_friend_list", new object[] { 1, c.Account.Invites.Select(f => PlayerEntry(accounts[f])).ToArray() }) },
				{ "ignore_list", (c, a) => c.Send("ignore_list", new object[] { 1, c.Account.Ignores.Select(f => PlayerEntry(accounts[f])).ToArray() }) },
				{ "mail_list", MailList },
				{ "search_player", SearchPlayer },
				{ "invite_friend", InviteFriend },
				{ "invite_friend_by_name", (c, a) => InviteFriend(c, a, "invite_friend_by_name") },
				{ "accept_invite_friend", (c, a) => AnswerInvite(c, a, "accept_invite_friend", true) },
				{ "reject_invite_friend", (c, a) => AnswerInvite(c, a, "reject_invite_friend", false) },
				{ "delete_friend", DeleteFriend },
				{ "add_ignore", AddIgnore },
				{ "add_ignore_by_name", (c, a) => AddIgnore(c, a, "add_ignore_by_name") },
				{ "del_ignore", (c, a) => c.Send("del_ignore", c.Account.Ignores.Remove(Arg(a, 0)) ? new object[] { 1, Arg(a, 0) } : new object[] { 0, Arg(a, 0), NotIgnored }) },
				{ "new_mail", NewMail },
				{ "legion_new_mail", LegionNewMail },
				{ "mail_content", MailContent },
				{ "del_mail", (c, a) => c.Send("del_mail", c.Account.Mails.RemoveAll(m => m.MailId == Arg(a, 0)) > 0 ? new object[] { 1, Arg(a, 0) } : new object[] { 0, Arg(a, 0), NoSuchMail }) },
				{ "set_msg", (c, a) => { c.Account.Message = Arg(a, 0); c.Send("set_msg", new object[] { 1, c.Account.Message }); } },
				{ "broadcast", (c, a) => Chat(c, 0, Arg(a, 0), online.Values) },
				{ "legion_chat", (c, a) => Chat(c, 1, Arg(a, 0), c.Account.LegionId == "0" ? new[] { c } : online.Values.Where(o => o.Account?.LegionId == c.Account.LegionId)) },
				{ "get_legion_info", GetLegionInfo },
				{ "create_legion", CreateLegion },
				{ "edit_legion_name_and_tag", EditLegionName },
				{ "edit_legion_type_and_info", EditLegionType },
				{ "apply_legion", ApplyLegion },
				{ "cancel_legion_apply", CancelLegionApply },
				{ "search_legion", SearchLegion },
				{ "recommend_legion", (c, a) => c.Send("recommend_legion", new object[] { 1, LegionStatus(c.Account).Status, legions.Values.Take(10).Select(LegionData).ToArray() }) },
				{ "get_legion_by_id", (c, a) => c.Send("get_legion_by_id", legions.TryGetValue(Arg(a, 0), out var l) ? new object[] { 1, LegionData(l) } : new object[] { 0, NoSuchLegion }) },
				{ "legion_personnel_changes", LegionPersonnel },
				{ "check_legion_apply", CheckLegionApply },
				{ "legion_rank_content_page", (c, a) => c.Send("legion_rank_content_page", new object[] { 1, new Dictionary<string, object> { { "last_update_time", 0 },
					{ "rank", LegionRanking() }, { "self_data", OwnLegionRank(c.Account) } } }) },
				{ "legion_rank_explain_page", LegionRankExplain },
				{ "legion_rank_show_message", (c, a) => { var own = OwnLegionRank(c.Account); c.Send("legion_rank_show_message", new object[] { 1, new Dictionary<string, object> { { "decal", "" },
					{ "rank", new[] { "rank", "lv", "score" }.Select(k => { string v = own?[k].ToString() ?? "0"; return new[] { v, v }; }).ToArray() } } }); } },
				{ "legion_mission_show_info", (c, a) => c.Send("legion_mission_show_info", new object[] { 1, LegionMissions(c.Account) }) },
				{ "legion_mission_get_reward", (c, a) => TakeGoal(c, a, "legion_mission_get_reward", LegionMissions(c.Account), NoLegionMission) },
				{ "rank_button", RankButton },
				{ "rank_HighScore", (c, a) => RankOne(c, "HighScore") },
				{ "rank_groups", (c, a) => RankOne(c, "groups") },
				{ "mini_rank_2Team", MiniRank },
				{ "rank_global", (c, a) => RankOne(c, "global") },
				{ "get_rank_list", GetRankList },
			};
			foreach (var command in community) commands[command.Key] = command.Value;
		}

		// Every legion's missions (data/LegionMissions.json, read once), reached by the sum of its members' counters; none outside a legion.
		List<Goal> legionMissions;
		List<Dictionary<string, object>> LegionMissions(Account a)
		{
			legionMissions ??= ReadGoals("LegionMissions.json");
			if (a.LegionId == "0") return new List<Dictionary<string, object>>();
			var members = legions[a.LegionId].Members.Select(m => accounts[m]).ToList();
			return Goals(a, legionMissions, s => members.Sum(m => Counter(m, s)), 2);
		}

		// A player as the friend, invite, blacklist and search pages read one (FriendData): its legion's tag, its status 0 offline, 1 online, 2 in a battle.
		Dictionary<string, object> PlayerEntry(Account p)
		{
			return new Dictionary<string, object>
			{
				{ "muid", p.Id }, { "name", p.Nick }, { "flag", p.Flag }, { "legion_name", LegionTag(p) }, { "msg", p.Message },
				{ "tank", p.TankNo }, { "last_play", p.LastPlay }, { "status", !online.ContainsKey(p.Id) ? 0 : RunningRoom(p)?.Left.Contains(p.Id) == false ? 2 : 1 }, { "level", p.Level }, { "best_score", p.BestScore },
			};
		}

		string LegionName(Account p) => p == null || p.LegionId == "0" ? "" : legions[p.LegionId].Name;
		string LegionTag(Account p) => p.LegionId == "0" ? "" : legions[p.LegionId].Tag;

		Account FindPlayer(string idOrNick) => accounts.GetValueOrDefault(idOrNick) ?? accounts.Values.FirstOrDefault(p => p.Nick == idOrNick && p.Nick != "");

		void SearchPlayer(Connection c, JArray args)
		{
			var p = FindPlayer(Arg(args, 0));
			c.Send("search_player", new object[] { 1, p == null ? new Dictionary<string, object>() : PlayerEntry(p) });
		}

		// invite_friend [id] and invite_friend_by_name [nick] (from a chat line), each answered under its own name.
		void InviteFriend(Connection c, JArray args) => InviteFriend(c, args, "invite_friend");

		void InviteFriend(Connection c, JArray args, string reply)
		{
			var a = c.Account;
			var p = FindPlayer(Arg(args, 0));
			string error = p == null ? NoSuchPlayer : p == a ? InviteSelf : a.Friends.Contains(p.Id) ? AlreadyFriend :
				a.Friends.Count >= MaxFriends ? FriendsFull : p.Ignores.Contains(a.Id) ? NoInvites : null;
			if (error != null)
			{
				c.Send(reply, new object[] { 0, error });
				return;
			}
			p.Invites.Add(a.Id);
			c.Send(reply, new object[] { 1, "" });
		}

		void AnswerInvite(Connection c, JArray args, string reply, bool accept)
		{
			var a = c.Account;
			string id = Arg(args, 0);
			if (!a.Invites.Remove(id))
			{
				c.Send(reply, new object[] { 0, id, NoInvite });
				return;
			}
			if (accept)
			{
				a.Friends.Add(id);
				accounts[id].Friends.Add(a.Id);
			}
			c.Send(reply, new object[] { 1, id });
		}

		void DeleteFriend(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			if (!c.Account.Friends.Remove(id))
			{
				c.Send("delete_friend", new object[] { 0, id, NotFriend });
				return;
			}
			accounts[id].Friends.Remove(c.Account.Id);
			c.Send("delete_friend", new object[] { 1, id });
		}

		void AddIgnore(Connection c, JArray args) => AddIgnore(c, args, "add_ignore");

		void AddIgnore(Connection c, JArray args, string reply)
		{
			var p = FindPlayer(Arg(args, 0));
			if (p == null || p == c.Account)
			{
				c.Send(reply, new object[] { 0, NoSuchPlayer });
				return;
			}
			c.Account.Ignores.Add(p.Id);
			c.Account.Friends.Remove(p.Id);
			p.Friends.Remove(c.Account.Id);
			c.Send(reply, new object[] { 1, "" });
		}

		void MailList(Connection c, JArray args)
		{
			c.Send("mail_list", new object[] { 1, c.Account.Mails.Select(m => new Dictionary<string, object>
			{
				{ "mail_id", m.MailId }, { "muid", m.From }, { "name", accounts.GetValueOrDefault(m.From)?.Nick ?? "" }, { "legion_name", LegionName(accounts.GetValueOrDefault(m.From)) },
				{ "title", m.Title }, { "time_limit", (int)(m.Time.AddDays(30) - DateTime.Now).TotalSeconds }, { "read", m.Read ? 1 : 0 },
			}).ToArray() });
		}

		bool Deliver(Account from, Account to, string title, string content)
		{
			if (to.Ignores.Contains(from.Id)) return false;
			to.Mails.Add(new Mail { MailId = (++mailCount).ToString(), From = from.Id, Title = title, Content = content });
			return true;
		}

		// new_mail [receiver, title, content].
		void NewMail(Connection c, JArray args)
		{
			var to = FindPlayer(Arg(args, 0));
			if (to == null || !Deliver(c.Account, to, Arg(args, 1), Arg(args, 2)))
				c.Send("new_mail", new object[] { 0, MailUndelivered });
			else
				c.Send("new_mail", new object[] { 1, "" });
		}

		void LegionNewMail(Connection c, JArray args)
		{
			if (c.Account.LegionId == "0")
			{
				c.Send("legion_new_mail", new object[] { 0, NotInLegion });
				return;
			}
			foreach (var member in legions[c.Account.LegionId].Members.Where(m => m != c.Account.Id))
				Deliver(c.Account, accounts[member], Arg(args, 0), Arg(args, 1));
			c.Send("legion_new_mail", new object[] { 1, "" });
		}

		void MailContent(Connection c, JArray args)
		{
			var mail = c.Account.Mails.FirstOrDefault(m => m.MailId == Arg(args, 0));
			if (mail == null)
			{
				c.Send("mail_content", new object[] { 0, NoSuchMail });
				return;
			}
			mail.Read = true;
			c.Send("mail_content", new object[] { 1, new Dictionary<string, object>
			{
				{ "mail_id", mail.MailId }, { "muid", mail.From }, { "name", accounts.GetValueOrDefault(mail.From)?.Nick ?? "" }, { "title", mail.Title },
				{ "content", mail.Content }, { "ctime", new DateTimeOffset(mail.Time).ToUnixTimeSeconds() },
			} });
		}

		// channel [channel, message, {nick, ...}] to everyone listening on it.
		void Chat(Connection c, int channel, string text, IEnumerable<Connection> listeners)
		{
			var content = new Dictionary<string, object> { { "nick", c.Account.Nick }, { "msg", text }, { "time", DateTimeOffset.Now.ToUnixTimeSeconds() }, { "flag", c.Account.Flag } };
			foreach (var listener in listeners.ToList())
				if (listener.Account != null && !listener.Account.Ignores.Contains(c.Account.Id))
					listener.Send("channel", new object[] { channel, text, content });
		}

		int LegionScore(Legion l) => l.Members.Sum(m => accounts[m].BestScore);

		Dictionary<string, object> LegionData(Legion l)
		{
			return new Dictionary<string, object>
			{
				{ "id", l.Id }, { "name", l.Name }, { "tag", l.Tag }, { "type", l.Type }, { "info", l.Info }, { "num", l.Members.Count }, { "max", MaxLegionMembers },
				{ "score", LegionScore(l) }, { "rank", 1 + legions.Values.Count(o => LegionScore(o) > LegionScore(l)) },
				{ "member", l.Members.Select(m => new Dictionary<string, object>
				{
					{ "account", m }, { "name", accounts[m].Nick }, { "flag", accounts[m].Flag }, { "level", accounts[m].Level }, { "position", l.Position(m) }, { "score", accounts[m].BestScore }, { "last_play", 0 },
				}).ToArray() },
			};
		}

		// The player's standing as get_legion_info's reply code gives it (LegionStatus): 1 in no legion, 2 in one, 3 waiting for a leader to answer,
		// 5 refused by the legion applied to last.
		(int Status, Legion Legion) LegionStatus(Account a)
		{
			if (a.LegionId != "0") return (2, legions[a.LegionId]);
			foreach (var l in legions.Values) l.Applicants.RemoveAll(p => p == a.Id && ApplicationLeft(l, p) <= 0);
			var applied = legions.Values.FirstOrDefault(l => l.Applicants.Contains(a.Id));
			if (applied == null && a.RejectedBy != null && legions.TryGetValue(a.RejectedBy, out var refused)) return (5, refused);
			return applied == null ? (1, null) : (3, applied);
		}

		int ApplicationLeft(Legion l, string account) => ApplicationSeconds - (int)(DateTime.Now - l.Applied[account]).TotalSeconds;

		// get_legion_info: [status, legion] (an empty one when in none; an application's with its seconds left as "time").
		void GetLegionInfo(Connection c, JArray args)
		{
			var (status, legion) = LegionStatus(c.Account);
			var data = legion == null ? new Dictionary<string, object>() : LegionData(legion);
			if (status == 3) data["time"] = ApplicationLeft(legion, c.Account.Id);
			c.Send("get_legion_info", new object[] { status, data });
		}

		// create_legion [type, name, tag, info].
		void CreateLegion(Connection c, JArray args)
		{
			var a = c.Account;
			string name = Arg(args, 1).Trim(), tag = Arg(args, 2).Trim();
			// The errors are i18n keys: the legion screens show numeric ones only (LobbyAlertUI.AddSocketError).
			string error = a.LegionId != "0" ? "20001" : name.Length < 2 || tag.Length < 1 ? "20002" :
				legions.Values.Any(l => l.Name == name || l.Tag == tag) ? "20003" : !Pay(a, 2, LegionCreateGMoney) ? "20004" : null;
			if (error != null)
			{
				c.Send("create_legion", new object[] { 0, error });
				return;
			}
			var legion = new Legion { Id = (++legionCount).ToString(), Name = name, Tag = tag, Info = Arg(args, 3), Type = IntArg(args, 0), Leader = a.Id };
			legion.Members.Add(a.Id);
			legion.Positions[a.Id] = 1;
			legions[legion.Id] = legion;
			legions.Values.ToList().ForEach(l => l.Applicants.Remove(a.Id));
			a.LegionId = legion.Id;
			c.Send("create_legion", new object[] { 1, LegionData(legion) });
			Money(c);
		}

		Legion LeaderLegion(Account a) => a.LegionId != "0" && legions[a.LegionId].Leader == a.Id ? legions[a.LegionId] : null;

		void EditLegionName(Connection c, JArray args)
		{
			var l = LeaderLegion(c.Account);
			if (l == null)
			{
				c.Send("edit_legion_name_and_tag", new object[] { 0, LeaderOnly });
				return;
			}
			l.Name = Arg(args, 0);
			l.Tag = Arg(args, 1);
			c.Send("edit_legion_name_and_tag", new object[] { 1, l.Name, l.Tag });
		}

		void EditLegionType(Connection c, JArray args)
		{
			var l = LeaderLegion(c.Account);
			if (l == null)
			{
				c.Send("edit_legion_type_and_info", new object[] { 0, LeaderOnly });
				return;
			}
			l.Type = IntArg(args, 0);
			l.Info = Arg(args, 1);
			c.Send("edit_legion_type_and_info", new object[] { 1, l.Type, l.Info });
		}

		// apply_legion [legion, action, account]: action 3 applies (type 0 legions take the player at once, type 2 take none), 1 accepts, 2 refuses an applicant,
		// 4 removes a member (the member leaving, or the leader's kick).
		void ApplyLegion(Connection c, JArray args)
		{
			string id = Arg(args, 0), account = Arg(args, 2);
			int action = IntArg(args, 1);
			if (!legions.TryGetValue(id, out var l) || !accounts.TryGetValue(account, out var player))
			{
				c.Send("apply_legion", new object[] { 0, action, account, NoSuchLegion });
				return;
			}
			if (action == 3)
			{
				string error = player.LegionId != "0" ? "20001" : l.Type == 2 ? LegionClosed : l.Members.Count >= MaxLegionMembers ? LegionFull : null;
				if (error != null) { c.Send("apply_legion", new object[] { 0, action, account, error }); return; }
				player.RejectedBy = null;
				if (l.Type == 0) Join(l, player);
				else if (!l.Applicants.Contains(account)) { l.Applicants.Add(account); l.Applied[account] = DateTime.Now; LegionNotice(l, 1, player); }
			}
			else if (action == 4)
			{
				if (!l.Members.Contains(account) || (account != c.Account.Id && LeaderLegion(c.Account) != l))
				{
					c.Send("apply_legion", new object[] { 0, action, account, MemberUnchangeable });
					return;
				}
				Leave(l, player);
			}
			else if (LeaderLegion(c.Account) != l || !l.Applicants.Remove(account))
			{
				c.Send("apply_legion", new object[] { 0, action, account, LeaderOnly });
				return;
			}
			else if (action == 1 && player.LegionId == "0") Join(l, player);
			else if (action == 2) player.RejectedBy = l.Id;
			c.Send("apply_legion", new object[] { 1, action, account });
		}

		void Join(Legion l, Account player)
		{
			l.Members.Add(player.Id);
			player.LegionId = l.Id;
			foreach (var other in legions.Values) other.Applicants.Remove(player.Id);
			LegionNotice(l, 2, player);
		}

		// A legion chat notice (ChatVO's cmd_key: 1 an application, 2 a member joined, 3 one left, 4 a new position) to the legion's online members.
		void LegionNotice(Legion l, int cmdKey, Account player, int position = 0)
		{
			var content = new Dictionary<string, object>
			{
				{ "userid", player.Id }, { "nick", player.Nick }, { "flag", player.Flag }, { "time", DateTimeOffset.Now.ToUnixTimeSeconds() }, { "cmd_key", cmdKey }, { "position", position },
			};
			foreach (var member in l.Members) Push(member, "channel", new object[] { 1, "", content });
		}

		// A member leaves: an emptied legion closes, a leaving leader hands the lead to the next member.
		void Leave(Legion l, Account player)
		{
			LegionNotice(l, 3, player);
			l.Members.Remove(player.Id);
			l.Positions.Remove(player.Id);
			player.LegionId = "0";
			if (l.Members.Count == 0) legions.Remove(l.Id);
			else if (l.Leader == player.Id) { l.Leader = l.Members[0]; l.Positions[l.Leader] = 1; }
		}

		void CancelLegionApply(Connection c, JArray args)
		{
			bool any = legions.Values.Count(l => l.Applicants.Remove(c.Account.Id)) > 0;
			c.Send("cancel_legion_apply", any ? new object[] { 1 } : new object[] { 0, NoApplication });
		}

		// search_legion [keyword, offset]: [1, keyword, offset, total, [legions]].
		void SearchLegion(Connection c, JArray args)
		{
			string keyword = Arg(args, 0);
			var found = legions.Values.Where(l => l.Name.Contains(keyword) || l.Tag.Contains(keyword) || l.Id == keyword).ToList();
			int offset = IntArg(args, 1);
			c.Send("search_legion", new object[] { 1, keyword, offset, found.Count, found.Skip(offset).Take(10).Select(LegionData).ToArray() });
		}

		// legion_personnel_changes [account, position]: the leader sets a member's position (1 hands over the lead, the leader becoming
		// a co-leader, as U_LegionDetailUI shows it); position 0 removes the member (the leader, or the member leaving).
		void LegionPersonnel(Connection c, JArray args)
		{
			var a = c.Account;
			string account = Arg(args, 0);
			int position = IntArg(args, 1);
			var l = a.LegionId == "0" ? null : legions[a.LegionId];
			if (l == null || !l.Members.Contains(account) || (l.Leader != a.Id && (account != a.Id || position != 0)))
			{
				c.Send("legion_personnel_changes", new object[] { 0, MemberUnchangeable });
				return;
			}
			if (position == 0)
				Leave(l, accounts[account]);
			else
			{
				l.Positions[account] = position;
				if (position == 1) { l.Positions[l.Leader] = 2; l.Leader = account; }
				LegionNotice(l, 4, accounts[account], position);
			}
			c.Send("legion_personnel_changes", new object[] { 1, account, position });
		}

		// check_legion_apply [applicant, 1 accepts | 2 refuses]: a leader or co-leader answers an application from the legion chat;
		// [1, applicant], or [2, applicant, error] when it is answered already (ChatManager drops the application either way).
		void CheckLegionApply(Connection c, JArray args)
		{
			string account = Arg(args, 0);
			var l = c.Account.LegionId == "0" ? null : legions[c.Account.LegionId];
			if (l == null || l.Position(c.Account.Id) > 2 || !l.Applicants.Remove(account))
			{
				c.Send("check_legion_apply", new object[] { 2, account, NoApplication });
				return;
			}
			if (IntArg(args, 1) != 1) accounts[account].RejectedBy = l.Id;
			else if (accounts[account].LegionId == "0" && l.Members.Count < MaxLegionMembers) Join(l, accounts[account]);
			c.Send("check_legion_apply", new object[] { 1, account });
		}

		object[] LegionRanking()
		{
			return legions.Values.OrderByDescending(LegionScore)
				.Select((l, i) => (object)new Dictionary<string, object> { { "rank", i + 1 }, { "id", l.Id }, { "name", l.Name }, { "tag", l.Tag }, { "score", LegionScore(l) }, { "lv", LegionTier(LegionScore(l)) } }).ToArray();
		}

		// The legion tournament's rewards (data/LegionTournament.json, read once): Places' rows [place, reward] and Tiers' rows [tier, reward, score], the highest first.
		JObject tournament;
		JObject Tournament()
		{
			var file = Path.Combine(dataPath, "LegionTournament.json");
			return tournament ??= File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject { { "Places", new JArray() }, { "Tiers", new JArray() } };
		}

		// The highest tier a legion's score reaches, "0" for none.
		string LegionTier(int score) => (string)Tournament()["Tiers"].FirstOrDefault(t => score >= (int)t[2])?[0] ?? "0";

		// The player's legion's row of the ranking (rank, name, score, lv), null without a legion.
		Dictionary<string, object> OwnLegionRank(Account a) =>
			LegionRanking().Cast<Dictionary<string, object>>().FirstOrDefault(r => (string)r["id"] == a.LegionId);

		// The tournament page: the rewards of each place and score tier (level2score), the player's legion's
		// score, today's score and the time to the next update (midnight).
		void LegionRankExplain(Connection c, JArray a)
		{
			var own = OwnLegionRank(c.Account);
			int score = own == null ? 0 : (int)own["score"];
			c.Send("legion_rank_explain_page", new object[] { 1, new Dictionary<string, object>
			{
				{ "level2score", new[] { Tournament()["Places"], Tournament()["Tiers"] } },
				{ "legion_all_score", score }, { "left_time", (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds },
				{ "legion_day_score", new object[] { new Dictionary<string, object> { { "start_time", new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds() }, { "score", score } } } },
			} });
		}

		// The three rankings of rank_button: its key, the table naming the event, and the score players rank by.
		static readonly (string Key, string Table, Func<Account, int> Score)[] Rankings =
		{
			("HighScore", "SingleScoreRank", p => p.BestScore), ("groups", "RankEvent", p => p.Score), ("global", "GlobalRank", p => p.Exp + p.Level * 1000),
		};

		List<Account> Ranked(Func<Account, int> score) => accounts.Values.Where(p => p.Nick != "").OrderByDescending(score).ToList();

		// A ranking as LeaderboardData reads it: the event, the player's place (-1 unranked) and score, the season's end (each Monday) and the list's length.
		Dictionary<string, object> Ranking(Account a, (string Key, string Table, Func<Account, int> Score) ranking)
		{
			var order = Ranked(ranking.Score);
			int left = (int)(DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7) - DateTime.Now).TotalSeconds;
			return new Dictionary<string, object>
			{
				{ "e_id", Table(ranking.Table).Keys.First() }, { "rank", order.Contains(a) ? order.IndexOf(a) + 1 : -1 }, { "score", ranking.Score(a) },
				{ "league", 1 }, { "groups", 1 }, { "milestone_value", ranking.Score(a) }, { "left_time", left }, { "next_event_left_time", left },
				{ "last_update", 0 }, { "num_rank_list", order.Count },
			};
		}

		// rank_button: [1, {HighScore, groups, global}]; rank_HighScore / rank_groups / rank_global: [1, that ranking].
		void RankButton(Connection c, JArray args) => c.Send("rank_button", new object[] { 1, Rankings.ToDictionary(r => r.Key, r => (object)Ranking(c.Account, r)) });

		// mini_rank_2Team: mini_rank_show [1, {league, groups, rank_list: [[rank, flag, nick, legion tag], ...]}], the group ranking's top five.
		void MiniRank(Connection c, JArray args)
		{
			var rows = Ranked(Rankings.First(r => r.Key == "groups").Score).Take(5).Select((p, i) => new object[] { i + 1, p.Flag, p.Nick, p.LegionId == "0" ? "" : legions[p.LegionId].Tag }).ToArray();
			c.Send("mini_rank_show", new object[] { 1, new Dictionary<string, object> { { "league", 1 }, { "groups", 1 }, { "rank_list", rows } } });
		}

		void RankOne(Connection c, string key) => c.Send("rank_" + key, new object[] { 1, Ranking(c.Account, Rankings.First(r => r.Key == key)) });

		// get_rank_list [event, from, to] (1-based): [1, event, from, [[flag, level, nick, score, legion tag], ...]].
		void GetRankList(Connection c, JArray args)
		{
			var ranking = Rankings.FirstOrDefault(r => Table(r.Table).ContainsKey(Arg(args, 0)));
			if (ranking.Key == null)
			{
				c.Send("get_rank_list", new object[] { 0, "No such ranking." });
				return;
			}
			int from = Math.Max(1, IntArg(args, 1)), to = IntArg(args, 2);
			var rows = Ranked(ranking.Score).Skip(from - 1).Take(Math.Max(0, to - from + 1))
				.Select(p => new object[] { p.Flag, p.Level, p.Nick, ranking.Score(p), p.LegionId == "0" ? "" : legions[p.LegionId].Tag }).ToArray();
			c.Send("get_rank_list", new object[] { 1, Arg(args, 0), from, rows });
		}
	}
}
