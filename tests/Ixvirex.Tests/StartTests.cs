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

		// With no connection the table list's download fails and the loading screen shows its warning; its button retries, and
		// with the connection back the tables come and the login opens.
		[Fact]
		public void AFailedTableDownloadShowsTheWarningWhoseButtonRetries()
		{
			var server = new System.Uri("http://127.0.0.1:" + Game.Server.HttpPort);
			var proxy = (System.Net.WebProxy)System.Net.Http.HttpClient.DefaultProxy;
			proxy.Address = new System.Uri("http://127.0.0.1:1");
			try
			{
				Game.Restart();
				Game.RunUntil(() => Engine.FindByPath("Load/m_Warning")?.GetComponent<CanvasGroup>().alpha == 1f, 10, "the warning");
			}
			finally { proxy.Address = server; }
			Game.Player("click Load/m_Warning/m_Button");
			Game.RunUntil(() => Application.loadedLevelName == "NewLogin", 30, "the login scene");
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
