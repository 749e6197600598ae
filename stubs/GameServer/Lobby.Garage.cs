// Stand-in for the game's server: the garage: tanks, upgrades, repairs, sub-weapons and decorations.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Lobby
	{
		const int RepairPricePerPoint = 20;

		void AddGarage()
		{
			var garage = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "get_tank_own_info", TankOwnInfo },
				{ "get_garage_tank_number", GarageTankNumber },
				{ "tank_repair", TankRepair },
				{ "open_lock_tank", OpenLockTank },
				{ "set_tank_designate", SetTankDesignate },
				{ "get_gun2_own_info", (c, a) => c.Send("get_gun2_own_info", new object[] { 1, c.Account.Gun2 }) },
				{ "get_garage_gun2_number", GarageGun2Number },
				{ "open_lock_gun2", OpenLockGun2 },
				{ "set_gun2_designate", SetGun2Designate },
				{ "get_decoration_own_info", DecorationOwnInfo },
				{ "open_lock_decoration", OpenLockDecoration },
				{ "set_decoration", SetDecoration },
				{ "do_strengthen", DoStrengthen },
				{ "count_strengthen_cash_soon", CountStrengthenCash },
				{ "finish_strengthen_by_cash", FinishStrengthenByCash },
			};
			foreach (var command in garage) commands[command.Key] = command.Value;
		}

		/// <summary>The account's server-side state, for the tests to set up (level, money, tanks) and check.</summary>
		public Account FindAccount(string id) => accounts.TryGetValue(id, out var account) ? account : null;

		// [1, [owned tank ids], [ids needing repair]].
		void TankOwnInfo(Connection c, JArray args)
		{
			var tanks = c.Account.Tanks.Values;
			c.Send("get_tank_own_info", new object[] { 1, tanks.Select(t => t.Id).ToArray(), tanks.Where(t => t.Durability < 100).Select(t => t.Id).ToArray() });
		}

		Dictionary<string, object> TankData(Account a, Tank t)
		{
			return new Dictionary<string, object>
			{
				{ "id", t.Id }, { "power_lv", t.Levels[1] }, { "armor_lv", t.Levels[2] }, { "reload_lv", t.Levels[3] }, { "speed_lv", t.Levels[4] },
				{ "set_skin", t.Skin }, { "set_decals", t.Decal }, { "set_paint", t.Paint }, { "durability", t.Durability },
				{ "skin_info", a.Decorations.Where(d => d.StartsWith("7")).ToArray() },
				{ "durability_decrease_info", new Dictionary<string, object> { { "price", (100 - t.Durability) * RepairPricePerPoint }, { "flag", t.Durability < 100 ? 1 : 0 } } },
				{ "driver_info", t.Drivers.Select(s => DriverData(a.Drivers[s], a)).ToArray() },
			};
		}

		void GarageTankNumber(Connection c, JArray args)
		{
			if (c.Account.Tanks.TryGetValue(Arg(args, 0), out var tank))
				c.Send("get_garage_tank_number", new object[] { 1, TankData(c.Account, tank) });
			else
				c.Send("get_garage_tank_number", new object[] { 2 });
		}

		void TankRepair(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			if (!c.Account.Tanks.TryGetValue(id, out var tank))
				c.Send("tank_repair", new object[] { 0, id, "You do not own that tank." });
			else if (!Pay(c.Account, 2, (100 - tank.Durability) * RepairPricePerPoint))
				c.Send("tank_repair", new object[] { 0, id, NoMoney });
			else
			{
				tank.Durability = 100;
				c.Send("tank_repair", new object[] { 1, id });
				Money(c);
			}
		}

		// Buys a tank at its NewTankTable price, once the player's level reaches its UnlockVariable.
		void OpenLockTank(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			var row = Row("NewTankTable", id);
			if (row == null)
				c.Send("open_lock_tank", new object[] { 0, id, "No such tank." });
			else if (c.Account.Tanks.ContainsKey(id))
				c.Send("open_lock_tank", new object[] { 0, id, "You own that tank." });
			else if (c.Account.Level < (int)row["UnlockVariable"])
				c.Send("open_lock_tank", new object[] { 0, id, "Your level is too low." });
			else if (!Pay(c.Account, (int)row["MoneyType"], (int)row["Price"]))
				c.Send("open_lock_tank", new object[] { 0, id, NoMoney });
			else
			{
				c.Account.Tanks[id] = new Tank { Id = id, Paint = (string)row["DefaultPaint"] ?? "0" };
				c.Send("open_lock_tank", new object[] { 1, id });
				Money(c);
			}
		}

		void SetTankDesignate(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			if (!c.Account.Tanks.ContainsKey(id))
				c.Send("set_tank_designate", new object[] { 0, id, "You do not own that tank." });
			else
			{
				c.Account.TankNo = id;
				c.Send("set_tank_designate", new object[] { 1, id });
			}
		}

		// A sub-weapon's stats at its level: the SpGunTable base plus GrowGun2Table steps taken.
		Dictionary<string, object> Gun2Data(string id, int level)
		{
			var row = Row("SpGunTable", id);
			var steps = (Row("GrowGun2Table", (string)row["GrowGun2"])?["GrowGunList"] as JArray ?? new JArray()).ToList();
			double Sum(string type, int upTo) => steps.Take(upTo).Where(s => (string)s["growType"] == type).Sum(s => (double)s["growValue"]);
			double Next(string type) => level < steps.Count && (string)steps[level]["growType"] == type ? (double)steps[level]["growValue"] : 0;
			return new Dictionary<string, object>
			{
				{ "id", id }, { "g2_lv", level }, { "power", (double)row["Power"] + Sum("power", level) }, { "reload", (double)row["Reload"] + Sum("reload", level) },
				{ "amount", (int)row["Amount"] + (int)Sum("amount", level) },
				{ "next_strengthen_info", new Dictionary<string, object> { { "power", Next("power") }, { "reload", Next("reload") }, { "amount", (int)Next("amount") } } },
			};
		}

		void GarageGun2Number(Connection c, JArray args)
		{
			var ids = args.Select(t => (string)t).Where(id => c.Account.Gun2.ContainsKey(id) && Row("SpGunTable", id) != null).Distinct();
			SendCompressed(c, "get_garage_gun2_number", new object[] { 1, ids.Select(id => Gun2Data(id, c.Account.Gun2[id])).ToArray() });
		}

		void OpenLockGun2(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			var row = Row("SpGunTable", id);
			if (row == null)
				c.Send("open_lock_gun2", new object[] { 0, id, "No such weapon." });
			else if (c.Account.Gun2.ContainsKey(id))
				c.Send("open_lock_gun2", new object[] { 0, id, "You own that weapon." });
			else if (c.Account.Level < (int)row["UnlockLevel"])
				c.Send("open_lock_gun2", new object[] { 0, id, "Your level is too low." });
			else if (!Pay(c.Account, (int)row["MoneyType"], (int)row["Price"]))
				c.Send("open_lock_gun2", new object[] { 0, id, NoMoneyText });
			else
			{
				c.Account.Gun2[id] = 0;
				GarageGun2Number(c, new JArray(id));
				c.Send("open_lock_gun2", new object[] { 1, id });
				Money(c);
			}
		}

		// set_gun2_designate ["id"|"0", ...]: only owned weapons (or "0", an empty slot).
		void SetGun2Designate(Connection c, JArray args)
		{
			var ids = args.Select(t => (string)t).ToArray();
			var wrong = ids.FirstOrDefault(id => id != "0" && id != "" && !c.Account.Gun2.ContainsKey(id));
			if (wrong != null)
				c.Send("set_gun2_designate", new object[] { 0, ids, "You do not own weapon " + wrong + "." });
			else
			{
				c.Account.Gun2Designate = ids;
				c.Send("set_gun2_designate", new object[] { 1, ids });
			}
		}

		// [1, type, {item id: -1 (permanent)}]; the type is the id's first digit (5 paint, 6 decal, 7 skin).
		void DecorationOwnInfo(Connection c, JArray args)
		{
			string type = Arg(args, 0);
			c.Send("get_decoration_own_info", new object[] { 1, IntArg(args, 0), c.Account.Decorations.Where(d => d.StartsWith(type)).ToDictionary(d => d, d => -1) });
		}

		void OpenLockDecoration(Connection c, JArray args)
		{
			string id = Arg(args, 0);
			var row = Row("NewDecalTable", id);
			int type = id.Length > 0 ? id[0] - '0' : 0;
			if (row == null)
				c.Send("open_lock_decoration", new object[] { 0, type, id, "No such decoration." });
			else if (c.Account.Decorations.Contains(id))
				c.Send("open_lock_decoration", new object[] { 0, type, id, "You own it." });
			else if (c.Account.Level < (int)row["UnlockVariable"])
				c.Send("open_lock_decoration", new object[] { 0, type, id, "Your level is too low." });
			else if (!Pay(c.Account, (int)row["MoneyType"], (int)row["Price"]))
				c.Send("open_lock_decoration", new object[] { 0, type, id, NoMoney });
			else
			{
				c.Account.Decorations.Add(id);
				c.Send("open_lock_decoration", new object[] { 1, type, id });
				Money(c);
			}
		}

		// set_decoration [tank, type, item or "0"].
		void SetDecoration(Connection c, JArray args)
		{
			string tankId = Arg(args, 0), id = Arg(args, 2);
			int type = IntArg(args, 1);
			if (!c.Account.Tanks.TryGetValue(tankId, out var tank))
				c.Send("set_decoration", new object[] { 0, tankId, type, id, "You do not own that tank." });
			else if (id != "0" && !c.Account.Decorations.Contains(id))
				c.Send("set_decoration", new object[] { 0, tankId, type, id, "You do not own that decoration." });
			else
			{
				if (type == 5) tank.Paint = id;
				else if (type == 6) tank.Decal = id;
				else tank.Skin = id;
				c.Send("set_decoration", new object[] { 1, tankId, type, id });
			}
		}

		// Upgrades: parts 1 to 4 of a tank (levels 1..4), 5 and up a sub-weapon. Cost and time come from the row's GrowCost and GrowTime.
		// Paid in gold, an upgrade costs its coins over this rate, rounded up (sent as the session's strengthen_rate).
		const int StrengthenRate = 100;
		static bool IsGun2Part(int part) => part >= 5;

		Strengthen Pending(Account a, int part) => IsGun2Part(part) ? a.Gun2Strengthen : a.TankStrengthen;

		Dictionary<string, object> StrengthenData(Account a)
		{
			Dictionary<string, object> Data(Strengthen s) => s == null ? null : new Dictionary<string, object>
			{
				{ "item_id", s.Id }, { "type", s.Part }, { "level", s.Level }, { "rtime", Math.Max(0, (int)(s.Finish - DateTime.Now).TotalSeconds) },
			};
			var data = new Dictionary<string, object>();
			if (a.TankStrengthen != null) data["tank"] = Data(a.TankStrengthen);
			if (a.Gun2Strengthen != null) data["gun2"] = Data(a.Gun2Strengthen);
			return data;
		}

		void DoStrengthen(Connection c, JArray args)
		{
			var a = c.Account;
			string id = Arg(args, 0);
			int part = IntArg(args, 1), moneyType = IntArg(args, 2);
			bool gun2 = IsGun2Part(part);
			var row = gun2 ? Row("SpGunTable", id) : Row("NewTankTable", id);
			int level = gun2 ? a.Gun2.GetValueOrDefault(id, -1) : a.Tanks.TryGetValue(id, out var tank) && part >= 1 && part <= 4 ? tank.Levels[part] : -1;
			int maxLevel = gun2 ? (Row("GrowGun2Table", (string)row?["GrowGun2"])?["GrowGunList"] as JArray)?.Count ?? 0 : 10;
			int cost = row == null ? 0 : (int)Grow("GrowCostTable", (string)row["GrowCost"], level);
			string error = row == null || level < 0 ? "You do not own that." : Pending(a, part) != null ? "An upgrade is already running." :
				level >= maxLevel ? "It is at the top level." : !Pay(a, moneyType, moneyType == 1 ? (int)Math.Ceiling((double)cost / StrengthenRate) : cost) ? NoMoney : null;
			if (error != null)
			{
				c.Send("do_strengthen", new object[] { 0, id, part, moneyType, error });
				return;
			}
			var job = new Strengthen { Id = id, Part = part, Level = level + 1, Finish = DateTime.Now.AddSeconds(Grow("GrowTable", (string)row["GrowTime"], level)) };
			if (gun2) a.Gun2Strengthen = job; else a.TankStrengthen = job;
			c.Send("do_strengthen", new object[] { 1, id, part, moneyType, StrengthenData(a) });
			Money(c);
		}

		// Cash to finish the running upgrade now: one per started minute left.
		static int FinishCash(Strengthen s) => Math.Max(1, (int)Math.Ceiling((s.Finish - DateTime.Now).TotalMinutes));

		void CountStrengthenCash(Connection c, JArray args)
		{
			var job = new[] { c.Account.TankStrengthen, c.Account.Gun2Strengthen }.FirstOrDefault(s => s != null && s.Id == Arg(args, 0));
			if (job == null)
				c.Send("count_strengthen_cash_soon", new object[] { 0, "No upgrade is running.", Arg(args, 0) });
			else
				c.Send("count_strengthen_cash_soon", new object[] { 1, FinishCash(job), job.Id });
		}

		void FinishStrengthenByCash(Connection c, JArray args)
		{
			var a = c.Account;
			int part = IntArg(args, 1);
			var job = new[] { a.TankStrengthen, a.Gun2Strengthen }.FirstOrDefault(s => s != null && s.Id == Arg(args, 0) && IsGun2Part(s.Part) == IsGun2Part(part));
			if (job == null)
				c.Send("finish_strengthen_by_cash", new object[] { 0, Arg(args, 0), part, "No upgrade is running." });
			else
			{
				int cash = FinishCash(job);
				if (!Pay(a, 1, cash))
				{
					c.Send("finish_strengthen_by_cash", new object[] { 0, job.Id, job.Part, NoMoney });
					return;
				}
				ApplyStrengthen(c, job);
				c.Send("finish_strengthen_by_cash", new object[] { 1, job.Id, job.Part, job.Level, cash });
				Money(c);
			}
		}

		// The client reads a sub-weapon's ownership, level and stats from its get_garage_gun2_number data: sent before the reply
		// (open_lock_gun2, finish_strengthen, finish_strengthen_by_cash) on which its screens redraw.
		void ApplyStrengthen(Connection c, Strengthen job)
		{
			var a = c.Account;
			if (IsGun2Part(job.Part)) { a.Gun2[job.Id] = job.Level; a.Gun2Strengthen = null; GarageGun2Number(c, new JArray(job.Id)); }
			else { a.Tanks[job.Id].Levels[job.Part] = job.Level; a.TankStrengthen = null; }
		}

		// Upgrades whose time is up finish before the account's next command, with the finish_strengthen push.
		void FinishStrengthens(Connection c)
		{
			foreach (var job in new[] { c.Account.TankStrengthen, c.Account.Gun2Strengthen })
				if (job != null && job.Finish <= DateTime.Now)
				{
					ApplyStrengthen(c, job);
					c.Send("finish_strengthen", new object[] { 1, job.Id, job.Part, job.Level });
				}
		}
	}
}
