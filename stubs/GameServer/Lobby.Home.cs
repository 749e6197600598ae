// Stand-in for the game's server: the account, the lobby home, rewards, missions, inbox, currency top-ups and the shop's commands (Lobby.Shop.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Lobby
	{
		// The level each lobby link opens at (CheckUIUnlock: AchievementLink number -> level).
		static readonly Dictionary<string, int> UnlockLevels = new Dictionary<string, int>
		{
			{ "6", 2 }, { "11", 3 }, { "13", 5 }, { "18", 4 }, { "900", 1 }, { "901", 8 }, { "902", 3 }, { "904", 2 },
		};
		const int RenameCash = 100, RobRefillCash = 10;

		void AddHome()
		{
			var home = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "random_name", RandomName },
				{ "new_role", (c, a) => Rename(c, a, "new_role", 0) },
				{ "update_name_and_flag_fee", (c, a) => c.Send("update_name_and_flag_fee", new object[] { 1, RenameCash }) },
				{ "update_name_and_flag", (c, a) => Rename(c, a, "update_name_and_flag", RenameCash) },
				{ "trial_to_regular", TrialToRegular },
				{ "logout", (c, a) => c.Close() },
				{ "current_money", (c, a) => Money(c) },
				{ "exclamation_prompt", ExclamationPrompt },
				{ "cmd_lock_lv", (c, a) => c.Send("cmd_lock_lv", new object[] { UnlockLevels }) },
				{ "lobby_battle_open", LobbyBattleOpen },
				{ "exp_battle_info", ExpBattleInfo },
				{ "new_role_lv_gift_info", (c, a) => c.Send("new_role_lv_gift_info", new object[] { 1, LevelGifts(c.Account) }) },
				{ "new_role_lv_gift_get", LevelGiftGet },
				{ "new_role_login_gift_info", (c, a) => c.Send("new_role_login_gift_info", new object[] { 1, LoginGift(c.Account) }) },
				{ "new_role_login_gift_get", LoginGiftGet },
				{ "login_reward_info", (c, a) => c.Send("login_reward_info", new object[] { 1, LoginRewardDays(c.Account) }) },
				{ "login_accept_reward", LoginAcceptReward },
				// [the beginner first-purchase gift boxes offered: until the account's first purchase, the petty gift pack: while it is on sale].
				{ "giftpack_info", (c, a) => c.Send("giftpack_info", new object[] { c.Account.Paid ? 0 : 1, PettyGiftLeft(c.Account) > 0 ? 1 : 0 }) },
				// [seconds the petty gift pack is still on sale, its banner] or [0, message].
				{ "coin_giftpack", (c, a) => c.Send("coin_giftpack", PettyGiftLeft(c.Account) > 0 ? new object[] { PettyGiftLeft(c.Account), "" } : new object[] { 0, "No gift pack is on sale." }) },
				{ "lobby_announce_new", (c, a) => c.Send("lobby_announce_new", Announcements()) },
				{ "lobby_banner", (c, a) => c.Send("lobby_banner", Banners()) },
				{ "show_lobby_banner", (c, a) => c.Send("show_lobby_banner", new object[] { 0 }) },
				{ "storehouse_sellItem", SellItem },
				{ "show_lobby_prompt", (c, a) => c.Send("show_lobby_prompt", new object[] { Prompts(c.Account) }) },
				{ "update_lobby_prompt", (c, a) => c.Send("update_lobby_prompt", Prompts(c.Account)) },
				// The questionnaire: [1] once filled in, else [0, battles played, its page] (the client offers it from the eighth battle on).
				{ "check_usual_questionare", (c, a) => c.Send("check_usual_questionare", c.Account.QuestionnaireDone ? new object[] { 1 } : new object[] { 0, c.Account.Battles, QuestionnaireUrl(c.Account) }) },
				{ "update_usual_questionare", (c, a) => { c.Account.QuestionnaireDone = true; c.Send("update_usual_questionare", new object[] { 1 }); } },
				{ "usual_questionare_website", (c, a) => c.Send("usual_questionare_website", new object[] { QuestionnaireUrl(c.Account) }) },
				{ "get_teach_step", (c, a) => c.Send("get_teach_step", new object[] { c.Account.TeachStep }) },
				{ "finish_teach_step", FinishTeachStep },
				{ "next_strengthen_prompt", NextStrengthenPrompt },
				{ "count_renew_rob_by_cash", (c, a) => c.Send("count_renew_rob_by_cash", new object[] { 1, RobRefillCash.ToString() }) },
				{ "renew_rob_by_cash", RenewRob },
				{ "get_inbox_own_info", InboxInfo },
				{ "receive_inbox", ReceiveInbox },
				{ "get_day_mission_info", DayMissions },
				{ "complete_day_mission", CompleteDayMission },
				{ "give_up_mission", (c, a) => GiveUpMission(c, a, "give_up_mission", 0) },
				{ "finish_give_up_mission_by_cash", (c, a) => GiveUpMission(c, a, "finish_give_up_mission_by_cash", MissionCash) },
				{ "get_achievement_info", (c, a) => c.Send("get_achievement_info", new object[] { 1, Achievements(c.Account) }) },
				{ "finish_achievement", FinishAchievement },
				{ "get_activity_info", (c, a) => SendCompressed(c, "get_activity_info", new object[] { 1, Activities(c.Account) }) },
				{ "receive_activity_reward", (c, a) => TakeGoal(c, a, "receive_activity_reward", Activities(c.Account), "The activity is not reached.") },
				{ "input_invite_code", InputInviteCode },
				{ "get_user_data", (c, a) => c.Send("get_user_data", new object[] { 1, c.Account.Id, c.Account.Nick, c.Account.Flag, c.Account.Level, c.Account.Message }) },
				{ "set_user_data", (c, a) => { c.Account.Message = Arg(a, 7); c.Send("set_user_data", new object[] { 1, "" }); } },
				{ "do_guestID_info", GuestIdInfo },
				{ "do_guestID_bind", GuestIdBind },
				{ "do_guestID_unbind", (c, a) => { c.Account.GuestBindings.RemoveWhere(b => b.StartsWith(Arg(a, 0) + ":")); c.Send("do_guestID_unbind", new object[] { 1, Arg(a, 0) }); } },
				{ "do_guestID_switch", GuestIdSwitch },
				{ "rank_player_info", RankPlayerInfo },
				{ "request_bill_options", BillOptions },
				{ "begin_bill", BeginBill },
				{ "finish_bill", FinishBill },
				{ "iapp_bill_consume", ConsumeBill },
				// The iPhone's list: the offers of the channel it can pay, the web page (Google Play is Android's).
				{ "iapp_bill_plan", (c, a) => SendOffers(c, "iapp_bill_plan", scheme => scheme == WebPayment) },
				// ios_bill_done64 [enc, receipt, transaction]: no App Store receipt is taken (unpaid); [0] shows the client's purchase failure.
				{ "ios_bill_done64", (c, a) => c.Send("ios_bill_done", new object[] { 0 }) },
			};
			foreach (var command in home) commands[command.Key] = command.Value;
			// Commands the client only reports; the server records nothing the client reads back.
			foreach (var report in new[] { "get_UI_push_num", "event_trigger_log", "lobby_banner_shown", "lobby_banner_click", "lobby_bigbanner_click",
				"user_click_fb_button", "allow_notification", "User_status_time", "log_player_expcetion", "client2judge_err", "judge_ping" })
				commands[report] = (c, a) => { };
		}

		// lobby_banner: the announcements of data/LobbyBanner.json, each as the row the client reads
		// [type (0 text and picture, 1 picture), order, title, message, picture URL, link, tab text, button text, button URL, id].
		JToken[][] Banners() =>
			JArray.Parse(File.ReadAllText(Path.Combine(dataPath, "LobbyBanner.json")))
				.Select(b => new[] { b["Type"], b["Order"], b["Title"], b["Message"], b["Picture"], b["Link"], b["Tab"], b["Button"], b["Url"], b["Id"] }).ToArray();

		// lobby_announce_new: the newest announcement of data/LobbyAnnounce.json as AnnounceVO reads it,
		// [[id, title, content, id], type (AnnounceType), link, button text, 0, shown at once (1)], or [] for none.
		JToken[] Announcements()
		{
			var file = Path.Combine(dataPath, "LobbyAnnounce.json");
			var last = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).LastOrDefault() : null;
			return last == null ? new JToken[0] : new[] { new JArray(last["Id"], last["Title"], last["Content"], last["Id"]), last["Type"], last["Url"], last["Button"], 0, last["Initiative"] };
		}

		// The petty gift pack (Iap2Table's fourth beginner gift) is on sale until the account's PettyGiftEnd or its first purchase.
		static int PettyGiftLeft(Account a) => a.Paid ? 0 : Math.Max(0, (int)(a.PettyGiftEnd - DateTime.Now).TotalSeconds);

		// The questionnaire's page, served by the HTTP side (Program.cs).
		public string QuestionnaireUrl(Account a) => "http://127.0.0.1:" + HttpPort + "/questionnaire.php?userid=" + Uri.EscapeDataString(a.Id);
		public int HttpPort;

		// The lobby prompts (Job, with the types of Csv/Prompt) the account's state gives, each {key, value: [the lower text's arguments]}.
		List<Dictionary<string, object>> Prompts(Account a)
		{
			var prompts = new List<(string, object[])>();
			// coupon: [seconds left, gift id, content, description, shop tip, shop tip's sprite, coins, gold, pops up (1), banner] (CouponData).
			var left = a.Coupon == null ? 0 : (int)(a.Coupon.Start.AddHours(a.Coupon.Hours) - DateTime.Now).TotalSeconds;
			if (left > 0) prompts.Add(("coupon", new object[] { left, a.Coupon.GiftID, a.Coupon.Content, a.Coupon.Description, a.Coupon.Tip, a.Coupon.BgIcon, a.Coupon.Coin, a.Coupon.Gold, a.Coupon.AutoShow ? 1 : 0, a.Coupon.Banner }));
			if (a.Inbox.Count > 0) prompts.Add(("gift_box", new object[0]));
			var days = DayMissionList(a);
			// mission_day_24, while a day mission is not taken: [hours until the day's missions start over, the share of them reached].
			if (days.Any(m => (int)m["flag"] != 2)) prompts.Add(("mission_day_24", new object[] { (int)Math.Ceiling((DateTime.Today.AddDays(1) - DateTime.Now).TotalHours), days.Count(m => (int)m["flag"] != 0) * 100 / days.Count }));
			var achievements = Achievements(a);
			if (achievements.Any(m => (int)m["flag"] == 1)) prompts.Add(("mission_achievement", new object[] { achievements.Count(m => (int)m["flag"] != 0) * 100 / achievements.Count }));
			if (a.LegionId != "0") prompts.Add(("legion", new object[] { LegionData(legions[a.LegionId])["rank"] }));
			if (a.LegionId != "0" && legions[a.LegionId].Leader == a.Id && legions[a.LegionId].Applicants.Count > 0)
				prompts.Add(("legion_message", new object[] { accounts[legions[a.LegionId].Applicants[0]].Nick }));
			if (tactics.TryGetValue(a.Id, out var tactic)) prompts.Add(("weak_battle_group", new object[] { tactic.Group }));
			// The recruit tickets while they pay a recruit, the lowest level of the current tank's four parts (as the garage shows it,
			// from 1) once above 1,
			// and the league (the stand-in's one, as mini_rank_show's) of a legion among the legion ranking's top five.
			if (a.Recruitment >= RecruitPoints) prompts.Add(("recruitment", new object[] { a.Recruitment }));
			int tankLevel = a.Tanks[a.TankNo].Levels.Skip(1).Min();
			if (tankLevel > 0) prompts.Add(("tank_level", new object[] { tankLevel + 1 }));
			if (a.LegionId != "0" && (int)LegionData(legions[a.LegionId])["rank"] <= 5) prompts.Add(("group_rank", new object[] { 1 }));
			return prompts.Select(p => new Dictionary<string, object> { { "key", p.Item1 }, { "value", p.Item2 } }).ToList();
		}

		void RandomName(Connection c, JArray args)
		{
			var random = new Random();
			var taken = new HashSet<string>(accounts.Values.Select(a => a.Nick));
			var names = Enumerable.Range(0, 20).Select(i => "Tanker" + random.Next(1000, 10000)).Where(n => !taken.Contains(n)).Distinct().Take(5).ToArray();
			c.Send("random_name", names);
		}

		// new_role and update_name_and_flag [nick, flag]: [1, nick, flag] or [0, message].
		void Rename(Connection c, JArray args, string reply, int cash)
		{
			var a = c.Account;
			string nick = Arg(args, 0).Trim(), flag = Arg(args, 1);
			if (nick.Length < 2 || nick.Length > 16)
				c.Send(reply, new object[] { 0, NameLength });
			else if (accounts.Values.Any(o => o != a && o.Nick == nick))
				c.Send(reply, new object[] { 0, NameTaken });
			else if (!Pay(a, 1, cash))
				c.Send(reply, new object[] { 0, NoMoney });
			else
			{
				a.Nick = nick;
				a.Flag = flag;
				c.Send(reply, new object[] { 1, nick, flag });
				if (cash > 0) Money(c);
			}
		}

		// trial_to_regular [id, password, sex, email, year, month, day]: [1, message, account, session key] or [0, message].
		void TrialToRegular(Connection c, JArray args)
		{
			var a = c.Account;
			string id = Arg(args, 0), password = Arg(args, 1);
			if (!a.Trial)
				c.Send("trial_to_regular", new object[] { 0, "This account is already registered." });
			else if (id.Length < 4 || password.Length < 4)
				c.Send("trial_to_regular", new object[] { 0, "The account and the password need 4 characters or more." });
			else if (accounts.ContainsKey(id))
				c.Send("trial_to_regular", new object[] { 0, "That account exists." });
			else
			{
				accounts.TryRemove(a.Id, out _);
				online.TryRemove(a.Id, out _);
				// The legions, the other players' lists and the tactics name the player by the account too.
				foreach (var l in legions.Values)
				{
					l.Members = l.Members.Select(m => m == a.Id ? id : m).ToList();
					l.Applicants = l.Applicants.Select(m => m == a.Id ? id : m).ToList();
					if (l.Applied.Remove(a.Id, out var applied)) l.Applied[id] = applied;
					if (l.Leader == a.Id) l.Leader = id;
					if (l.Positions.Remove(a.Id, out int position)) l.Positions[id] = position;
				}
				foreach (var list in accounts.Values.SelectMany(o => new[] { o.Friends, o.Invites, o.Ignores }))
					if (list.Remove(a.Id)) list.Add(id);
				if (tactics.Remove(a.Id, out var tactic)) tactics[id] = tactic;
				a.Id = id;
				a.Password = password;
				a.Trial = false;
				a.Message = Arg(args, 3);
				accounts[id] = a;
				online[id] = c;
				c.SessionKey = Guid.NewGuid().ToString("N");
				c.Send("trial_to_regular", new object[] { 1, "", id, c.SessionKey });
			}
		}

		void ExclamationPrompt(Connection c, JArray args)
		{
			var a = c.Account;
			var tags = new List<string>();
			if (a.Inbox.Count > 0) tags.Add("gift_box");
			if (Achievements(a).Any(m => (int)m["flag"] == 1)) tags.Add("achievement_mission");
			if (DayMissionList(a).Any(m => (int)m["flag"] == 1)) tags.Add("day_mission");
			if (Activities(a).Any(m => (int)m["flag"] == 1)) tags.Add("activity_mission");
			if (LegionMissions(a).Any(m => (int)m["flag"] == 1)) tags.Add("legion_mission");
			if (a.Mails.Any(m => !m.Read)) tags.Add("mail");
			if (a.Invites.Count > 0) tags.Add("friend_invite");
			c.Send("exclamation_prompt", new object[] { 1, tags });
		}

		// The mode buttons (SingleModeUI ids: 0 death match .. 5 experience) the server runs; a card above the player's level shows
		// its lock from cmd_lock_lv's levels.
		void LobbyBattleOpen(Connection c, JArray args)
		{
			c.Send("lobby_battle_open", new object[] { new List<string> { "0", "1", "2", "3", "4", "5" } });
		}

		// What an experience battle of a level (1 to 3) gives the account: its exp and its gmoney.
		static (int Exp, int GMoney) ExpBattlePay(Account a, int level) => (level * a.Level * 100, level * 500);

		// The experience battle's three levels: the exp and gmoney each gives, and the battles needed to open the next.
		void ExpBattleInfo(Connection c, JArray args)
		{
			var info = new Dictionary<string, object>
			{
				{ "exp", new[] { 1, 2, 3 }.Select(l => ExpBattlePay(c.Account, l).Exp.ToString()).ToArray() },
				{ "gmoney", new[] { 1, 2, 3 }.Select(l => ExpBattlePay(c.Account, l).GMoney.ToString()).ToArray() },
				{ "cash_cost", "10" },
				{ "reset_num", "3" },
				{ "Ecard_num", new[] { 1, 2, 3 }.Select(l => c.Account.Items.GetValueOrDefault("3003").ToString()).ToArray() },
				{ "open_need_num_arr", new[] { "0", "3", "6" } },
			};
			c.Send("exp_battle_info", new object[] { 1, info });
		}

		// Level gifts: a gmoney gift at level 2 (the level-up tutorial's) and at each fifth level; "flag" 1 can be taken, 2 was taken.
		List<Dictionary<string, object>> LevelGifts(Account a)
		{
			return new[] { 2, 5, 10, 15, 20 }.Select(lv => new Dictionary<string, object>
			{
				{ "lv", lv }, { "gmoney", lv * 200 }, { "flag", a.DoneMissions.Contains("lv" + lv) ? 2 : a.Level >= lv ? 1 : 0 },
			}).ToList();
		}

		void LevelGiftGet(Connection c, JArray args)
		{
			var gift = LevelGifts(c.Account).FirstOrDefault(g => (int)g["flag"] == 1);
			if (gift == null)
			{
				c.Send("new_role_lv_gift_get", new object[] { 0, NoLevelGift });
				return;
			}
			c.Account.DoneMissions.Add("lv" + gift["lv"]);
			c.Account.GMoney += (int)gift["gmoney"];
			c.Send("new_role_lv_gift_get", new object[] { 1 });
			Money(c);
		}

		// The new player's eight-day login gift, as NewUserBonusUI reads it: the next day to take (from 1; the days before it are taken), its
		// gifts and the flag: 0 today's was taken (update_time counts to the next), 1 play a battle first, 2 can take (a battle was played
		// since the last); once all are taken, none (the client hides its button).
		Dictionary<string, object> LoginGift(Account a)
		{
			if (a.LoginGiftDays >= LoginGiftIds.Length) return new Dictionary<string, object>();
			return new Dictionary<string, object>
			{
				{ "day", a.LoginGiftDays + 1 },
				{ "flag", a.LastLoginGift.Date == DateTime.Today ? 0 : a.Battles > a.BattlesAtLoginGift ? 2 : 1 },
				{ "gift", LoginGiftIds }, { "update_time", (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds },
			};
		}

		void LoginGiftGet(Connection c, JArray args)
		{
			var a = c.Account;
			if ((int?)LoginGift(a).GetValueOrDefault("flag") != 2)
			{
				c.Send("new_role_login_gift_get", new object[] { 0, "Today's gift was taken." });
				return;
			}
			a.LoginGiftDays++;
			a.LastLoginGift = DateTime.Today;
			a.BattlesAtLoginGift = a.Battles;
			var row = Row("InboxTable", LoginGiftIds[a.LoginGiftDays - 1]);
			GrantInbox(a, row, (int)row["Num"]);
			c.Send("new_role_login_gift_get", new object[] { 1 });
			Money(c);
		}

		List<JObject> MonthlyRewards() => Table("MonthlyBonusTable").Values.ToList();

		// The eight days' gifts are InboxTable rows (the client shows them from that table): counts of coins and gold, day 4 the bonus chest
		// and day 8 the four-star chest (the tiles the client frames in gold).
		static readonly string[] LoginGiftIds = { "M03", "M04", "M05", "M11", "M06", "M07", "M08", "M12" };

		// A MonthlyBonusTable row's reward: Type 1 cash, 2 gmoney, 4 an item (by icon), 5 fuel.
		void Grant(Account a, JObject reward)
		{
			int num = (int)reward["ItemNum"];
			switch ((int)reward["Type"])
			{
				case 1: a.Cash += num; break;
				case 2: a.GMoney += num; break;
				case 5: a.Fuel += num; break;
				default:
					var item = Table("ItemTable").Values.FirstOrDefault(i => (string)i["IconName"] == (string)reward["ItemIcon"]);
					if (item != null) a.Items[(string)item["Id"]] = a.Items.GetValueOrDefault((string)item["Id"]) + num;
					break;
			}
		}

		// [today's day of the calendar, days left before it starts over], as strings (the client reads an object array).
		string[] LoginRewardDays(Account a)
		{
			int day = (a.LastLoginReward.Date == DateTime.Today ? a.LoginDays - 1 : a.LoginDays) % MonthlyRewards().Count + 1;
			return new[] { day.ToString(), (MonthlyRewards().Count - day).ToString() };
		}

		// Pushed at login: [1, days] while today's reward waits, [2] once it was taken.
		void LoginReward(Connection c)
		{
			if (c.Account.LastLoginReward.Date == DateTime.Today)
				c.Send("login_reward", new object[] { 2 });
			else
				c.Send("login_reward", new object[] { 1, LoginRewardDays(c.Account) });
		}

		void LoginAcceptReward(Connection c, JArray args)
		{
			var a = c.Account;
			if (a.LastLoginReward.Date == DateTime.Today)
			{
				c.Send("login_accept_reward", new object[] { 2 });
				return;
			}
			var reward = MonthlyRewards()[a.LoginDays % MonthlyRewards().Count];
			a.LoginDays++;
			a.LastLoginReward = DateTime.Today;
			Grant(a, reward);
			c.Send("login_accept_reward", new object[] { 1, new object[] { (int)reward["Type"], reward["ItemNum"].ToString(), (int)reward["ItemTime"] } });
			Money(c);
		}

		// The tutorial's next curriculum; a negative step (-1 skipped, -2 finished) ends it for good.
		// storehouse_sellItem [serial (the item id), item id, number]: sells items at half their ItemTable price in gmoney;
		// [1, serial, number] + current_money, or [0, code].
		void SellItem(Connection c, JArray args)
		{
			var a = c.Account;
			var item = Row("ItemTable", Arg(args, 1));
			int number = IntArg(args, 2);
			if (item == null || number <= 0 || a.Items.GetValueOrDefault(Arg(args, 1)) < number)
			{
				c.Send("storehouse_sellItem", new object[] { 0, NoItems });
				return;
			}
			a.Items[Arg(args, 1)] -= number;
			if (a.Items[Arg(args, 1)] == 0) a.Items.Remove(Arg(args, 1));
			a.GMoney += (int)item["Price"] / 2 * number;
			c.Send("storehouse_sellItem", new object[] { 1, Arg(args, 0), number });
			Money(c);
		}

		void FinishTeachStep(Connection c, JArray args)
		{
			int step = IntArg(args, 0);
			if (c.Account.TeachStep >= 0) c.Account.TeachStep = step < 0 ? step : Math.Max(c.Account.TeachStep, step);
			c.Send("finish_teach_step", new object[] { 1 });
		}

		void NextStrengthenPrompt(Connection c, JArray args)
		{
			var a = c.Account;
			var tank = a.Tanks[a.TankNo];
			var tankRow = Row("NewTankTable", tank.Id);
			int tankCost = (int)Enumerable.Range(1, 4).Min(p => Grow("GrowCostTable", (string)tankRow?["GrowCost"], tank.Levels[p]));
			var gun = a.Gun2.Keys.Select(id => Row("SpGunTable", id)).Where(r => r != null).ToList();
			int gunCost = gun.Count == 0 ? -1 : (int)gun.Min(r => Grow("GrowCostTable", (string)r["GrowCost"], a.Gun2[(string)r["Id"]]));
			c.Send("next_strengthen_prompt", new object[] { 1, new[] { tankCost.ToString(), gunCost.ToString() } });
		}

		void RenewRob(Connection c, JArray args)
		{
			var a = c.Account;
			if (a.Rob >= a.RobMax)
				c.Send("renew_rob_by_cash", new object[] { 0, "The magnets are full." });
			else if (!Pay(a, 1, RobRefillCash))
				c.Send("renew_rob_by_cash", new object[] { 0, NoMoney });
			else
			{
				a.Rob = a.RobMax;
				c.Send("renew_rob_by_cash", new object[] { 1 });
				c.Send("current_rob", new object[] { a.Rob, 0 });
				Money(c);
			}
		}

		// Inbox gifts: reward_no is the InboxTable row, numbers its count.
		void InboxInfo(Connection c, JArray args)
		{
			c.Send("get_inbox_own_info", new object[] { 1, c.Account.Inbox.Select(g => new Dictionary<string, object>
			{
				{ "reward_no", g.RewardNo }, { "time", g.Time.ToString("yyyy-MM-dd HH:mm") }, { "bid", g.Bid }, { "numbers", g.Num },
			}) });
		}

		void ReceiveInbox(Connection c, JArray args)
		{
			var a = c.Account;
			var gift = a.Inbox.FirstOrDefault(g => g.Bid == IntArg(args, 0));
			if (gift == null)
			{
				c.Send("receive_inbox", new object[] { 0, GiftGone });
				return;
			}
			a.Inbox.Remove(gift);
			var row = Row("InboxTable", gift.RewardNo);
			int type = GrantInbox(a, row, gift.Num);
			// The items the gift gave, as InboxLuckyBagUI reads them: icon, days (-1 a count), type, number.
			var items = type == 0 ? new object[0] : new object[] { new Dictionary<string, object> { { "item_id", (string)row["BigIcon"] }, { "item_time", -1 }, { "item_type", type }, { "item_num", gift.Num } } };
			c.Send("receive_inbox", new object[] { 1, items });
			Money(c);
		}

		// Gives what an InboxTable row's RewardTip names (coin, gold, fuel or an ItemTable item), num of it; returns its type as MonthlyBonusTable's
		// (1 cash, 2 gmoney, 4 an item, 5 fuel), else 0.
		int GrantInbox(Account a, JObject row, int num)
		{
			string tip = (string)row?["RewardTip"];
			bool item = Row("ItemTable", tip) != null;
			if (tip == "coin") a.GMoney += num;
			else if (tip == "gold") a.Cash += num;
			else if (tip == "fuel") a.Fuel += num;
			else if (item) a.Items[tip] = a.Items.GetValueOrDefault(tip) + num;
			return tip == "coin" ? 2 : tip == "gold" ? 1 : tip == "fuel" ? 5 : item ? 4 : 0;
		}

		// A mission's reward: its InboxTable row (giftbox_id1, which the mission screen shows), the row's Num of it.
		void GrantMission(Connection c, Dictionary<string, object> mission)
		{
			var row = Row("InboxTable", (string)mission["giftbox_id1"]);
			GrantInbox(c.Account, row, (int)row["Num"]);
			Money(c);
		}

		// The daily random missions follow the account's battles, kills and wins (its Counter) since each started (MissionStart);
		// "flag" 0 running, 1 can take, 2 taken or given up (the client's MissionFlag.WaitNewMission).
		static readonly (string Id, int Difficult, string Stat, int Condition, string Reward)[] DayGoals =
			{ ("day_battle", 1, "Battles", 3, "M03"), ("day_kill", 2, "Kills", 5, "M04"), ("day_win", 3, "Win", 2, "M05") };
		List<Dictionary<string, object>> DayMissionList(Account a)
		{
			return DayGoals.Select(g => (g, num: Counter(a, g.Stat) - a.MissionStart.GetValueOrDefault(g.Id))).Select(m => new Dictionary<string, object>
			{
				{ "m_id", m.g.Id }, { "difficult", m.g.Difficult }, { "num", Math.Min(m.num, m.g.Condition) }, { "condition", m.g.Condition }, { "money", MissionCash },
				{ "flag", a.DoneMissions.Contains(m.g.Id) ? 2 : m.num >= m.g.Condition ? 1 : 0 }, { "time", (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds },
				{ "giftbox_id1", m.g.Reward }, { "reset_flag", 0 }, { "link_page", 15 },
			}).ToList();
		}

		void DayMissions(Connection c, JArray args)
		{
			var list = DayMissionList(c.Account);
			// The day's reward (InboxTable's M08) comes to the inbox once all the day's missions are reached.
			int finish = list.Count(m => (int)m["num"] >= (int)m["condition"]);
			if (finish == list.Count && c.Account.DoneMissions.Add("day_all"))
				c.Account.Inbox.Add(InboxGift(Row("InboxTable", "M08")));
			var day = new Dictionary<string, object>
			{
				{ "reward", new[] { "M08" } }, { "finish", finish }, { "condition", list.Count },
				{ "time", (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds },
			};
			c.Send("get_day_mission_info", new object[] { 1, list, day });
		}

		void CompleteDayMission(Connection c, JArray args)
		{
			var mission = DayMissionList(c.Account).FirstOrDefault(m => (int)m["difficult"] == IntArg(args, 0));
			if (mission == null || (int)mission["flag"] != 1)
			{
				c.Send("complete_day_mission", new object[] { 0, "The mission is not finished." });
				return;
			}
			c.Account.DoneMissions.Add((string)mission["m_id"]);
			c.Send("complete_day_mission", new object[] { 1, "" });
			GrantMission(c, mission);
		}

		// Giving a mission up marks it taken without its reward; finish_give_up_mission_by_cash costs cash (a mission's "money") for a
		// new one in the place of one waiting (given up or taken), counting from then.
		const int MissionCash = 5;
		void GiveUpMission(Connection c, JArray args, string reply, int cash)
		{
			var mission = DayMissionList(c.Account).FirstOrDefault(m => (int)m["difficult"] == IntArg(args, 0));
			string id = (string)mission?["m_id"];
			// Finished by cash: a mission waiting; given up: one neither taken nor given up.
			bool open = mission != null && (cash > 0) == ((int)mission["flag"] == 2);
			if (!open)
				c.Send(reply, new object[] { 0, "No such mission." });
			else if (!Pay(c.Account, 1, cash))
				c.Send(reply, new object[] { 0, NoMoney });
			else
			{
				if (cash == 0) c.Account.DoneMissions.Add(id);
				else
				{
					c.Account.DoneMissions.Remove(id);
					c.Account.MissionStart[id] = Counter(c.Account, DayGoals.First(g => g.Id == id).Stat);
				}
				c.Send(reply, new object[] { 1, "" });
				if (cash > 0) Money(c);
			}
		}

		// Achievements from the career, the weapons owned and the questionnaire answered: "flag" 1 can take, 0 running, 3 taken (the client's
		// MissionFlag.Received); each one's Go opens its AchievementLink page (5 the special weapons, 15 the battle, 25 the questionnaire).
		List<Dictionary<string, object>> Achievements(Account a)
		{
			var goals = new[] { ("ach_gun2", a.Gun2.Count, 2, "M04", 5), ("ach_level5", a.Level, 5, "M04", 15), ("ach_battle10", a.Battles, 10, "M06", 15),
				("ach_kill50", a.Kills, 50, "M07", 15), ("ach_questionnaire", a.QuestionnaireDone ? 1 : 0, 1, "M08", 25) };
			return goals.Select((g, i) => new Dictionary<string, object>
			{
				{ "m_id", g.Item1 }, { "difficult", i + 1 }, { "num", Math.Min(g.Item2, g.Item3) }, { "condition", g.Item3 },
				{ "flag", a.DoneMissions.Contains(g.Item1) ? 3 : g.Item2 >= g.Item3 ? 1 : 0 }, { "giftbox_id1", g.Item4 }, { "link_page", g.Item5 },
			}).ToList();
		}

		void FinishAchievement(Connection c, JArray args)
		{
			var mission = Achievements(c.Account).FirstOrDefault(m => (string)m["m_id"] == Arg(args, 0));
			if (mission == null || (int)mission["flag"] != 1)
			{
				c.Send("finish_achievement", new object[] { 0, "The achievement is not reached." });
				return;
			}
			c.Account.DoneMissions.Add(Arg(args, 0));
			c.Send("finish_achievement", new object[] { 1, Arg(args, 0) });
			GrantMission(c, mission);
		}

		// Seeded goals as the mission screen reads them: "flag" 1 can take, 0 running, taken (3 an activity's, 2 a legion mission's) once paid.
		List<Dictionary<string, object>> Goals(Account a, List<Goal> goals, Func<string, int> progress, int taken)
		{
			return goals.Select((g, i) => new Dictionary<string, object>
			{
				{ "m_id", g.Id }, { "difficult", i + 1 }, { "num", Math.Min(progress(g.Stat), g.Condition) }, { "condition", g.Condition },
				{ "flag", a.DoneMissions.Contains(g.Id) ? taken : progress(g.Stat) >= g.Condition ? 1 : 0 }, { "giftbox_id1", g.Reward },
			}).ToList();
		}

		// The account's counter that a goal's Stat names: its battles, wins or kills; another name counts none.
		static int Counter(Account a, string name) => name switch { "Battles" => a.Battles, "Win" => a.Win, "Kills" => a.Kills, _ => 0 };

		// The server's current events (data/Activities.json, read once), every account's with its own progress.
		List<Goal> activities;
		List<Dictionary<string, object>> Activities(Account a) => Goals(a, activities ??= ReadGoals("Activities.json"), s => Counter(a, s), 3);

		// A data file's goals, none when it is missing.
		List<Goal> ReadGoals(string name)
		{
			var file = Path.Combine(dataPath, name);
			return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).ToObject<List<Goal>>() : new List<Goal>();
		}

		// receive_activity_reward and legion_mission_get_reward [id]: a reached goal pays its reward once, [1, ""]; else [0, refusal].
		void TakeGoal(Connection c, JArray args, string reply, List<Dictionary<string, object>> goals, string refusal)
		{
			var goal = goals.FirstOrDefault(m => (string)m["m_id"] == Arg(args, 0));
			if (goal == null || (int)goal["flag"] != 1)
			{
				c.Send(reply, new object[] { 0, refusal });
				return;
			}
			c.Account.DoneMissions.Add(Arg(args, 0));
			c.Send(reply, new object[] { 1, "" });
			GrantMission(c, goal);
		}

		// An invite code is another player's account; each account may enter one, once, for a gift to both. Refusals are the client's text keys.
		void InputInviteCode(Connection c, JArray args)
		{
			var a = c.Account;
			if (a.DoneMissions.Contains("invite"))
				c.Send("input_invite_code", new object[] { 0, "10053" });
			else if (!accounts.TryGetValue(Arg(args, 0), out var inviter) || inviter == a)
				c.Send("input_invite_code", new object[] { 0, "10033" });
			else
			{
				a.DoneMissions.Add("invite");
				a.GMoney += 1000;
				inviter.Inbox.Add(InboxGift(Row("InboxTable", "M10")));
				inviter.Invited++;
				c.Send("input_invite_code", new object[] { 1 });
				Money(c);
			}
		}

		int bidCount;
		int NextBid() => ++bidCount;

		// The info reply's keys are google, facebook and vk; a binding keeps the type the client sends (google, fb, vk).
		Dictionary<string, object> GuestIds(Account a)
		{
			string Id(string type) => a.GuestBindings.Where(b => b.StartsWith(type + ":")).Select(b => b.Substring(type.Length + 1)).FirstOrDefault() ?? "";
			return new Dictionary<string, object> { { "google", Id("google") }, { "facebook", Id("fb") }, { "vk", Id("vk") } };
		}

		void GuestIdInfo(Connection c, JArray args) => c.Send("do_guestID_info", new object[] { 1, GuestIds(c.Account) });

		// Binding keeps the token as the account's id at that provider; switching logs in to the account bound to it. Each answers
		// with the provider's id, which the binding page shows.
		void GuestIdBind(Connection c, JArray args)
		{
			string type = Arg(args, 0), token = Arg(args, 1), binding = type + ":" + token;
			if (token == "" || accounts.Values.Any(o => o.GuestBindings.Contains(binding)))
				c.Send("do_guestID_bind", new object[] { 0, type, "That account is bound already." });
			else
			{
				c.Account.GuestBindings.Add(binding);
				c.Send("do_guestID_bind", new object[] { 1, type, token });
			}
		}

		void GuestIdSwitch(Connection c, JArray args)
		{
			string type = Arg(args, 0), binding = type + ":" + Arg(args, 1);
			var bound = accounts.Values.FirstOrDefault(o => o.GuestBindings.Contains(binding));
			if (bound == null)
				c.Send("do_guestID_switch", new object[] { 0, type, "No game account is bound to it." });
			else
			{
				online.TryRemove(c.Account.Id, out _);
				StartSession(c, bound, "login");
				c.Send("do_guestID_switch", new object[] { 1, type, Arg(args, 1) });
			}
		}

		// Another player's profile by nickname (or account), in the session dictionary's shape.
		void RankPlayerInfo(Connection c, JArray args)
		{
			var other = accounts.Values.FirstOrDefault(o => o.Nick == Arg(args, 0)) ?? accounts.GetValueOrDefault(Arg(args, 0));
			if (other == null)
				c.Send("rank_player_info", new object[] { 0, NoSuchPlayer });
			else
				c.Send("rank_player_info", new object[] { 1, SessionInfo(other) });
		}
	}
}
