/*
 * One cell of the lucky-bag reward list, pooled by InboxLuckyBagUI. Show and Hide toggle the
 * GameObject and mirror that in isActive, which the pool uses to find free cells. SetInfo switches
 * between two layouts: a driver layout with portrait, localized name and rank stars, and an item
 * layout with icon and either a day count or a quantity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Inbox Lucky Bag Item
    /// </summary>
    public class InboxLuckyBagItem : MonoBehaviour
    {
        [SerializeField] private uGUILoadTankIcon m_ItemIconLoader;
        [SerializeField] private uGUILoadDriverFigure m_DriverLoader;
        [SerializeField] private GameObject m_RankStar;
        [SerializeField] private Text m_ItemName;
        [SerializeField] private Image[] m_FullStar;

        #region properties
        /// <summary>
        /// False after Awake and Hide, true after Show. InboxLuckyBagUI reuses only cells where it
        /// is false.
        /// </summary>
        public bool isActive
        {
            set;
            get;
        }
        #endregion

        #region Unity fun
        private void Awake()
        {
            isActive = false;
        }
        #endregion

        #region public func
        public void Show()
        {
            gameObject.SetActive(true);
            isActive = true;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            isActive = false;
        }

        public void SetInfo(string iconID, int num, bool isShowDay, bool isDriver)
        {        
            m_RankStar.SetActive(isDriver);
            m_DriverLoader.DriverImage.enabled = isDriver;
            m_ItemIconLoader.SelfImage.enabled = !isDriver;
            if (isDriver)
            {
                m_DriverLoader.LoadFigure(iconID, new Vector2(120, 140));
                m_ItemName.text = dfGuiTools.GetLang(iconID);
                SetRankStar(CommonTools.GetDriverStar(iconID)); 
            }
            else 
            {
                m_ItemIconLoader.LoadFigure(iconID, new Vector2(120, 120));
                // Here num is the day count, filling a {0} placeholder in the combined localized
                // format string. Otherwise num is the quantity, so 3 gives "X 3".
                if (isShowDay)
                {
                    string strDay = "[color #ffee00](" + dfGuiTools.GetLang("inf096") + ")";
                    m_ItemName.text = string.Format(dfGuiTools.GetLang(iconID) + "\\n" + strDay, num);
                }
                else
                    m_ItemName.text = "X " + num;
            }
        }

        /// <summary>
        /// Enables the first starNum star images: 3 with five images lights indices 0 to 2, and a
        /// count above the array length lights them all.
        /// </summary>
        private void SetRankStar(int starNum)
        {
            for (int i = 0; i < m_FullStar.Length; i++)
            {
                m_FullStar[i].enabled = (i < starNum);
            }
        }
        #endregion
    }
}
