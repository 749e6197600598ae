using UnityEngine;
using System.Runtime.InteropServices;


internal static class IxvirexInviteIOS
{
	#if UNITY_IPHONE
	
	[DllImport ("__Internal")]
	private static extern void _ShowLineInvite(string message, string dialog_title, string dialog_message, string callback_object, string callback_method);
	
	[DllImport ("__Internal")]
	private static extern void _ShowWhatsAppInvite(string message, string dialog_title, string dialog_message, string callback_object, string callback_method);
	
	[DllImport ("__Internal")]
	private static extern void _ShowFacebookInvite(string message, string callback_object, string callback_method);
	#endif

	public static void ShowLineInvite(string message, string dialog_title, string dialog_message, string callback_object, string callback_method)
	{
		#if UNITY_IPHONE
		_ShowLineInvite (message, dialog_title, dialog_message, callback_object, callback_method);
		#endif
	}

	public static void ShowWhatsAppInvite(string message, string dialog_title, string dialog_message, string callback_object, string callback_method)
	{
		#if UNITY_IPHONE
		_ShowWhatsAppInvite (message, dialog_title, dialog_message, callback_object, callback_method);
		#endif
	}

	public static void ShowFacebookInvite(string message, string callback_object, string callback_method)
	{
		#if UNITY_IPHONE
		_ShowFacebookInvite(message, callback_object, callback_method);
		#endif
	}
}
