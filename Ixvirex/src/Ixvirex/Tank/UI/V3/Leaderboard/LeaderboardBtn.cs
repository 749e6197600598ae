/*
 * One selection button for a single leaderboard board. While a request is pending, Leaderboard
 * calls WaitforRefresh, and Update spins the loading icon. Refresh then applies the parsed data:
 * board sprite, name, next-game time, and a live countdown to the finish time. On click, it sets
 * at most one of Leaderboard's ShowReward or ShowHint flags and sends the board's socket command.
 * The reply reaches Leaderboard.OnRankData, which reads those flags.
 */
namespace Ixvirex.Tank.UI.V3.Leaderboard
{
    using Ixvirex.Networking;
    using Ixvirex.Tank.UI.Leaderboard;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    [NullCheckable]
    public class LeaderboardBtn : MonoBehaviour
    {
        [SerializeField]
        Sprite HighScoreSprite;
        [SerializeField]
        Sprite GlobalSprite;
        [SerializeField]
        Sprite[] GroupSprites;
        [SerializeField]
        Button SelectBtn;
        [SerializeField]
        Image LoadingSprite;
        [SerializeField]
        Text NextGameTime;
        [SerializeField]
        Text Name;
        [SerializeField]
        Text DisqualifyLabel;
        [SerializeField]
        CountdownText CountdownText;
        [SerializeField]
        Image RewardHintSprite;
        [SerializeField]
        Image LeaderboardSprite;

        /// <summary>
        /// Holds the data from the last Refresh; it is null before the first refresh or after a
        /// null one, and clicks do nothing while it is null.
        /// </summary>
        LeaderboardData mData = null;

        void Start()
        {
            SelectBtn.onClick.AddListener(SelectBtn_Click);
        }

        void SelectBtn_Click()
        {
            SoundMgr.ClickSound();

            if (mData != null)
            {
                // Found through the parent hierarchy, so the button must sit under the Leaderboard
                // object.
                var leaderboard = GetComponentInParent<Leaderboard>();

                // A visible reward marker takes precedence: the reward overlay is requested and
                // the marker is hidden until the next Refresh. Otherwise, a qualified group board
                // whose id differs from the stored RECENT_GROUP_ID gets a one-time hint naming its
                // league. The id is stored so the same group is not hinted again.
                if (RewardHintSprite.gameObject.activeInHierarchy)
                {
                    leaderboard.ShowReward = true;
                    RewardHintSprite.gameObject.SetActive(false);
                }
                else if (mData is GroupLeaderboardData &&
                        mData.IsQualified && 
                        AccountPrefs.GetString(Leaderboard.RECENT_GROUP_ID, string.Empty) != mData.Id)
                {
                    AccountPrefs.SetString(Leaderboard.RECENT_GROUP_ID, mData.Id);
                    leaderboard.ShowHint = true;
                    leaderboard.HintText = string.Format(Localization2.GetLang(Leaderboard.YOUR_GROUP_IS), 
                            (mData as GroupLeaderboardData).GetLeague(Localization2.GetLang));
                }

                NetworkManager.Instance.WriteSocket(mData.SocketCmd);
            }
        }

        /// <summary>
        /// Shared end state: grey match-over text is shown, and the loading icon and disqualify
        /// label are hidden.
        /// </summary>
        void MatchOverText()
        {
            CountdownText.Text = Localization2.GetLang(Leaderboard.MATCH_IS_OVER);
            CountdownText.Color = new Color32(160, 160, 160, 255);
            Utility.SetActive(CountdownText, true);
            Utility.SetActive(LoadingSprite, false);
            Utility.SetActive(DisqualifyLabel, false);
        }

        void Update()
        {
            if (LoadingSprite.gameObject.activeInHierarchy)
            {
                // Rotates 200 degrees per second, scaled by deltaTime so the speed does not depend
                // on frame rate.
                LoadingSprite.transform.Rotate(-Vector3.forward * 200f * Time.deltaTime, Space.Self);
            }
        }

        public void WaitforRefresh()
        {
            Utility.SetActive(NextGameTime, false);
            Utility.SetActive(Name, false);
            Utility.SetActive(CountdownText, false);
            Utility.SetActive(DisqualifyLabel, false);
            Utility.SetActive(LoadingSprite, true);
        }

        public void Refresh(LeaderboardData data)
        {
            mData = data;

            if (data != null)
            {
                // The reward marker appears only on a group board while the session's
                // MilestoneReward equals the pop-up-until-closed state.
                Utility.SetActive(RewardHintSprite, data is GroupLeaderboardData && 
                        Client.Instance.SessionInfo.MilestoneReward == (int)RewardState.POPUP_WILL_SHOW_UNTIL_PRESSED_CLOSE_OR_RANK_DOWN);
                Utility.SetActive(Name, data.IsQualified);
                NextGameTime.text = data.NextGameTime.ToString("M/d H:mm");
                // The next-game time shows only when a next game is still ahead and the board is
                // either not qualified or already finished. For example, a qualified board whose
                // FinishTime is tomorrow hides it, even if NextGameTime is later.
                Utility.SetActive(NextGameTime, (!data.IsQualified || (data.FinishTime <= DateTime.Now)) && (data.NextGameTime > DateTime.Now));
                Utility.SetActive(DisqualifyLabel, !data.IsQualified);
                if (data is HighScoreLeaderboardData)
                {
                    LeaderboardSprite.sprite = HighScoreSprite;
                }
                else if (data is GlobalLeaderboardData)
                {
                    LeaderboardSprite.sprite = GlobalSprite;
                }
                else
                {
                    // League 1 uses GroupSprites[0]. Leagues below 1 clamp to the first sprite and
                    // leagues past the array clamp to the last, so league 7 with 5 sprites uses
                    // index 4.
                    LeaderboardSprite.sprite = GroupSprites[Mathf.Clamp(data.League - 1, 0, GroupSprites.Length - 1)];
                }
                LeaderboardSprite.SetNativeSize();

                if (data.IsQualified)
                {
                    Name.text = Localization2.GetLang(data.GetNameKey());

                    // A running board counts down in cyan to FinishTime and switches to the
                    // match-over text when it ends; a finished board shows that text right away.
                    if (data.FinishTime > DateTime.Now)
                    {
                        CountdownText.Color = new Color32(0, 210, 255, 255);
                        Utility.SetActive(CountdownText, true);
                        CountdownText.Countdown(data.FinishTime, () =>
                        {
                            MatchOverText();
                        });
                        Utility.SetActive(LoadingSprite, false);
                    }
                    else
                    {
                        MatchOverText();
                    }
                }
                else
                {
                    Utility.SetActive(CountdownText, false);
                    Utility.SetActive(LoadingSprite, false);
                }
            }
            else
            {
                // Null data first gets the match-over look, then the countdown, name and next-game
                // time are hidden and the loading icon is turned back on.
                MatchOverText();
                Utility.SetActive(Name, false);
                Utility.SetActive(CountdownText, false);
                Utility.SetActive(NextGameTime, false);
                Utility.SetActive(LoadingSprite, true);
            }
        }
    }
}
