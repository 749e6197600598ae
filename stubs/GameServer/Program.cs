// Stand-in for the game's server: a console program on 127.0.0.1 only. It serves over HTTP the files the
// client fetches (the client reaches it through the http_proxy setting, so the URLs the code names stay as
// they are) and runs the lobby socket, a line protocol: each line is `<command> <json>` from the client and
// `<key> <json>` back (Lobby.cs answers the commands). Ports: GAMESERVER_HTTP_PORT (default 18080) and
// GAMESERVER_SOCKET_PORT (default 18501); 0 picks a free one. Game data: the data/ folder (GAMESERVER_DATA).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		readonly TcpListener http, socket;
		public readonly string DataPath;
		public readonly Lobby Lobby;
		public int HttpPort => ((IPEndPoint)http.LocalEndpoint).Port;
		public int SocketPort => ((IPEndPoint)socket.LocalEndpoint).Port;

		public Server(int httpPort, int socketPort, string dataPath)
		{
			DataPath = dataPath;
			Lobby = new Lobby(dataPath);
			http = new TcpListener(IPAddress.Loopback, httpPort);
			socket = new TcpListener(IPAddress.Loopback, socketPort);
			http.Start();
			socket.Start();
			Lobby.HttpPort = HttpPort;
			new Thread(() => Accept(http, ServeHttp)) { IsBackground = true }.Start();
			new Thread(() => Accept(socket, c => Lobby.Serve(c))) { IsBackground = true }.Start();
		}

		public static int Main(string[] args)
		{
			int Port(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out var p) ? p : fallback;
			if (!Directory.Exists(Path.Combine(FindData(), "bundles")))
			{
				Console.Error.WriteLine($"game server stand-in: no game data at {Path.GetFullPath(FindData())}; set GAMESERVER_DATA to the project's data/ folder");
				return 1;
			}
			using var server = new Server(Port("GAMESERVER_HTTP_PORT", 18080), Port("GAMESERVER_SOCKET_PORT", 18501), FindData());
			Console.WriteLine($"game server stand-in: http 127.0.0.1:{server.HttpPort}  lobby socket 127.0.0.1:{server.SocketPort}  data {server.DataPath}");
			Console.WriteLine($"start the game with: http_proxy=http://127.0.0.1:{server.HttpPort}");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		// data/ from GAMESERVER_DATA, else the nearest data/ with bundles above the working folder or the program, else the project's
		// data/ beside this source file (as the tests find it).
		public static string FindData([System.Runtime.CompilerServices.CallerFilePath] string here = "")
		{
			var env = Environment.GetEnvironmentVariable("GAMESERVER_DATA");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					if (Directory.Exists(Path.Combine(dir.FullName, "data", "bundles")))
						return Path.Combine(dir.FullName, "data");
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "data"));
		}

		static void Accept(TcpListener listener, Action<TcpClient> serve)
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				new Thread(() => { try { serve(client); } catch (Exception e) { if (!(e is IOException || e is ObjectDisposedException)) Console.Error.WriteLine(e); } finally { client.Close(); } }) { IsBackground = true }.Start();
			}
		}

		// A plain HTTP/1.1 server that takes both proxy-form (absolute URL) and origin-form requests.
		void ServeHttp(TcpClient client)
		{
			var stream = client.GetStream();
			var reader = new StreamReader(stream, Encoding.ASCII);
			var requestLine = reader.ReadLine();
			if (requestLine == null) return;
			int length = 0;
			string line;
			while (!string.IsNullOrEmpty(line = reader.ReadLine()))
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(line.Substring(15).Trim());
			var body = new char[length];
			for (int read = 0; read < length;) read += reader.Read(body, read, length - read);
			var target = requestLine.Split(' ')[1];
			var url = new Uri(target.StartsWith("/") ? "http://localhost" + target : target);
			var (status, content, type) = Answer(url, new string(body));
			if (Lobby.Trace) Console.WriteLine($"game server stand-in: http {url.AbsolutePath} {status}");
			var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(content, 0, content.Length);
		}

		(string, byte[], string) Answer(Uri url, string body)
		{
			var query = System.Web.HttpUtility.ParseQueryString(url.Query);
			var path = url.AbsolutePath;
			var file = Path.GetFileName(path);
			string text = null;
			switch (file)
			{
				case "server.inc.php": text = "{\"host\":\"127.0.0.1\",\"port\":" + SocketPort + ",\"drt\":0}"; break;
				case "machine.php": text = Lobby.MachineUsers(query["machineid"]); break;
				case "check_version.php": text = Lobby.CheckVersion(query["ver"], url); break;
				case "Tank.apk": text = ""; break; // the app update the version check offers: a blank placeholder
				case "last_play_userid.php": text = Lobby.LastPlayed(query["machineid"]); break;
				case "user.php": text = "Terms of use."; break;
				// The questionnaire page (check_usual_questionare): its send button calls the game's "questionare" interface.
				case "questionnaire.php": text = "<html><body><h1>Player questionnaire</h1><p>How do you like the game?</p><textarea></textarea>"
					+ "<button onclick='questionare.postMessage(JSON.stringify(\"finish_questionare\"))'>Send</button></body></html>"; break;
			}
			// The publisher's mobile pages, which the login and the options open in the web view: the forgotten password's and the game center.
			if (path == "/mobile/")
				text = query["op"] switch
				{
					"forgot" => "<html><body><h1>Forgot password</h1><p>Enter the e-mail address of your account and we will send you a new password.</p>"
						+ "<input type='email'><button>Send</button></body></html>",
					"gamecenter" => "<html><body><h1>Game center</h1><p>News, events and help for your account.</p></body></html>",
					_ => null,
				};
			if (text != null)
				return ("200 OK", Encoding.UTF8.GetBytes(text), "text/plain; charset=utf-8");
			// The table list and the bundles: tableCRC.csv, and <Type>/<Name>.unity3d from data/bundles/<Type>/<Name>.json.
			var local = file.EndsWith(".unity3d")
				? Path.Combine(DataPath, "bundles", Path.GetFileName(Path.GetDirectoryName(path)), Path.ChangeExtension(file, ".json"))
				: Path.Combine(DataPath, file);
			if (file.Length > 0 && File.Exists(local))
				return ("200 OK", File.ReadAllBytes(local), "application/octet-stream");
			return ("404 Not Found", Encoding.UTF8.GetBytes("not found"), "text/plain");
		}

		public void Dispose()
		{
			http.Stop();
			socket.Stop();
		}
	}
}
