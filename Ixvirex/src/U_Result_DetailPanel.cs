/*
 * Shows the sortable result table: one column of player names and scores, plus one row of stat
 * cells per player. Awake wires every sort header button to OnSortClick. Start selects the
 * team-name header and does the first sort. SortData orders the shared battle data list in place,
 * updates the header buttons' state and calls RefreshUI. RefreshUI writes the sorted order into
 * pooled name rows and info rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class U_Result_DetailPanel : UGUIContainer
{
    #region SerializeField
    [SerializeField]
    private U_Result_DetailTeamName m_TeamNamePrefab;
    [SerializeField]
    private RectTransform m_TeamNameList;
    [SerializeField]
    private U_Result_DetailInfo m_DetailInfoPrefab;
    [SerializeField]
    private RectTransform m_InfoList;
    [SerializeField]
    private U_Result_SortBtn m_TeamNameBtn;
    [SerializeField]
    private U_Result_SortBtn m_FirstBloodBtn;
    [SerializeField]
    private U_Result_SortBtn m_KillBtn;
    [SerializeField]
    private U_Result_SortBtn m_RevengeBtn;
    [SerializeField]
    private U_Result_SortBtn m_AssistsBtn;
    [SerializeField]
    private U_Result_SortBtn m_RobBtn;
    [SerializeField]
    private U_Result_SortBtn m_SPKillBtn;
    [SerializeField]
    private U_Result_SortBtn m_GaveDamageBtn;
    [SerializeField]
    private U_Result_SortBtn m_ReceivedDamageBtn;
    [SerializeField]
    private U_Result_SortBtn m_RevivalBtn;
    [SerializeField]
    private U_Result_SortBtn m_HitBtn;
    [SerializeField]
    private U_Result_SortBtn m_ComboBtn;
    [SerializeField]
    private U_Result_SortBtn m_PerisBtn;
    [SerializeField]
    private U_Result_SortBtn m_PrecisionBtn;
    public ScrollRect DetailDragPanel;
    #endregion

    /// <summary>
    /// Row pools indexed by display position. RefreshUI reuses the row at each index and
    /// instantiates a prefab only when the pool is too short.
    /// </summary>
    private List<U_Result_DetailTeamName> mTeamNameLists;
    private List<U_Result_DetailInfo> mInfoLists;
    /// <summary>
    /// Holds a reference to U_BattleInfoInGame.BATTLE_DATA_LIST, not a copy. Each sort therefore
    /// reorders that shared list itself.
    /// </summary>
    private List<U_BattleInfoInGame.PlayerData> mSortData;

    private U_Result_SortBtn mSelectBtn;
    /// <summary>
    /// Together with mSelectType, records the current sort column and direction. A click on the
    /// same header compares against them to flip the direction.
    /// </summary>
    private bool mIsReverse;
    private SortType mSelectType;

    private List<U_BattleInfoInGame.PlayerData> TestList = new List<U_BattleInfoInGame.PlayerData>();
    public enum SortType
    {
        None = 0,
        TeamName,
        FristBlood,
        Kill,
        Revenge,
        Assists,
        Rob,
        SPKill,
        GaveDamage,
        ReceivedDamage,
        Revival,
        HitRate,
        Combo,
        Peris,
        Precision,
    }

    /// <summary>
    /// Listeners are added here and the pools created before Start runs, so the first SortData call
    /// has lists to fill.
    /// </summary>
    private void Awake()
    {
        BtnListener();
        mTeamNameLists = new List<U_Result_DetailTeamName>();
        mInfoLists = new List<U_Result_DetailInfo>();
    }

    /// <summary>
    /// mSelectBtn is still null at this point, so SortData starts with mIsReverse false. The table
    /// opens sorted by team ascending, with the team header marked as selected and not reversed.
    /// </summary>
    private void Start()
    {
        m_TeamNameBtn.RefreshBtnStats(true, false);
        SortData(SortType.TeamName);
    }

    private void BtnListener()
    {
        m_TeamNameBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.TeamName);
        });
        m_FirstBloodBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.FristBlood);
        });
        m_KillBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Kill);
        });
        m_RevengeBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Revenge);
        });
        m_AssistsBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Assists);
        });
        m_RobBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Rob);
        });
        m_SPKillBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.SPKill);
        });
        m_GaveDamageBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.GaveDamage);
        });
        m_ReceivedDamageBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.ReceivedDamage);
        });
        m_RevivalBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Revival);
        });
        m_HitBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.HitRate);
        });
        m_ComboBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Combo);
        });
        m_PerisBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Peris);
        });
        m_PrecisionBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Precision);
        });
    }

    private void OnSortClick(SortType type)
    {
        SoundMgr.ClickSound();
        SortData(type);
    }

    public void SortData(U_Result_DetailPanel.SortType sortType)
    {
        // The latest list is picked up when it exists. When it is null, the list kept from an
        // earlier call is sorted instead. If neither exists, nothing changes, not even the button
        // state.
        if (U_BattleInfoInGame.BATTLE_DATA_LIST != null)
        {
            mSortData = U_BattleInfoInGame.BATTLE_DATA_LIST;
        }

        if (mSortData == null)
            return;

        if (mSelectBtn != null)
        {
            mSelectBtn.ClearStats();
        }

        U_Result_SortBtn target = null;

        // Direction only flips when a column was already selected and the same one is chosen
        // again. Any other column resets it to false. Example: Kill, Kill, Kill gives false, true,
        // false. That is descending, then ascending, then descending again for the stat columns.
        bool isReverse = mSelectBtn != null && sortType == mSelectType;
        mIsReverse = isReverse ? !mIsReverse : false;
        mSelectType = sortType;
        switch (sortType)
        {
            case SortType.TeamName:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    // The comparers read the mIsReverse field while sorting, so it must be set
                    // before Sort is called. Only the team order flips here. Players on the same
                    // team stay ordered by score, highest first, in both directions.
                    int teamValue = mIsReverse ? b.Team.CompareTo(a.Team) : a.Team.CompareTo(b.Team);
                    if (teamValue != 0)
                    {
                        return teamValue;
                    }
                    else
                    {
                        return b.Score.CompareTo(a.Score);
                    }
                });
                target = m_TeamNameBtn;
                break;
            case SortType.FristBlood:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.FirstKill.CompareTo(b.FirstKill) : b.FirstKill.CompareTo(a.FirstKill);
                });
                target = m_FirstBloodBtn;
                break;
            case SortType.Kill:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.Kills.CompareTo(b.Kills) : b.Kills.CompareTo(a.Kills);
                });
                target = m_KillBtn;
                break;
            case SortType.Revenge:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.RevengeCount.CompareTo(b.RevengeCount) : b.RevengeCount.CompareTo(a.RevengeCount);
                });
                target = m_RevengeBtn;
                break;
            case SortType.Assists:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.AssistKillCount.CompareTo(b.AssistKillCount) : b.AssistKillCount.CompareTo(a.AssistKillCount);
                });
                target = m_AssistsBtn;
                break;
            case SortType.Rob:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.RobCount.CompareTo(b.RobCount) : b.RobCount.CompareTo(a.RobCount);
                });
                target = m_RobBtn;
                break;
            case SortType.SPKill:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.SubWeaponKillCount.CompareTo(b.SubWeaponKillCount) : b.SubWeaponKillCount.CompareTo(a.SubWeaponKillCount);
                });
                target = m_SPKillBtn;
                break;
            case SortType.GaveDamage:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.GaveDamage.CompareTo(b.GaveDamage) : b.GaveDamage.CompareTo(a.GaveDamage);
                });
                target = m_GaveDamageBtn;
                break;
            case SortType.ReceivedDamage:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.ReceivedDamage.CompareTo(b.ReceivedDamage) : b.ReceivedDamage.CompareTo(a.ReceivedDamage);
                });
                target = m_ReceivedDamageBtn;
                break;
            case SortType.Revival:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    // Deaths is the one stat column whose default order is ascending. The player
                    // with the fewest deaths comes first until the header is clicked again.
                    return mIsReverse ? b.Deaths.CompareTo(a.Deaths) : a.Deaths.CompareTo(b.Deaths);
                });
                target = m_RevivalBtn;
                break;
            case SortType.HitRate:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.HitRate.CompareTo(b.HitRate) : b.HitRate.CompareTo(a.HitRate);
                });
                target = m_HitBtn;
                break;
            case SortType.Combo:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.MaxHitCombo.CompareTo(b.MaxHitCombo) : b.MaxHitCombo.CompareTo(a.MaxHitCombo);
                });
                target = m_ComboBtn;
                break;
            case SortType.Peris:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.PeriscopeUseCount.CompareTo(b.PeriscopeUseCount) : b.PeriscopeUseCount.CompareTo(a.PeriscopeUseCount);
                });
                target = m_PerisBtn;
                break;
            case SortType.Precision:
                mSortData.Sort((U_BattleInfoInGame.PlayerData a, U_BattleInfoInGame.PlayerData b) =>
                {
                    return mIsReverse ? a.WeaknessHitCount.CompareTo(b.WeaknessHitCount) : b.WeaknessHitCount.CompareTo(a.WeaknessHitCount);
                });
                target = m_PrecisionBtn;
                break;
        }
        // The previously selected button was cleared above. The new one is marked selected with
        // the current direction before the rows are redrawn.
        mSelectBtn = target;
        mSelectBtn.RefreshBtnStats(true, mIsReverse);
        RefreshUI();
    }

    private void RefreshUI()
    {
        if (mSortData == null)
            return;

        // Names, scores and colours come from U_BattleInfoBase.TotalList. With no U_BattleInfoBase
        // instance or an empty list, no row is drawn or updated.
        if (UGUISingleton<U_BattleInfoBase>.Instance == null || U_BattleInfoBase.TotalList.Count <= 0)
        {
            return;
        }

        int index = 0;
        foreach (var item in mSortData)
        {
            // Each sorted entry is matched to its BattleData by Account. An unmatched entry is
            // logged and skipped without advancing index, so later players move up and leave no
            // gap.
            BattleData data = U_BattleInfoBase.TotalList.Find(x => x.Account == item.Account);
            if (data == null)
            {
                DebugHelper.LogError("U_Result_DetailPanel, RefreshUI error, battle data is not found, account : " + item.Account);
                continue;
            }

            //Team
            if (mTeamNameLists.Count > index)
            {
                // Existing rows are overwritten in place. Sorting only rewrites text and colour
                // and does not create objects after the first pass.
                mTeamNameLists[index].RefreshName(data.Nickname, data.Score, data.TextColor);
            }
            else
            {
                U_Result_DetailTeamName teanName = uGUITools.AddPrefab(m_TeamNameList, m_TeamNamePrefab.gameObject).GetComponent<U_Result_DetailTeamName>();
                teanName.gameObject.SetActive(true);
                teanName.RefreshName(data.Nickname, data.Score, data.TextColor);
                mTeamNameLists.Add(teanName);
            }

            //Data
            if (mInfoLists.Count > index)
            {
                mInfoLists[index].Refresh(item);
            }
            else
            {
                U_Result_DetailInfo info = uGUITools.AddPrefab(m_InfoList, m_DetailInfoPrefab.gameObject).GetComponent<U_Result_DetailInfo>();
                info.SetActive(true);
                // Column widths are read from the header buttons only when a row is created. Rows
                // that are reused keep the widths they were given then.
                info.SetZoneSize(m_FirstBloodBtn.RectTrans.rect.width, m_KillBtn.RectTrans.rect.width, m_RevengeBtn.RectTrans.rect.width, m_AssistsBtn.RectTrans.rect.width, m_RobBtn.RectTrans.rect.width, m_SPKillBtn.RectTrans.rect.width, m_GaveDamageBtn.RectTrans.rect.width, m_ReceivedDamageBtn.RectTrans.rect.width, m_RevivalBtn.RectTrans.rect.width, m_HitBtn.RectTrans.rect.width, m_ComboBtn.RectTrans.rect.width, m_PerisBtn.RectTrans.rect.width, m_PrecisionBtn.RectTrans.rect.width);
                info.Refresh(item);
                mInfoLists.Add(info);
            }

            // Advances only after both the name row and the info row for this player are filled,
            // which keeps the two pools aligned by index.
            index++;
        }
    }
}
