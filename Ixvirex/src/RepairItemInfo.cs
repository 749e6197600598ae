/*
 * One row of the repair popup for a single equipment item. SetRepairEquip fills its name, icon,
 * price, durability bar and stat rows, and must run before the button is used, since Repair reads
 * the price back from the Cost label. The button sends one repair_equip command through the
 * GarageSocketMsg base; Fail shows the server's message, while Success shows a message box whose
 * continue click repairs the item data, refreshes the garage views and destroys the row.
 * Destroying a row makes the popup's grid lay itself out again.
 */
using UnityEngine;
using Ixvirex;

public class RepairItemInfo : GarageSocketMsg
{
	public GameObject BtnRepair;
	public UITexture ItemImg;
	public UISprite IconClass;
	public UILabel Cost;
	public UILabel ItemName;
	public GameObject ItemVal;
	public UISlider HpBar;
	public UILabel HpBarLabel;

	/// <summary>
	/// Item shown by this row; set in SetRepairEquip and repaired in CloseMsg.
	/// </summary>
	private EquipmentData mEqDB;

	void Awake()
	{
		UIEventListener.Get(BtnRepair).onClick += Repair;
	}

	void Repair (GameObject go)
	{
		// Compares the price shown in Cost, e.g. 500 against 450 GMoney opens the in-app purchase
		// screen and sends nothing.
		if(int.Parse(Cost.text) > Client.Instance.SessionInfo.GMoney)
		{
			//use iap
			LobbyRoot.Instance.OpenIAP(Localization2.instance.Get("10005"),0);
			return;
		}

		WriteSocket("repair_equip ["+ mEqDB.Serial + "]", false);
	}


	protected override void Fail ()
	{
		base.Fail ();
        MessageUI.Show(string.Empty, Localization2.instance.Get(mSocketMsg), Localization2.instance.Get("dlg0001"));
	}

	protected override void Success ()
	{
		base.Success ();
		MessageUI.Show(Localization2.instance.Get("dlg0074"),Localization2.instance.Get("dlg0075"), Localization2.instance.Get("dlg0001"));
		// The local item data is repaired only when CloseMsg runs on the message box's continue
		// event.
		MessageUI.Instance.ContinueClickEvent += CloseMsg;
	}

	void CloseMsg ()
	{
		mEqDB.Repair();

		if(GarageMgr.Instance != null)
		{
			GarageMgr.Instance.MainMenu.RefreshSubItem();
			GarageMgr.Instance.MainMenu.SetTankInfo(Garage.Instance.CurrentTankInfo);
			GarageMgr.Instance.Inventroy.OnSelectionChange();
		}
		Destroy(gameObject);
	}

	void OnDestroy ()
	{
		if (RepairAlert.Instance != null) {
			// The alert's grid closes the gap left by this row.
			RepairAlert.Instance.Grid.repositionNow = true;		
		}
	}

	public void SetRepairEquip(EquipmentData eqdb)
	{
		mEqDB = eqdb;
		ItemName.text = eqdb.Name;
		IconClass.spriteName = Ixvirex.CommonTools.GetTankIconName(eqdb.TankType);
		Cost.text = eqdb.RepairPrice.ToString(); 
		Ixvirex.CommonTools.AddIconTexture(ItemImg, eqdb.Id, new Vector3(110,110,0));

		// Fraction of durability left, e.g. 30 of 120 gives 0.25.
		HpBar.sliderValue = (float)eqdb.Durability/(float)eqdb.MaxDurability;
		HpBarLabel.text = GarageMgr.GetItemHPStr((eqdb.Durability <= 0), eqdb.Durability) + "/" + eqdb.MaxDurability;

		switch(eqdb.EquipmentType)
		{
		case TankEquipmentType.Gun:
			GunData gunDB = (GunData)eqdb;
			// The first value adds one seventh of the stat with integer division, e.g. MaxPower 70
			// gives 80, while values below 7 stay unchanged.
			int maxPower = gunDB.MaxPower + (gunDB.MaxPower / 7) * 1;
			int minPower = gunDB.MinPower + (gunDB.MinPower / 7) * 1;
            AddVal(Localization2.instance.Get("dlg0126"), maxPower + "-" + minPower , (gunDB.MaxPower +"-"+ gunDB.MinPower), gunDB.IsMar, 0);
			break;
		case TankEquipmentType.Turret:
			TurretData turretDB = (TurretData)eqdb;
			// Hp and Armor add one fifth and Turn one third, e.g. Hp 100 gives 120 and Turn 9
			// gives 12; Body uses the same rule.
			int turretHp = turretDB.Hp + (turretDB.Hp / 5) * 1;
			int turretArmor = turretDB.Armor + (turretDB.Armor / 5) * 1;
			int turretTurn = turretDB.Turn + (turretDB.Turn / 3) * 1;
            AddVal(Localization2.instance.Get("dlg0124"), "" + turretHp, "" + turretDB.Hp, turretDB.IsMar, 0);
            AddVal(Localization2.instance.Get("dlg0125"), "" + turretArmor, "" + turretDB.Armor, turretDB.IsMar, 1);
            AddVal(Localization2.instance.Get("dlg0131"), "" + turretTurn, "" + turretDB.Turn, turretDB.IsMar, 2);
			break;
		case TankEquipmentType.Body:
			BodyData bodyDB = (BodyData)eqdb;
			int BodyHp = bodyDB.Hp + (bodyDB.Hp / 5) * 1;
			int BodyArmor = bodyDB.Armor + (bodyDB.Armor / 5) * 1;
			int BodyTurn = bodyDB.Turn + (bodyDB.Turn / 3) * 1;
            AddVal(Localization2.instance.Get("dlg0124"), "" + BodyHp, "" + bodyDB.Hp, bodyDB.IsMar, 0);
            AddVal(Localization2.instance.Get("dlg0125"), "" + BodyArmor, "" + bodyDB.Armor, bodyDB.IsMar, 1);
            AddVal(Localization2.instance.Get("dlg0131"), "" + BodyTurn, "" + bodyDB.Turn, bodyDB.IsMar, 2);
			break;
		case TankEquipmentType.SubWeapon:
			SubWeaponData subDB = (SubWeaponData)eqdb;
			int subPower = subDB.MaxPower + (subDB.MaxPower / 7) * 1;
			int subMinPower = subDB.MinPower + (subDB.MinPower / 7) * 1;
            AddVal(Localization2.instance.Get("dlg0126"),"" + subPower + "-" + subMinPower , subDB.MaxPower + "-" +  subDB.MinPower, subDB.IsMar, 0);
			break;
		}
	}

	public void AddVal(string title, string old, string now, bool isMar, int count)
	{
		// Each call clones the ItemVal template under this row and finds its title, old, now and
		// arrow children by name.
		GameObject subVal = NGUITools.AddChild(gameObject, ItemVal);
		subVal.gameObject.SetActive(true);
		UILabel pName = (UILabel)TankTools.FindGameObject(subVal, "title").GetComponent<UILabel>();
		UILabel pOld = (UILabel)TankTools.FindGameObject(subVal, "old").GetComponent<UILabel>();
		UILabel pNow = (UILabel)TankTools.FindGameObject(subVal, "now").GetComponent<UILabel>();
		UISprite arrow = (UISprite)TankTools.FindGameObject(subVal, "arrow").GetComponent<UISprite>();
		
		pName.text = title;
		// The now label and arrow are shown only when isMar is true; otherwise the old label shows
		// the now argument alone.
		arrow.enabled = pNow.enabled = isMar;
		
		if(isMar){
			pOld.text = old;
			pNow.text = now;
		}else{
			pOld.text = now;
		}
		
		// Rows stack downward 25 units apart, e.g. count 2 sits at y = -50.
		subVal.transform.localPosition = new Vector3(0, (-25*count), 0);
	}
}
