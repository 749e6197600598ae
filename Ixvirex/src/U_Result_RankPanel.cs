/*
 * Result-screen ranking table with five sortable column buttons. A click calls SortData, which
 * captures U_BattleInfoBase.TotalList once it has entries and runs BattleSort.Sort on it. It then
 * sorts the list in place by the chosen column, flips direction on repeat clicks and moves the
 * selected look to the clicked button. RefreshUI then pushes each entry into a U_Result_PlayerInfo
 * row. Rows are created from the prefab when needed and reused on later sorts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class U_Result_RankPanel : UGUIContainer
{
    [SerializeField]
    private U_Result_SortBtn m_RankBtn;
    [SerializeField]
    private U_Result_SortBtn m_TeamBtn;
    [SerializeField]
    private U_Result_SortBtn m_ScoreBtn;
    [SerializeField]
    private U_Result_SortBtn m_KillBtn;
    [SerializeField]
    private U_Result_SortBtn m_DeadBtn;

    [SerializeField]
    private RectTransform m_PVP_InfoPanel;
    [SerializeField]
    private RectTransform m_TVT_InfoPanel;
    [SerializeField]
    private GameObject m_Result_PlayerInfo;

    /// <summary>
    /// Rows in display order; row i shows mSortData[i].
    /// </summary>
    private List<U_Result_PlayerInfo> m_PlayerInfoList;
    /// <summary>
    /// Captured once from TotalList and sorted in place by each SortData call.
    /// </summary>
    private List<BattleData> mSortData;

    public enum SortType
    {
        None = 0,
        Rank,
        TeamName,
        Score,
        Kill,
        Dead
    }

    private U_Result_SortBtn mSelectBtn;
    /// <summary>
    /// Column of the last sort, compared with the next click.
    /// </summary>
    private SortType mSelectType;
    //是否逆序
    private bool mIsReverse;
    /// <summary>
    /// Stays false until TotalList has entries, so earlier calls retry the capture.
    /// </summary>
    private bool mGetDataComplete;

    private void Start()
    {
        m_PlayerInfoList = new List<U_Result_PlayerInfo>();

        mGetDataComplete = false;

        BtnAddListener();
    }

    private void BtnAddListener()
    {
        m_KillBtn.Btn.onClick.AddListener(() => {
            OnSortClick(SortType.Kill);
        });

        m_ScoreBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Score);
        });

        m_TeamBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.TeamName);
        });

        m_RankBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Rank);
        });

        m_DeadBtn.Btn.onClick.AddListener(() =>
        {
            OnSortClick(SortType.Dead);
        });
    }

    private void OnSortClick(SortType type)
    {
        SoundMgr.ClickSound();
        SortData(type);
    }

    /// <summary>
    /// 排序方法
    /// </summary>
    /// <param name="sortType">SortType(需要排序的類型)</param>
    public void SortData(SortType sortType)
    {
        // Later calls skip this and keep sorting the captured list.
        if(!mGetDataComplete && U_BattleInfoBase.TotalList.Count > 0)
        {
            mGetDataComplete = true;
            mSortData = U_BattleInfoBase.TotalList;
        }

        if(mSortData != null)
        {
            //排序成固定格式()
            BattleSort.Sort(mSortData);

            U_Result_SortBtn currentBtn = null;

            // Repeating the last column toggles mIsReverse; a new column, or the first sort while
            // mSelectBtn is null, resets it. E.g. Score, Score, Kill gives false, true, false.
            bool isSame = mSelectBtn != null && sortType == mSelectType;
            mIsReverse = isSame ? !mIsReverse : false;
            mSelectType = sortType;

            switch (sortType)
            {
                case SortType.Rank:
                    //自己排序
                    mSortData.Sort((a,b) => 
                    {
                        // Rank ascends by default and descends when reversed.
                        return mIsReverse ? 
                        b.Rank.CompareTo(a.Rank) : a.Rank.CompareTo(b.Rank);
                    });

                    currentBtn = m_RankBtn;
                    break;

                case SortType.TeamName:
                    //自己排序
                    mSortData.Sort((a, b) =>
                    {
                        // This column sorts by Nickname with culture-aware comparison, descending
                        // by default and ascending when reversed.
                        return mIsReverse ?
                        a.Nickname.CompareTo(b.Nickname) : b.Nickname.CompareTo(a.Nickname);
                    });

                    currentBtn = m_TeamBtn;
                    break;

                case SortType.Score:
                    //自己排序
                    mSortData.Sort((a, b) =>
                    {
                        // Highest score first by default, lowest first when reversed.
                        return mIsReverse ?
                        a.Score.CompareTo(b.Score) : b.Score.CompareTo(a.Score);
                    });

                    currentBtn = m_ScoreBtn;
                    break;

                case SortType.Kill:
                    //自己排序
                    mSortData.Sort((a, b) =>
                    {
                        // Most kills first unless reversed.
                        return mIsReverse ?
                        a.Kills.CompareTo(b.Kills) : b.Kills.CompareTo(a.Kills);
                    });

                    currentBtn = m_KillBtn;
                    break;

                case SortType.Dead:
                    //自己排序
                    mSortData.Sort((a, b) =>
                    {
                        // Deaths run the other way: fewest first by default.
                        return mIsReverse ?
                        b.Deaths.CompareTo(a.Deaths) : a.Deaths.CompareTo(b.Deaths);
                    });

                    currentBtn = m_DeadBtn;
                    break;
            }

            //清除上次排序
            if(mSelectBtn != null)
                mSelectBtn.ClearStats();

            // The clicked button becomes the remembered selection, with its arrow flipped when
            // reversed.
            mSelectBtn = currentBtn;
            currentBtn.RefreshBtnStats(true, mIsReverse);

            RefreshUI();
        }
        else
        {
            Debug.LogError("List<BattleData> IS NULL");
        }
    }

    /// <summary>
    /// 刷新玩家排序UI
    /// </summary>
    private void RefreshUI()
    {
        if(mSortData != null)
        {
            int index = 0;
            foreach(BattleData data in mSortData)
            {
                // Rows are reused by position; rows past the data count keep their old content.
                if (m_PlayerInfoList.Count > index)
                {
                    m_PlayerInfoList[index].Refresh(data);
                }
                else
                {
                    // When a row must be created, Melee parents it under the PVP panel and hides
                    // the TVT panel; any other mode does the reverse.
                    bool isPVP = (MainGame.InGameMode == GameMode.Melee);
                    RectTransform curObj = null;
                    curObj = isPVP ? m_PVP_InfoPanel : m_TVT_InfoPanel;
                    uGUITools.SetActive(m_PVP_InfoPanel, isPVP);
                    uGUITools.SetActive(m_TVT_InfoPanel, !isPVP);

                    GameObject obj = uGUITools.AddPrefab(curObj, m_Result_PlayerInfo);
                    U_Result_PlayerInfo info = obj.GetComponent<U_Result_PlayerInfo>();
                    obj.SetActive(true);
                    info.Refresh(data);
                    m_PlayerInfoList.Add(info);
                }

                index++;
            }
        }
        else
        {
            Debug.LogError("List<BattleData> IS NULL");
        }
    }

    private List<BattleData> GetTestData()
    {
        List<BattleData> tmpList = new List<BattleData>();

        return tmpList;
    }
}
