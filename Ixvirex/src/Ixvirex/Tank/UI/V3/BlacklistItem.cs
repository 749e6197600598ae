namespace Ixvirex.Tank.UI.V3
{
    using System;
    using UnityEngine;
    using UGUI = UnityEngine.UI;

    /// <summary>
    /// Row of the virtualized blacklist; the scroll panel reuses one instance for many blocked
    /// players, so it keeps only the player it was last bound to.
    /// </summary>
    public class BlacklistItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField] private UGUI.Text m_Nickname;
        [SerializeField] private UGUI.Image m_Country;
        [SerializeField] private UGUI.Image m_Rank;
        [SerializeField] private UGUI.Button m_PeaceBtn;

        private BlacklistData mData = null;

        /// <summary>Set by BlacklistPage after each Virtualize; the peace button unblocks the player.</summary>
        public Action<BlacklistData> onPeaceClick = null;

        #region IUGUIVirtualScrollingTile
        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            mData = backingListItem as BlacklistData;
            if (mData == null)
                return;

            // A legion name becomes a bracketed prefix, as in the other community rows.
            m_Nickname.text = string.IsNullOrEmpty(mData.LegionName) ? mData.Nickname : string.Format("[{0}] {1}", mData.LegionName, mData.Nickname);
            UGUISpriteTool.ChangerSprite(m_Country, mData.Country);
            UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + mData.Level.ToString("00"));
            m_Rank.SetNativeSize();
        }
        #endregion

        private void Awake()
        {
            m_PeaceBtn.onClick.AddListener(OnPeaceClick);
        }

        private void OnDestroy()
        {
            m_PeaceBtn.onClick.RemoveListener(OnPeaceClick);
        }

        private void OnPeaceClick()
        {
            if (onPeaceClick != null)
                onPeaceClick(mData);
        }
    }
}
