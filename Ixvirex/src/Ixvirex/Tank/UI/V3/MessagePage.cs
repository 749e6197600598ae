/*
 * Lets the player view and edit their win message. Open shows the session's current message
 * read-only. The edit button swaps in an input field. Confirm sends "set_msg" only when the text
 * changed, and the Instance_OnSetMsg reply either shows the server's message or reports the error
 * text. Each request shows a progress popup that the reply closes.
 */
using UnityEngine;
using System;

using Ixvirex.Tank.UI.V3;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class MessagePage : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup					m_SelfPanel;
		[SerializeField]
		private InputField					m_Input;
		[SerializeField]
		private Text						m_Message;
		[SerializeField]
		private Button						m_EditorBtn;
		[SerializeField]
		private Button						m_ConfirmBtn;
		private readonly Color				GRAY		= new Color(150.0f / 255, 150.0f / 255, 150.0f / 255);
		private readonly Color				GREEN		= new Color(168.0f / 255, 1.0f, 0);


		private void Awake()
		{
			m_EditorBtn.onClick.AddListener(OnEditorClick);
			m_ConfirmBtn.onClick.AddListener(OnConfirmClick);
			Client.Instance.OnSetMsg			+= Instance_OnSetMsg;
		}

		private void OnDestroy()
		{
			m_EditorBtn.onClick.RemoveListener(OnEditorClick);
			m_ConfirmBtn.onClick.RemoveListener(OnConfirmClick);
			Client.Instance.OnSetMsg			-= Instance_OnSetMsg;
		}

		public void Open()
		{
			SetEditMode(false);
			SetMessage(Client.Instance.SessionInfo.WinMsg);
			Show(true);
		}

		public void Close()
		{
			Show(false);
		}

		private void Show( bool visible)
		{
			m_SelfPanel.alpha				= visible ? 1 : 0;
			m_SelfPanel.interactable		= visible;
			m_SelfPanel.blocksRaycasts		= visible;
		}

		private void SetMessage(string msg)
		{
			// An empty message shows in gray with a localized placeholder, and that placeholder is
			// also copied into the input.
			m_Message.color					= string.IsNullOrEmpty(msg) ? Color.gray : Color.white;
			if( string.IsNullOrEmpty(msg))
				msg							= Localization2.Localize("war091");
			m_Message.text					= msg;
			m_Input.text					= msg;
		}

		private void OnEditorClick()
		{
			SetEditMode(true);
		}

		private void OnConfirmClick()
		{
			// Unchanged text just leaves edit mode, with no request sent.
			if( Client.Instance.SessionInfo.WinMsg.Equals( m_Input.text))
			{
				SetEditMode(false);
				return;
			}

			ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
			string cmd						= Socket.CombineString( "set_msg", m_Input.text);
			Socket.WriteSocket(cmd);
		}

		/// <summary>
		/// The input and confirm button show together, and the label and edit button show
		/// otherwise, so only one pair is visible.
		/// </summary>
		private void SetEditMode( bool isEdit)
		{
			Utility.SetActive(m_Input, isEdit);
			Utility.SetActive(m_Message, !isEdit);
			Utility.SetActive(m_ConfirmBtn, isEdit);
			Utility.SetActive(m_EditorBtn, !isEdit);
		}

		/// <summary>
		/// On success, msg is the new message. On failure, it is the error text passed to the
		/// alert.
		/// </summary>
		void Instance_OnSetMsg(int success, string msg)
		{
			ProcessUI.CloseUI();
			if (success == 1)
			{
				SetEditMode(false);
				SetMessage(msg);
			}
			else
			{
				LobbyAlertUI.AddSocketError(msg);
			}
		}
	}
}
