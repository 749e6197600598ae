// Stand-in for the game's server: the drivers (commanders): their list, levels, crews and the recruit lottery.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Lobby
	{
		const int DriverSpaceCash = 10, NormalRecruitGMoney = 2000, EliteRecruitCash = 99, RecruitPoints = 10;
		// The recruit guarantee: each elite driver recruited counts toward it for a week from the first; the tenth is of the best rank, and the count starts over.
		const int GuaranteeCount = 10, GuaranteeDays = 7;
		readonly Random lottery = new Random();

		void AddDrivers()
		{
			var drivers = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "get_driver_all_info", (c, a) => SendCompressed(c, "get_driver_all_info", new object[] { 1, c.Account.Drivers.Values.ToDictionary(d => d.Serial, d => DriverData(d, c.Account)) }) },
				{ "get_own_driver_id", (c, a) => c.Send("get_own_driver_id", new object[] { 1, c.Account.Drivers.Values.Select(d => d.ItemId).Distinct().ToArray() }) },
				{ "sell_driver", SellDriver },
				{ "set_driver_designate", SetDriverDesignate },
				{ "grow_level_driver", GrowLevelDriver },
				{ "buy_driver_space", BuyDriverSpace },
				{ "lock_open_driver", LockDriver },
				{ "driver_combine", DriverCombine },
				{ "check_driver_bag_overflow", (c, a) => c.Send("check_driver_bag_overflow", c.Account.Drivers.Count < c.Account.DriverSpace ? new object[] { 1 } : new object[] { 2, DriversFull }) },
				{ "driver_lottery", DriverLottery },
				{ "lottery_content", (c, a) => c.Send("lottery_content", new object[] { 1, LotteryPool(Arg(a, 0)) }) },
				// [1, [elite banner urls], [normal banner urls]]: no recruit event is running, so no banners.
				{ "lottery_activity_open", (c, a) => c.Send("lottery_activity_open", new object[] { 1, new[] { new[] { "" }, new[] { "" } } }) },
				// [1, elite drivers counted, the count that guarantees, seconds left]: none counted once the time is up.
				{ "driver_guarantee_page", (c, a) => { int left = Math.Max(0, (int)(c.Account.GuaranteeEnd - DateTime.Now).TotalSeconds);
					c.Send("driver_guarantee_page", new object[] { 1, left > 0 ? c.Account.Guarantee : 0, GuaranteeCount, left }); } },
			};
			foreach (var command in drivers) commands[command.Key] = command.Value;
		}

		// A driver as Driver(Dictionary) reads it; "tanks" names the tanks whose crew holds it.
		static Dictionary<string, object> DriverData(Driver d, Account a)
		{
			return new Dictionary<string, object>
			{
				{ "Did", d.Serial }, { "item_id", d.ItemId }, { "get_time", new DateTimeOffset(d.Got).ToUnixTimeSeconds() }, { "level", d.Level }, { "exp", d.Exp }, { "lv_plus", d.LevelPlus },
				{ "lock_flag", d.Locked ? 1 : 0 }, { "tanks", a.Tanks.Values.Where(t => t.Drivers.Contains(d.Serial)).Select(t => t.Id).ToArray() },
			};
		}

		Driver NewDriver(Account a, string itemId)
		{
			var driver = new Driver { Serial = (a.NextSerial++).ToString(), ItemId = itemId };
			a.Drivers[driver.Serial] = driver;
			return driver;
		}

		// sell_driver [serial, ...]: locked drivers are kept; each sold one pays its DriverTable Price in the MoneyType the client shows
		// (3 cash, 4 gmoney, 6 recruit points); one in a crew leaves it.
		void SellDriver(Connection c, JArray args)
		{
			var a = c.Account;
			var serials = args.Select(t => (string)t).ToArray();
			if (serials.Length == 0 || serials.Any(s => !a.Drivers.TryGetValue(s, out var d) || d.Locked))
			{
				c.Send("sell_driver", new object[] { 0, serials });
				return;
			}
			foreach (var serial in serials)
			{
				var row = Row("DriverTable", a.Drivers[serial].ItemId);
				int price = (int?)row?["Price"] ?? 0, moneyType = (int?)row?["MoneyType"] ?? 0;
				if (moneyType == 3) a.Cash += price;
				else if (moneyType == 4) a.GMoney += price;
				else if (moneyType == 6) a.Recruitment += price;
				a.Drivers.Remove(serial);
				foreach (var tank in a.Tanks.Values) tank.Drivers.Remove(serial);
			}
			c.Send("sell_driver", new object[] { 1, serials });
			Money(c);
			c.Send("current_money", new object[] { 6, a.Recruitment });
		}

		// set_driver_designate ["serial"|"", ...]: the crew of the designated tank, at most its DriverNum seats.
		void SetDriverDesignate(Connection c, JArray args)
		{
			var a = c.Account;
			var tank = a.Tanks[a.TankNo];
			var serials = args.Select(t => (string)t).Where(s => s != "").ToList();
			int seats = (int?)Row("NewTankTable", tank.Id)?["DriverNum"] ?? 1;
			if (serials.Count > seats || serials.Any(s => !a.Drivers.ContainsKey(s)) || serials.Distinct().Count() != serials.Count)
				c.Send("set_driver_designate", new object[] { 0, DriversNotForTank });
			else
			{
				foreach (var other in a.Tanks.Values) other.Drivers.RemoveAll(serials.Contains);
				tank.Drivers = serials;
				c.Send("set_driver_designate", new object[] { 1, tank.Id, serials.ToArray() });
			}
		}

		// A driver's level from its exp in all, as the client reads GrowDriverExpTable (Values[i] the exp from level i - 1 to i),
		// capped at LevelToMax plus its bought levels; exp past the cap is not kept.
		void LevelDriver(Driver d)
		{
			var row = Row("DriverTable", d.ItemId);
			int max = ((int?)row?["LevelToMax"] ?? 0) + d.LevelPlus;
			double need = 0;
			for (d.Level = 0; d.Level < max && d.Exp >= need + Grow("GrowDriverExpTable", (string)row?["GrowExp"], d.Level + 1); d.Level++)
				need += Grow("GrowDriverExpTable", (string)row?["GrowExp"], d.Level + 1);
			if (d.Level == max) d.Exp = (int)need;
		}

		// grow_level_driver [serial, exp]: the exp is bought with driver score, one for one.
		void GrowLevelDriver(Connection c, JArray args)
		{
			var a = c.Account;
			int exp = IntArg(args, 1);
			if (!a.Drivers.TryGetValue(Arg(args, 0), out var driver) || exp <= 0)
				c.Send("grow_level_driver", new object[] { 0, NoSuchDriver });
			else if (a.DriverScore < exp)
				c.Send("grow_level_driver", new object[] { 0, NoDriverScore });
			else
			{
				a.DriverScore -= exp;
				driver.Exp += exp;
				LevelDriver(driver);
				c.Send("grow_level_driver", new object[] { 1, new Dictionary<string, object> { { driver.Serial, DriverData(driver, a) } } });
				c.Send("current_money", new object[] { 7, a.DriverScore });
			}
		}

		void BuyDriverSpace(Connection c, JArray args)
		{
			if (!Pay(c.Account, 1, DriverSpaceCash))
			{
				c.Send("buy_driver_space", new object[] { 0, NoMoney });
				return;
			}
			c.Account.DriverSpace += 5;
			c.Send("buy_driver_space", new object[] { 1, c.Account.DriverSpace });
			Money(c);
		}

		void LockDriver(Connection c, JArray args)
		{
			if (!c.Account.Drivers.TryGetValue(Arg(args, 0), out var driver))
			{
				c.Send("lock_open_driver", new object[] { 0, Arg(args, 0) });
				return;
			}
			driver.Locked = IntArg(args, 1) == 1;
			c.Send("lock_open_driver", new object[] { 1, driver.Serial, driver.Locked ? 1 : 0 });
		}

		// driver_combine [target, [materials]], DriverCombineUI's rules: at most 10 materials, none locked, in a crew or the target;
		// each costs (target level + 1) * 50 gmoney and gives its rank's exp plus 60% of the exp its level took, and one of the
		// target's kind raises its level cap by one (up to 10 bought levels).
		void DriverCombine(Connection c, JArray args)
		{
			var a = c.Account;
			var materials = (args.Count > 1 ? args[1] as JArray : null)?.Select(t => (string)t).Distinct().ToArray() ?? new string[0];
			if (!a.Drivers.TryGetValue(Arg(args, 0), out var target) || materials.Length == 0 || materials.Length > 10
				|| materials.Any(m => m == target.Serial || !a.Drivers.TryGetValue(m, out var d) || d.Locked || a.Tanks.Values.Any(t => t.Drivers.Contains(m))))
			{
				c.Send("driver_combine", new object[] { 0, DriversNotCombinable });
				return;
			}
			if (!Pay(a, 2, (target.Level + 1) * 50 * materials.Length))
			{
				c.Send("driver_combine", new object[] { 0, NoMoney });
				return;
			}
			int[] rankExp = { 60, 90, 130, 200, 300 };
			foreach (var m in materials)
			{
				var material = a.Drivers[m];
				var row = Row("DriverTable", material.ItemId);
				double materialExp = Enumerable.Range(0, material.Level + 1).Sum(i => Grow("GrowDriverExpTable", (string)row?["GrowExp"], i));
				target.Exp += rankExp[Math.Clamp(((int?)row?["Rank"] ?? 1) - 1, 0, 4)] + (int)(materialExp * 0.6);
				if (material.ItemId == target.ItemId) target.LevelPlus = Math.Min(10, target.LevelPlus + 1);
				a.Drivers.Remove(m);
			}
			LevelDriver(target);
			c.Send("driver_combine", new object[] { 1, materials, new Dictionary<string, object> { { target.Serial, DriverData(target, a) } }, 1.0 });
			Money(c);
		}

		// driver_lottery ["code"], the codes of RecruitMenuUGUI: "1" one normal recruit and "2" ten (gmoney), "3" one elite and "5" ten
		// (cash, the two best ranks), "4" one normal recruit for RecruitPoints recruit points.
		// The drivers a recruit code can draw (lottery_content [code] → [1, [driver ids]]): elite codes "3" and "5" the two best ranks.
		List<string> LotteryPool(string code) => Table("DriverTable").Values.Where(r => (code != "3" && code != "5") || (int)r["Rank"] >= 3).Select(r => (string)r["Id"]).ToList();

		void DriverLottery(Connection c, JArray args)
		{
			var a = c.Account;
			string code = Arg(args, 0);
			bool elite = code == "3" || code == "5";
			int count = code == "2" || code == "5" ? 10 : 1;
			var pool = LotteryPool(code);
			if (a.Drivers.Count + count > a.DriverSpace)
			{
				c.Send("driver_lottery", new object[] { 2, DriversFull });
				return;
			}
			bool paid = code == "4" ? a.Recruitment >= RecruitPoints && (a.Recruitment -= RecruitPoints) >= 0
				: elite ? Pay(a, 1, EliteRecruitCash * count) : Pay(a, 2, NormalRecruitGMoney * count);
			if (!paid)
			{
				c.Send("driver_lottery", new object[] { 0, NoMoney });
				return;
			}
			var drivers = new List<Dictionary<string, int>>();
			for (int i = 0; i < count; i++)
			{
				string id = pool[lottery.Next(pool.Count)];
				if (elite)
				{
					if (a.GuaranteeEnd <= DateTime.Now) { a.Guarantee = 0; a.GuaranteeEnd = DateTime.Now.AddDays(GuaranteeDays); }
					if (++a.Guarantee == GuaranteeCount) { id = pool.OrderByDescending(p => (int)Row("DriverTable", p)["Rank"]).First(); a.Guarantee = 0; }
				}
				drivers.Add(new Dictionary<string, int> { { id, a.Drivers.Values.Any(d => d.ItemId == id) ? 0 : 1 } });
				NewDriver(a, id);
			}
			c.Send("driver_lottery", new object[] { 1, drivers, a.Recruitment });
			c.Send("current_money", new object[] { 6, a.Recruitment });
			Money(c);
		}
	}
}
