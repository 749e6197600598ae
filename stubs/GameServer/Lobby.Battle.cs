// Stand-in for the game's server: matching, the Judge (battle server) on this socket, friend rooms, results and the loot game.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Room
	{
		public string Gid, Scene = "S010";
		public int Mode, Type, OpenType;
		public string Owner;
		public Connection Judge;
		public Dictionary<string, int> Teams = new Dictionary<string, int>();
		public HashSet<string> Ready = new HashSet<string>();
		public Dictionary<int, int> TeamScores = new Dictionary<int, int>(); // the Judge's game_report
		public JObject Players; // the Judge's game_report: account -> the player's figures
		public string LootEnemy; // the player a loot attack raids
		public HashSet<string> Left = new HashSet<string>(); // players who left the running battle (they may rejoin it)
		public DateTime? Start; // the Judge's first judge_ready: the battle's start
	}

	public class Loot { public int AP = 5, Crystal, Score; public List<Dictionary<string, object>> Logs = new List<Dictionary<string, object>>(); public string Defender = "", DriverSerial = ""; public DateTime APSince = DateTime.Now, DefenderUntil; }

	public partial class Lobby
	{
		// The Judge's port when it has not said one: env GAMESERVER_JUDGE_PORT, default 12345.
		static readonly int JudgePort = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_JUDGE_PORT"), out var port) ? port : 12345;
		// A battle's length in minutes (room_info game_minute): env GAMESERVER_GAME_MINUTES, default 5.
		static readonly int GameMinutes = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_GAME_MINUTES"), out var minutes) ? minutes : 5;
		// Each team's reserve in the bloody battle (room_info blood_team_life): env GAMESERVER_BLOOD_TEAM_LIFE, default 15.
		static readonly int BloodTeamLife = int.TryParse(Environment.GetEnvironmentVariable("GAMESERVER_BLOOD_TEAM_LIFE"), out var life) ? life : 15;
		const int WinGMoney = 500, BattleExp = 100, LootAPCash = 5;
		readonly List<Connection> judges = new List<Connection>();
		readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>(), friendRooms = new Dictionary<string, Room>();
		readonly Dictionary<Connection, List<string>> maps = new Dictionary<Connection, List<string>>();
		readonly Random roomNumbers = new Random();

		void AddBattle()
		{
			var battle = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "have_map", (c, a) => maps[c] = a.Select(t => (string)t).ToList() },
				{ "auto_join", AutoJoin },
				{ "leave_room", (c, a) => { LeaveRooms(c.Account); c.Send("leave_room", new object[] { 1 }); } },
				{ "to_lobby", ToLobby },
				{ "client2judge_res", (c, a) => { if (IntArg(a, 0) == 2) c.Send("join_game_info_err", null); } },
				{ "helo_judge", (c, a) => { if (!judges.Contains(c)) judges.Add(c); Console.WriteLine("game server stand-in: judge at " + Arg(a, 0) + " registered"); } },
				{ "judge_ready", JudgeReady },
				{ "close_judge", CloseJudge },
				{ "game_report", GameReport },
				{ "log_player_disconnect", (c, a) => Console.WriteLine("game server stand-in: judge lost " + Arg(a, 0)) },
				{ "friend_room_open", FriendRoomOpen },
				{ "friend_room_join", FriendRoomJoin },
				{ "friend_room_leave", (c, a) => { LeaveFriendRoom(c.Account.Id, null); c.Send("friend_room_leave", new object[] { 1 }); } },
				{ "friend_room_side", (c, a) => FriendRoomChange(c, a, "friend_room_side", r => r.Teams[c.Account.Id] = IntArg(a, 1)) },
				{ "friend_room_ready", (c, a) => FriendRoomChange(c, a, null, r => { if (IntArg(a, 1) == 1) r.Ready.Add(c.Account.Id); else r.Ready.Remove(c.Account.Id); }) },
				{ "friend_room_mode", (c, a) => FriendRoomChange(c, a, "friend_room_mode", r => r.Mode = IntArg(a, 1)) },
				{ "friend_room_kick", FriendRoomKick },
				{ "friend_room_close", FriendRoomClose },
				{ "friend_room_battle", FriendRoomBattle },
				{ "battle_invite", BattleInvite },
				{ "loot_game_status", (c, a) => c.Send("loot_game_status", new object[] { 1, LootStatus(c.Account) }) },
				{ "loot_driver", LootDriver },
				{ "loot_enemy_list", (c, a) => c.Send("loot_enemy_list", new object[] { 1, IntArg(a, 0), accounts.Values.Where(p => p != c.Account && p.Nick != "" && !c.Account.Friends.Contains(p.Id)).Take(10).Select(LootPlayer).ToArray() }) },
				{ "loot_friend_list", (c, a) => c.Send("loot_friend_list", new object[] { 1, IntArg(a, 0), c.Account.Friends.Select(f => LootPlayer(accounts[f])).ToArray() }) },
				{ "loot_player_detail", (c, a) => c.Send("loot_player_detail", accounts.TryGetValue(Arg(a, 0), out var p) ? new object[] { 1, SessionInfo(p) } : new object[] { 0, NoSuchPlayer }) },
				{ "loot_def_friend", LootDefFriend },
				{ "loot_buy_ap", LootBuyAP },
				{ "loot_buy_friend_cd", (c, a) => c.Send("loot_buy_friend_cd", c.Account.Friends.Contains(Arg(a, 0)) ? new object[] { 1, Arg(a, 0) } : new object[] { 0, NotFriend }) },
				{ "loot_log", (c, a) => c.Send("loot_log", new object[] { 1, IntArg(a, 0), c.Account.Loot.Logs.Where(l => (int)l["type"] == IntArg(a, 0)).ToArray() }) },
				{ "loot_log_del", (c, a) => c.Send("loot_log_del", c.Account.Loot.Logs.RemoveAll(l => (string)l["id"] == Arg(a, 0)) > 0 ? new object[] { 1, Arg(a, 0) } : new object[] { 0, NoSuchReport }) },
				{ "loot_log_clear", (c, a) => { c.Account.Loot.Logs.RemoveAll(l => (int)l["type"] == IntArg(a, 0)); c.Send("loot_log_clear", new object[] { 1, IntArg(a, 0) }); } },
				{ "loot_rank", LootRank },
				{ "loot_gift", (c, a) => c.Send("loot_gift", new object[] { 1, new Dictionary<string, object>(), 0, 0 }) },
				{ "loot_last_score", LootLastScore },
				{ "loot_store_info", (c, a) => c.Send("loot_store_info", new object[] { 1, c.Account.Loot.Crystal, Table("ItemTable").Values.Select(i => new Dictionary<string, object> { { "id", (string)i["Id"] }, { "money_type", 3 }, { "price", (int)i["Price"] } }).ToArray() }) },
				{ "loot_exchange_item", LootExchangeItem },
			};
			foreach (var command in battle) commands[command.Key] = command.Value;
		}

		// A player as the Judge's player_info reads it (PlayerInfo2): the designated tank's stats with its upgrades, and the chosen sub-weapons.
		Dictionary<string, object> BattlePlayer(Account a, int team)
		{
			var t = a.Tanks[a.TankNo];
			var row = Row("NewTankTable", t.Id);
			var grows = ((string)row["Grow"]).Split('#');
			double Up(int part) => Enumerable.Range(0, t.Levels[part]).Sum(l => Grow("GrowTable", grows[part - 1 < 1 ? 1 : part == 2 ? 0 : part - 1], l));
			var tank = new Dictionary<string, object>
			{
				{ "id", t.Id }, { "set_skin", t.Skin }, { "set_decals", t.Decal }, { "set_paint", t.Paint },
				{ "power", (double)row["Power"] + Up(1) }, { "armor", (int)((double)row["Armor"] + Up(2)) }, { "reload", (double)row["Reload"] + Up(3) }, { "speed", (double)row["Speed"] + Up(4) },
				{ "turret_turn", (double)row["TurretTurn"] }, { "hull_turn", (double)row["HullTurn"] }, { "aim_time", (double)row["AimTime"] },
				{ "stand_hit", (double)row["StandHit"] }, { "move_hit", (double)row["MoveHit"] }, { "durability", t.Durability },
			};
			var gun2s = a.Gun2Designate.Where(a.Gun2.ContainsKey).Select(id =>
			{
				var data = Gun2Data(id, a.Gun2[id]);
				var gun = Row("SpGunTable", id);
				data["explode_range"] = (double)gun["ExplodeRange"];
				data["fly_speed"] = (double?)gun["FlySpeed"] ?? 0;
				return data;
			}).ToArray();
			return new Dictionary<string, object>
			{
				{ "userid", a.Id }, { "nick", a.Nick }, { "pic", "" }, { "flag", a.Flag }, { "lv", a.Level }, { "rob", a.Rob }, { "team", team },
				{ "legion_tag", a.LegionId == "0" ? "" : legions[a.LegionId].Tag }, { "tank", tank }, { "gun2s", gun2s },
			};
		}

		// auto_join ["mode"(, "experience level")]: a room of its own for the player, handed to a registered Judge.
		// The loot game (mode 5) sends ["5","1" (attack),"enemy muid","friend muid" or ""]: an attack costs one AP and is a normal match.
		void AutoJoin(Connection c, JArray args)
		{
			// A player whose battle still runs goes back to it: the Judge takes the player again and says when it is ready (judge_ready).
			var running = RunningRoom(c.Account);
			if (running != null)
			{
				running.Left.Remove(c.Account.Id);
				c.Send("auto_join", new object[] { 2 });
				running.Judge.Send("player_info", new object[] { 1, BattlePlayer(c.Account, running.Teams[c.Account.Id]) });
				return;
			}
			LeaveRooms(c.Account);
			bool loot = IntArg(args, 0) == 5;
			if (loot) RecoverAP(c.Account.Loot);
			string lootError = !loot ? null : c.Account.Loot.AP < LootGameAP ? "No AP left." : !accounts.ContainsKey(Arg(args, 2)) ? NoSuchPlayer
				: Arg(args, 3) != "" && !c.Account.Friends.Contains(Arg(args, 3)) ? NotFriend : null;
			if (!c.Account.Tanks.TryGetValue(c.Account.TankNo, out var tank) || tank.Durability <= 0 || lootError != null)
			{
				c.Send("auto_join", new object[] { 0, lootError ?? "Repair your tank first." });
				return;
			}
			if (loot) { if (c.Account.Loot.AP >= LootAPMax) c.Account.Loot.APSince = DateTime.Now; c.Account.Loot.AP -= LootGameAP; }
			// An experience level's code (ExperienceModeUI's 5, 6, 7) is the battle's type, its Level_1 to Level_3.
			var room = new Room { Gid = Guid.NewGuid().ToString("N").Substring(0, 8), Mode = IntArg(args, 0), Type = loot || IntArg(args, 1) < 5 ? 0 : IntArg(args, 1) - 4, LootEnemy = loot ? Arg(args, 2) : null };
			room.Teams[c.Account.Id] = 1;
			StartBattle(room);
		}

		void StartBattle(Room room)
		{
			// The map: the built-in S010 unless every player has another map bundle.
			var players = room.Teams.Keys.Select(p => online.GetValueOrDefault(p)).Where(p => p != null).ToList();
			var common = players.Select(p => maps.GetValueOrDefault(p) ?? new List<string>()).Aggregate((x, y) => x.Intersect(y).ToList());
			room.Scene = common.FirstOrDefault(m => m.StartsWith("S")) ?? "S010";
			room.Judge = judges.FirstOrDefault();
			rooms[room.Gid] = room;
			foreach (var p in players) p.Send("auto_join", new object[] { 2 });
			if (room.Judge == null)
			{
				// No Judge registered here: point the players at one listening on the judge port.
				foreach (var p in players) SendJudgeReady(p, room, JudgePort);
				return;
			}
			SendRoomInfo(room);
			foreach (var p in players) room.Judge.Send("player_info", new object[] { 1, BattlePlayer(p.Account, room.Teams[p.Account.Id]) });
			// A room of one team gets an AI opponent on the other team (the maps have teams 0 and 1), the Judge's AI_info [1, [player..]].
			if (room.Teams.Values.Distinct().Count() == 1)
				room.Judge.Send("AI_info", new object[] { 1, new[] { BattlePlayer(new Account { Id = "AI" + room.Gid, Nick = "AI" }, 1 - room.Teams.Values.First()) } });
			room.Judge.Send("game_start_num", new object[] { players.Count });
		}

		void SendRoomInfo(Room room)
		{
			room.Judge?.Send("room_info", new object[] { 1, new Dictionary<string, object>
			{
				{ "gid", room.Gid }, { "type", room.Type }, { "mode", room.Mode }, { "scene", room.Scene }, { "game_minute", GameMinutes }, { "close_room_minute", 1 },
				{ "player_num", room.Teams.Count }, { "room_userids", room.Teams.Keys.ToArray() }, { "close_point", 300 }, { "blood_team_life", BloodTeamLife },
				{ "mode_type_info", new Dictionary<string, object> { { "get_exp", 10 }, { "continu_kill", new[] { 0, 5, 10, 20 } } } },
			} });
		}

		void SendJudgeReady(Connection player, Room room, int port) =>
			player.Send("judge_ready", new object[] { "127.0.0.1", port, room.Mode, room.Scene, room.Gid, room.Type });

		// The Judge's judge_ready [account, ip, port]: its scene is ready for that player.
		void JudgeReady(Connection judge, JArray args)
		{
			// A room whose game the Judge has reported is over, or one the player left for the lobby (until it rejoins): the player is not sent back.
			var room = rooms.Values.FirstOrDefault(r => r.Judge == judge && r.Teams.ContainsKey(Arg(args, 0)) && r.TeamScores.Count == 0 && !r.Left.Contains(Arg(args, 0)));
			if (room != null) room.Start ??= DateTime.Now;
			if (room != null && online.TryGetValue(Arg(args, 0), out var player))
				SendJudgeReady(player, room, IntArg(args, 2) > 0 ? IntArg(args, 2) : JudgePort);
		}

		// The Judge's game_report [[{id,name,score}..], {account: {score,kill,dead,..}}]: its team scores and each player's figures
		// at the end, for game_stat.
		void GameReport(Connection judge, JArray args)
		{
			foreach (var room in rooms.Values.Where(r => r.Judge == judge))
			{
				foreach (var team in args[0].OfType<JObject>())
					room.TeamScores[(int)team["id"]] = (int)team["score"];
				room.Players = args[1] as JObject;
			}
		}

		// The Judge's close_judge ends its rooms: each player gets game_stat, the reward, the money push and its session.
		void CloseJudge(Connection judge, JArray args)
		{
			foreach (var room in rooms.Values.Where(r => r.Judge == judge).ToList())
			{
				rooms.Remove(room.Gid);
				if (room.LootEnemy != null) LootResult(room);
				var detail = new Dictionary<string, object>();
				foreach (var id in room.Teams.Keys)
				{
					var a = accounts[id];
					// The Judge's figures for the player: its score (the battle's experience), kills and deaths.
					int Stat(string key) => (int?)room.Players?[id]?[key] ?? 0;
					// An experience battle (its type the level) pays what its level's card showed.
					int oldLevel = a.Level, oldExp = a.Exp;
					var (exp, gmoney) = room.Type > 0 ? ExpBattlePay(a, room.Type) : (BattleExp + Stat("score"), WinGMoney);
					a.Battles++;
					// The career: a win or a loss by the team scores, the kills, deaths, the best and summed score and the battle's time.
					int own = room.TeamScores.GetValueOrDefault(room.Teams[id]), best = room.TeamScores.Where(t => t.Key != room.Teams[id]).Select(t => t.Value).DefaultIfEmpty().Max();
					if (own > best) a.Win++; else if (own < best) a.Lose++;
					a.Kills += Stat("kill");
					a.Deaths += Stat("dead");
					a.BestScore = Math.Max(a.BestScore, Stat("score"));
					a.Score += Stat("score");
					a.PlayTime += (int)(DateTime.Now - (room.Start ?? DateTime.Now)).TotalSeconds;
					a.GMoney += gmoney;
					a.Exp += exp;
					while (a.Exp >= a.Level * 1000) a.Exp -= a.Level++ * 1000;
					a.Tanks[a.TankNo].Durability = Math.Max(0, a.Tanks[a.TankNo].Durability - 10);
					detail[id] = new Dictionary<string, object>
					{
						{ "stat1", Stat("kill") }, { "stat2", 0 }, { "stat3", 0 }, { "stat4", 0 }, { "stat5", 0 }, { "dead", Stat("dead") }, { "cash", 0 }, { "fuel", 0 }, { "have_rob", a.Rob },
						// Arrays of mixed number types (score's flag, gmoney's last bonus and the old-level pair's need as 0.0, ...), so that the client's JsonFx reads them as object[], as it reads them.
						{ "score", new object[] { Stat("score"), 0, 0.0 } }, { "gmoney", new object[] { gmoney, 0, 0, 0.0 } },
						{ "exp_info", new object[] { exp, 0, a.Exp, a.Level, 0, new[] { new object[] { oldExp, oldLevel * 1000.0 } } } },
					};
				}
				var stat = new Dictionary<string, object>
				{
					{ "team_score", room.Teams.Values.Union(room.TeamScores.Keys).ToDictionary(t => t.ToString(), t => room.TeamScores.GetValueOrDefault(t)) },
					{ "rank", new Dictionary<string, object> { { "1", room.Teams.Keys.Select(id => new[] { id }).ToArray() } } },
					{ "detail", detail }, { "show_button_again", 1 },
				};
				foreach (var id in room.Teams.Keys.Except(room.Left))
					if (online.TryGetValue(id, out var player))
					{
						player.Send("game_stat", stat);
						Money(player);
						// The session after the game (its level and experience), which the result screen waits for before its quit button, and the day's sign-in as at login.
						player.Send("session_status", new object[] { 1, SessionInfo(player.Account) });
						LoginReward(player);
					}
			}
		}

		// The battle room a registered Judge still runs with the account in it (its game not reported over), or null.
		Room RunningRoom(Account a) => rooms.Values.FirstOrDefault(r => judges.Contains(r.Judge) && r.Teams.ContainsKey(a.Id) && r.TeamScores.Count == 0);

		// to_lobby: a player leaving a running battle stays in it (session_status 2, the lobby offers to go back); else it leaves its rooms.
		void ToLobby(Connection c, JArray args)
		{
			var running = RunningRoom(c.Account);
			if (running == null) LeaveRooms(c.Account);
			else running.Left.Add(c.Account.Id);
			c.Send("to_lobby", new object[] { 1, "" });
			if (running != null) c.Send("session_status", new object[] { 2, SessionInfo(c.Account) });
		}

		// Leaving takes the account out of its battle room (the Judge hears the new roster) and its friend room.
		void LeaveRooms(Account a)
		{
			if (a == null) return;
			foreach (var room in rooms.Values.Where(r => r.Teams.Remove(a.Id)).ToList())
			{
				SendRoomInfo(room);
				if (room.Teams.Count == 0) rooms.Remove(room.Gid);
			}
			LeaveFriendRoom(a.Id, null);
		}

		Dictionary<string, object> FriendRoomData(Room r)
		{
			return new Dictionary<string, object>
			{
				{ "Owner", r.Owner }, { "RoomId", r.Gid }, { "open_room_mode", r.Mode },
				{ "Member", r.Teams.ToDictionary(m => m.Key, m => (object)new Dictionary<string, object>
				{
					{ "flag", accounts[m.Key].Flag }, { "lv", accounts[m.Key].Level }, { "tank_no", accounts[m.Key].TankNo }, { "nick", accounts[m.Key].Nick },
					{ "legion_tag", "[" + LegionTag(accounts[m.Key]) + "]" }, { "designate_gun2_ids", accounts[m.Key].Gun2Designate },
					{ "team", m.Value }, { "open_room_type", r.OpenType }, { "ready", r.Ready.Contains(m.Key) ? 1 : 0 },
				}) },
			};
		}

		void PushFriendRoom(Room r)
		{
			foreach (var member in r.Teams.Keys)
			{
				Push(member, "friend_room_info", new object[] { 1, FriendRoomData(r) });
				Push(member, "friend_room_info_gun2", new object[] { 1, r.Teams.Keys.ToDictionary(m => m, m => accounts[m].Gun2Designate) });
			}
		}

		// friend_room_open ["type"]: 2 a 2v2 room, 3 a 5v5 room, 4 a legion battle; the mode starts at the type's match mode.
		void FriendRoomOpen(Connection c, JArray args)
		{
			LeaveFriendRoom(c.Account.Id, null);
			string id;
			do id = roomNumbers.Next(100000, 1000000).ToString(); while (friendRooms.ContainsKey(id));
			int type = IntArg(args, 0);
			var room = new Room { Gid = id, Owner = c.Account.Id, OpenType = type, Mode = type == 2 ? 7 : type == 4 ? 6 : 0 };
			room.Teams[c.Account.Id] = 0;
			friendRooms[id] = room;
			c.Send("friend_room_open", new object[] { 1, FriendRoomData(room) });
		}

		int RoomSize(Room r) => r.OpenType == 2 ? 4 : 10;

		// friend_room_join [number]: [1, number, ""], or a refusal [0, "", code] (Client reads the room second, the error third).
		void FriendRoomJoin(Connection c, JArray args)
		{
			if (!friendRooms.TryGetValue(Arg(args, 0), out var room))
				c.Send("friend_room_join", new object[] { 0, "", NoSuchRoom });
			else if (room.Teams.Count >= RoomSize(room))
				c.Send("friend_room_join", new object[] { 0, "", RoomFull });
			else
			{
				LeaveFriendRoom(c.Account.Id, null);
				room.Teams[c.Account.Id] = room.Teams.Values.Count(t => t == 0) <= room.Teams.Values.Count(t => t == 1) ? 0 : 1;
				c.Send("friend_room_join", new object[] { 1, room.Gid, "" });
				PushFriendRoom(room);
			}
		}

		// A member's change to the room it is in; the owner alone sets the mode.
		void FriendRoomChange(Connection c, JArray args, string reply, Action<Room> change)
		{
			if (!friendRooms.TryGetValue(Arg(args, 0), out var room) || !room.Teams.ContainsKey(c.Account.Id) || (reply == "friend_room_mode" && room.Owner != c.Account.Id))
			{
				if (reply != null) c.Send(reply, new object[] { 0, RoomUnchangeable });
				return;
			}
			change(room);
			if (reply != null) c.Send(reply, new object[] { 1, "" });
			PushFriendRoom(room);
		}

		// Takes a member out of its friend room; the room closes when the owner goes, and the others are sent back with the message.
		void LeaveFriendRoom(string account, string message)
		{
			foreach (var room in friendRooms.Values.Where(r => r.Teams.ContainsKey(account)).ToList())
			{
				room.Teams.Remove(account);
				room.Ready.Remove(account);
				if (message != null) Push(account, "friend_room_to_lobby", new object[] { message });
				if (room.Owner == account || room.Teams.Count == 0)
				{
					friendRooms.Remove(room.Gid);
					foreach (var member in room.Teams.Keys) Push(member, "friend_room_to_lobby", new object[] { RoomClosed });
				}
				else PushFriendRoom(room);
			}
		}

		void FriendRoomKick(Connection c, JArray args)
		{
			if (friendRooms.TryGetValue(Arg(args, 0), out var room) && room.Owner == c.Account.Id && Arg(args, 1) != c.Account.Id)
				LeaveFriendRoom(Arg(args, 1), RemovedFromRoom);
		}

		void FriendRoomClose(Connection c, JArray args)
		{
			if (friendRooms.TryGetValue(Arg(args, 0), out var room) && room.Owner == c.Account.Id)
				LeaveFriendRoom(c.Account.Id, RoomClosed);
		}

		// The owner starts the battle once every other member is ready: one battle room with the friend room's teams.
		void FriendRoomBattle(Connection c, JArray args)
		{
			if (!friendRooms.TryGetValue(Arg(args, 0), out var room) || room.Owner != c.Account.Id)
				return;
			if (room.Teams.Keys.Any(m => m != room.Owner && !room.Ready.Contains(m)))
			{
				c.Send("friend_room_mode", new object[] { 0, RoomNotReady });
				return;
			}
			var battle = new Room { Gid = Guid.NewGuid().ToString("N").Substring(0, 8), Mode = room.Mode, Teams = new Dictionary<string, int>(room.Teams) };
			foreach (var member in battle.Teams.Keys) rooms.Values.ToList().ForEach(r => r.Teams.Remove(member));
			room.Ready.Clear();
			StartBattle(battle);
		}

		// battle_invite [kind, room, legion, room type, players]: 1 world, 2 the player's legion, 3 the legion whose ID was typed, as a chat line naming the room.
		void BattleInvite(Connection c, JArray args)
		{
			int kind = IntArg(args, 0);
			string legion = kind == 3 ? Arg(args, 2) : c.Account.LegionId;
			if (kind != 1 && !legions.ContainsKey(legion))
			{
				c.Send("battle_invite", new object[] { 0, NoSuchLegion });
				return;
			}
			var listeners = kind == 1 ? online.Values : online.Values.Where(o => o.Account?.LegionId == legion);
			Chat(c, kind == 1 ? 0 : 1, "room " + Arg(args, 1), listeners);
			c.Send("battle_invite", new object[] { 1, Arg(args, 1) });
		}

		// The loot season runs the week: it ends an hour before Monday, its ranking is final half an hour later, the next starts on Monday.
		// Times are seconds from now; AP comes back one per LootAPSeconds up to LootAPMax (ap_last: the wait already served, negative).
		const int LootAPMax = 5, LootAPSeconds = 1800, LootGameAP = 1;

		void RecoverAP(Loot l)
		{
			int points = (int)((DateTime.Now - l.APSince).TotalSeconds / LootAPSeconds);
			if (l.AP >= LootAPMax) l.APSince = DateTime.Now;
			else if (points > 0) { l.AP = Math.Min(LootAPMax, l.AP + points); l.APSince = l.APSince.AddSeconds(points * LootAPSeconds); }
		}

		Dictionary<string, object> LootStatus(Account a)
		{
			var l = a.Loot;
			RecoverAP(l);
			var now = DateTime.Now;
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			var next = now.Date.AddDays(days == 0 ? 7 : days);
			int toNext = (int)(next - now).TotalSeconds, toEnd = toNext - 3600;
			var order = accounts.Values.OrderByDescending(p => p.Loot.Score).ToList();
			int rank = order.IndexOf(a) + 1;
			var status = new Dictionary<string, object>
			{
				{ "game_id", "loot" + now.Year + "-" + System.Globalization.ISOWeek.GetWeekOfYear(now) }, { "start_time", toNext - 7 * 86400 }, { "end_time", toEnd },
				{ "final_time", toEnd + 1800 }, { "next_time", toNext }, { "top10_time", toEnd }, { "score", l.Score }, { "rank", rank }, { "percent", rank * 100 / order.Count },
				{ "range", rank + "/" + order.Count }, { "game_ap", LootGameAP }, { "ap", l.AP }, { "ap_max", LootAPMax }, { "gold_per_ap", LootAPCash }, { "aps", LootAPSeconds },
				{ "ap_last", l.AP >= LootAPMax ? 0 : -(int)(now - l.APSince).TotalSeconds }, { "sup", l.DriverSerial },
				{ "sup_id", a.Drivers.TryGetValue(l.DriverSerial, out var driver) ? driver.ItemId : "" },
			};
			if (l.Defender != "" && accounts.TryGetValue(l.Defender, out var friend) && l.DefenderUntil > now)
			{
				status["def_friend_name"] = new[] { LegionTag(friend), friend.Nick };
				status["def_friend_tank"] = friend.TankNo;
				status["def_friend_time"] = (int)(l.DefenderUntil - now).TotalSeconds;
			}
			return status;
		}

		// A loot enemy or friend row (LootGameEnemy, LootGameFriend): name [legion tag, nick], sup_tank the tank of the friend defending the base,
		// driver_id the loot support driver.
		Dictionary<string, object> LootPlayer(Account p)
		{
			var l = p.Loot;
			return new Dictionary<string, object>
			{
				{ "muid", p.Id }, { "name", new[] { LegionTag(p), p.Nick } }, { "tank", p.TankNo }, { "score", l.Score },
				{ "sup_tank", l.Defender != "" && l.DefenderUntil > DateTime.Now ? accounts[l.Defender].TankNo : "" },
				{ "driver_id", p.Drivers.TryGetValue(l.DriverSerial, out var driver) ? driver.ItemId : "" },
			};
		}

		// loot_rank ["1" the world | "2" friends]: [1, [rows as LootGameRankItemData reads them], 0 (no update time)].
		void LootRank(Connection c, JArray args)
		{
			var players = IntArg(args, 0) == 2 ? c.Account.Friends.Select(f => accounts[f]).Append(c.Account) : accounts.Values.Where(p => p.Nick != "");
			c.Send("loot_rank", new object[] { 1, players.OrderByDescending(p => p.Loot.Score).Take(20).Select((p, i) => new Dictionary<string, object>
				{ { "rank", i + 1 }, { "frank", i + 1 }, { "flag", p.Flag }, { "lv", p.Level }, { "name", new[] { LegionTag(p), p.Nick } }, { "score", p.Loot.Score } }).ToArray(), 0 });
		}

		void LootDriver(Connection c, JArray args)
		{
			if (Arg(args, 0) != "" && !c.Account.Drivers.ContainsKey(Arg(args, 0)))
			{
				c.Send("loot_driver", new object[] { 0, NoSuchDriver });
				return;
			}
			c.Account.Loot.DriverSerial = Arg(args, 0);
			c.Send("loot_driver", new object[] { 1, Arg(args, 0) });
		}

		// loot_def_friend ["muid"|""]: a friend (or the system, "") defends the base for an hour.
		void LootDefFriend(Connection c, JArray args)
		{
			string friend = Arg(args, 0);
			if (friend != "" && !c.Account.Friends.Contains(friend))
			{
				c.Send("loot_def_friend", new object[] { 0, NotFriend });
				return;
			}
			c.Account.Loot.Defender = friend;
			c.Account.Loot.DefenderUntil = DateTime.Now.AddSeconds(3600);
			c.Send("loot_def_friend", new object[] { 1, friend, 3600, friend == "" ? c.Account.TankNo : accounts[friend].TankNo });
		}

		// loot_buy_ap: refills AP to the most, LootAPCash cash a point.
		void LootBuyAP(Connection c, JArray args)
		{
			var l = c.Account.Loot;
			RecoverAP(l);
			if (l.AP >= LootAPMax || !Pay(c.Account, 1, LootAPCash * (LootAPMax - l.AP)))
			{
				c.Send("loot_buy_ap", new object[] { 0, l.AP >= LootAPMax ? APFull : NoMoney });
				return;
			}
			l.AP = LootAPMax;
			c.Send("loot_buy_ap", new object[] { 1, l.AP });
			Money(c);
		}

		void LootLastScore(Connection c, JArray args)
		{
			var order = accounts.Values.OrderByDescending(p => p.Loot.Score).ToList();
			int rank = order.IndexOf(c.Account) + 1;
			int untilMonday = (int)(DateTime.Today.AddDays(((int)DayOfWeek.Monday - (int)DateTime.Today.DayOfWeek + 7) % 7 + 1) - DateTime.Now).TotalSeconds;
			c.Send("loot_last_score", new object[] { 1, 0, untilMonday, c.Account.Loot.Score, rank, rank + "/" + order.Count, rank * 100 / order.Count });
		}

		// A finished loot attack: a win (the attacker's team outscored the other) takes LootWinScore score and LootWinCrystal crystals;
		// the attacker gets the attack report (type 1), the raided player the defense report (type 2), as BattleReportData reads them.
		const int LootWinScore = 100, LootWinCrystal = 10;
		int lootReports;

		void LootResult(Room room)
		{
			var (attacker, defender) = (accounts[room.Teams.Keys.First()], accounts[room.LootEnemy]);
			bool win = room.TeamScores.GetValueOrDefault(room.Teams[attacker.Id]) > room.TeamScores.GetValueOrDefault(1 - room.Teams[attacker.Id]);
			if (win) { attacker.Loot.Score += LootWinScore; attacker.Loot.Crystal += LootWinCrystal; }
			foreach (var (owner, type) in new[] { (attacker, 1), (defender, 2) })
				owner.Loot.Logs.Add(new Dictionary<string, object>
				{
					{ "id", (++lootReports).ToString() }, { "type", type }, { "win", win ? 1 : 0 }, { "get_score", win ? LootWinScore : 0 }, { "win_msg", "" },
					{ "is_def_friend", defender.Loot.Defender != "" && defender.Loot.DefenderUntil > DateTime.Now ? 1 : 0 }, { "ctime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
					{ "atk_name", new[] { LegionTag(attacker), attacker.Nick } }, { "def_name", new[] { LegionTag(defender), defender.Nick } },
				});
		}

		void LootExchangeItem(Connection c, JArray args)
		{
			var a = c.Account;
			var item = Row("ItemTable", Arg(args, 0));
			if (item == null || a.Loot.Crystal < (int)item["Price"])
			{
				c.Send("loot_exchange_item", new object[] { 0, item == null ? NoSuchItem : NoCrystals, a.Loot.Crystal });
				return;
			}
			a.Loot.Crystal -= (int)item["Price"];
			a.Items[Arg(args, 0)] = a.Items.GetValueOrDefault(Arg(args, 0)) + 1;
			c.Send("loot_exchange_item", new object[] { 1, Arg(args, 0), a.Loot.Crystal });
		}
	}
}
