/*
 * Drives the garage panel that shows one tank's stats and its duty (designate) toggle.
 * SetTankInfoUI fills the labels and calls DutyStat, which counts designated tanks through
 * CheckDuty to decide whether the toggle can be used. ActivateClick sends a set_designate_tank
 * request through the inherited socket messaging. The Success, UnDesignate and Fail overrides
 * update the local TankInfo and accept clicks again.
 */
using UnityEngine;

public class GarageSpecGroup : GarageSocketMsg {
	public UISprite TankTypeIcon;
	public Transform RatingStarGroup;
	public TweenPosition TweenPos;
	public UILabel Label_TankName;
	public UILabel TankInfoValue_HP;
	public UILabel TankInfoValue_Armor;
	public UILabel TankInfoValue_Damage;
	public UILabel TankInfoValue_Range;
	public UILabel TankInfoValue_ViewRange;
	public UILabel TankInfoValue_MaxSpeed;
	public UILabel TankInfoValue_AimTime;
	public UILabel TankInfoValue_ReloadTime;
	public UILabel TankInfoValue_TurretTarverse;
	public UILabel TankInfoValue_TankTraverse;
	public GameObject Btn_EditName;
	
	public GameObject ActivateButton;
	
	public UILabel DutyLabel;
	public UILabel DisableLabel;
	public UILabel DutyNumberLabel;
	
	public UISprite CheckMark;
	
	public bool Close;
	
	private int mNowDutyNum;
	private TankInfo mTankInfo;
	/// <summary>
	/// Blocks repeat toggles while a set_designate_tank request is pending; only Success, Fail or
	/// UnDesignate set it back to true.
	/// </summary>
	private bool Activate = true;

	private void Start() {
		UIEventListener.Get(Btn_EditName).onClick = EditNameClick;
		UIEventListener.Get(ActivateButton).onClick = ActivateClick;
	}

	/// <summary>
	/// Sends the inverse of the current flag: a tank with Designate 1 sends [Tid,0], and any other
	/// value sends [Tid,1]. The part layout is saved to the socket first.
	/// </summary>
	private void ActivateClick(GameObject go) {
		if(Activate) {
			Activate = false;
			MonoSingleton<Garage>.Instance.SavePartToSocket();
			
			WriteSocket("set_designate_tank ["+mTankInfo.Tid+","+(mTankInfo.Designate == 1 ? 0 : 1)+"]", true);
		}
	}

	/// <summary>
	/// Renaming opens only when the garage reports IsComplete, which matches the button state set
	/// in SetTankInfoUI.
	/// </summary>
	private void EditNameClick(GameObject go) {
		if(MonoSingleton<Garage>.Instance.IsComplete) {
		MonoSingleton<GarageMgr>.Instance.EditName.Open(mTankInfo);
		}
	}

	/// <summary>
	/// Mirrors the accepted request locally by flipping Designate, then redraws the duty state.
	/// </summary>
	protected override void Success() {
		base.Success();
		mTankInfo.ReplaceDesignate(mTankInfo.Designate == 1 ? 0 : 1);
		DutyStat(mTankInfo.Designate);
		Activate = true;
	}

	/// <summary>
	/// Sets Designate to 0 whatever was requested.
	/// </summary>
	protected override void UnDesignate() {
		base.UnDesignate();
		mTankInfo.ReplaceDesignate(0);
		DutyStat(mTankInfo.Designate);
		Activate = true;
	}

	protected override void Fail() {
		base.Fail();
		Activate = true;
	}

	/// <summary>
	/// A tankType other than Null replaces tankInfo.Type for the icon only. Armor shows body plus
	/// turret armor. The edit-name button's collider and color follow IsComplete.
	/// </summary>
	public void SetTankInfoUI(TankInfo tankInfo, TankType tankType = TankType.Null) {
		Btn_EditName.collider.enabled = MonoSingleton<Garage>.Instance.IsComplete;
		Btn_EditName.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().color = (MonoSingleton<Garage>.Instance.IsComplete)? Btn_EditName.GetComponent<UIButton>().hover : Btn_EditName.GetComponent<UIButton>().disabledColor;
		
		mTankInfo = tankInfo;
		Label_TankName.text = tankInfo.Name;
		Ixvirex.CommonTools.SetRatingStar(RatingStarGroup, tankInfo.Star, 16f);
		TankType p_tankType = (tankType == TankType.Null)? tankInfo.Type : tankType;
		TankTypeIcon.spriteName = Ixvirex.CommonTools.GetTankIconName(p_tankType);
		
		TankInfoValue_HP.text = GarageMgr.GetItemHPStr(tankInfo.Turret.IsMar || tankInfo.Body.IsMar, tankInfo.Hp);
		TankInfoValue_Armor.text = GarageMgr.GetItemHPStr(tankInfo.Turret.IsMar || tankInfo.Body.IsMar, tankInfo.Body.Armor + tankInfo.Turret.Armor);
		TankInfoValue_Damage.text = GarageMgr.GetItemHPStr(tankInfo.Gun.IsMar, tankInfo.Gun.MinPower, tankInfo.Gun.MaxPower);
		TankInfoValue_Range.text = tankInfo.Gun.Range.ToString() + " m";
		TankInfoValue_AimTime.text = tankInfo.Gun.AimTime.ToString() + " s";
		TankInfoValue_ReloadTime.text = tankInfo.Turret.ReloadTime.ToString() + "s";
		TankInfoValue_ViewRange.text = tankInfo.Turret.ViewRange.ToString() + " m";
		TankInfoValue_MaxSpeed.text = tankInfo.Body.Speed.ToString() + " km/h";
		TankInfoValue_TurretTarverse.text = GarageMgr.GetItemHPStr(tankInfo.Turret.IsMar, tankInfo.Turret.Turn) + " d/s";
		TankInfoValue_TankTraverse.text = GarageMgr.GetItemHPStr(tankInfo.Body.IsMar, tankInfo.Body.Turn) + " d/s";
		
		DutyStat(tankInfo.Designate);
	}
	
	/// <summary>
	/// CheckDuty runs first in the condition, so mNowDutyNum is refreshed before the count label is
	/// written. A tank that is already designated keeps the toggle enabled at the cap so it can be
	/// undone.
	/// </summary>
	private void DutyStat(int designate) {
		
		if(CheckDuty() || designate == 1) {
			DutyLabel.enabled = DutyNumberLabel.enabled = true;
			DisableLabel.enabled = false;
			ActivateButton.collider.enabled = true;
			DutyNumberLabel.text = mNowDutyNum+" / "+Client.Instance.GarageInfo.MaxDesignate;
			if(designate == 1) {
				DutyLabel.text = Localization2.instance.Get("dlg0110");
				CheckMark.spriteName = "btn_garage_duty";
			}else {
				DutyLabel.text = Localization2.instance.Get("dlg0111");
				CheckMark.spriteName = "btn_garage_duty2";
			}
		}else {
			DutyLabel.enabled = DutyNumberLabel.enabled = false;
			DisableLabel.enabled = true;
			DisableLabel.text = Localization2.instance.Get("dlg0112");
			CheckMark.spriteName = "btn_garage_duty3";
			ActivateButton.collider.enabled = false;
		}
		
	}
	
	/// <summary>
	/// Counts designated tanks across all garage tanks; e.g. 3 designated with MaxDesignate 3
	/// returns false, so a tank that isn't designated gets the disabled label and a button that
	/// can't be clicked.
	/// </summary>
	private bool CheckDuty() {
		
		mNowDutyNum = 0;
		
		for(int i=0; i < Client.Instance.GarageInfo.AllTanks.Count; i++) {
			if(Client.Instance.GarageInfo.AllTanks[i].Designate == 1) {
				mNowDutyNum ++;
			}
		}
		
		return mNowDutyNum < Client.Instance.GarageInfo.MaxDesignate;
	}
	
}
