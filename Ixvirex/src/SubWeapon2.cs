/*
 * Shows the player's sub-weapons as cards in a scroll panel, one SubWeaponBlock per entry of the
 * list given to Open. Open stores that list and makes the panel visible. It then either builds the
 * cards at once or first sends "get_gun2_own_info" and builds them when the OnGetGarageGun2Number
 * event reports success. Cards are created once and refreshed on later opens.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubWeapon2 : MonoBehaviour, IBackClickHandler
{
	public dfControl Control;

	public TankInfoUI TankInfoUI;
	public dfScrollPanel ScrollPanel;

	public GameObject Prefab;

	private List<ClientSubWeapon> mList;

	private List<SubWeaponBlock> mBlocks;
	
	private void Start()
	{
		Client.Instance.OnGetGarageGun2Number += Instance_OnGetGarageGun2Number;
	}

	private void OnDestroy()
	{
		Client.Instance.OnGetGarageGun2Number -= Instance_OnGetGarageGun2Number;
	}

	/// <summary>
	/// Reacts only while the panel is shown. The dictionary argument is not read: cards are built
	/// from the list stored by Open.
	/// </summary>
	private void Instance_OnGetGarageGun2Number(bool success, string errMsg, Dictionary<string, ClientSubWeapon> own)
	{
		if (!Control.IsVisible)
		{
			return;
		}
		if (success)
		{
			GenerateButtons();
		}
	}

	public void Open(List<ClientSubWeapon> list, bool forceUpdate = false)
	{
		BackClickHandler.Register(this);
		Control.IsVisible = true;
		// GenerateButtons iterates this field, so it must be set before the request or the direct
		// build below.
		mList = list;
		if (LobbyData.isSubWeaponNeedRefresh || forceUpdate)
		{
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket("get_gun2_own_info");
		}
		else
		{
			GenerateButtons();
		}
	}

	private void GenerateButtons()
	{
		Control.IsVisible = true;
		// Blocks already under this object are collected first, so opening again refreshes
		// existing cards instead of adding duplicates. A block is reused when its SubWeapon == the
		// list entry. Blocks with no matching entry are left untouched.
		mBlocks = new List<SubWeaponBlock>(GetComponentsInChildren<SubWeaponBlock>());
		foreach (ClientSubWeapon subWeapon in mList)
		{
			SubWeaponBlock block = mBlocks.Find(b => b.SubWeapon == subWeapon);
			if (block != null)
			{
				block.Refresh();
			}
			else
			{
				block = ScrollPanel.AddPrefab(Prefab).GetComponent<SubWeaponBlock>();
				mBlocks.Add(block);
				block.Refresh(subWeapon);
			}
		}
	}

	private void Update()
	{
		if (Control.IsVisible && Ixvirex.Tank.UI.V3.TeachManager.Guideing)
		{
			// While the guide runs, the scroll position is pinned to x = 340 on every frame, so
			// any user scrolling is overridden.
			ScrollPanel.ScrollPosition = Vector2.right * 340;
		}
	}

	public bool OnBackClick()
	{
		MonoSingleton<Lobby2>.Instance.BackBtn_Click(null, null);
		return true;
	}
}
