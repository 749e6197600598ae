using System;

/// <summary>
/// Invitations and shares through the phone's social apps. LINE gets the text through its
/// share link; a Facebook invite goes through Facebook's share page; the fan page opens in
/// the web view. Each opens in the platform's web view, which hands app links to their apps.
/// </summary>
public static class IxvirexInvite
{
	/// <summary>
	/// Shares text on LINE: the main text, then message (e.g. the room id hint) on a line of its
	/// own; subject and link are added when given. onDone gets true once the share is handed on.
	/// </summary>
	public static void ShowLineInvite(string text, string subject, string message, string link, Action<bool> onDone)
	{
		string share = text;
		foreach (string part in new string[] { subject, message, link })
		{
			if (!string.IsNullOrEmpty(part))
			{
				share += "\n" + part;
			}
		}
		Platform.webViewLoadUrl("line://msg/text/" + Uri.EscapeDataString(share));
		if (onDone != null)
		{
			onDone(true);
		}
	}

	public static void ShowFacebookInvite(string message, string link, Action<bool> onDone)
	{
		string url = "https://www.facebook.com/sharer/sharer.php?quote=" + Uri.EscapeDataString(message);
		if (!string.IsNullOrEmpty(link))
		{
			url += "&u=" + Uri.EscapeDataString(link);
		}
		Platform.webViewLoadUrl(url);
		if (onDone != null)
		{
			onDone(true);
		}
	}

	/// <summary>Opens the fan page at its web address; the page id is the Facebook app's name for it.</summary>
	public static void ShowFacebookPage(string pageId, string pageUrl)
	{
		Platform.webViewLoadUrl(pageUrl);
	}
}
