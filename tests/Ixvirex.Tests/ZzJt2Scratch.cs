using System;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	public class ZzJt2Scratch
	{
		static void State(string what)
		{
			var ui = SingleModeUI.Instance; var f = typeof(SingleModeUI).GetField("mMoveRect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Console.WriteLine(what + " open " + ui.IsOpen + " anim " + ui.ShowAnimation + " move " + f.GetValue(ui) + " now " + typeof(SingleModeUI).GetField("mNowButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ui) + " guide " + TeachManager.Guideing);
		}
		[Fact]
		public void Explore()
		{
			Game.EnterLobby();
			var account = Game.Server.Lobby.FindAccount(Client.Instance.SessionInfo.Account);
			account.Level = 10; account.TeachStep = -2;
			Game.EnterLobby();
			Game.RunUntil(() => Client.Instance.SessionInfo.Level == account.Level, 40, "the lobby");
			Game.Frames(30);
			State("lobby");
			Console.WriteLine("=== CLICK1");
			Game.Player("click SingleModeUI/Button_TacticMode");
			Game.Frames(60);
			State("after1");
			Console.WriteLine("=== CLICK2");
			Game.Player("click SingleModeUI/Button_TacticMode");
			Game.Frames(60);
			State("after2");
			Console.WriteLine("=== CLICK3");
			Game.Player("click SingleModeUI/Button_TacticMode");
			Game.Frames(300);
			Console.WriteLine("=== DUMP");
			UnityPlayer.Execute("dump");
		}
	}
}
