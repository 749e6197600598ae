/*
 * Runs the lobby's slide-out side panel. A toggle button shows or hides the panel together with
 * its arrow, and five link buttons each hide both before opening their own screen, service page or
 * social page. The panel tween's CurrentStateIsShow is the only record of whether the panel is
 * open, so the toggle and the lost-focus handler both decide from it. Show moves the whole sidebar
 * with a separate tween.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3 {
	public class Sidebar : MonoSingleton<Sidebar> {
		[SerializeField] private Button SideBtn;
		[SerializeField] private Button InviteCodeBtn;
		[SerializeField] private Button ProfileBtn;
		[SerializeField] private Button SettingBtn;
		[SerializeField] private Button ContactBtn;
		[SerializeField] private Button FBBtn;
		[SerializeField] private Image SidebarNotify;
		[SerializeField] private LostFocusExtension LostFocusEx;
		public TweenRectTransformAnchoredPosition SidebarTween;
		public TweenRectTransformAnchoredPosition SidebarPanelTween;
		public Lobby2TweenRotation SidebarArrowTween;

		/// <summary>
		/// Declared virtual, so a subclass can override it; an override that skips base.Start
		/// leaves every button and the lost-focus event without a listener.
		/// </summary>
		protected virtual void Start() {
			SideBtn.onClick.AddListener(SideBtn_Click);
			InviteCodeBtn.onClick.AddListener(InviteCodeBtn_Click);
			ProfileBtn.onClick.AddListener(ProfileBtn_Click);
			SettingBtn.onClick.AddListener(SettingBtn_Click);
			ContactBtn.onClick.AddListener(ContactBtn_Click);
			FBBtn.onClick.AddListener(FBBtn_Click);
			// Clicking away closes the panel only if it is open, so the hide tweens do not replay.
			LostFocusEx.onLostFocus.AddListener(
				() => {
					if (SidebarPanelTween.CurrentStateIsShow) {
						SidebarPanelTween.Hide();
						SidebarArrowTween.Hide();
					}
				});
		}

		/// <summary>
		/// The toggle reads the panel tween's current state, so the panel and its arrow always move
		/// in the same direction.
		/// </summary>
		protected void SideBtn_Click() {
			if (SidebarPanelTween.CurrentStateIsShow) {
				SidebarPanelTween.Hide();
				SidebarArrowTween.Hide();
			} else {
				SidebarPanelTween.Show();
				SidebarArrowTween.Show();
			}
		}

		protected void InviteCodeBtn_Click() {
			// Each link first closes the panel and arrow, then opens its target.
			SoundMgr.ClickSound();
			SidebarPanelTween.Hide();
			SidebarArrowTween.Hide();
			InviteUI.OpenUI();
		}

		protected void ProfileBtn_Click() {
			SoundMgr.ClickSound();
			SidebarPanelTween.Hide();
			SidebarArrowTween.Hide();
			U_PersonalInfoUI.Open(U_PersonalInfoUI.PageType.Mystate);
		}

		protected void SettingBtn_Click() {
			SoundMgr.ClickSound();
			SidebarPanelTween.Hide();
			SidebarArrowTween.Hide();
			LobbyOptionUI.OpenUI();
		}

		protected void ContactBtn_Click() {
			SoundMgr.ClickSound();
			SidebarPanelTween.Hide();
			SidebarArrowTween.Hide();
			Platform.showServicePage(Client.Instance.SessionKey);
		}

		protected void FBBtn_Click() {
			SoundMgr.ClickSound();
			SidebarPanelTween.Hide();
			SidebarArrowTween.Hide();
			// The click is reported to the server before the page opens.
			NetworkManager.Instance.WriteSocket("user_click_fb_button");
			IxvirexInvite.ShowFacebookPage("YOUR_FACEBOOK_PAGE_ID", "https://www.facebook.com/example-game-page");
		}

		/// <summary>
		/// This uses SidebarTween only and leaves the panel and arrow tweens untouched, so their
		/// open or closed state is kept while the sidebar is hidden.
		/// </summary>
		public void Show(bool s) {
			if (s)
				SidebarTween.Show();
			else
				SidebarTween.Hide();
		}
	}
}
