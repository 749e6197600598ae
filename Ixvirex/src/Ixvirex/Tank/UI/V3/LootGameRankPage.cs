/*
 * Shows a leaderboard list by pointing the clip helper at the drag panel and virtualizing the
 * given rows into it.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using System.Collections.Generic;

    public class LootGameRankPage : MonoBehaviour
    {
        [SerializeField]
        UGUIClipHelpper m_Cliper;
        [SerializeField]
        RectTransform m_DargPanel;

        public void Refresh(List<LootGameRankItemData> list)
        {
            m_Cliper.content = m_DargPanel;
            m_Cliper.Virtualize(list, true);
        }
    }
}
