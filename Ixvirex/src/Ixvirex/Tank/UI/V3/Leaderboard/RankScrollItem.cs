/*
 * One row of the virtualized rank list. The scroll panel gives it a RankData through
 * OnScrollPanelItemVirtualize. If the entry is still a placeholder, a coroutine shows a spinner
 * until Rank's reply marks it ready, then draws the flag, level icon, name and score. Each call
 * also reports the row index to the Leaderboard's Rank tab so it can page in more data. Clicking
 * another player's row sends rank_player_info.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using UnityEngine;
    using UnityEngine.UI;
    using Ixvirex.Networking;
    using UnityEngine.EventSystems;
    using Ixvirex.Tank.UI.Leaderboard;
    using System.Collections;

    public class RankScrollItem : MonoBehaviour, IPointerClickHandler, IUGUIVirtualScrollingTile
    {
        [SerializeField]
        UGUISpriteScriptable FlagRank;

        public Image Flag;

        public Image Level;

        public Image Loading;

        public Text Rank;

        public Text Name;

        public Text Score;

        RankData mData;

        Rank mRank;

        /// <summary>
        /// Set on the first virtualize call, after which mRank is cached; clicks before that are
        /// ignored.
        /// </summary>
        bool mGetRank = false;

        public int VirtualScrollItemIndex { get; set; }

        void Update()
        {
            if (Loading.enabled)
            {
                Loading.transform.Rotate(-Vector3.forward * 200f * Time.deltaTime, Space.Self);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The name check skips clicks on the player's own row.
            if (mGetRank &&
                mRank.CanClick &&
                mData != null &&
                mData.Name != Client.Instance.SessionInfo.InfoUI.Nickname)
            {
                SoundMgr.ClickSound();
                
                string socketCmd = string.Format("rank_player_info [\"{0}\"]", mData.Name);

                NetworkManager.Instance.WriteSocket(socketCmd);
            }
        }

        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // Stops any wait left over from the entry this row showed before reuse, so stale data
            // is not drawn into it.
            StopAllCoroutines();

            // The row index is 0-based, so index 0 shows "#1".
            Rank.text = Leaderboard.GetRankString(this.VirtualScrollItemIndex + 1);

            mData = (RankData)backingListItem;

            if (mData.IsReady)
            {
                UpdateData();
            }
            else
            {
                StartCoroutine(CoDelayUpdateData());
            }

            if (!mGetRank)
            {
                mGetRank = true;
                mRank = MonoSingleton<Leaderboard>.Instance.RankTab;
            }

            mRank.UpdateItemIndex(this.VirtualScrollItemIndex);
        }

        void UpdateData()
        {
            Flag.sprite = FlagRank.GetSpritePNG(mData.Flag, "OT", true);
            // The level sprite name is zero-padded to two digits, so level 7 asks for lv_07.
            Level.sprite = FlagRank.GetSpritePNG(@"lv_" + mData.Rank.ToString("00"), "lv_01", true);
            Rank.text = Leaderboard.GetRankString(this.VirtualScrollItemIndex + 1);

            // A tag, when present, is prefixed in brackets: tag ABC and name Foo give "[ABC] Foo".
            if (string.IsNullOrEmpty(mData.Tag))
            {
                Name.text = mData.Name;
            }
            else
            {
                Name.text = string.Format("[{0}] {1}", mData.Tag, mData.Name);
            }

            Score.text = mData.Score.ToString();

            LoadingAnimation(false);     
        }

        IEnumerator CoDelayUpdateData()
        {
            LoadingAnimation(true);

            // Checks readiness once per frame, reading mData on each pass.
            while (!mData.IsReady)
            {
                yield return 0;
            }
            UpdateData();
        }

        /// <summary>
        /// The spinner and the row content are never shown together.
        /// </summary>
        void LoadingAnimation(bool b)
        {
            Utility.SetActive(Loading, b);
            Utility.SetActive(Flag, !b);
            Utility.SetActive(Level, !b);
            Utility.SetActive(Rank, !b);
            Utility.SetActive(Name, !b);
            Utility.SetActive(Score, !b);
        }
    }
}
