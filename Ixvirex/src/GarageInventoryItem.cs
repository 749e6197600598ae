/*
 * Displays one piece of equipment as a list entry and opens its detail popup when clicked.
 * InverntoryItemInfo picks the stats to show by equipment kind and passes them to
 * SetInvertoryItemInfo, which fills the shared name, star, image, durability and stat labels. The
 * widget subscribes to the inventory's Detail and Thumbnail checkboxes in Start and unsubscribes
 * in OnDestroy. Whenever either checkbox changes, onStateChange switches between the stat panel
 * and the plain durability label.
 */
using UnityEngine;
using Ixvirex;

///<summary>
///Garage inventory item scripts
///</summary>
public class GarageInventoryItem : MonoBehaviour 
{
	public GameObject Information;
	public GameObject Thumb;

	public UITexture ItemImg;
	public UISlider ItemDurable_Bar;
	public Transform RatingStarGroup;
	public GameObject InformationBG;
	public UISprite TankTypeIcon;
	
	public UILabel ItemHPLabel;
	public UILabel ItemName_Label;
	public UILabel[] ItemInfoLabels;
	public UISprite[] ItemIconGrid;

	/// <summary>
	/// Holds the last data passed to InverntoryItemInfo so Click can hand it to the popup.
	/// </summary>
	EquipmentData mEqData = new EquipmentData();
		
	//==================================================================================================
	//  Functions
	//==================================================================================================
	void Start()
	{
		// Without the manager there is nothing to subscribe to; OnDestroy checks the same way so
		// the two stay paired.
		if(MonoSingleton<GarageMgr>.Instance == null) return;

		MonoSingleton<GarageMgr>.Instance.Inventroy.Detail.onStateChange 	+= onStateChange;
		MonoSingleton<GarageMgr>.Instance.Inventroy.Thumbnail.onStateChange += onStateChange;

		UIEventListener.Get(gameObject).onClick = Click;
	}

	void OnDestroy()
	{
		if(MonoSingleton<GarageMgr>.Instance == null) return;

		MonoSingleton<GarageMgr>.Instance.Inventroy.Detail.onStateChange 	-= onStateChange;
		MonoSingleton<GarageMgr>.Instance.Inventroy.Thumbnail.onStateChange -= onStateChange;
	}

	public void InverntoryItemInfo(EquipmentData eqData)
	{
		this.mEqData = eqData;
		
		this.TankTypeIcon.spriteName = CommonTools.GetTankIconName(eqData.TankType);

		// Each case casts to its subclass and builds exactly four stat strings. A kind not listed
		// here updates only the icons, and the name and stat labels keep their earlier values.
		switch (eqData.EquipmentType)
		{
			case TankEquipmentType.Gun:
			{
				// Gun info
				GunData gun = eqData as GunData;
								
				string[] itemInfo = new string[4];
					itemInfo[0] = GarageMgr.GetItemHPStr(gun.IsMar, gun.MinPower, gun.MaxPower);
					itemInfo[1] = gun.Range + " m";
					itemInfo[2] = gun.AimTime + " s";
					itemInfo[3] = gun.MinHit + " - " + gun.MaxHit;
				
				// Update Common Invertory info
				this.SetInvertoryItemInfo(gun.Name, gun.Id, gun.Star, gun.Durability, gun.MaxDurability, itemInfo);
			}
				break;

			case TankEquipmentType.Turret:
			{
				// Turret info
				TurretData turret = eqData as TurretData;
								
				string[] itemInfo = new string[4];
					itemInfo[0] = GarageMgr.GetItemHPStr(turret.IsMar, turret.Hp);
					itemInfo[1] = GarageMgr.GetItemHPStr(turret.IsMar, turret.Armor);
					itemInfo[2] = GarageMgr.GetItemHPStr(turret.IsMar, turret.Turn) + " d/s";
					itemInfo[3] = turret.ReloadTime + " s";
				
				// Update Common Invertory info
				this.SetInvertoryItemInfo(turret.Name, turret.Id, turret.Star, turret.Durability, turret.MaxDurability, itemInfo);
}
				break;
				
			case TankEquipmentType.Body:
			{
				// Body info
				BodyData body = eqData as BodyData;
								
				string[] itemInfo = new string[4];
					itemInfo[0] = GarageMgr.GetItemHPStr(body.IsMar, body.Hp);
					itemInfo[1] = GarageMgr.GetItemHPStr(body.IsMar, body.Armor);
					itemInfo[2] = body.Speed + " km/h";
					itemInfo[3] = GarageMgr.GetItemHPStr(body.IsMar, body.Turn) + " d/s";
				
				// Update Common Invertory info
				this.SetInvertoryItemInfo(body.Name, body.Id, body.Star, body.Durability, body.MaxDurability, itemInfo);
			}
				break;
				
			case TankEquipmentType.SubWeapon:
			{
				// SubWeapon info
				SubWeaponData sub = eqData as SubWeaponData;
								
				string[] itemInfo = new string[4];
					itemInfo[0] = GarageMgr.GetItemHPStr(sub.IsMar, sub.MinPower, sub.MaxPower);
					itemInfo[1] = sub.ReloadTime + " s";
					itemInfo[2] = sub.Amount.ToString();
					// Sub weapons have three stats, so the fourth label is cleared.
					itemInfo[3] = string.Empty;
				
				// Update Common Invertory info
				this.SetInvertoryItemInfo(sub.Name, sub.Id, sub.Star, sub.Durability, sub.MaxDurability, itemInfo);
			}
				break;
		}

		Ixvirex.CommonTools.SetIconInfo(eqData.EquipmentType, this.ItemIconGrid);
	}

	void Click(GameObject go)
	{
		// Records that the popup was opened from the inventory before showing it.
		MonoSingleton<GarageMgr>.Instance.PreviousBackType = GarageMgr.BackType.InventoryBack;
		MonoSingleton<GarageMgr>.Instance.PopupItem.SetPopupItemInfo(this.mEqData);
	}
	
	public void onStateChange(bool b)
	{		
		if(MonoSingleton<GarageMgr>.Instance == null) return;
		
		// The argument is ignored; the layout depends only on the Detail checkbox. Detail mode
		// shows the stat panel and its background and hides the durability text, and thumbnail
		// mode does the reverse.
		ItemHPLabel.enabled = !MonoSingleton<GarageMgr>.Instance.Inventroy.Detail.isChecked;
		Information.SetActive( MonoSingleton<GarageMgr>.Instance.Inventroy.Detail.isChecked);
		InformationBG.SetActive(MonoSingleton<GarageMgr>.Instance.Inventroy.Detail.isChecked);
	}

	void SetInvertoryItemInfo(string itemName, string imgUrl, int star, int durability, int maxDurability, params string[] itemInfos) 
	{
		ItemName_Label.text = itemName;
		CommonTools.SetRatingStar(this.RatingStarGroup, star, 16);
		CommonTools.AddIconTexture(ItemImg, imgUrl, new Vector3(160, 160, 1));
		
		// Float division: 30 of 60 gives 0.5, and a maxDurability of zero yields infinity or NaN
		// instead of throwing.
		ItemDurable_Bar.sliderValue = (float)durability / (float)maxDurability;
		// The first argument is true when durability is zero or below.
		ItemHPLabel.text = GarageMgr.GetItemHPStr(durability <= 0, durability) + "/" + maxDurability;
		
		// Indexes itemInfos by label, so ItemInfoLabels can hold no more than the four strings
		// every case passes.
		for(int i = 0; i < ItemInfoLabels.Length; i++)
		{
			ItemInfoLabels[i].text = itemInfos[i];
		}
		
		// Re-applies the current detail or thumbnail layout after the labels are filled.
		this.onStateChange(false);
	}
}
