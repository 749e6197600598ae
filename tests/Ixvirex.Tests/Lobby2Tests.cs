using Xunit;

namespace Ixvirex.Tests
{
	// The DFGUI lobby screen (Lobby2) that the V3 lobby still calls, in the lobby from the start.
	public class Lobby2Tests
	{
		[Fact]
		public void TheDfguiLobbyIsUpWithTheSessionsDriverScore()
		{
			Game.Relogin(a => a.DriverScore = 42);
			Assert.NotNull(Lobby2.Instance);
			Assert.Equal("42", Lobby2.Instance.Driver.DriverScoreLabel.Text);
		}
	}
}
