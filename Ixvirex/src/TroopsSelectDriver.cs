/*
 * Driver picker for one tank slot of a formation. InitialDriverData builds one TroopsDriverItem
 * per driver from the tactics data in a coroutine, and OpenUI binds one slot's FormationTankInfo
 * and marks tiles as selected, or as disabled when their driver is already in the arrangement.
 * Tile clicks move the highlight and set mCurrentSelectId, which OnConfirmClick writes into the
 * slot, while the unequip control clears both the selection and the slot's driver at once. OpenUI
 * only updates tiles already in mDriverItemList, so it relies on the build having finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TroopsSelectDriver : MonoBehaviour
{
    public bool isOpen { get; private set; }

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private RectTransform m_ContentPanel;
    [SerializeField]
    private GameObject m_Prefab;
    [SerializeField]
    private Image m_UnEquipSelect;
    [SerializeField]
    private PointerEventEx m_UnEquipSelectEvent;

    private FormationTankInfo mCurrentFormationTankInfo;
    private List<TroopsDriverItem> mDriverItemList = new List<TroopsDriverItem>();
    /// <summary>
    /// Serial of the highlighted driver; empty means none is chosen, and confirming then writes
    /// empty into the slot.
    /// </summary>
    private string mCurrentSelectId = string.Empty;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so the unequip control stops calling into a
        // destroyed picker.
        m_UnEquipSelectEvent.OnClick += OnUnEquipClick;
    }

    private void OnDestroy()
    {
        m_UnEquipSelectEvent.OnClick -= OnUnEquipClick;
    }

    public void InitialDriverData()
    {
        // Started by name, so it can also be stopped by the same string.
        StartCoroutine("LoadDriverData");
    }

    private IEnumerator LoadDriverData()
    {
        var drivers = Tactics.Instance.TacticsDataInfo.DriverList;
        int count = 0;

        while (count < drivers.Count)
        {
            GameObject obj = Instantiate(m_Prefab) as GameObject;
            Image image = obj.GetComponent<Image>();

            if (image != null)
            {
                // worldPositionStays false keeps the prefab's local layout under the content
                // panel.
                image.rectTransform.SetParent(m_ContentPanel, false);

                TroopsDriverItem item = image.GetComponent<TroopsDriverItem>();

                if (item != null)
                {
                    item.LoadDriverFigure(drivers[count]);
                    mDriverItemList.Add(item);
                }
            }

            count++;

            // Yields after every second item to spread instantiation over frames: five drivers
            // build as 2, 2 and 1 per frame.
            if (count % 2 == 0)
                yield return null;
        }
    }

    public void OpenUI(int index, Dictionary<int, FormationTankInfo> arrange)
    {
        isOpen = true;
        mCurrentSelectId = string.Empty;
        // index must be a key of arrange, or the dictionary indexer throws.
        mCurrentFormationTankInfo = arrange[index];
        m_Canvas.enabled = true;
        m_UnEquipSelect.enabled = false;

        var driverIdList = new List<string>(arrange.Count);
        var serialIdList = new List<string>(arrange.Count);
        // Collects the driver Ids and serials used by every slot, including the slot being edited;
        // slots whose serial matches no driver add nothing.
        foreach (var entry in arrange)
        {
            TacticsDriverInfo driverInfo = null;

            driverInfo = Tactics.Instance.TacticsDataInfo.DriverList.Find(d =>
            {
                return d.SerialId == entry.Value.DriverSerialId;
            });

            if (driverInfo != null)
            {
                driverIdList.Add(driverInfo.Id);
                serialIdList.Add(driverInfo.SerialId);
            }
        }

        mDriverItemList.ForEach(i =>
        {
            i.SetSelect(i.SerialId == arrange[index].DriverSerialId);
            // Because the slot's own driver is in these lists, its tile is shown highlighted and
            // disabled at the same time.
            i.SetEnable(!driverIdList.Contains(i.DriverId), serialIdList.Contains(i.SerialId));
        });
    }

    public void CloseUI()
    {
        TacticsUI.PlayCancelSound();
        m_Canvas.enabled = false;
        isOpen = false;
    }

    public void OnDriverClick(string serialId)
    {
        // Clicking the already selected serial does nothing; otherwise the old highlight is
        // cleared before the new one is set.
        if (serialId != mCurrentSelectId)
        {
            TroopsDriverItem lastItem = null;
            lastItem = mDriverItemList.Find(d =>
            {
                return (d.SerialId == mCurrentSelectId);
            });

            if (lastItem != null)
                lastItem.SetSelect(false);

            TroopsDriverItem currentItem = null;
            currentItem = mDriverItemList.Find(d =>
            {
                return (d.SerialId == serialId);
            });

            // An unknown serial clears the old highlight but leaves mCurrentSelectId unchanged.
            if (currentItem != null)
            {
                mCurrentSelectId = serialId;
                currentItem.SetSelect(true);
            }

            // Picking a driver turns off the unequip marker, so only one of the two choices shows
            // as picked.
            m_UnEquipSelect.enabled = false;
        }
    }

    public void OnConfirmClick()
    {
        // Nothing reaches the slot until confirm; CloseUI does not write the selection.
        mCurrentFormationTankInfo.DriverSerialId = mCurrentSelectId;        //  設置 Index的 駕駛員 Serial
    }

    public void OnUnEquipClick(PointerEventData eventData)
    {
        TacticsUI.PlayClickSound();

        m_UnEquipSelect.enabled = true;

        // The highlighted tile is found again by serial so its frame can be cleared.
        if (!string.IsNullOrEmpty(mCurrentSelectId))
        {
            TroopsDriverItem lastItem = null;
            lastItem = mDriverItemList.Find(d =>
            {
                return (d.SerialId == mCurrentSelectId);
            });

            if (lastItem != null)
                lastItem.SetSelect(false);
        }

        mCurrentSelectId = string.Empty;
        // Unlike a driver pick, unequip writes to the slot at once without waiting for
        // OnConfirmClick.
        mCurrentFormationTankInfo.DriverSerialId = string.Empty;
    }
}
