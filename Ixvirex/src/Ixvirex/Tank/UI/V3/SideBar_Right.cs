/*
 * Runs the right-hand sidebar, whose buttons open news, missions, daily bonus and rewards, and
 * whose badge images show pending items. SetNotify records one pending flag, turns its badge on or
 * off, and may open the sidebar at once through CheckNotify. The sidebar opens only while the
 * panel tween is hidden and the pop-up stack is not empty with GAME_MODE_UI as its last item. The
 * three flags are kept so that CheckNotify can decide from all of them together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SideBar_Right : Sidebar {

        public enum NotifyType
        {
            News,
            Mission,
            DailyBonus,
            Reward
        }

        #region UI
        [SerializeField]
        private Button m_NewsBtn;
        [SerializeField]
        private Button m_MissionBtn;
        [SerializeField]
        private Button m_DailyBonusBtn;
        [SerializeField]
        private Button m_RewardBtn;
        [SerializeField]
        private Image  m_MissionNotifyImg;
        [SerializeField]
        private Image  m_DailyBonusNotifyImg;
        [SerializeField]
        private Image  m_RewardNotifyImg;

        #endregion UI

        #region Const/Data
        private bool mMissionNotify;
        private bool mDailyNotify;
        private bool mRewardNotify;

        #endregion Const/Data

        protected override void Start()
        {
            base.Start();
            // When the session's BlackAccount is set, the news button is hidden and gets no click
            // listener.
            if (Client.Instance.SessionInfo.BlackAccount)
            {
                Utility.SetActive(m_NewsBtn, false);
            }
            else
            {
                m_NewsBtn.onClick.AddListener(NewsBtn_Click);
            }
            m_MissionBtn.onClick.AddListener(MissionBtn_Click);
            m_DailyBonusBtn.onClick.AddListener(DailyBonusBtn_Click);
            m_RewardBtn.onClick.AddListener(RewardBtn_Click);
        }

        /// <summary>
        /// The News value matches no case, so it changes no flag or badge, but it still reaches the
        /// auto-open check below.
        /// </summary>
        public void SetNotify(NotifyType notify,bool haveNotify)
        {
            switch (notify)
            {
                case NotifyType.Mission:
                    mMissionNotify = haveNotify;
                    Utility.SetActive(m_MissionNotifyImg, mMissionNotify);
                    break;
                case NotifyType.DailyBonus:
                    mDailyNotify = haveNotify;
                    Utility.SetActive(m_DailyBonusNotifyImg, mDailyNotify);
                    break;
                case NotifyType.Reward:
                    mRewardNotify = haveNotify;
                    Utility.SetActive(m_RewardNotifyImg, mRewardNotify);
                    break;
            }
            if (!SidebarPanelTween.CurrentStateIsShow && !UIPanelManager.PopItemsIsEmpty && UIPanelManager.CheckPopItemIsLast(UIEnum.UI.GAME_MODE_UI))
            {
                CheckNotify();
            }
        }

        /// <summary>
        /// Opens the sidebar when any of the three flags is set, and marks the panel tween as shown
        /// so repeated notifications do not open it again.
        /// </summary>
        public void CheckNotify()
        {
            if (mMissionNotify || mDailyNotify || mRewardNotify)
            {
                SideBtn_Click();
                SidebarPanelTween.CurrentStateIsShow = true;
            }
        }

        /// <summary>
        /// Hides the panel and the arrow only when the panel tween reports it is shown, passing
        /// false to both Hide calls.
        /// </summary>
        public void HideUI()
        {
            if (SidebarPanelTween.CurrentStateIsShow)
            {
                SidebarPanelTween.Hide(false);
                SidebarArrowTween.Hide(false);
            }
        }
    }
}
