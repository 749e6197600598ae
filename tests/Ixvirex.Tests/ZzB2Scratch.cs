// jobs-battle2 scratch (to be deleted): drives the client against an outside server and Judge.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class ZzB2Scratch
	{
		[Fact]
		public void B2Run()
		{
			var port = Environment.GetEnvironmentVariable("B2_HTTP");
			if (port == null) return;
			var log = new StreamWriter("/tmp/b2client.log") { AutoFlush = true };
			Console.SetOut(log);
			Engine.TraceEnabled = true;
			Game.Frames(1);
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
			Game.EnterLobby();
			BattlePrepare.Initial(Lobby.Instance.UIRoot, SingleModeUI.GameMode.DeathMatchMode);
			Game.Frames(30);
			Game.Player("click " + Engine.PathOf(BattlePrepare.Instance.BattleBtn.gameObject));
			var seconds = double.Parse(Environment.GetEnvironmentVariable("B2_SECONDS") ?? "120");
			var clock = System.Diagnostics.Stopwatch.StartNew();
			bool pressed = false;
			while (clock.Elapsed.TotalSeconds < seconds)
			{
				Game.Frames(1);
				if (MainGame.RefTank != null && MainGame.GameStarted && !pressed)
				{
					pressed = true;
					Console.WriteLine("b2: tank at " + MainGame.RefTank.transform.position);
				}
			}
			UnityPlayer.Execute("dump");
			log.Flush();
		}
	}
}
