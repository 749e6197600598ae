/*
 * Extends Sidebar with the left-hand lobby buttons and wires each one to its click handler after
 * the base Start has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class SideBar_Left : Sidebar
	{
		[SerializeField]
		private Button m_InviteCodeBtn;
		[SerializeField]
		private Button m_ProfileBtn;
		[SerializeField]
		private Button m_SettingBtn;
		[SerializeField]
		private Button m_ContactBtn;
		[SerializeField]
		private Button m_FBBtn;
		[SerializeField]
		private Button m_VKBtn;

		protected override void Start()
		{
			base.Start();

			m_InviteCodeBtn.onClick.AddListener(InviteCodeBtn_Click);
			m_ProfileBtn.onClick.AddListener(ProfileBtn_Click);
			m_SettingBtn.onClick.AddListener(SettingBtn_Click);
			m_ContactBtn.onClick.AddListener(ContactBtn_Click);
			m_FBBtn.onClick.AddListener(FBBtn_Click);
			m_VKBtn.onClick.AddListener(FBBtn_Click);

			// When AppInfo.IsRUApp is set, only m_VKBtn is active; otherwise only m_FBBtn is.
			var isRU = AppInfo.IsRUApp;
			Utility.SetActive(m_FBBtn, !isRU);
			Utility.SetActive(m_VKBtn, isRU);

		}
	}
}
