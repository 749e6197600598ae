/*
 * Tab button that keeps the announcement it stands for and shows that announcement's TabText as
 * its caption; SetAnnounceData fills both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 公告分頁按鈕
    /// </summary>
    public class AnnounceTab : MonoBehaviour
    {
        /// <summary>
        /// 渲染此按鈕時，所需要的公告資料。
        /// </summary>
        public AnnounceData AnnounceData;

        [SerializeField]
        private Text m_Title;


        public void SetAnnounceData(AnnounceData data)
        {
            AnnounceData = data;
            m_Title.text = data.TabText;
        }
    }
}
