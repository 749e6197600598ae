using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Ixvirex.Tests
{
	// The texts of the live screens come from the i18n table; a key missing from it shows as the key itself.
	public class TextsTests
	{
		static readonly Regex Key = new Regex(@"\b[a-z]{3}\d{3}|\blv_\d\d\b");

		static string[] RawKeys() => Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Text>(true).Select(t => t.text)
			.Concat(r.GetComponentsInChildren<dfLabel>(true).Select(l => l.Text))).Where(t => t != null && Key.IsMatch(t)).ToArray();

		[Fact]
		public void TheLobbyBattlePreparationProfileAndAccountBindingShowTextsNotKeys()
		{
			Game.EnterLobby();
			Game.Player("click SingleModeUI/Button_DeathMatchMode");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.TankInfoUI>()?.ArmorBar.MainLabel.text.Length > 0, 5, "the tank's stats");
			Assert.Empty(RawKeys());
			Game.Player("press Escape");
			Game.Player("click Lobby/m_Info/ProfileBtn1");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.MyStateUI2>()?.BadgeNameText.text.Length > 0, 5, "the profile");
			Assert.Empty(RawKeys());
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/Tab/Tab1");
			Game.Player("click Lobby/UITop/PersonalInfoUI(Clone)/AccountUI/m_BindingBtn");
			Game.RunUntil(() => Object.FindObjectOfType<Ixvirex.Tank.UI.V3.AccountBinding>()?.BindBtn.interactable == true, 5, "the linked logins");
			Game.Player("click Lobby/UITop/AccountBinding(Clone)/BindBtn");
			Assert.Empty(RawKeys());
		}
	}
}
