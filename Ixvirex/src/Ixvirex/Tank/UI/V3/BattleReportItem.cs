/*
 * Fills one row of a virtually scrolled battle report list. The scroll component hands each row a
 * backing object through OnScrollPanelItemVirtualize, which keeps it as mReportData and, by its
 * Type, fills the attack or the defense layout. Each layout builds localized report and message
 * texts from the player and legion names, then gives the report text and the decoration image one
 * shared color. The delete button listener is added in Awake and removed in OnDestroy, and a click
 * passes whatever mReportData the row holds at that moment to onDeleteClick.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

namespace Ixvirex.Tank.UI.V3
{
    public class BattleReportItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        #region UI
        [SerializeField]
        private Image m_DecoImage;
        [SerializeField]
        private Text m_Report;
        [SerializeField]
        private Text m_Message;
        [SerializeField]
        private Text m_ReportTime;
        [SerializeField]
        private Button m_DeleteBtn;
        #endregion UI

        #region Const/Data
        /// <summary>
        /// Channel values are written on the 0–255 scale and divided by 255f, because Unity's Color
        /// expects 0–1.
        /// </summary>
        readonly Color RED = new Color(244 / 255f, 45 / 255f, 45 / 255f);
        readonly Color GREEN = new Color(168 / 255f, 255 / 255f, 0);
        readonly Color ORANGE = new Color(255 / 255f, 174 / 255f, 0);
        readonly Color BLUE = new Color(0, 234 / 255f, 255 / 255f);

        private BattleReportData mReportData;

        /// <summary>
        /// Receives the data of the row whose delete button was pressed; with no subscriber, a
        /// click does nothing.
        /// </summary>
        public Action<BattleReportData> onDeleteClick;
        #endregion Const/Data

        #region IUGUIVirtualScrollingTile
        /// <summary>
        /// Set from outside by the scrolling component and not read in this class.
        /// </summary>
        public int VirtualScrollItemIndex
        {
            get;
            set;
        }

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // An item that is not a BattleReportData leaves mReportData null and the texts
            // unchanged, so a later delete click passes null.
            mReportData = backingListItem as BattleReportData;

            if (mReportData == null)
                return;

            if (mReportData.Type == BattleReportPage.ReportType.Attack)
            {
                //被搶劫
                SetAttackReport();
            }
            else
            {
                //搶劫報告
                SetDefenseReport();
            }
            // The stored ReportTime goes through Utility.GetDateTime and is then shown in local
            // time, as two-digit month and day and a 24-hour time; the spaces inside the format
            // string are printed as written.
            DateTime dt = Utility.GetDateTime(mReportData.ReportTime).ToLocalTime();
            m_ReportTime.text = String.Format("{0:MM /dd  HH:mm}", dt);
        }

        #endregion IUGUIVirtualScrollingTile

        void Awake()
        {
            m_DeleteBtn.onClick.AddListener(OnDeleteClick);
           
        }

        void OnDestroy()
        {
            m_DeleteBtn.onClick.RemoveListener(OnDeleteClick);
        }

        /// <summary>
        /// Treats isLooterWin as three cases: 1, 0 and any other value. Only 1 picks the first
        /// summary key and the green color; 0 and every other value share the second summary and
        /// red. Names come from the looted side, with a legion prefix when one is set.
        /// </summary>
        private void SetAttackReport()
        {
            string name = GetName(mReportData.LootedName, mReportData.LootedLegion);

            string summary = mReportData.isLooterWin == 1 ? "loot073" : "loot074";  // 我的英勇戰鬥為自己獲得了大量的資源， 可惜我的城堡仍然在被攻擊。 / 我四肢全身被打到稀爛回家醒過來剛好看到他的電腦螢幕，他說: "聽證會上見罷。"

            if (mReportData.isLooterWin == 1)
            {
                //獲得資源
                m_Report.text = string.Format(Localization2.Localize("loot053"), name, mReportData.LootScore);       //您的 {0} 進攻您，在戰鬥中失敗了！有 {1} 個物品被偉大的您毫不費力的奪走了！
            }
            else if (mReportData.isLooterWin == 0)
            {
                //敗北
                m_Report.text = string.Format(Localization2.Localize("loot052"), name);
            }
            else
            {
                //攻其不備
                m_Report.text = string.Format(Localization2.Localize("loot097"), name);
            }

            // The summary text is formatted with the same name plus the winner's message.
            m_Message.text = string.Format(Localization2.Localize(summary), name, mReportData.WinnerMessage);

            Color color = mReportData.isLooterWin == 1 ? GREEN : RED;
            m_Report.color = color;
            m_DecoImage.color = color;
        }

        /// <summary>
        /// Unlike the attack layout, this one splits only on isLooterWin == 1 versus everything
        /// else, so a 0 and any other value both read as a successful defense.
        /// </summary>
        private void SetDefenseReport()
        {
            // The looter name always gets its legion prefix when one exists.
            string looName = GetName(mReportData.LooterName, mReportData.LooterLegion);


            // The looted name stays bare unless the report involves a friend, and it appears in
            // the text only in the friend branch.
            string lootedName = mReportData.LootedName;
            if (mReportData.isFriend)
            {
                lootedName = GetName(mReportData.LootedName, mReportData.LootedLegion);
            }
            if (mReportData.isLooterWin == 1)
            {
                if (mReportData.isFriend)
                {
                    m_Report.text = string.Format(Localization2.Localize("loot057"), looName, lootedName, mReportData.LootScore);      //您和盟友的 {0} 和 {1} 合作進攻了我們城市！防守失敗，有遺失了 {2} 個資源！
                }
                else
                {
                    m_Report.text = string.Format(Localization2.Localize("loot055"), looName, mReportData.LootScore);                  //您的防守 {0} 已被敲門的聲音吵醒。他打開房門時，一把抓住了他並且打昏了他。你損失了 {1} 個資源。
                }
                m_Message.text = string.Format(Localization2.Localize("loot072"), looName, mReportData.WinnerMessage);                  //{0} 在戰鬥中表現異常出色，簡直就像與你並肩作戰一樣：{1}
            }
            else
            {
                m_Report.text = string.Format(Localization2.Localize("loot056"), looName);                                              //您的防守 {0} 擊退了入侵者。
                m_Message.text = string.Format(Localization2.Localize("loot075"), looName, mReportData.WinnerMessage);                  //{0} 致歉道: "對不起長官。 值班時我渾渾噩噩的。請重新指派任務給我"
            }

            // Color rules, checked in order: looter won with a friend means ORANGE, looter won
            // alone means RED, and any other outcome means GREEN.
            Color color;
            if (mReportData.isLooterWin == 1 && mReportData.isFriend)
            {
                color = ORANGE;
            }
            else if (mReportData.isLooterWin == 1)
            {
                color = RED;
            }
            else
            {
                color = GREEN;
            }
            m_Report.color = color;
            m_DecoImage.color = color;
        }

        /// <summary>
        /// Puts the legion in square brackets before the name. For example, name "Rex" and legion
        /// "Iron" give "[Iron] Rex"; a null or empty legion returns the name unchanged.
        /// </summary>
        string GetName(string name, string legion)
        {
            string str;
            if (string.IsNullOrEmpty(legion))
            {
                str = name;
            }
            else
            {
                str = string.Format("[{0}] {1}", legion, name);
            }
            return str;
        }

        private void OnDeleteClick()
        {
            if (onDeleteClick != null)
            {
                onDeleteClick(mReportData);
            }
        }
    }
}
