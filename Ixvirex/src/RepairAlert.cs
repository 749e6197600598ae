/*
 * Shows a popup listing damaged equipment, one cloned RepairItemInfo row per item, with a total
 * cost and a repair-all button that is enabled only when GMoney covers that total. Repair-all
 * sends one socket command naming every item with durability under 100, then waits for the garage
 * reply. On success the handler repairs each item's data and the matching part on the tank that
 * owns it, then refreshes the garage views.
 */
using UnityEngine;

using System.Collections.Generic;

public class RepairAlert : MonoSingleton<RepairAlert>
{
	public RepairItemInfo ItemGroup;
	public UIGrid Grid;
	public GameObject RepairAllBtn;
	public GameObject CloseBtn;
	public UILabel RepairCostLabel;

	/// <summary>
	/// ShowRepairItem sets this from its caller; RepairAll replaces it with its own query, and the
	/// reply handler repairs whichever list was sent last.
	/// </summary>
	private List<EquipmentData> mDamageItems;
	private List<RepairItemInfo> mRepairList;
	/// <summary>
	/// Sum of RepairPrice over the rows added by ShowRepairItem; it sets the button state and cost
	/// label and is checked in RepairAll.
	/// </summary>
	private int mRepairAllCost = 0;

	protected override void	Awake()
	{
		base.Awake();

		UIEventListener.Get(CloseBtn).onClick += Close;
		UIEventListener.Get(RepairAllBtn).onClick += RepairAll;
	}

	void Instance_OnGarageMessage (int result, string messages)
	{
		// Unsubscribe first so one server reply is handled once; RepairAll drops an earlier
		// subscription before it subscribes.
		Client.Instance.OnGarageMesseage -= Instance_OnGarageMessage;
		if(result == 1)
		{
            MessageUI.Show(string.Empty, Localization2.instance.Get("dlg0074"), Localization2.instance.Get("dlg0001"));
			for(int i = 0; i < mDamageItems.Count; ++i)
			{
				mDamageItems[i].Repair();
				// Matches the tank whose Tid equals the item's Belongs so that tank's copy of the
				// part is also repaired; items on no tank get only their own data repaired.
				TankInfo belongTank = Client.Instance.GarageInfo.AllTanks.Find(t =>
				                                                   {
					return t.Tid == mDamageItems[i].Belongs;
				});
				if(belongTank != null)
				{
					switch((TankEquipmentType)mDamageItems[i].EquipmentType)
					{
					case TankEquipmentType.Gun:
						belongTank.Gun.Repair();
						break;
					case TankEquipmentType.Turret:
						belongTank.Turret.Repair();
						break;
					case TankEquipmentType.Body:
						belongTank.Body.Repair();
						break;
					case TankEquipmentType.SubWeapon:
						belongTank.SubWeapon.Repair();
						break;
					}
				}
			}

			if(GarageMgr.Instance != null)
			{
				GarageMgr.Instance.MainMenu.RefreshSubItem();
				GarageMgr.Instance.Inventroy.OnSelectionChange();
			}
		}
		else
		{
            MessageUI.Show(string.Empty, Localization2.instance.Get(messages), Localization2.instance.Get("dlg0001"));
		}

		// The popup closes after either reply, once the message box is shown.
		PopManager.ClosePopUI();
	}

	void RepairAll (GameObject go)
	{


		// Damaged means durability below 100, e.g. 99 is included and 100 is not.
		mDamageItems = Client.Instance.GarageInfo.AllEquipments.FindAll(i =>
		                                                {
			return i.Durability < 100;
		});
		
		if(Client.Instance.SessionInfo.GMoney < mRepairAllCost)
		{
			LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("10005"),0);
			return;
		}

		// Builds the command from serials, e.g. 12, 40 and 7 give "many_repair_equip [12,40,7]";
		// no comma follows the last serial.
		string repaitAll = "many_repair_equip [";
		for(int i = 0; i < mDamageItems.Count; ++i)
		{
			repaitAll += mDamageItems[i].Serial;
			if(i + 1 != mDamageItems.Count)
				repaitAll += ",";
		}
		repaitAll += "]";
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket(repaitAll);
		// Removing before adding keeps this handler subscribed once even if the button is clicked
		// again before the reply.
		Client.Instance.OnGarageMesseage -= Instance_OnGarageMessage;
		Client.Instance.OnGarageMesseage += Instance_OnGarageMessage;
	}
	
	void Close(GameObject go)
	{
		// When the popup was flagged as needed for a quick battle, closing clears the flag and
		// calls QuickBattleClick.
		if(LobbyUI.Instance != null && LobbyUI.Instance.NeedRepairPart)
		{
			LobbyUI.Instance.NeedRepairPart = false;
			LobbyUI.Instance.QuickBattleClick(null);
		}

		PopManager.ClosePopUI();
	}

	public void ShowRepairItem(List<EquipmentData> damageItems)
	{
		mDamageItems = damageItems;

		// An empty list closes the popup without building rows.
		if(mDamageItems.Count <= 0)
		{
			PopManager.ClosePopUI();
			return;
		}

		gameObject.SetActive(true);

		mRepairList = new List<RepairItemInfo>();
		for(int i = 0; i < mDamageItems.Count; ++i)
		{
			GameObject itemInfo = NGUITools.AddChild(Grid.gameObject, ItemGroup.gameObject);
			itemInfo.gameObject.SetActive(true);
			RepairItemInfo repairItem = itemInfo.GetComponent<RepairItemInfo>();
			mRepairList.Add(repairItem);
			repairItem.SetRepairEquip(mDamageItems[i]);
			mRepairAllCost += mDamageItems[i].RepairPrice;
		}

		// e.g. prices 300 and 200 total 500; with 450 GMoney the button gets the disabled sprite
		// and its collider is turned off.
		bool canRepairAll = Client.Instance.SessionInfo.GMoney >= mRepairAllCost;

		RepairAllBtn.GetComponentInChildren<UISprite>().spriteName = canRepairAll ? "common_btn_highlight" : "common_btn_disable";
		RepairAllBtn.collider.enabled = canRepairAll;

		RepairCostLabel.text = mRepairAllCost.ToString();

		Grid.repositionNow = true;
	}
}
