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
		public string Id, Password, Nick = "", Machine;
		public int Flag, Level = 1, Exp, Cash = 100, GMoney = 5000, Fuel = 10;
		public bool Trial;
	}

	public class Connection
	{
		public Account Account;
		public string Machine, SessionKey;
		readonly StreamWriter writer;
		public Connection(Stream stream) { writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" }; }
		public void Send(string key, object value)
		{
			lock (writer)
				writer.WriteLine(value == null ? key : key + " " + JsonConvert.SerializeObject(value));
		}
	}

	public partial class Lobby
	{
		readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>();
		readonly Dictionary<string, Action<Connection, JArray>> commands;
		readonly string dataPath;
		int trialCount;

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
			};
		}

		public void Add(string account, string password, string nick = "")
		{
			accounts[account] = new Account { Id = account, Password = password, Nick = nick };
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
			while ((line = reader.ReadLine()) != null)
				Handle(connection, line);
		}

		public void Handle(Connection c, string line)
		{
			int space = line.IndexOf(' ');
			var command = space < 0 ? line : line.Substring(0, space);
			JArray args;
			try { args = space < 0 ? new JArray() : JToken.Parse(line.Substring(space + 1)) as JArray ?? new JArray(); }
			catch (JsonException) { args = new JArray(); }
			if (commands.TryGetValue(command, out var handler))
				handler(c, args);
			else
				Console.WriteLine("game server stand-in: no answer for " + command);
		}

		static string Arg(JArray args, int index) => index < args.Count ? (string)args[index] : "";

		void ConnectInfo(Connection c, JArray args)
		{
			c.Machine = Arg(args, 0);
			c.Send("connect_info", new object[] { 1, 0 });
		}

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
				account = new Account { Id = "guest" + n, Password = "", Nick = "Guest" + n, Trial = true };
				accounts[account.Id] = account;
			}
			StartSession(c, account, "trial_login");
		}

		void StartSession(Connection c, Account account, string reply)
		{
			account.Machine = c.Machine;
			c.Account = account;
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
			// Code 3 asks a player without a nickname for one (new_role); 1 is a known player.
			c.Send("session_status", new object[] { string.IsNullOrEmpty(a.Nick) ? 3 : 1, SessionInfo(a) });
			c.Send("reconnect", new object[] { 0 });
		}

		Dictionary<string, object> SessionInfo(Account a)
		{
			return new Dictionary<string, object>
			{
				{ "userid", a.Id }, { "muid", a.Id }, { "nick", a.Nick }, { "flag", a.Flag }, { "lv", a.Level }, { "exp", a.Exp },
				{ "lv_exp_start_end", new[] { 0, 1000 } }, { "cash", a.Cash }, { "gmoney", a.GMoney }, { "fuel", a.Fuel },
				{ "rob", 0 }, { "rob_max", 10 }, { "vip_expire", 0 }, { "tank", new object[0] }, { "tank_no", 0 }, { "gun2", new object[0] },
			};
		}
	}
}
