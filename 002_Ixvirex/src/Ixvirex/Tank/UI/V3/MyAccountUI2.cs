using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The account page of the personal info panel: the account id and nickname, with buttons to
    /// bind the guest account, to register a trial account and to log out.
    /// </summary>
    public class MyAccountUI2 : MonoBehaviour
    {
        [SerializeField] private Text m_AccountText;
        [SerializeField] private Text m_NicknameText;
        [SerializeField] private Button m_BindingBtn;
        [SerializeField] private Button m_RegisterBtn;
        [SerializeField] private Button m_LogoutBtn;
        [SerializeField] private Button m_EditBtn;

        private void Awake()
        {
            m_BindingBtn.onClick.AddListener(OpenBinding);
            m_RegisterBtn.onClick.AddListener(() => { SoundMgr.ClickSound(); RegisterUI.OpenUI(); });
            m_LogoutBtn.onClick.AddListener(() => { SoundMgr.ClickSound(); Logout(); });
            // The name and flag change, as the old account page's edit button opened it.
            m_EditBtn.onClick.AddListener(() => { SoundMgr.ClickSound(); U_CreateProfileUI.Open(); });
        }

        /// <summary>Fills the page; openBinding also opens the account binding panel.</summary>
        public void OnVisible(bool openBinding)
        {
            SessionInfo info = Client.Instance.SessionInfo;
            m_AccountText.text = info.Account;
            m_NicknameText.text = info.Nickname;
            // Only a trial account can be made a regular one.
            Utility.SetActive(m_RegisterBtn, Client.Instance.IsTrialLogin);
            if (openBinding)
                OpenBinding();
        }

        public static void Logout()
        {
            Login.Logout(false);
        }

        private void OpenBinding()
        {
            SoundMgr.ClickSound();
            AccountBinding.Initial(Lobby.Instance.UITop);
        }
    }
}
