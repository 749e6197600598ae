/*
 * Handles the result of a Fortumo purchase. A finished bill with a non-empty product name shows a
 * progress popup and sends a query_payment command over the socket. HandleFortumoResult then
 * closes that popup and shows a success or failure message, asking for current_money on success. A
 * failed bill shows the failure message directly.
 */
using UnityEngine;
using System;
using Ixvirex.Tank.UI.V3;

namespace Ixvirex.Tank.UI.V3
{
public class IapFortumoProcess : MonoBehaviour {


    void OnPurchaseFortumoFinishBill(string productName)
    {
        if(!string.IsNullOrEmpty(productName))
        {
            SendPayment(productName);
        }
    }

    void OnPurchaseFortumoFailed(string err)
    {
        OpenCheckBoxUI("", Localization2.GetLang("iap109"));
    }

    static void SendPayment(string productName)
	{
        if (!string.IsNullOrEmpty(productName))
        {
            ProcessUI.OpenUI(Localization2.GetLang("iap107"), null, 10);
            // For a product name of pack1 this writes query_payment ["pack1"], with the name
            // inside a bracketed, quoted list.
            Socket.WriteSocket(string.Format("query_payment [\"{0}\"]", productName));
        }
	}
	
	public static void HandleFortumoResult(bool success, string productName)
	{
		ProcessUI.CloseUI();
		if(success)
		{
			OpenCheckBoxUI("", Localization2.GetLang("iap108"));
            Socket.WriteSocket("current_money");
		}
		else
		{
			OpenCheckBoxUI("", Localization2.GetLang("iap109"));
		}
	}
	
	static void OpenCheckBoxUI(string title, string message, Action callback = null)
	{
		CheckBoxUI.OpenUI(title, message, callback);
	}
}
}
