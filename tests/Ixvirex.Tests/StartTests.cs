using UnityEngine;
using Xunit;

namespace Ixvirex.Tests
{
	// The start: V3 Load downloads the tables, V3 Login logs in, the lobby opens.
	public class StartTests
	{
		[Fact]
		public void LoadDownloadsTheTablesThenOpensLogin()
		{
			Game.Restart();
			Game.RunUntil(() => Application.loadedLevelName == "NewLogin", 30, "the login scene");
			Assert.True(GameDataDownloader.TankData.ContainsKey("9001"));
			Assert.True(GameDataDownloader.DriverData.Count > 0);
			Assert.NotEqual("cnt001", Localization2.instance.Get("cnt001"));
		}

		// The loading screen's first text is the app's own (its Resources): on a first start no table is downloaded yet. Its download
		// warning waits hidden, with its texts, for a download that fails.
		[Fact]
		public void TheLoadingScreenShowsItsTextBeforeTheTablesCome()
		{
			typeof(Localization2).GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Game.Restart();
			Assert.Equal("Loading...", Game.Text("Load/m_LoadingProgressLabel"));
			Assert.Equal(0f, Engine.FindByPath("Load/m_Warning").GetComponent<CanvasGroup>().alpha);
			Assert.NotEqual("", Game.Text("Load/m_Warning/m_TitleLabel"));
			Assert.NotEqual("", Game.Text("Load/m_Warning/m_MessageLabel"));
		}

		[Fact]
		public void FirstRunLogsInAsTrialAndOpensTheLobby()
		{
			Game.Restart();
			Game.RunUntil(() => Application.loadedLevelName == "NewLobby", 40, "the lobby");
			Assert.StartsWith("guest", Client.Instance.SessionInfo.Account);
			Assert.False(string.IsNullOrEmpty(Client.Instance.SessionKey));
		}
	}
}
