using System;
using System.IO;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace Ixvirex.Tests
{
	// A second player for the tests: a trial login on its own connection to the server stand-in, speaking the line protocol;
	// Send writes a command, Read returns the next line of a key, Ask does both.
	public sealed class OtherPlayer : IDisposable
	{
		readonly TcpClient client = new TcpClient("127.0.0.1", Game.Server.SocketPort);
		readonly StreamReader reader;
		readonly StreamWriter writer;
		public readonly string Account, Nick;

		public OtherPlayer()
		{
			reader = new StreamReader(client.GetStream());
			writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
			Send("connect_info", "[\"\"]");
			Send("trial_login", "[\"\"]");
			Send("session_status", "");
			var session = Read("session_status")[1];
			Account = (string)session["userid"];
			Nick = (string)session["nick"];
		}

		public void Send(string command, string json) => writer.WriteLine(command + " " + json);

		// Sends a command and returns its reply.
		public JToken Ask(string command, string json)
		{
			Send(command, json);
			return Read(command);
		}

		public JToken Read(string key)
		{
			string line;
			while (!(line = reader.ReadLine()).StartsWith(key + " ")) { }
			return JToken.Parse(line.Substring(key.Length + 1));
		}

		public void Dispose() => client.Dispose();
	}
}
