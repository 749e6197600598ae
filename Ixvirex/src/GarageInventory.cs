/*
 * Shows the player's equipment as a scrolling list of pooled item widgets, filtered by tank class.
 * Awake stores the panel's starting position and clip range and routes the popup and checkbox
 * events to this object. Each selection change rebuilds the filtered list, sorts it, grows the
 * pool if needed, fills or hides each widget, then resets the panel. LateUpdate keeps dragging off
 * unless the content needs vertical scrolling, and OnActivate re-applies the detail or thumbnail
 * layout to every pooled widget.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

public class GarageInventory : MonoBehaviour
{
	/// <summary>
	/// Captured once in Awake and reapplied after every selection change, so the list returns to
	/// its starting scroll position.
	/// </summary>
	private Vector4 mDefaultClipping;
	private Vector3 mDefaultPos;
	private UIPanel mInvetoryPanel;
	private UIDraggablePanel mDragPanel;

	public GarageMainMenu.ItemScrollType ItemType = GarageMainMenu.ItemScrollType.Detail;
	public GarageInventoryItem InventoryItem;
	public UIPopupList PopupList;
	public UICheckbox Detail;
	public UICheckbox Thumbnail;
	public GameObject InventoryPos;

	public TankType SetTankType = TankType.Light;

	/// <summary>
	/// Pool of spawned item widgets; it only grows, and widgets beyond the current data count are
	/// hidden rather than destroyed.
	/// </summary>
	List<GarageInventoryItem> mEquipmentList = new List<GarageInventoryItem>();

	public UILabel InventoryNumLabel;

	/// <summary>
	/// Filtered and sorted equipment for the current selection; index i feeds pool widget i.
	/// </summary>
	List<EquipmentData> mEquipDB = new List<EquipmentData>();
	
	void Awake()
	{
		this.mInvetoryPanel = InventoryPos.GetComponent<UIPanel>();
		this.mDragPanel = InventoryPos.GetComponent<UIDraggablePanel>();
		
		mDefaultPos = mInvetoryPanel.transform.localPosition;
		mDefaultClipping = mInvetoryPanel.clipRange;

		// Default Light Item Box
		SetTankType = TankType.Light;
		
		// Lets the popup and both checkboxes deliver their events to this object, which is how
		// OnSelectionChange gets called.
		Detail.eventReceiver = Thumbnail.eventReceiver = PopupList.eventReceiver = this.gameObject;
	}

	void LateUpdate()
	{
		if(this.mDragPanel != null)
		{
			// Dragging is allowed only while the content is taller than the clip area, so a short
			// list cannot be pulled around.
			this.mDragPanel.enabled = this.mDragPanel.shouldMoveVertically;
		}
	}

	void OnActivate()
	{
		Funnel.Log(Funnel.Node.arsenal_btn, false);

		for(int i = 0; i < this.mEquipmentList.Count; i++)
		{
			this.mEquipmentList[i].onStateChange(false);
		}
	}

	void RefreshLabel()
	{
		// The count turns red once it reaches the warehouse limit; with 20 items and a limit of 20
		// the label reads as red 20 / 20.
		string fixStr = (Client.Instance.GarageInfo.AllEquipments.Count < (long)Client.Instance.SessionInfo.WareHouseCount) 
			? Client.Instance.GarageInfo.AllEquipments.Count.ToString() 
			: "[ff0000]" + Client.Instance.GarageInfo.AllEquipments.Count.ToString() + "[-]";

		this.InventoryNumLabel.text = fixStr + " / " + Client.Instance.SessionInfo.WareHouseCount;
	}

	public void OnSelectionChange()
	{
		// Guards calls that arrive before Awake has found the panel.
		if(this.mInvetoryPanel == null)
		{
			return;
		}

		this.RefreshLabel();

		// Select Garage Item Class
		if(Localization2.instance.Get("dlg01451") == this.PopupList.selection)
			this.SetTankType = TankType.Null;
		// A selection that matches none of these strings leaves SetTankType at its previous value.
		if(Localization2.instance.Get("dlg0142") == this.PopupList.selection)
			this.SetTankType = TankType.Light;
		if(Localization2.instance.Get("dlg0143") == this.PopupList.selection)
			this.SetTankType = TankType.Medium;
		if(Localization2.instance.Get("dlg0144") == this.PopupList.selection)
			this.SetTankType = TankType.Heavy;
		if(Localization2.instance.Get("dlg0145") == this.PopupList.selection)
			this.SetTankType = TankType.Destroyer;

		mEquipDB = new List<EquipmentData>();
		
		if (SetTankType == TankType.Null)
		{
			// Here mEquipDB is the same list object as AllEquipments, so the sort below reorders
			// that shared list.
			mEquipDB = Client.Instance.GarageInfo.AllEquipments;
		}
		else
		{
			mEquipDB = Client.Instance.GarageInfo.AllEquipments.FindAll(
				delegate(EquipmentData eq) {
				return eq.TankType == this.SetTankType;
				});
		}

		mEquipDB.Sort(
			delegate(EquipmentData eqA, EquipmentData eqB){
			// Orders items by ascending Serial.
			return eqA.Serial > eqB.Serial ? 1 : -1;
		});

		var eqList = this.mEquipmentList;
		var count = eqList.Count;

		if (mEquipDB.Count > count)
		{
			// Adds only the shortfall: 7 items with 4 pooled widgets spawns 3 more.
			for(int i = 0; i < mEquipDB.Count - count; i++)
			{
				this.mEquipmentList.Add(NGUITools.AddChild(InventoryPos, this.InventoryItem.gameObject).GetComponent<GarageInventoryItem>());
			}
		}
		
		//List
		for (int i = 0; i < this.mEquipmentList.Count; i++)
		{
			// Pool entries past the data count are hidden so stale items from a larger earlier
			// list do not show.
			if (i+1 > mEquipDB.Count)
			{
				this.mEquipmentList[i].gameObject.SetActive(false);
				continue;
			}
			
			// 장비 인벤토리 아이템 활성화
			this.mEquipmentList[i].gameObject.SetActive(true);

			// 장비 인벤토리 아이템 정보 입력
			this.mEquipmentList[i].InverntoryItemInfo(mEquipDB[i]);
		}

		// 아이템 추가후 Grid Reposition
		InventoryPos.GetComponent<UIGrid>().repositionNow = true;

		// The clip center moves up 19 while the panel moves down 19, so the visible window stays
		// where it was and only the content shifts.
		this.mInvetoryPanel.clipRange = this.mDefaultClipping + new Vector4(0.0f, 19.0f, 0.0f, 0.0f);
		this.mInvetoryPanel.transform.localPosition = this.mDefaultPos - Vector3.up*19.0f;
	}
}
