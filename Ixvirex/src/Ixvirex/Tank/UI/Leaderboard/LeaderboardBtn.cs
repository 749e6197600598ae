/*
 * Drives one leaderboard entry button. Refresh stores a LeaderboardData and sets the visible
 * labels, sprite and countdown from its qualification, finish time and next-game time.
 * WaitforRefresh swaps the content for a spinning loading sprite until the next Refresh. A click
 * sends the stored entry's socket command. The click handler reads the same stored entry, so a
 * click before the first Refresh, or after Refresh(null), only plays the click sound.
 */
using Ixvirex.Networking;
using System;
using UnityEngine;

namespace Ixvirex.Tank.UI.Leaderboard
{
    [NullCheckable]
    public class LeaderboardBtn : MonoBehaviour
    {
        [AutoReference(Self = true)]
        public dfButton SelectBtn;

        [AutoReference]
        public dfSprite LeaderboardLoadingSprite;
        [AutoReference]
        public dfLabel LeaderboardNextGameTimeLabel;
        [AutoReference]
        public dfLabel LeaderboardNameLabel;
        [AutoReference]
        public dfLabel LeaderboardDisqualifyLabel;
        [AutoReference]
        public CountdownLabel LeaderboardCountdownLabel;
        [AutoReference]
        public dfSprite LeaderboardRewardHintSprite;
        [AutoReference]
        public dfSprite LeaderboardSprite;

        private LeaderboardData mData;

        private void Start()
        {
            SelectBtn.Click += SelectBtn_Click;
        }

        private void SelectBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
        {
            SoundMgr.ClickSound();

            if (mData != null)
            {
                Leaderboard leaderboard = GetComponentInParent<Leaderboard>();

                // The reward hint takes precedence: a click while it shows hides it and opens the
                // parent's reward panel instead of the group hint, and the socket command is still
                // sent.
                if (LeaderboardRewardHintSprite.IsVisible)
                {
                    LeaderboardRewardHintSprite.IsVisible = false;
                    leaderboard.LeaderboardRewardPanel.IsVisible = true;
                }
                else if (mData is GroupLeaderboardData && mData.IsQualified && AccountPrefs.GetString("RECENT_GROUP_ID", string.Empty) != mData.Id)
                {
                    // Storing the id means the group hint panel opens only on the first click for
                    // each qualified group id; later clicks go straight to the socket command
                    // until a different group id arrives.
                    AccountPrefs.SetString("RECENT_GROUP_ID", mData.Id);
                    leaderboard.LeaderboardHintLabel.Text = string.Format(dfGuiTools.GetLang("rak024"), ((GroupLeaderboardData)mData).GetLeague(dfGuiTools.GetLang));
                    leaderboard.LeaderboardHintPanel.IsVisible = true;
                }

                NetworkManager.Instance.WriteSocket(mData.SocketCmd);
            }
        }

        void MatchOverText()
        {
            LeaderboardCountdownLabel.Text = dfGuiTools.GetLang("rak015");
            LeaderboardCountdownLabel.Color = new Color32(160, 160, 160, 255);
            LeaderboardCountdownLabel.IsVisible = true;
            LeaderboardLoadingSprite.IsVisible = false;
            LeaderboardDisqualifyLabel.IsVisible = false;
        }

        private void Update()
        {
            if (LeaderboardLoadingSprite.IsVisible)
            {
                // Scaling by deltaTime turns the spinner 200 degrees per second whatever the frame
                // rate, and only while it is visible.
                LeaderboardLoadingSprite.transform.Rotate(-Vector3.forward * 200f * Time.deltaTime, Space.Self);
            }
        }

        public void WaitforRefresh()
        {
            LeaderboardNextGameTimeLabel.IsVisible = false;
            LeaderboardNameLabel.IsVisible = false;
            LeaderboardCountdownLabel.IsVisible = false;
            LeaderboardDisqualifyLabel.IsVisible = false;
            LeaderboardLoadingSprite.IsVisible = true;
        }

        public void Refresh(LeaderboardData data)
        {
            mData = data;

            if (data != null)
            {
                // Shown only for group entries while the session's MilestoneReward equals 1.
                LeaderboardRewardHintSprite.IsVisible = data is GroupLeaderboardData && Client.Instance.SessionInfo.MilestoneReward == 1;

                LeaderboardNameLabel.IsVisible = data.IsQualified;
                LeaderboardNextGameTimeLabel.Text = data.NextGameTime.ToString("M/d H:mm");
                // Example: a qualified entry whose FinishTime has passed and whose NextGameTime is
                // two hours ahead shows the next-game time. A qualified entry still counting down
                // hides it, as does any entry whose next game time is not in the future.
                LeaderboardNextGameTimeLabel.IsVisible = (!data.IsQualified || data.FinishTime <= DateTime.Now) && data.NextGameTime > DateTime.Now;
                LeaderboardDisqualifyLabel.IsVisible = !data.IsQualified;
                LeaderboardSprite.SpriteName = data.SpriteName;
                // Size is copied only when the name resolved to sprite info; otherwise the sprite
                // keeps its previous size.
                if (LeaderboardSprite.SpriteInfo != null)
                {
                    LeaderboardSprite.Size = LeaderboardSprite.SpriteInfo.sizeInPixels;
                }

                if (data.IsQualified)
                {
                    LeaderboardNameLabel.Text = dfGuiTools.GetLang(data.GetNameKey());
                    if (data.FinishTime > DateTime.Now)
                    {
                        LeaderboardCountdownLabel.Color = new Color32(0, 210, 255, 255);
                        // When the countdown reaches FinishTime the callback switches to the gray
                        // match-over text, so the entry changes without another Refresh.
                        LeaderboardCountdownLabel.Countdown(data.FinishTime, () => MatchOverText());
                        LeaderboardLoadingSprite.IsVisible = false;
                    }
                    else
                    {
                        MatchOverText();
                    }
                }
                else
                {
                    LeaderboardCountdownLabel.IsVisible = false;
                    LeaderboardLoadingSprite.IsVisible = false;
                }
            }
            else
            {
                // MatchOverText shows the countdown label and hides the spinner, and the following
                // lines override both, so a null entry ends with only the loading sprite visible.
                MatchOverText();
                LeaderboardNameLabel.IsVisible = false;
                LeaderboardCountdownLabel.IsVisible = false;
                LeaderboardNextGameTimeLabel.IsVisible = false;
                LeaderboardLoadingSprite.IsVisible = true;
            }
        }
    }
}
