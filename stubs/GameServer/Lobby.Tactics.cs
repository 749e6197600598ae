// Stand-in for the game's server: the tactics mode ("weak battle" war), from the war map (WarMap, TerrainTable), the teams'
// tanks (TeamTable), the formations (FormationTable) and the account's tanks and drivers. Replies in the shapes TacticsSocket reads.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Tactic
	{
		public int Group, Score, Joins, Wins; public string BattleArray = ""; public Dictionary<string, string[][]> Arrays = new Dictionary<string, string[][]>();
		public Dictionary<string, int[]> Strongholds = new Dictionary<string, int[]>(); // stronghold -> battles, wins, score there
		public DateTime FuelSince = DateTime.UtcNow; // when the fuel last came back (or was last full)
	}

	public partial class Lobby
	{
		// Fuel: the account's fuel, up to FuelMax; one comes back every FuelSeconds; buy_fuel fills it up, FuelGold gmoney (the mode's gold) for each FuelPerBuy started.
		const int FuelMax = 10, FuelSeconds = 600, FuelPerBuy = 5, FuelGold = 10;
		readonly Dictionary<string, Tactic> tactics = new Dictionary<string, Tactic>();
		readonly Dictionary<string, int[]> strongholdScores = new Dictionary<string, int[]>(); // stronghold -> east, west score
		// The war's battles: when, the winner's side, 1 when the attacker won or 2 when the stronghold held, the stronghold's name and its best troop's player.
		readonly List<(int time, int group, int how, string stronghold, string best)> warLog = new List<(int, int, int, string, string)>();

		void AddTactics()
		{
			var war = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "weak_session_status", (c, a) => c.Send("weak_session_status", new object[] { 1, TacticSession(c.Account) }) },
				{ "get_stronghold_info", StrongholdInfo },
				{ "weak_choice_enemy", ChoiceEnemy },
				{ "get_weak_rank", WeakRank },
				{ "get_world_status", WorldStatus },
				{ "get_fuel_info", (c, a) => c.Send("get_fuel_info", new object[] { 1, FuelInfo(c.Account) }) },
				{ "buy_fuel", BuyFuel },
				{ "weak_battle", WeakBattle },
				{ "get_weak_array_info", (c, a) => c.Send("get_weak_array_info", new object[] { 1, ArrayInfo(c.Account) }) },
				{ "set_battle_array", SetBattleArray },
			};
			foreach (var command in war) commands[command.Key] = command.Value;
		}

		// The war's side: alternate joiners go east (1) and west (2).
		Tactic TacticOf(Account a)
		{
			if (!tactics.TryGetValue(a.Id, out var t))
				tactics[a.Id] = t = new Tactic { Group = tactics.Count % 2 + 1 };
			return t;
		}

		// The war runs from Monday to Monday; its id is the week's.
		static int WarSecondsLeft()
		{
			var now = DateTime.Now;
			int days = ((int)DayOfWeek.Monday - (int)now.DayOfWeek + 7) % 7;
			return (int)(now.Date.AddDays(days == 0 ? 7 : days) - now).TotalSeconds;
		}
		static string WarId() { var now = DateTime.Now; return "war" + now.Year + "-" + System.Globalization.ISOWeek.GetWeekOfYear(now); }

		Dictionary<string, object> TacticSession(Account a)
		{
			var t = TacticOf(a);
			return new Dictionary<string, object>
			{
				{ "gmoney", a.GMoney }, { "cash", a.Cash }, { "userid", a.Id }, { "nick", a.Nick }, { "legion", a.LegionId }, { "group", t.Group },
				{ "battle_score", TroopPower(a, t, t.BattleArray) }, { "exp", a.Exp }, { "array_no", t.BattleArray }, { "war_finish", WarSecondsLeft() }, { "w_id", WarId() },
				{ "fuel_info", FuelInfo(a) },
				{ "map_info", Table("WarMap").Values.Select(m => new Dictionary<string, object> { { "id", (string)m["Id"] }, { "name", (string)m["Name"] }, { "status", 1 }, { "group", (int)m["Team"] } }).ToArray() },
			};
		}

		// [fuel, max, seconds toward the next point, FuelSeconds, 1 a point, FuelPerBuy, FuelGold]: the points that came back since FuelSince first.
		object[] FuelInfo(Account a)
		{
			var t = TacticOf(a);
			var now = DateTime.UtcNow;
			int back = (int)((now - t.FuelSince).TotalSeconds / FuelSeconds);
			if (a.Fuel >= FuelMax) t.FuelSince = now;
			else if (back > 0)
			{
				a.Fuel = Math.Min(FuelMax, a.Fuel + back);
				t.FuelSince = a.Fuel >= FuelMax ? now : t.FuelSince.AddSeconds(back * FuelSeconds);
			}
			return new object[] { a.Fuel, FuelMax, a.Fuel >= FuelMax ? 0 : (int)(now - t.FuelSince).TotalSeconds, FuelSeconds, 1, FuelPerBuy, FuelGold };
		}

		// A troop's power as the troop screen reckons it (TroopsArrangeInfo.GetTroopsValue): each placed tank's stats (TankStats) and its
		// driver's, times the formation's bonuses (FormationTable, in 1/10000), summed; hp / 5 + attack * 4 + defence * 2 + (speed + 120) * 2, 0 for none.
		int TroopPower(Account owner, Tactic t, string formation)
		{
			if (Row("FormationTable", formation) == null || !t.Arrays.TryGetValue(formation, out var members)) return 0;
			var sum = new int[4];
			foreach (var m in members.Where(m => m[0] != "0"))
			{
				var seat = SeatStats(owner, m, formation);
				for (int i = 0; i < 4; i++) sum[i] += seat[i];
			}
			return sum.All(v => v == 0) ? 0 : Power(sum) + 240;
		}

		// A troop member's hp, attack, defence and speed as the troop screen reckons them: its tank's and driver's, times the formation's bonuses.
		int[] SeatStats(Account owner, string[] member, string formation)
		{
			var bonus = Row("FormationTable", formation);
			var tank = TankStats(owner, member[0]);
			var driver = DriverStats(owner, member[1], formation);
			return Enumerable.Range(0, 4).Select(i => (tank[Stats[i].ToLower()] + driver[i]) * (int)bonus[Stats[i] + "Plus"] / 10000).ToArray();
		}

		static int Power(int[] stats) => stats[0] * 2 / 10 + stats[1] * 4 + stats[2] * 2 + stats[3] * 2;

		// A troop driver's hp, attack, defence and speed (none) as the troop screen reckons them (TroopsArrangeInfo's DriverHp, DriverAtk and
		// DriverDef: (rank + 1) * (level + 1) * 19, power * 8, armour * 3): from its DriverTable rank and its power and armour grown to its
		// level, times its FormationNum (1/10000) in the formation it fits.
		int[] DriverStats(Account owner, string serial, string formation)
		{
			var row = owner.Drivers.TryGetValue(serial, out var d) ? Row("DriverTable", d.ItemId) : null;
			if (row == null) return new int[4];
			int plus = (string)row["FormationFit"] == formation && (int)row["FormationNum"] != 0 ? (int)row["FormationNum"] : 10000;
			int Grown(string stat) => (int)Enumerable.Range(0, d.Level).Sum(i => Grow("GrowDriverTable", (string)row["Grow" + stat], i)) + (int)row[stat];
			return new[] { ((int)row["Rank"] + 1) * (d.Level + 1) * 19 * plus / 10000, Grown("Power") * 8 * plus / 10000, Grown("Armor") * 3 * plus / 10000, 0 };
		}

		// get_stronghold_info ["wm01"] (the map point's id, "wm" and the point's number, as TacticsMap names it): [1, id, {the player's and the sides' scores, end_time,
		// each side's best troop there}, {the player's battles and wins there}].
		void StrongholdInfo(Connection c, JArray args)
		{
			var id = Arg(args, 0);
			if (Row("WarMap", id) == null)
			{
				c.Send("get_stronghold_info", new object[] { 0, id });
				return;
			}
			var t = TacticOf(c.Account);
			strongholdScores.TryGetValue(id, out var scores);
			scores = scores ?? new int[2];
			c.Send("get_stronghold_info", new object[] { 1, id,
				new Dictionary<string, object> { { "my_score", Here(t, id)[2] }, { "east_score", scores[0] }, { "west_score", scores[1] }, { "end_time", WarSecondsLeft() },
					{ "east_best", BestOf(1, id) }, { "west_best", BestOf(2, id) } },
				new Dictionary<string, object> { { "num", Here(t, id)[0] }, { "win", Here(t, id)[1] } } });
		}

		static int[] Here(Tactic t, string stronghold) => t.Strongholds.TryGetValue(stronghold, out var here) ? here : new int[3];

		// A side's best troop at a stronghold: the player of that side with the highest score there.
		Dictionary<string, object> BestOf(int group, string stronghold)
		{
			var best = tactics.Where(p => p.Value.Group == group && accounts.ContainsKey(p.Key) && p.Value.Strongholds.ContainsKey(stronghold)).OrderByDescending(p => p.Value.Strongholds[stronghold][2]).FirstOrDefault();
			if (best.Value == null) return new Dictionary<string, object>();
			best.Value.Arrays.TryGetValue(best.Value.BattleArray, out var members);
			return new Dictionary<string, object> { { "nick", accounts[best.Key].Nick }, { "group", group }, { "score", best.Value.Strongholds[stronghold][2] }, { "tankdriver", (members ?? new string[0][]).Where(m => m[0] != "0").Select(m => new[] { m[0], DriverItem(accounts[best.Key], m[1]) }).ToArray() } };
		}

		// get_world_status [type]: the war's battles, [1, {day: [{group, v_type, stronghold, best}, ..]}, east wins, west wins]; the previous war (2) has none.
		void WorldStatus(Connection c, JArray args)
		{
			if (IntArg(args, 0) == 2)
			{
				c.Send("get_world_status", new object[] { 2, new Dictionary<string, object>(), 0, 0 });
				return;
			}
			var days = warLog.GroupBy(b => (b.time / 86400 * 86400).ToString()).ToDictionary(d => d.Key, d => (object)d.Select(b => new Dictionary<string, object>
				{ { "group", b.group }, { "v_type", b.how }, { "stronghold", b.stronghold }, { "best", b.best } }).ToArray());
			c.Send("get_world_status", new object[] { 1, days, warLog.Count(b => b.group == 1), warLog.Count(b => b.group == 2) });
		}

		// weak_choice_enemy: players of the other side with a troop; [type, [{userid, nick, legion_tag, battle_score, tank_driver, reward: a win's score, exp, coin}]] or [0, message].
		void ChoiceEnemy(Connection c, JArray args)
		{
			var me = TacticOf(c.Account);
			var enemies = tactics.Where(p => p.Value.Group != me.Group && p.Value.BattleArray != "" && accounts.ContainsKey(p.Key)).Take(3)
				.Select(p => new Dictionary<string, object> { { "userid", p.Key }, { "nick", accounts[p.Key].Nick }, { "legion_tag", LegionTag(accounts[p.Key]) }, { "battle_score", TroopPower(accounts[p.Key], p.Value, p.Value.BattleArray) },
					{ "tank_driver", p.Value.Arrays[p.Value.BattleArray].Where(m => m[0] != "0").Select(m => new[] { m[0], DriverItem(accounts[p.Key], m[1]) }).FirstOrDefault() ?? new[] { "", "" } },
					{ "reward", new[] { (int)Row("scoreMatch", "SM01")["Score"], (int)Row("scoreMatch", "SM01")["Exp"], (int)Row("scoreMatch", "SM01")["Coin"] } } }).ToArray();
			c.Send("weak_choice_enemy", enemies.Length > 0 ? new object[] { 1, enemies } : new object[] { 0, "No enemy troop to fight yet." });
		}

		// get_weak_rank [type, from, count]: [type, from, [rows], {rank, ...mine}]; the previous war (2) has none, as get_world_status.
		void WeakRank(Connection c, JArray args)
		{
			int from = IntArg(args, 1), count = IntArg(args, 2) > 0 ? IntArg(args, 2) : 20;
			if (IntArg(args, 0) == 2)
			{
				c.Send("get_weak_rank", new object[] { 2, from, new object[0], new Dictionary<string, object>() });
				return;
			}
			TacticOf(c.Account);
			var order = tactics.Where(p => accounts.ContainsKey(p.Key)).OrderByDescending(p => p.Value.Score).ToList();
			Func<KeyValuePair<string, Tactic>, Dictionary<string, object>> row = p => new Dictionary<string, object>
				{ { "userid", p.Key }, { "nick", accounts[p.Key].Nick }, { "legion_tag", LegionTag(accounts[p.Key]) }, { "flag", accounts[p.Key].Flag }, { "score", p.Value.Score }, { "fighting_ability", TroopPower(accounts[p.Key], p.Value, p.Value.BattleArray) } };
			int mine = order.FindIndex(p => p.Key == c.Account.Id);
			var me = row(order[mine]);
			me["rank"] = mine + 1;
			c.Send("get_weak_rank", new object[] { IntArg(args, 0), from, order.Skip(from).Take(count).Select(row).ToArray(), me });
		}

		void BuyFuel(Connection c, JArray args)
		{
			if (c.Account.Fuel >= FuelMax)
				c.Send("buy_fuel", new object[] { 0, "The fuel is full." });
			else if (!Pay(c.Account, 2, (FuelMax - c.Account.Fuel + FuelPerBuy - 1) / FuelPerBuy * FuelGold))
				c.Send("buy_fuel", new object[] { 0, NoMoneyText });
			else
			{
				c.Account.Fuel = FuelMax;
				Money(c);
				c.Send("buy_fuel", new object[] { 1, "" });
			}
		}

		// [1, {array: {formation: [[tank, driver serial], ...]}, driver: {serial: {level, total_plus, item_id}}, tank: {id: {power_lv, speed_lv, reload_lv, armor_lv}}}]
		Dictionary<string, object> ArrayInfo(Account a)
		{
			var t = TacticOf(a);
			return new Dictionary<string, object>
			{
				{ "array", t.Arrays.ToDictionary(p => p.Key, p => (object)p.Value) },
				{ "driver", a.Drivers.Values.ToDictionary(d => d.Serial, d => (object)new Dictionary<string, object> { { "level", d.Level }, { "total_plus", d.Level }, { "item_id", d.ItemId } }) },
				{ "tank", a.Tanks.Values.ToDictionary(k => k.Id, k => (object)new Dictionary<string, object> { { "power_lv", k.Levels[0] }, { "speed_lv", k.Levels[1] }, { "reload_lv", k.Levels[2] }, { "armor_lv", k.Levels[3] } }) },
			};
		}

		// set_battle_array [[formation, [[tank, driver], ...], "1" for the battle troop], ...]: [1, ""] or [0, message].
		void SetBattleArray(Connection c, JArray args)
		{
			var a = c.Account;
			var arrays = new Dictionary<string, string[][]>();
			string battle = "", error = null;
			foreach (var entry in args.OfType<JArray>())
			{
				var formation = (string)entry[0];
				var members = (entry[1] as JArray ?? new JArray()).OfType<JArray>().Select(m => new[] { (string)m[0], (string)m[1] }).ToArray();
				if (Row("FormationTable", formation) == null) error = "No such formation.";
				else if (members.Any(m => m[0] != "0" && !a.Tanks.ContainsKey(m[0])) || members.Any(m => m[1] != "0" && !a.Drivers.ContainsKey(m[1]))) error = "A tank or driver is not yours.";
				arrays[formation] = members;
				if (Arg(entry, 2) == "1") battle = formation;
			}
			if (error != null)
			{
				c.Send("set_battle_array", new object[] { 0, error });
				return;
			}
			var t = TacticOf(a);
			foreach (var p in arrays) t.Arrays[p.Key] = p.Value;
			if (battle != "") t.BattleArray = battle;
			c.Send("set_battle_array", new object[] { 1, "" });
		}

		// weak_battle [enemy, stronghold, battle id]: the stronghold's fuel is paid and the two battle troops fight it out (Fight) with their
		// bonuses; the result's score, exp and coins (scoreMatch's victory or defeat row) go to the account and the war's log;
		// [1, {the troops, the bonuses, the fight's blows, game_stat: [score, [exp, bonus], [coin, bonus], 2 won or 1 lost]}] or [0, message].
		void WeakBattle(Connection c, JArray args)
		{
			var a = c.Account;
			var me = TacticOf(a);
			FuelInfo(a);
			var point = Row("WarMap", Arg(args, 1));
			tactics.TryGetValue(Arg(args, 0), out var enemy);
			int fuel = point == null ? 0 : (int)point["FuelConsume"];
			string error = point == null ? "No such stronghold." : me.BattleArray == "" ? "Set your battle troop first." : enemy == null || enemy.BattleArray == "" ? "No such enemy." : a.Fuel < fuel ? "Not enough fuel." : null;
			if (error != null)
			{
				c.Send("weak_battle", new object[] { 0, error });
				return;
			}
			a.Fuel -= fuel;
			var owners = new[] { (a, me), (accounts[Arg(args, 0)], enemy) };
			var terrain = Row("TerrainTable", (string)point["Terrain"]);
			// Each side's tanks by seat (the place in the formation, from 1), with their stats in this battle and the power the terrain,
			// the formations and the drivers add (Bonuses).
			var sides = owners.Select((o, side) => Bonuses(o.Item1, o.Item2.BattleArray, owners[1 - side].Item2.BattleArray, terrain)).ToArray();
			var troops = sides.Select(s => s.seats).ToArray();
			var process = Fight(troops.Select(t => t.Select(m => (m.seat, m.stats)).ToArray()).ToArray(), out bool win);
			var result = Row("scoreMatch", win ? "SM01" : "SM02");
			int score = (int)result["Score"], exp = (int)result["Exp"], coin = (int)result["Coin"];
			me.Joins++;
			var here = me.Strongholds[(string)point["Id"]] = Here(me, (string)point["Id"]);
			here[0]++;
			if (win) { me.Wins++; here[1]++; me.Score += score + (int)point["OccupiedScore"]; here[2] += score + (int)point["OccupiedScore"]; } else { me.Score += score; here[2] += score; }
			// The stronghold's mission (MissionType 1: battles there, else wins) reached by this battle sends its MissionReward (an InboxTable row) to the inbox.
			bool counted = (int)point["MissionType"] == 1 || win;
			if (counted && here[(int)point["MissionType"] == 1 ? 0 : 1] == (int)point["MissionCondition"] && Row("InboxTable", (string)point["MissionReward"]) is JObject reward)
				a.Inbox.Add(InboxGift(reward));
			if (!strongholdScores.ContainsKey((string)point["Id"])) strongholdScores[(string)point["Id"]] = new int[2];
			strongholdScores[(string)point["Id"]][me.Group - 1] += score;
			int winner = win ? me.Group : enemy.Group;
			// The winning side's best troop there; a side that held with no score there yet has the troop that held it.
			warLog.Add(((int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), winner, win ? 1 : 2, (string)point["Name"], (string)BestOf(winner, (string)point["Id"]).GetValueOrDefault("nick", owners[1].Item1.Nick)));
			a.GMoney += coin;
			a.Exp += exp;
			while (a.Exp >= a.Level * 1000) a.Exp -= a.Level++ * 1000;
			c.Send("weak_battle", new object[] { 1, new Dictionary<string, object>
			{
				{ "terrain", (string)point["Terrain"] },
				{ "team_nick", owners.Select(o => o.Item1.Nick).ToArray() },
				{ "team_group", owners.Select(o => o.Item2.Group).ToArray() },
				{ "team_HP", troops.Select(t => t.Sum(m => m.stats["hp"])).ToArray() },
				{ "orignal_battle_score", owners.Select(o => TroopPower(o.Item1, o.Item2, o.Item2.BattleArray)).ToArray() },
				{ "array2terrain", sides.Select(s => s.terrain).ToArray() },
				{ "array2array", sides.Select(s => s.arrange).ToArray() },
				{ "driver_bonus", sides.Select(s => s.drivers).ToArray() },
				{ "battle_array", owners.Select(o => o.Item2.BattleArray).ToArray() },
				{ "tanks", troops.Select(t => t.Select(m => new Dictionary<string, object> { { "tank_id", m.tank }, { "seat", m.seat }, { "driver_id", m.driver }, { "each_data", m.stats } }).ToArray()).ToArray() },
				{ "battle_process", process },
				{ "game_stat", new object[] { score, new[] { exp, 0 }, new[] { coin, 0 }, win ? 2 : 1 } },
			} });
			Money(c);
		}

		// A troop's seats in a battle on a terrain against a formation: each member's stats as the troop screen reckons them (SeatStats), times
		// the terrain's ArmyUp for the troop's kind (TerrainTable's Army1-3), then the formation's offer (OfferMath, OfferVariable) on its stat
		// when it breaks the enemy's (BreakArmy1-2), then 1 + the driver's TerrainNum on its TerrainFit; with the power (Power) each step adds:
		// the troop's terrain and formation bonuses, each driver's bonus by its item id.
		(int terrain, int arrange, Dictionary<string, int> drivers, (string tank, string driver, int seat, Dictionary<string, int> stats)[] seats)
			Bonuses(Account owner, string formation, string enemyFormation, JObject terrain)
		{
			var row = Row("FormationTable", formation);
			double up = Enumerable.Range(1, 3).Where(i => (string)terrain?["Army" + i] == formation).Select(i => (double)terrain["ArmyUp" + i]).FirstOrDefault(1);
			var offer = Enumerable.Range(1, 2).Where(i => (string)row["BreakArmy" + i] == enemyFormation && enemyFormation != "").Select(i => ((string)row["Offer" + i], (string)row["OfferMath" + i], (double)row["OfferVariable" + i])).FirstOrDefault();
			int terrainGain = 0, arrangeGain = 0;
			var drivers = new Dictionary<string, int>();
			var seats = TacticOf(owner).Arrays[formation].Select((m, i) => (member: m, seat: i + 1)).Where(m => m.member[0] != "0").Select(m =>
			{
				var stats = SeatStats(owner, m.member, formation);
				var onTerrain = stats.Select(v => (int)(v * up)).ToArray();
				var offered = onTerrain.Select((v, i) => offer.Item1 != null && Stats[i].ToLower() == offer.Item1 ? (int)(offer.Item2 == "+" ? v + offer.Item3 : v * offer.Item3) : v).ToArray();
				var driver = owner.Drivers.TryGetValue(m.member[1], out var d) ? Row("DriverTable", d.ItemId) : null;
				double fit = driver != null && (string)driver["TerrainFit"] == (string)terrain?["Id"] ? 1 + (double)driver["TerrainNum"] : 1;
				var final = offered.Select(v => (int)(v * fit)).ToArray();
				terrainGain += Power(onTerrain) - Power(stats);
				arrangeGain += Power(offered) - Power(onTerrain);
				if (driver != null) drivers[d.ItemId] = drivers.GetValueOrDefault(d.ItemId) + Power(final) - Power(offered);
				return (tank: m.member[0], driver: DriverItem(owner, m.member[1]), m.seat, stats: Enumerable.Range(0, 4).ToDictionary(i => Stats[i].ToLower(), i => final[i]));
			}).ToArray();
			return (terrainGain, arrangeGain, drivers, seats);
		}

		// A troop member's driver as the client shows it (its figure): the driver's item id, none for an empty seat.
		static string DriverItem(Account owner, string serial) => owner.Drivers.TryGetValue(serial, out var driver) ? driver.ItemId : "";

		static readonly string[] Stats = { "Hp", "Atk", "Def", "Spd" };

		// A troop tank's stats as the troop screen reckons them (TacticsTankInfo): TeamTable's row plus its maximum times the owner's
		// four upgrade levels (and 4) over 44; a tank with no row has none.
		Dictionary<string, int> TankStats(Account owner, string tankId)
		{
			var row = Row("TeamTable", "f" + tankId);
			int levels = (owner.Tanks.TryGetValue(tankId, out var tank) ? tank.Levels.Take(4).Sum() : 0) + 4;
			return Stats.ToDictionary(stat => stat.ToLower(), stat => row == null ? 0 : (int)((int)row[stat] + (int)row[stat + "Max"] * levels / 44f));
		}

		// The fight: each round every living tank, the fastest first, fires at the enemy's first living tank for its attack less
		// half the target's defence (at least 1), until a side has none left (or 200 blows, then the side with more HP left wins).
		// The blows: [side, seat, target's side, seat, damage, the target's HP left].
		static List<int[]> Fight((int seat, Dictionary<string, int> stats)[][] sides, out bool firstWins)
		{
			var hp = sides.Select(side => side.Select(m => m.stats["hp"]).ToArray()).ToArray();
			Func<int, bool> alive = side => hp[side].Any(h => h > 0);
			var order = sides.SelectMany((side, s) => side.Select((m, i) => (s, i))).OrderByDescending(u => sides[u.s][u.i].stats["spd"]).ToList();
			var blows = new List<int[]>();
			while (alive(0) && alive(1) && blows.Count < 200)
				foreach (var (s, i) in order)
				{
					int other = 1 - s, target = Array.FindIndex(hp[other], h => h > 0);
					if (hp[s][i] <= 0 || target < 0 || blows.Count >= 200) continue;
					int damage = Math.Min(hp[other][target], Math.Max(1, sides[s][i].stats["atk"] - sides[other][target].stats["def"] / 2));
					hp[other][target] -= damage;
					blows.Add(new[] { s, sides[s][i].seat, other, sides[other][target].seat, damage, hp[other][target] });
				}
			firstWins = alive(0) && (!alive(1) || hp[0].Sum() >= hp[1].Sum());
			return blows;
		}
	}
}
