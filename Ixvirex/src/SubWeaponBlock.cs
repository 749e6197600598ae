/*
 * One sub-weapon card, showing name, icon, level stars, stats with upgraded values, a description,
 * and the action buttons below. Refresh(subWeapon) stores the weapon, and Refresh() redraws
 * everything, then passes the weapon on to ActionButton.Refresh. The icon is dimmed with an
 * upgrade label and countdown while the session's running strengthen targets this weapon. Client
 * events dim the icon when an upgrade starts and restore it when one finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SubWeaponBlock : MonoBehaviour
{
	public ClientSubWeapon SubWeapon;

	public dfLabel NameLabel;
	public List<dfSprite> Stars;
	public dfTextureSprite MainTexture;
	public dfLabel UpgradLabel;
	public CountdownLabel CountdownLabel;
	public dfLabel Damage;
	public dfLabel DamageUpgrade;
	public dfLabel Reload;
	public dfLabel ReloadUpgrade;
	public dfLabel Amount;
	public dfLabel AmountUpgrade;
	public dfLabel Type;

	public dfLabel Description;

	public SubWeaponActionButton ActionButton;

	private Vector3 mSize;

	private dfControl mControl;

	private void Awake()
	{
		// The icon size is captured in Awake, before any texture is assigned, and reused for every
		// AddIconTexture call.
		mSize = MainTexture.Size;
		mControl = GetComponent<dfControl>();
	}

	private void Start()
	{
		Client.Instance.OnOpenLockGun2 += Instance_OnOpenLockGun2;
		Client.Instance.OnDoStrengthen += Instance_OnDoStrengthen;
		Client.Instance.OnFinishStrengthen += Instance_OnFinishStrengthen;
		Client.Instance.OnFinishStrengthenByCash += Instance_OnFinishStrengthenByCash;
	}

	private void OnDestroy()
	{
		Client.Instance.OnOpenLockGun2 -= Instance_OnOpenLockGun2;
		Client.Instance.OnDoStrengthen -= Instance_OnDoStrengthen;
		Client.Instance.OnFinishStrengthen -= Instance_OnFinishStrengthen;
		Client.Instance.OnFinishStrengthenByCash -= Instance_OnFinishStrengthenByCash;
	}

	private void Instance_OnOpenLockGun2(bool success, string subWeaponId, string errMsg)
	{
		// Not gated on visibility. A purchase redraws only the stars and stats; the buttons are
		// handled by ActionButton.
		if (subWeaponId == SubWeapon.Id && success)
		{
			RefreshNumbers();
		}
	}

	private void Instance_OnDoStrengthen(bool success, string tankOrSubWeaponId, int tankComponent, int moneyType, string errMsg)
	{
		if (!mControl.IsVisible)
		{
			return;
		}
		if (success && tankOrSubWeaponId == SubWeapon.Id)
		{
			MainTexture.Opacity = 0.4f;
			UpgradLabel.IsVisible = true;
			// Reads the finish time from the session's current strengthen info, which must already
			// describe this upgrade when the event fires.
			CountdownLabel.Countdown(Client.Instance.SessionInfo.Gun2StrengthInfo.FinishTime);
		}
	}

	private void Instance_OnFinishStrengthen(string tankOrSubId, int part, int level)
	{
		StrengthenFinish(tankOrSubId);
	}

	/// <summary>
	/// The card is restored only when the cash finish succeeded.
	/// </summary>
	private void Instance_OnFinishStrengthenByCash(bool success, string tankOrSubId, int tankComponent, int level, string errMsg, double cost)
	{
		if (success)
		{
			StrengthenFinish(tankOrSubId);
		}
	}

	/// <summary>
	/// Only the id is compared, not the tank component.
	/// </summary>
	private void StrengthenFinish(string subWeaponId)
	{
		if (!mControl.IsVisible)
		{
			return;
		}
		if (subWeaponId == SubWeapon.Id)
		{
			MainTexture.Opacity = 1;
			UpgradLabel.IsVisible = false;
			CountdownLabel.IsVisible = false;
		}
	}

	public void Refresh(ClientSubWeapon subWeapon)
	{
		SubWeapon = subWeapon;
		Refresh();
	}

	public void Refresh()
	{
		NameLabel.Text = dfGuiTools.GetLang(SubWeapon.Id);
		StrengthInfo info = Client.Instance.SessionInfo.Gun2StrengthInfo;
		Ixvirex.CommonTools.AddIconTexture(MainTexture, SubWeapon.Id, mSize);
		if (info != null && info.Id == SubWeapon.Id)
		{
			MainTexture.Opacity = 0.4f;
			UpgradLabel.IsVisible = true;
			CountdownLabel.Countdown(info.FinishTime);
		}
		else
		{
			MainTexture.Opacity = 1f;
			UpgradLabel.IsVisible = false;
			CountdownLabel.IsVisible = false;
		}
		RefreshNumbers();
		// Type is rendered with its ToString, prefixed by "/ ".
		Type.Text = "/ " + SubWeapon.Type.ToString();
		// The description key is the weapon id with "1" appended.
		Description.Text = dfGuiTools.GetLang(SubWeapon.Id + "1");
		ActionButton.Refresh(SubWeapon);
	}

	private void RefreshNumbers()
	{
		for (int i = 0; i < Stars.Count; i++)
		{
			// A Level of 3 with five stars gives three white stars followed by two gray ones.
			Stars[i].Color = i < SubWeapon.Level ? Color.white : Color.gray;
		}
		// "/ 0.##" prints at most two decimals, so 12.5 becomes "/ 12.5" and 12 becomes "/ 12".
		// Each upgraded label is shown only when its value differs from the current one.
		Damage.Text = SubWeapon.Power.ToString("/ 0.##");
		DamageUpgrade.IsVisible = SubWeapon.Power != SubWeapon.PowerUpgraded;
		DamageUpgrade.Text = SubWeapon.PowerUpgraded.ToString("0.##");
		Reload.Text = SubWeapon.Reload.ToString("/ 0.##s");
		ReloadUpgrade.IsVisible = SubWeapon.Reload != SubWeapon.ReloadUpgraded;
		ReloadUpgrade.Text = SubWeapon.ReloadUpgraded.ToString("0.##s");
		Amount.Text = SubWeapon.Amount.ToString("/ 0.##");
		AmountUpgrade.IsVisible = SubWeapon.Amount != SubWeapon.AmountUpgraded;
		AmountUpgrade.Text = SubWeapon.AmountUpgraded.ToString("0.##");
	}
}
