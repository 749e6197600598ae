/*
 * Shows one reusable message dialog for the login screen in several preset forms. Each Show method
 * sets the title, message and button labels, picks which of the Yes, No and Continue buttons are
 * visible, and stores the actions those buttons run. Start subscribes each button once, and the
 * handler reads the stored action when clicked, so later Show calls swap behaviour without
 * re-subscribing. A stored action stays until another Show method replaces it.
 */
using Ixvirex.Tank.UI.V3;
using UnityEngine;

public class LoginDialog : MonoBehaviour
{
	[AutoReference("Dialog")]
	public dfControl Control;
	[AutoReference]
	public dfLabel TitleLabel;
	[AutoReference]
	public dfLabel MessageLabel;
	[AutoReference]
	public dfButton YesBtn;
	[AutoReference]
	public dfButton NoBtn;
	[AutoReference]
	public dfButton ContinueBtn;
	[AutoReference]
	public dfLabel YesLabel;
	[AutoReference]
	public dfLabel NoLabel;
	[AutoReference]
	public dfLabel ContinueLabel;

	/// <summary>
	/// Read at click time rather than captured in Start. A null action means a click only plays the
	/// sound.
	/// </summary>
	private System.Action YesAction;
	private System.Action NoAction;
	private System.Action ContinueAction;

	/// <summary>
	/// Runs once. These handlers are the only subscriptions, so every click goes through the
	/// current stored action.
	/// </summary>
	private void Start()
	{
		YesBtn.Click += (c, a) =>
		{
			SoundMgr.ClickSound();
			if (YesAction != null) YesAction();
		};

		NoBtn.Click += (c, a) =>
		{
			SoundMgr.ClickSound();
			if (NoAction != null) NoAction();
		};

		ContinueBtn.Click += (c, a) =>
		{
			SoundMgr.ClickSound();
			if (ContinueAction != null) ContinueAction();
		};
	}

	public void ShowUpdateVersion(string url, string msgId)
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("lgi014");
		// A null or empty msgId falls back to the "lgi015" key; otherwise msgId is itself looked
		// up as a key.
		MessageLabel.Text = Localization2.instance.Get(string.IsNullOrEmpty(msgId) ? "lgi015" : msgId);
		ContinueLabel.Text = Localization2.instance.Get("lgi013");
		YesBtn.IsVisible = NoBtn.IsVisible = false;
		ContinueBtn.IsVisible = true;
		// Continue opens the link but leaves the dialog visible.
		ContinueAction = () => Application.OpenURL(url);
	}

    /// <summary>
    /// Sets no labels or actions, so visible buttons keep the text and actions from the last preset
    /// Show call. It also opens through Control.Show() rather than setting IsVisible.
    /// </summary>
    public void ShowDialog(string title, string content, bool showYes = false, bool showNo = false, bool showContinue = false)
    {
        TitleLabel.Text = title;
        MessageLabel.Text = content;
        YesBtn.IsVisible = showYes;
        NoBtn.IsVisible = showNo;
        ContinueBtn.IsVisible = showContinue;
        Control.Show();
    }

	public void ShowEnterId()
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("lgi012");
		MessageLabel.Text = Localization2.instance.Get("lgi007");
		ContinueLabel.Text = Localization2.instance.Get("btn032");
		YesBtn.IsVisible = NoBtn.IsVisible = false;
		ContinueBtn.IsVisible = true;
		ContinueAction = () => { Control.IsVisible = false; };
	}

	public void ShowEnterPassword()
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("lgi012");
		MessageLabel.Text = Localization2.instance.Get("lgi008");
		ContinueLabel.Text = Localization2.instance.Get("btn032");
		YesBtn.IsVisible = NoBtn.IsVisible = false;
		ContinueBtn.IsVisible = true;
		ContinueAction = () => { Control.IsVisible = false; };
	}

	public void ShowDisconnect(System.Action callback = null)
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("inf041");
		MessageLabel.Text = Localization2.instance.Get("cnt011"); // 網路連線異常，請確認網路連線後重新連線。
		ContinueLabel.Text = Localization2.instance.Get("btn032");
		YesBtn.IsVisible = NoBtn.IsVisible = false;
		ContinueBtn.IsVisible = true;
		// Hides the dialog before running the optional callback.
		ContinueAction = () =>
		{
			Control.IsVisible = false;
			if (callback != null) callback();
		};
	}

	public void ShowQuitMessage()
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("inf041");
		MessageLabel.Text = Localization2.instance.Get("cnt016");
		YesLabel.Text = Localization2.instance.Get("btn001");
		NoLabel.Text = Localization2.instance.Get("btn002");
		YesBtn.IsVisible = true;
		NoBtn.IsVisible = true;
		ContinueBtn.IsVisible = false;
		// Only Yes and No are shown, so any stored ContinueAction is unreachable until Continue is
		// shown again.
		YesAction = () =>
		{
			Application.Quit();
		};
		NoAction = () =>
		{
			Control.IsVisible = false;
		};
	}

	public void ShowLoginError(string s, System.Action<dfControl, dfMouseEventArgs> callback)
	{
		Control.IsVisible = true;
		TitleLabel.Text = Localization2.instance.Get("lgi012");
		MessageLabel.Text = s;
		YesLabel.Text = Localization2.instance.Get("lgi010");
		NoLabel.Text = Localization2.instance.Get("lgi011");
		YesBtn.IsVisible = true;
		NoBtn.IsVisible = true;
		ContinueBtn.IsVisible = false;
		YesAction = () =>
		{
			Control.IsVisible = false;
			// The callback takes click-event parameters but always receives null for both, so it
			// must not use them.
			if (callback != null) callback(null, null);
		};

		NoAction = () => { Control.IsVisible = false; };
	}
}
