/*
 * Drives a daily activity progress track. Refresh parses and sorts the reward thresholds. From the
 * current points it works out how many segments are filled, how far the track scrolls and which
 * reward widgets to show. FindTotalMove gives the span of the segment that holds the current
 * points, and mTankNowPointValue turns that span into a partial fill. Reward widgets are cached in
 * a list created in Start and reused across refreshes, while the gift panel methods pass reward
 * lists to the shared gift list panel and toggle its visibility.
 */
namespace Ixvirex.Tank.UI.V3
{
    using DaikonForge.Tween.Components;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class U_DailyActUI : UGUISingleton<U_DailyActUI>
    {
        [SerializeField] private ScrollRect m_ScrollRect;
        [SerializeField] private RectTransform m_ProgressTrans;
        [SerializeField] private RectTransform m_ProgressFill;
        [SerializeField] private CountdownText m_TimeText;
        [SerializeField] private RectTransform m_RewardItemZone;
        [SerializeField] private GameObject m_DailyActRewardItem;
        [SerializeField] private TankAni m_TankInfo;
        [SerializeField] private U_DailyActGiftListPanel m_DailyActGiftListPanel;
        [SerializeField] private Text m_TitleText;
        private List<U_DailyActRewardItem> m_DailyActRewardList;
        /// <summary>
        /// Width of one reward segment; the fill length, track length and scroll offset are all
        /// multiples of it.
        /// </summary>
        private float mWidth = 420f;
        private int mNowActiveDailyNum = 2;
        private int mNowActValue;
        public int FinalActValue;
        /// <summary>
        /// While true, the next Refresh scrolls the track by one segment per reached reward and
        /// then clears the flag, so later refreshes keep the current scroll position.
        /// </summary>
        public bool LockTankPostion = true;
        private int mMoveTotalPoint;
        private int mMovePoint;
        public int ShowTankMsgActNum;
        private int mShowRewardNum;

        [Serializable]
        public class TankAni
        {
            public RectTransform TankImg;
            public TweenVector3Property GoTween;
            public TweenVector3Property StopTween;
            public Text ActNum;
        }

        public int NowActValue
        {
            get
            {
                return mNowActValue;
            }
        }

        /// <summary>
        /// Share of the current segment already covered. It returns 0 while FinalActValue is 0, as
        /// before any Refresh, instead of dividing by a total that is not yet set.
        /// </summary>
        private float mTankNowPointValue
        {
            get
            {
                return FinalActValue == 0 ? 0f : (float)mMovePoint / (float)mMoveTotalPoint;
            }
        }

        public int ShowRewardNum
        {
            get
            {
                return mShowRewardNum;
            }
        }

        /// <summary>
        /// Refresh and OpenGiftRewardPanel both use this list, so they need Start to have run
        /// first.
        /// </summary>
        private void Start()
        {
            m_DailyActRewardList = new List<U_DailyActRewardItem>();
        }

        public void OpenGiftRewardPanel(int active)
        {
            // Matches against widgets filled by an earlier Refresh; with no matching threshold the
            // panel stays closed.
            var targetItem = m_DailyActRewardList.Find(i => i.Data.Activity == active);
            if (targetItem != null)
            {
                m_DailyActGiftListPanel.IsVisible = true;
                m_DailyActGiftListPanel.Open(targetItem.Data.Rewards, true);
            }
        }

        public void OpenGiftListPanel(List<DailyActRewardItem> list)
        {
            if (list == null)
            {
                return;
            }
            m_DailyActGiftListPanel.IsVisible = true;
            m_DailyActGiftListPanel.Open(list, false);
        }

        public void CloseGiftListPanel()
        {
            m_DailyActGiftListPanel.IsVisible = false;
        }

        /// <param name="rewards">Ref to Daytask <post cref="DailyActReward" /></param>
        public void Refresh(int activity, int timeLeft, List<object> rewards)
        {
            var reaminTime = System.DateTime.Today.AddSeconds(timeLeft);
            m_TimeText.Countdown(timeLeft);
            mNowActiveDailyNum = activity;
            m_TitleText.text = Localization2.GetLang("mis022") + " " + activity;
            var list = DailyActReward.Parse(rewards);
            if (list != null)
            {
                int index = 0;
                // Counts the thresholds already reached, and the same count serves as index, the
                // number of full segments; thresholds 20, 40, 60 with activity 30 give 1.
                mShowRewardNum = 0;
                var achieveList = list.FindAll(i =>
                {
                    return mNowActiveDailyNum >= i.Activity;
                });
                if (achieveList != null)
                {
                    mShowRewardNum = achieveList.Count;
                }
                index = mShowRewardNum;
                // Ascending order makes FindTotalMove take the nearest threshold above as the
                // segment end, and lets the widget loop fill slots left to right.
                list.Sort((a, b) =>
                {
                    return a.Activity.CompareTo(b.Activity);
                });

                var nextAct = list.Find(i => i.Activity > activity);
                if (nextAct != null)
                {
                    FinalActValue = nextAct.Activity;
                }
                else
                {
                    FinalActValue = activity;
                }
                int prevPoint = 0;
                // With thresholds 20, 40, 60 and activity 30 the segment runs from 20 to 40: the
                // total is 20, mMovePoint is 10 and the fraction is 0.5.
                mMoveTotalPoint = FindTotalMove(list, activity, out prevPoint);
                int offsetPoint = activity - prevPoint;
                mMovePoint = offsetPoint;
                mNowActValue = activity;
                m_TankInfo.ActNum.text = activity.ToString();
                // Shows the reached rewards plus two more, never more than the list holds; with 1
                // reached out of 3 this gives 3.
                int totalRepNum = mShowRewardNum == 0 ? 2 : mShowRewardNum + 2;
                totalRepNum = list.Count > totalRepNum ? totalRepNum : list.Count;
                float prgFill;
                // A fraction of 1 (activity on a threshold or past all of them) is already counted
                // in index, so no partial segment is added; otherwise 0.5 * 420 + 1 * 420 = 630.
                if (mTankNowPointValue == 1)
                {
                    prgFill = index * mWidth;
                }
                else
                {
                    prgFill = mTankNowPointValue * mWidth + (index * mWidth);
                }
                m_ProgressFill.sizeDelta = new Vector2(prgFill, m_ProgressFill.sizeDelta.y);
                if (LockTankPostion)
                {
                    m_ProgressTrans.anchoredPosition = new Vector2(-mWidth * index, 0);
                    LockTankPostion = false;
                }
                m_ProgressTrans.sizeDelta = new Vector2(mWidth * totalRepNum, 18);

                // Slots reuse cached widgets by index, and the prefab is instantiated only for
                // slots that do not exist yet.
                for (int i = 0; i < totalRepNum; i++)
                {
                    if (list.Count <= i)
                    {
                        return;
                    }
                    U_DailyActRewardItem current = null;
                    if (m_DailyActRewardList.Count > i)
                    {
                        current = m_DailyActRewardList[i];
                    }
                    else
                    {
                        current = uGUITools.AddPrefab(m_RewardItemZone, m_DailyActRewardItem).GetComponent<U_DailyActRewardItem>();
                        m_DailyActRewardList.Add(current);
                    }
                    if (current != null)
                    {
                        current.Refresh(list[i]);
                    }
                    else
                    {
                        Debug.LogError("U_DailyActRewardItem Is Null", gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// 當前欲達到的 Progress 量
        /// </summary>
        private int FindTotalMove(List<DailyActReward> actRewards, int activity, out int prevPoint)
        {
            // Returns the first listed threshold at or above activity minus the largest threshold
            // below it, which is also written to prevPoint (0 if there is none). When no threshold
            // reaches activity, activity itself closes the segment, so thresholds 20, 40, 60 with
            // activity 70 give 70 - 60 = 10.
            prevPoint = 0;
            int result = 0;
            if (actRewards != null)
            {
                for (int i = 0; i < actRewards.Count; i++)
                {
                    if (result == 0 && actRewards[i].Activity >= activity)
                    {
                        result = actRewards[i].Activity;
                    }
                    else if (actRewards[i].Activity < activity)
                    {
                        if (prevPoint < actRewards[i].Activity)
                        {
                            prevPoint = actRewards[i].Activity;
                        }
                    }
                }
            }
            return (result == 0 ? activity : result) - prevPoint;
        }

        private int FindFinalActValue(List<DailyActReward> actRewards)
        {
            // Returns the largest threshold, or 0 for an empty list.
            int result = 0;
            for (int i = 0; i < actRewards.Count; i++)
            {
                if (actRewards[i].Activity > result)
                {
                    result = actRewards[i].Activity;
                }
            }
            return result;
        }
    }
}
