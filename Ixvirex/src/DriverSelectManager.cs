/*
 * Holds the driver list, the current selection and the settings for a paged driver picker built on
 * a virtual scroll panel. Refresh loads the drivers and gives the scroll panel one data entry per
 * page. Each entry is this manager itself, so every DriverSelectList page reads its drivers and
 * settings back from here. Items created by the pages are registered through AddSelectItem, which
 * lets SelectDriver clear the previous item's mark in single-select mode. Each change in selection
 * is reported through OnSelected with the live selection list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UseInTankDriver or UseInLockDriver
/// 兩個不能同時為true
/// </summary>
public class DriverSelectManager : MonoSingleton<DriverSelectManager>
{
    public Action<List<Driver>> OnSelected;
    public dfScrollPanel ScrollPanel;
    public RectOffset BorderPadding;
    public Vector2 ItemSpacing;
    public int FieldNum = 4;
    public int SelectMaxNum = 10;
    public bool UseInTankDriver;
    public bool UseInLockDriver;
    public bool UseSoloSelect;

    public Func<bool> CallBack = null;

    /// <summary>
    /// 因為DriverSelectItem不能動態新增
    /// 故每次Refresh()的時候把所有DriverSelectItem都新增進來（但不包含新增進來用來呈現的）
    /// 然後你如果真的需要新增DriverSelectItem
    /// 就直接從這裡抓初始化好的DriverSelectItem，不要Initial
    /// </summary>
    private List<DriverSelectItem> mListItem;
    private List<Driver> mAllDriverInfo;
    private List<Driver> mSelectedDriver;

    /// <summary>
    /// 拿全部指揮官資訊
    /// </summary>
    public List<Driver> AllDriverInfo { get { return mAllDriverInfo; } }

    /// <summary>
    /// 拿選擇指揮官資訊
    /// UseSoloSelect 請拿mSelectedDriver[0]
    /// </summary>
    public List<Driver> SelectedDriver { get { return mSelectedDriver; } }

    public List<Driver> GetDriverList()
    {
        return mSelectedDriver;
    }

    /// <summary>
    /// True once the selection count reaches SelectMaxNum, which the field initializer sets to 10.
    /// </summary>
    public bool IsSelectMax { get { return mSelectedDriver.Count >= SelectMaxNum; } }

    protected override void Awake()
    {
        base.Awake();
        mListItem = new List<DriverSelectItem>();
        mAllDriverInfo = new List<Driver>();
        mSelectedDriver = new List<Driver>();
    }

    /// <summary>
    /// 使用這個來設定指揮官列表
    /// 可分為UseInTankDriver和UseInLockDriver兩種模式
    /// 可以增加一個igrondDriver來設定在這個igrondDriver中的指揮官不會顯示出來
    /// （通常在解鎖條件中，因為主動技已經有塞一個塑告指揮官進去了，所以要先把他從指揮官列表中拿掉）
    /// </summary>
    /// <param name="driver"></param>
    public void Refresh(List<Driver> driver, List<Driver> igrondDriver = null)
    {
        // Clears items, drivers and selection first, so a refresh always starts with nothing
        // selected.
        Reset();
        if (igrondDriver != null)
        {
            // With an exclusion list, the drivers are copied minus those in it, and Except also
            // drops duplicate entries. Without one, the caller's list object itself becomes
            // AllDriverInfo.
            mAllDriverInfo.AddRange(driver.Except(igrondDriver));
        }
        else
        {
            mAllDriverInfo = driver;
        }
        List<DriverSelectManager> dataList = new List<DriverSelectManager>();
        // Makes one page per FieldNum drivers, rounded up: 10 drivers with FieldNum 4 give 3
        // pages, and an empty list gives none.
        for (int i = 0; i < Mathf.Ceil((float)mAllDriverInfo.Count / (float)FieldNum); i++)
        {
            dataList.Add(this);
        }

        ScrollPanel.ResetVirtualScrollingData();
        ScrollPanel.Virtualize(dataList);
    }

    public void Reset()
    {
        mListItem.Clear();
        mAllDriverInfo.Clear();
        mSelectedDriver.Clear();
    }

    public void AddSelectItem(DriverSelectItem item)
    {
        mListItem.Add(item);
    }

    public void SelectDriver(bool isSelect, Driver driver)
    {
        // Single-select mode ignores isSelect. It unmarks the item showing the previous choice,
        // and the new driver replaces the whole selection.
        if (UseSoloSelect)
        {
            var item = mListItem.Find(d => mSelectedDriver.Count > 0 && d.RefDriver == mSelectedDriver[0]);
            if (item != null)
            {
                item.Selected = false;
            }

            mSelectedDriver.Clear();
            mSelectedDriver.Add(driver);
        }
        else if (isSelect && !mSelectedDriver.Contains(driver))
        {
            mSelectedDriver.Add(driver);
        }
        else if (!isSelect && mSelectedDriver.Contains(driver))
        {
            mSelectedDriver.Remove(driver);
        }
        if (OnSelected != null)
        {
            OnSelected(mSelectedDriver);
        }
    }

    public void ItemHold(Driver driver)
    {
        // Keeps the function returned by the detail view, so the owner's close path can dismiss
        // that view first.
        CallBack = Ixvirex.Tank.UI.Driver.DriverDetail.OpenDetailView(driver, null);
    }
}
