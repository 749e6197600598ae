/*
 * Lets a player who has not yet entered an invite code type one, send it to the server and see the
 * outcome. Init picks the starting state from the session's invite flag: zero leaves the field and
 * submit button usable, and any other value locks them and shows an already-entered message.
 * OnSubmit writes an input_invite_code command on the socket. The reply arrives through the
 * client's OnInputInviteCodeResult event, which is subscribed in Awake and removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>好友邀請功能</summary>
    public class InvitePage2 : MonoBehaviour {
        private const float SHAKE_MAGNITUDE = 3f;

        private bool NotYetEnterInvoteCode
        {
            get { return Client.Instance.SessionInfo.InviteFlag == 0; }
        }

        [SerializeField]
        private InputField m_InputField;
        
        [SerializeField]
        private Button m_SubmitBtn;
        
        [SerializeField]
        private Text m_TipMsg;

        private void Awake()
        {
            Init();
            Client.Instance.OnInputInviteCodeResult += OnInputInviteCodeResult;
            m_SubmitBtn.onClick.AddListener(OnSubmit);
        }

        private void OnDestroy()
        {
            Client.Instance.OnInputInviteCodeResult -= OnInputInviteCodeResult;
            m_SubmitBtn.onClick.RemoveListener(OnSubmit);
        }

        private void Init()
        {
            m_InputField.contentType = InputField.ContentType.Alphanumeric;
            SetInput(NotYetEnterInvoteCode);
            SetTipMsg(NotYetEnterInvoteCode ? string.Empty : Localization2.instance.Get("10053"), false);
        }

        public void OnSubmit()
        {
            SoundMgr.ClickSound();
            var inviteCode = m_InputField.text;
            if (string.IsNullOrEmpty(inviteCode))
            {
                SetTipMsg(Localization2.Localize("10032"), true);
                return;
            }
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again; for example a"b is sent as a\"b inside the quoted
            // argument.
            var escapedCode = inviteCode.Replace("\\", "\\\\").Replace("\"", "\\\"");
            var msg = string.Format("input_invite_code [\"{0}\"]", escapedCode);
            Networking.NetworkManager.Instance.WriteSocket(msg);
        }

        private void OnInputInviteCodeResult(bool success, string errorCode)
        {
            if (success)
            {
                // On success the input locks, as Init does when the flag is already set.
                SetInput(false);
                SetTipMsg(Localization2.instance.Get("inf072"), false);
            }
            else
            {
                SetTipMsg(CommonTools.GetErrorLang(errorCode, "10033"), true);
            }
        }

        private void SetInput(bool enable)
        {
            m_InputField.interactable = enable;
            m_SubmitBtn.gameObject.SetActive(enable);
        }

        private void SetTipMsg(string msg, bool shake)
        {
            m_TipMsg.text = msg;
            // Only error tips shake the label and vibrate the device; the empty-input and
            // failed-result paths pass true.
            if (shake)
            {
                uGUITools.Shake(m_TipMsg.gameObject, this, new Vector2(SHAKE_MAGNITUDE, SHAKE_MAGNITUDE), 0.01f);
                Handheld.Vibrate();
            }
        }
    }
}
