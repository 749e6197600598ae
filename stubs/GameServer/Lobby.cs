// Stand-in for the game's server: the lobby socket. It keeps accounts and their sessions in memory and
// answers each command the client sends with the reply its Client.cs handler parses, built from the
// command's arguments and this state.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class Account
	{
		public string Id, Password, Nick = "", Flag = "others", Machine, TankNo = "9001", LegionId = "0";
		public int Level = 1, Exp, Cash = 100, GMoney = 5000, Fuel = 10, Rob = 10, RobMax = 10, VipExpire, TeachStep;
		public int Win, Lose, Kills, Deaths, BestScore, DriverSpace = 10, Recruitment = 3, DriverScore, NextSerial = 1, Battles;
		public int Guarantee; public DateTime GuaranteeEnd; // the elite drivers recruited toward the recruit guarantee, until its end
		public int Score, PlayTime; // the battles' summed score (the weekly board's) and their time in seconds
		public bool Trial;
		public Dictionary<string, Tank> Tanks = new Dictionary<string, Tank> { { "9001", new Tank { Id = "9001" } } };
		public Dictionary<string, int> Gun2 = new Dictionary<string, int> { { "40001", 0 } };
		public string[] Gun2Designate = { "40001", "0", "0" };
		public HashSet<string> Decorations = new HashSet<string> { "5001", "7001" };
		public Dictionary<string, Driver> Drivers = new Dictionary<string, Driver>();
		public Strengthen TankStrengthen, Gun2Strengthen;
		public Dictionary<string, int> Items = new Dictionary<string, int>();
		public List<Gift> Inbox = new List<Gift>();
		public HashSet<string> Friends = new HashSet<string>(), Invites = new HashSet<string>(), Ignores = new HashSet<string>();
		public List<Mail> Mails = new List<Mail>();
		public HashSet<string> DoneMissions = new HashSet<string>(), GuestBindings = new HashSet<string>();
		public int LoginDays, LoginGiftDays;
		public DateTime LastLoginReward = DateTime.MinValue, LastLoginGift = DateTime.MinValue;
		public string Message = "";
		public string SignIn; // the Facebook token or Twitter id this account signs in with
		public string RejectedBy; // the legion that refused this account's last application
		public Loot Loot = new Loot();
		public bool QuestionnaireDone;
		public int Invited; // the players who entered its invite code
		public int BattlesAtLoginGift; // Battles when the last new-player login gift was taken: a battle since opens the next
		public Coupon Coupon; // a timed offer the lobby's coupon prompt shows, or none
		public bool Paid; // a bill was paid: the first purchase is made
		public int LastPlay; // the unix time of its last login, a friend row's last online
		public DateTime PettyGiftEnd = DateTime.Now.AddDays(1); // the petty gift pack is on sale until then (a day from the account's start) while nothing is paid
		public Dictionary<string, int> MissionStart = new Dictionary<string, int>(); // a day mission started anew: its counter then, which it counts from
	}

	public class Tank { public string Id, Skin = "0", Paint = "0", Decal = "0"; public int[] Levels = new int[5]; public int Durability = 100; public List<string> Drivers = new List<string>(); }
	public class Driver { public string Serial, ItemId; public int Level, Exp, LevelPlus; public bool Locked; public DateTime Got = DateTime.Now; } // Level counts from 0 (the client shows LV.1), Exp in all; Got its recruit time
	public class Strengthen { public string Id; public int Part, Level; public DateTime Finish; }
	public class Gift { public int Bid; public string RewardNo; public int Num; public DateTime Time = DateTime.Now; }
	// An activity or a legion mission: reached when the account's counter Stat names (Battles, Win or Kills; a legion's: its members' sum) comes to Condition; Reward is an InboxTable row.
	public class Goal { public string Id, Stat, Reward; public int Condition; }
	public class Mail { public string MailId, From, Title, Content; public bool Read; public DateTime Time = DateTime.Now; }
	// Its texts are language keys (Content a format of gold {0} and coins {1}); it runs Hours from the stand-in's start.
	public class Coupon { public string GiftID = "", Content, Description, Tip, BgIcon = "", Banner = ""; public int Coin, Gold, Hours = 48; public bool AutoShow = true; public DateTime Start = DateTime.Now; }

	public class Connection
	{
		public Account Account;
		public string Machine, SessionKey;
		readonly StreamWriter writer;
		public Connection(Stream stream) { writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" }; }
		public void Send(string key, object value) => SendRaw(value == null ? key : key + " " + JsonConvert.SerializeObject(value));
		public void SendRaw(string line)
		{
			if (Lobby.Trace) Console.WriteLine("game server stand-in: sent " + line);
			lock (writer) writer.WriteLine(line);
		}
		public void Close() => writer.BaseStream.Close();
	}

	public partial class Lobby
	{
		readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>();
		readonly Dictionary<string, Action<Connection, JArray>> commands;
		readonly string dataPath;
		readonly ConcurrentDictionary<string, Connection> online = new ConcurrentDictionary<string, Connection>();
		int trialCount;
		// The lowest app version the lobby logs in (GAMESERVER_CLIENT_VERSION) and the version of the APK the updates page
		// offers (GAMESERVER_APK_VERSION); unset, every version passes.
		public string ClientVersion = Environment.GetEnvironmentVariable("GAMESERVER_CLIENT_VERSION"), ApkVersion = Environment.GetEnvironmentVariable("GAMESERVER_APK_VERSION");
		// GAMESERVER_TRACE=1 prints each command received and each reply sent.
		public static readonly bool Trace = Environment.GetEnvironmentVariable("GAMESERVER_TRACE") == "1";

		public Lobby(string dataPath)
		{
			this.dataPath = dataPath;
			commands = new Dictionary<string, Action<Connection, JArray>>
			{
				{ "!EXTRA", (c, a) => { } },
				{ "ping", (c, a) => c.Send("pong", null) },
				{ "connect_info", ConnectInfo },
				{ "login", Login },
				{ "trial_login", TrialLogin },
				{ "session_status", SessionStatus },
				{ "fb_connect", (c, a) => SignIn(c, "fb_connect", "facebook " + Arg(a, 0), Arg(a, 0) != "") },
				{ "twitter_connect", (c, a) => SignIn(c, "twitter_connect", "twitter " + Arg(a, 0), Arg(a, 0) != "" && Arg(a, 1) != "") },
			};
			AddHome();
			AddGarage();
			AddDrivers();
			AddCommunity();
			AddBattle();
			AddTactics();
			Seed();
		}

		// data/Accounts.json: the seeded accounts, each with Account's fields, VipDays (a VIP running that many days from the
		// start), Tactic (its tactics troop) and Legion (one it leads).
		void Seed()
		{
			var file = Path.Combine(dataPath, "Accounts.json");
			if (!File.Exists(file)) return;
			foreach (JObject o in JArray.Parse(File.ReadAllText(file)))
			{
				var a = o.ToObject<Account>();
				if (o["VipDays"] != null) a.VipExpire = (int)DateTimeOffset.UtcNow.AddDays((int)o["VipDays"]).ToUnixTimeSeconds();
				a.Inbox.ForEach(g => g.Bid = NextBid());
				if (o["Tactic"] != null) tactics[a.Id] = o["Tactic"].ToObject<Tactic>();
				accounts[a.Id] = a;
				if (o["Legion"] != null)
				{
					var legion = o["Legion"].ToObject<Legion>();
					legion.Id = a.LegionId = (++legionCount).ToString();
					legion.Leader = a.Id;
					legion.Members.Add(a.Id);
					legion.Positions[a.Id] = 1;
					legions[legion.Id] = legion;
				}
			}
		}

		public void Add(string account, string password, string nick = "")
		{
			accounts[account] = new Account { Id = account, Password = password, Nick = nick };
		}

		/// <summary>Closes the account's live connection from the server's side, as a server going down does.</summary>
		public void Drop(string account)
		{
			if (online.TryGetValue(account, out var c)) c.Close();
		}

		// last_play_userid.php: this machine's account that is no trial and logged in last, as [id, time, login type (2 an id, 3 Facebook, 4 Twitter), nickname, level], or [].
		public string LastPlayed(string machine)
		{
			var a = accounts.Values.Where(x => machine != null && x.Machine == machine && !x.Trial).MaxBy(x => x.LastPlay);
			return JsonConvert.SerializeObject(a == null ? new object[0] : new object[] { a.Id, a.LastPlay, a.SignIn == null ? 2 : a.SignIn.StartsWith("facebook") ? 3 : 4, a.Nick, a.Level });
		}

		// machine.php: the accounts last played on this machine, as [[id], ...].
		public string MachineUsers(string machine)
		{
			return JsonConvert.SerializeObject(accounts.Values.Where(a => machine != null && a.Machine == machine && !a.Trial).Select(a => new[] { a.Id }));
		}

		public void Serve(TcpClient client)
		{
			var stream = client.GetStream();
			var connection = new Connection(stream);
			var reader = new StreamReader(stream, Encoding.UTF8);
			connection.Send("lobby501connected", null);
			string line;
			try
			{
				while ((line = reader.ReadLine()) != null)
					Handle(connection, line);
			}
			finally { lock (this) Disconnected(connection); }
		}

		public void Handle(Connection c, string line)
		{
			if (Trace) Console.WriteLine("game server stand-in: received " + line);
			int space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			JArray args;
			try { args = space < 0 ? new JArray() : JToken.Parse(line.Substring(space + 1)) as JArray ?? new JArray(); }
			catch (JsonException) { args = new JArray(); }
			if (commands.TryGetValue(command, out var handler))
				lock (this)
				{
					if (c.Account != null) FinishStrengthens(c);
					handler(c, args);
				}
			else
				Console.WriteLine("game server stand-in: no answer for " + command);
		}

		static string Arg(JArray args, int index) => index < args.Count && args[index].Type != JTokenType.Null && args[index].Type != JTokenType.Array ? (string)args[index] : "";
		static int IntArg(JArray args, int index) => int.TryParse(Arg(args, index), out var n) ? n : 0;

		void ConnectInfo(Connection c, JArray args)
		{
			c.Machine = Arg(args, 0);
			// [2, ""]: the client's update message (lgi015).
			c.Send("connect_info", Older(Arg(args, 1), ClientVersion) ? new object[] { 2, "" } : new object[] { 1, 0 });
		}

		static bool Older(string version, string least) =>
			Version.TryParse(least, out var l) && (!Version.TryParse(version, out var v) || v < l);

		// check_version.php [valid, message, store page, APK address]: an app older than the APK on offer is sent to download it.
		public string CheckVersion(string version, Uri url) => JsonConvert.SerializeObject(Older(version, ApkVersion)
			? new object[] { 0, "Version " + ApkVersion + " is out. Update the game to play.", "market://details?id=com.ixvirex.tank.android", new Uri(url, "TankUpgrade/Tank.apk").ToString() }
			: new object[] { 1, "", "", "" });

		void Login(Connection c, JArray args)
		{
			if (!accounts.TryGetValue(Arg(args, 0), out var account))
				c.Send("login", new object[] { 0, "Unknown account." });
			else if (account.Password != Arg(args, 1))
				c.Send("login", new object[] { 0, "Wrong password." });
			else
				StartSession(c, account, "login");
		}

		void TrialLogin(Connection c, JArray args)
		{
			var account = accounts.Values.FirstOrDefault(a => a.Trial && a.Machine == c.Machine && c.Machine != "");
			if (account == null)
			{
				int n = System.Threading.Interlocked.Increment(ref trialCount);
				account = new Account { Id = "guest" + n, Password = "", Nick = "Guest" + n, Trial = true, Inbox = { WelcomeGift() } };
				accounts[account.Id] = account;
			}
			StartSession(c, account, "trial_login");
		}

		// fb_connect [token, device, old session key] and twitter_connect [id, secret]: the account that signs in
		// so, made on its first sign-in; [1, session key] or [0, message].
		void SignIn(Connection c, string reply, string signIn, bool valid)
		{
			if (!valid)
			{
				c.Send(reply, new object[] { 0, "The sign-in was cancelled." });
				return;
			}
			var account = accounts.Values.FirstOrDefault(a => a.SignIn == signIn);
			if (account == null)
			{
				int n = System.Threading.Interlocked.Increment(ref trialCount);
				account = new Account { Id = "player" + n, Password = "", Nick = "Player" + n, SignIn = signIn, Inbox = { WelcomeGift() } };
				accounts[account.Id] = account;
			}
			StartSession(c, account, reply);
		}

		// A new account's inbox holds the welcome gift (InboxTable's M01), which the lobby tutorial has the player take.
		Gift WelcomeGift() => InboxGift(Row("InboxTable", "M01"));

		// A gift of an InboxTable row: its count (Num) of what it names.
		Gift InboxGift(JObject row) => new Gift { Bid = NextBid(), RewardNo = (string)row["Id"], Num = (int)row["Num"] };

		void StartSession(Connection c, Account account, string reply)
		{
			account.Machine = c.Machine;
			account.LastPlay = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			c.Account = account;
			online[account.Id] = c;
			c.SessionKey = Guid.NewGuid().ToString("N");
			c.Send(reply, new object[] { 1, c.SessionKey });
		}

		void SessionStatus(Connection c, JArray args)
		{
			var a = c.Account;
			if (a == null)
			{
				c.Send("session_status", new object[] { 0, "Not logged in." });
				return;
			}
			// Code 3 asks a player without a nickname for one (new_role); 2 a player whose battle still runs (the login rejoins it); 1 is a known player.
			c.Send("session_status", new object[] { string.IsNullOrEmpty(a.Nick) ? 3 : RunningRoom(a) != null ? 2 : 1, SessionInfo(a) });
			c.Send("reconnect", new object[] { 0 });
			LoginReward(c);
		}

		Dictionary<string, object> SessionInfo(Account a)
		{
			var tank = a.Tanks[a.TankNo];
			return new Dictionary<string, object>
			{
				{ "userid", a.Id }, { "muid", a.Id }, { "nick", a.Nick }, { "flag", a.Flag }, { "lv", a.Level }, { "exp", a.Exp },
				{ "lv_exp_start_end", new[] { a.Exp, a.Level * 1000 } }, { "cash", a.Cash }, { "gmoney", a.GMoney }, { "fuel", a.Fuel },
				{ "rob", a.Rob }, { "rob_max", a.RobMax }, { "rob_recover_time", 150 }, { "vip_expire", a.VipExpire },
				{ "tank", a.Tanks.Keys.ToArray() }, { "tank_no", a.TankNo }, { "designate_gun2_ids", a.Gun2Designate },
				{ "strengthen_data", StrengthenData(a) }, { "strengthen_rate", StrengthenRate }, { "invite_code", a.Id }, { "invite_code_used", a.DoneMissions.Contains("invite") ? 1 : 0 }, { "input_times", new[] { a.Invited, 5 } },
				{ "career_info", new[] { a.PlayTime, a.Win, a.Lose, a.Kills, 0, 0, 0, a.Deaths, a.BestScore } },
				// The top scores, four league places (none here) and the place on the global board (0 reads "Not ranked").
				{ "rank_career_info", new object[] { new Dictionary<string, int> { { "0", a.BestScore }, { "1", 0 } }, 0, 0, 0, 0, Ranked(Rankings.First(r => r.Key == "global").Score).IndexOf(a) + 1 } },
				{ "recruitment", a.Recruitment }, { "driver_score", a.DriverScore }, { "driver_space", a.DriverSpace },
				{ "own_driver_num", a.Drivers.Count }, { "legion", a.LegionId }, { "legion_position", a.LegionId == "0" ? 0 : legions[a.LegionId].Position(a.Id) },
				{ "legion_tag", a.LegionId == "0" ? "" : "[" + legions[a.LegionId].Tag + "]" },
				{ "designate_driver", tank.Drivers.Select(s => new Dictionary<string, object> { { "id", a.Drivers[s].ItemId }, { "lv", a.Drivers[s].Level } }).ToArray() },
			};
		}

		void Disconnected(Connection c)
		{
			if (c.Account != null && online.TryGetValue(c.Account.Id, out var current) && current == c)
			{
				online.TryRemove(c.Account.Id, out _);
				var running = RunningRoom(c.Account);
				if (running == null) LeaveRooms(c.Account);
				else running.Left.Add(c.Account.Id);
			}
			if (judges.Remove(c)) Console.WriteLine("game server stand-in: a judge left");
		}

		// Pushes to an account's live connection, if it is online.
		void Push(string account, string key, object value)
		{
			if (account != null && online.TryGetValue(account, out var c)) c.Send(key, value);
		}

		static void Money(Connection c)
		{
			c.Send("current_money", new object[] { 1, c.Account.Cash });
			c.Send("current_money", new object[] { 2, c.Account.GMoney });
		}

		// Takes a price in the table's money type (1 cash, 2 gmoney); false when the account cannot pay.
		static bool Pay(Account a, int moneyType, int price)
		{
			if (moneyType == 1 && a.Cash >= price) a.Cash -= price;
			else if (moneyType != 1 && a.GMoney >= price) a.GMoney -= price;
			else return false;
			return true;
		}

		// Error codes, for the replies whose client shows a code (LobbyAlertUI.AddSocketError, CommonTools.GetErrorLang):
		// the client looks each up as a text key of data/bundles/t/i18n.json.
		const string NoMoney = "10023", DriversFull = "10062", NoSuchPlayer = "10001", NoSuchDriver = "10063", NoDriverScore = "10064",
			DriversNotCombinable = "10065", DriversNotForTank = "10066", MailUndelivered = "10070", GiftGone = "10080", NoItems = "10081",
			NotInLegion = "20005", LeaderOnly = "20006", NoApplication = "20007", MemberUnchangeable = "20008";
		// Refusals of the screens that show numeric codes alone (each an i18n key as above).
		const string NameLength = "10011", NameTaken = "10012", InviteSelf = "10002", AlreadyFriend = "10003", FriendsFull = "10004", NoInvites = "10005",
			NotFriend = "10006", NotIgnored = "10007", NoInvite = "10008", NoSuchMail = "10071", NoLevelGift = "10090", RoomUnchangeable = "30001",
			RoomNotReady = "30002", APFull = "40101", NoSuchItem = "40102", NoCrystals = "40103", NoLegionMission = "20009", NoSuchLegion = "20010",
			LegionClosed = "20011", LegionFull = "20012", NoSuchReport = "40104", RoomClosed = "30003", RemovedFromRoom = "30004",
			NoSuchRoom = "30005", RoomFull = "30006";
		// Where the client shows the reply's message as it is (SubWeaponSelectorUI, ChargeMagnetPanel), the text.
		const string NoMoneyText = "Not enough money.";
	}
}
