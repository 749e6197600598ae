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
            // The page follows a rename and a registration made while it is open, as the old account page did.
            Client.Instance.OnUpdateNameAndFlag += OnUpdateNameAndFlag;
            Client.Instance.OnTrialToRegular += TrialToRegularHandler;
        }

        private void OnDestroy()
        {
            Client.Instance.OnUpdateNameAndFlag -= OnUpdateNameAndFlag;
            Client.Instance.OnTrialToRegular -= TrialToRegularHandler;
        }

        private void OnUpdateNameAndFlag(bool success, string nickName, string flag, string errMsg)
        {
            if (success)
                m_NicknameText.text = nickName;
        }

        private void TrialToRegularHandler(bool success, string msg, string account, string status)
        {
            if (!success)
                return;
            // No trial any more, so the page shown again keeps its Register button hidden.
            Client.Instance.IsTrialLogin = false;
            m_AccountText.text = account;
            Utility.SetActive(m_RegisterBtn, false);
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
