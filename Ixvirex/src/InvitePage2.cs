/*
 * Lets a player enter an invite code once. Awake locks the input if the session shows a code was
 * already entered, Submit sends the code over the socket, and the client's result event either
 * locks the input with a success message or shakes an error message and vibrates the device.
 */
using Ixvirex;
using Ixvirex.Networking;
using UnityEngine;

public class InvitePage2 : MonoBehaviour
{
	private const float SHAKE_MAGNITUDE = 3f;
	
	#region Inspector Variable
	[SerializeField] private dfTextbox m_InputText;
	[SerializeField] private dfButton m_SubmitBtn;
	[SerializeField] private dfLabel m_TipMsg;
	#endregion
	
	#region Custom Variable
	private bool NotYetEnterInvoteCode
	{
		get{
			return Client.Instance.SessionInfo.InviteFlag == 0;
		}
	}
	#endregion
	#region MonoBehaviour
	void Awake()
	{
		Init();

		Client.Instance.OnInputInviteCodeResult += OnInputInviteCodeResult;
		m_SubmitBtn.Click += OnSubmit;
	}
	
	void OnDestroy()
	{
		Client.Instance.OnInputInviteCodeResult -= OnInputInviteCodeResult;
		m_SubmitBtn.Click -= OnSubmit;
	}
	#endregion
	
	#region private - function

	private void Init()
	{
		SetInput(NotYetEnterInvoteCode);
		SetTipMsg(NotYetEnterInvoteCode ? string.Empty : Localization2.instance.Get("10053"), false);
	}
	
	private void SetInput(bool enable)
	{
		m_InputText.IsEnabled = enable;
		m_InputText.Opacity = enable ? 1f : 0.4f;
		m_SubmitBtn.IsVisible = enable;
	}

	private void SetTipMsg(string msg, bool shake)
	{
		m_TipMsg.Text = msg;

		if(shake)
		{
			m_TipMsg.Shake(new Vector2(SHAKE_MAGNITUDE,SHAKE_MAGNITUDE), 0.01f);
			Handheld.Vibrate();
		}
	}
	#endregion
	
	#region Event Function

	private void OnSubmit(dfControl control, dfMouseEventArgs mouseEvent)
	{
		string inviteCode = m_InputText.Text;
		if(string.IsNullOrEmpty(inviteCode))
		{
			this.SetTipMsg(dfGuiTools.GetLang("10032"), true);
			return;
		}
		// Backslashes are escaped before quotes so that the backslashes added for quotes are not
		// doubled; the input a"b is sent as input_invite_code ["a\"b"].
		string escapedCode = inviteCode.Replace("\\", "\\\\").Replace("\"", "\\\"");
		string jsonResult = string.Format("input_invite_code [\"{0}\"]", escapedCode);
		NetworkManager.Instance.WriteSocket(jsonResult);
	}
	
	private void OnInputInviteCodeResult(bool success, string errorCode)
	{
		if (success)
		{
			SetInput(false);
			SetTipMsg(Localization2.instance.Get("inf072"), false);
		}
		else 
		{
			// The error text is looked up from errorCode together with the key 10033.
			this.SetTipMsg(CommonTools.GetErrorLang(errorCode, "10033"), true);
		}
	}
	#endregion
}
