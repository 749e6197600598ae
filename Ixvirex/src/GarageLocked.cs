/*
 * Handles buying another garage slot. A click checks the player's money against the garage price;
 * if it is enough, a confirm dialog appears, and its Yes sends "buy_garage" through the socket
 * base class. Otherwise the in-app purchase screen opens. On success the reply supplies the new
 * tank id, and the session counters, stored tank info and garage UI are updated. On failure the
 * reply text is shown as a localized message.
 */
using UnityEngine;
using Ixvirex.Networking;
using Ixvirex;

///<summary>
///Garage lock popup
///</summary>
public class GarageLocked : GarageSocketMsg
{
	public UISprite Cash_Icon;
	public UILabel Cash_Label;
	public GameObject BuyGarageBtn;

	void Start()
	{
		UIEventListener.Get(this.BuyGarageBtn).onClick = this.BuyGarage;
	}

	void BuyGarage(GameObject go)
	{
		if(Client.Instance.SessionInfo.GMoney >= Client.Instance.GarageInfo.GaragePricce)
		{
			MessageUI.Show(Localization2.instance.Get("dlg0114"), 
			               Localization2.instance.Get("dlg0115"), 
			               Localization2.instance.Get("dlg0003"), 
			               Localization2.instance.Get("dlg0002"), 
			               0, Client.Instance.GarageInfo.GaragePricce, string.Empty);

			// The purchase request is sent only after the player confirms in the dialog.
			MessageUI.Instance.YesClickEvent += this.OkCallBack;
		}
		else
		{
			MonoSingleton<LobbyRoot>.Instance.OpenIAP(Localization2.instance.Get("10005"), 0);
		}
	}

	#region Callback
	void OkCallBack()
	{
		base.WriteSocket("buy_garage", false);
	}
	#endregion

	//==================================================================================================
	//  OverRiding Functions
	//==================================================================================================
	protected override void Success()
	{
		base.Success();
		
		// Requests updated garage counts from the server after the purchase.
		NetworkManager.Instance.WriteSocket("num_of_complete_and_garage");
		MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfoLock(true);
		
		MessageUI.Show(Localization2.instance.Get("dlg0011"), "\n\n" + Localization2.instance.Get("dlg01158") + "\n\n" + Localization2.instance.Get("dlg01159"), Localization2.instance.Get("dlg0001"));
		
		MessageUI.SetMsgPivot(UIWidget.Pivot.Top);
		
		// The reply is split on '|' and its second field is the tank id: "ok|12" gives 12, and a
		// missing or non-numeric field gives 0.
		string[] tArr = mSocketMsg.Split('|');
		
		int TankId = 0;
		
		if (tArr.Length > 1)
		{
			TankId = Ixvirex.Utility.ConvertToInt32(tArr[1], 0);
		}
		
		TankInfo info = new TankInfo(TankId);

		Client.Instance.SessionInfo.GarageCount++;
		// Each purchased garage raises the warehouse limit by five.
		Client.Instance.SessionInfo.WareHouseCount += 5;
		Client.Instance.GarageInfo.RefreshTankInfo(info);
		
		MonoSingleton<Garage>.Instance.DisplayTank(info);
		
		MonoSingleton<GarageMgr>.Instance.MainMenu.SetTankInfo(info);
		MonoSingleton<GarageMgr>.Instance.SpecGroup.SetTankInfoUI(info, TankType.Null);
		MonoSingleton<GarageMgr>.Instance.SpecGroup.TweenPos.Play(false);
		MonoSingleton<GarageMgr>.Instance.SpecGroup.Close = false;
		MonoSingleton<GarageMgr>.Instance.ToggleSwitchTankButtons();
	}
	
	protected override void Fail()
	{
		base.Fail();
		
		// On failure the reply text is used as a localization key for the message.
		MessageUI.Show(string.Empty, Localization2.instance.Get(mSocketMsg), Localization2.instance.Get("dlg0001"));
	}
}
