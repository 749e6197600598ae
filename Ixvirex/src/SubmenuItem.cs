/*
 * Shows one garage equipment entry, or a dismantle slot, in a list and handles its input. A click
 * either clears the part slot in dismantle mode or tries to fit an unowned part, moving the list's
 * check mark through ClearCheck. Holding a press without dragging opens the item popup.
 * SetItemInfo or SetDismantle must be called to choose the mode, because mIsDismantle reads the
 * Dismantle object's active state and the item path reads mEquipData.
 */
using UnityEngine;

public class SubmenuItem : MonoBehaviour {
	public float GotoSpecBoxTime = 3;
	
	public GameObject Dismantle;
	
	public GameObject Item;
	public GameObject EquipdMesh;
	public GameObject ItemCheckMesh;
	public UITexture ItemImg;
	public UISlider ItemHPBar;
	public UILabel ItemHPLabel;
	public UILabel ItemName;
	public UILabel ItemEquipType;
	public UILabel[] ItemInfos;
	public UISprite[] SpecImg;
	public Transform StarGroup;
	public UISprite EqTankType;
	
	/// <summary>
	/// Grows by ten times the frame time while the press is held, so GotoSpecBoxTime 3 means about
	/// 0.3 seconds of holding.
	/// </summary>
	private float mPressTimer;
	private bool mPress;
	private EquipmentData mEquipData;
	private TankEquipmentType mEqType;
	private bool mActive;
	private bool mIsDarg;
	
	private bool mIsDismantle
	{
		get{ return Dismantle.activeSelf;}
	}
	
	private void Start()
	{
		UIEventListener.Get(this.gameObject).onClick += Click;
		UIEventListener.Get(this.gameObject).onPress += Press;
		UIEventListener.Get(this.gameObject).onDrag += Darg;
	}

	/// <summary>
	/// Fires once per hold, because mPress and the timer are cleared when the popup opens. A drag
	/// during the press, or dismantle mode, stops it from firing.
	/// </summary>
	private void Update()
	{
		if(mPressTimer > GotoSpecBoxTime && !mIsDismantle && !mIsDarg) { 
			mPress = false;
			mPressTimer = 0;
			MonoSingleton<GarageMgr>.Instance.PreviousBackType = GarageMgr.BackType.ToLobby;
			MonoSingleton<GarageMgr>.Instance.PopupItem.SetPopupItemInfo(mEquipData);
		}
		
		if(mPress) {
			mPressTimer += Time.deltaTime * 10;
		}
	}
	
	/// <summary>
	/// Any drag step longer than 0.1 marks the press as a drag until it is released.
	/// </summary>
	private void Darg(GameObject go, Vector2 delta) {
		if(delta.magnitude > 0.1) mIsDarg = true;
		
	}

	/// <summary>
	/// Releasing resets the timer and the drag flag so the next press starts fresh.
	/// </summary>
	private void Press(GameObject go, bool state) {
		mPress = state;

		if(!state) {
			mPressTimer = 0;
			mIsDarg = false;
		}
	}

	/// <summary>
	/// Ignored while the popup is open. In item mode, entries whose Belongs isn't 0 do nothing.
	/// </summary>
	private void Click(GameObject go) {
		
		if(MonoSingleton<GarageMgr>.Instance.PopupItem.gameObject.activeSelf) return;
		
		if(mIsDismantle)
		{
			ItemCheckMesh.SetActive(false);
			MonoSingleton<Garage>.Instance.ClearTankPart(mEqType);
			ClearCheck();
			MonoSingleton<GarageMgr>.Instance.MainMenu.RefreshItemBox();
		}
		else
		{
			// ClearCheck is added to the message box's Yes event, so confirming moves the check
			// mark here; when CheckTankPart returns false, the mark moves at once.
			if(mEquipData.Belongs == 0) {
				MessageUI.Instance.YesClickEvent += ClearCheck;
				if(!MonoSingleton<Garage>.Instance.CheckTankPart(mEquipData)) {
					ClearCheck();
				}
				MonoSingleton<GarageMgr>.Instance.MainMenu.RefreshItemBox();
			}
		}	
	}
	
	/// <summary>
	/// Checks this entry and unchecks every other SubmenuItem found under the same parent.
	/// </summary>
	private void ClearCheck()
	{
		Transform tra = transform.parent;
		SubmenuItem[] items = tra.GetComponentsInChildren<SubmenuItem>();
		for(int i = 0; i < items.Length; i++) {
			items[i].mActive = items[i] == this;
			items[i].ItemCheckMesh.SetActive(items[i].mActive);
		}
	}
	
	public void SetDismantle(TankEquipmentType eqType)
	{
		mEqType = eqType;
		Dismantle.SetActive(true);
		Item.SetActive(false);
	}
	
	/// <summary>
	/// Each part type supplies four display strings in a fixed order, and the sub-weapon leaves the
	/// fourth empty. A type not in the switch skips SetInfo, so the name, image, bar and info
	/// labels keep their earlier values.
	/// </summary>
	public void SetItemInfo(EquipmentData eqData)
	{
		mEquipData = eqData;
		Dismantle.SetActive(false);
		Item.SetActive(true);
		
		switch(eqData.EquipmentType) {
		
		case TankEquipmentType.Gun:
			
			GunData gunData = eqData as GunData;
			SetInfo(
						gunData.Name,
						gunData.Id,
						eqData.Belongs,
						gunData.Star,
						gunData.Durability,
						gunData.MaxDurability,
						GarageMgr.GetItemHPStr(gunData.IsMar, gunData.MinPower, gunData.MaxPower),
						gunData.Range + " m",
						gunData.AimTime + " s",
						gunData.MinHit + " - " + gunData.MaxHit
					);
			break;
			
		case TankEquipmentType.Turret:
			
			TurretData turretData = eqData as TurretData;
			SetInfo(
						turretData.Name,
						turretData.Id,
						eqData.Belongs,
						turretData.Star,
						turretData.Durability,
						turretData.MaxDurability,
						GarageMgr.GetItemHPStr(turretData.IsMar, turretData.Hp),
						GarageMgr.GetItemHPStr(turretData.IsMar, turretData.Armor),
						GarageMgr.GetItemHPStr(turretData.IsMar, turretData.Turn) + " d/s",
						turretData.ReloadTime + " s"
					);
			break;
			
		case TankEquipmentType.Body:
			
			BodyData bodyData = eqData as BodyData;
			SetInfo(
						bodyData.Name,
						bodyData.Id,
						eqData.Belongs,
						bodyData.Star,
						bodyData.Durability,
						bodyData.MaxDurability,
						GarageMgr.GetItemHPStr(bodyData.IsMar, bodyData.Hp),
						GarageMgr.GetItemHPStr(bodyData.IsMar, bodyData.Armor),
						bodyData.Speed + " km/h",
						GarageMgr.GetItemHPStr(bodyData.IsMar, bodyData.Turn) + " d/s"
					);
			break;
			
		case TankEquipmentType.SubWeapon:
			
			SubWeaponData subWeaponData = eqData as SubWeaponData;
			SetInfo(
						subWeaponData.Name,
						subWeaponData.Id,
						eqData.Belongs,
						subWeaponData.Star,
						subWeaponData.Durability,
						subWeaponData.MaxDurability,
						GarageMgr.GetItemHPStr(subWeaponData.IsMar, subWeaponData.MinPower, subWeaponData.MaxPower),
						subWeaponData.ReloadTime + " s",
						subWeaponData.Amount.ToString(),
						string.Empty
					);
			break;
		default:
			break;
		}

		Ixvirex.CommonTools.SetIconInfo(eqData.EquipmentType, SpecImg);
	}
	
	/// <summary>
	/// imgUrl receives the part's Id. itemInfos is read at each ItemInfos index, so callers pass
	/// one string per label, and a null entry shows as empty.
	/// </summary>
	private void SetInfo(string name, string imgUrl, int belong, int star, int durability, int maxDurability, params string[] itemInfos)
	{
		ItemName.text = name;

		EqTankType.spriteName = Ixvirex.CommonTools.GetTankIconName(mEquipData.TankType);

		Ixvirex.CommonTools.AddIconTexture(ItemImg, imgUrl, new Vector3(100, 100, 1));
		
		Ixvirex.CommonTools.SetRatingStar(StarGroup, star, 16f);
		
		// e.g. durability 30 of 120 gives 0.25.
		ItemHPBar.sliderValue = (float)durability / maxDurability;
		
		ItemHPLabel.text = GarageMgr.GetItemHPStr(durability <= 0, durability) + "/" + maxDurability;
		
		ItemCheckMesh.SetActive(false);
		EquipdMesh.SetActive(false);
		ItemEquipType.enabled = false;
		
		for(int i = 0; i < ItemInfos.Length; i++) {
			ItemInfos[i].text = itemInfos[i] != null ? itemInfos[i] : string.Empty;
		}
		
		// The check mark, hidden above, ends up shown only when the part belongs to the current
		// tank's Tid.
		ItemCheckMesh.SetActive(belong == MonoSingleton<Garage>.Instance.CurrentTankInfo.Tid);
	}
}
