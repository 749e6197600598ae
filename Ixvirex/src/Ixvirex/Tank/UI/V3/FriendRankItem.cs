/*
 * Binds one friend-ranking tile from a FriendRankData entry. It shows the rank as "#" plus the
 * index, the name with an optional bracketed legion tag, the score, and the country and level
 * sprites. The scroll helper calls OnScrollPanelItemVirtualize on each reuse, and an entry of
 * another type leaves the previous contents shown.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendRankItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField] private UGUI.Text m_Index;
        [SerializeField] private UGUI.Text m_Nickname;
        [SerializeField] private UGUI.Text m_Score;
        [SerializeField] private UGUI.Image m_Country;
        [SerializeField] private UGUI.Image m_Rank;

        private FriendRankData mRankData;

        #region IUGUIVirtualScrollingTile
        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            mRankData = backingListItem as FriendRankData;

            if (mRankData == null)
                return;



            string nickName;
            if (string.IsNullOrEmpty(mRankData.LegionName))
                nickName = mRankData.Nickname;
            else
                nickName = string.Format("[{0}] {1}", mRankData.LegionName, mRankData.Nickname);

            m_Index.text = "#" + mRankData.Index;
            m_Nickname.text = nickName;
            m_Score.text = mRankData.Score.ToString();

            UGUISpriteTool.ChangerSprite(m_Country, mRankData.Country);
            // Level 7 maps to sprite "lv_07", and SetNativeSize then resizes the image to that
            // sprite.
            UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + mRankData.Level.ToString("00"));
            m_Rank.SetNativeSize();
        }
        #endregion
    }
}
