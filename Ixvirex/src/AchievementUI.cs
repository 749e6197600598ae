/*
 * Fills a reusable scroll tile with one achievement record: its title, stars, and progress, claim
 * button or done icon depending on status, plus the reward taken from the inbox table. In status 1
 * a click sets mIsShowReward and sends a finish_achievement command to the server. When the client
 * later raises OnFinishAchievement, only a tile with that flag set reacts. It marks the shared
 * record as claimed (3), swaps the button for the done icon and plays its tween, and the tween's
 * end asks MissionUI to show the reward box. Each refill clears the flag and hides all state
 * widgets before showing the ones for the new record.
 */
using System;
using UnityEngine;
using Ixvirex;


/// <summary>
/// 成就槽中的UI替身
/// </summary>
public class AchievementUI : MonoBehaviour, IDFVirtualScrollingTile
{
    /// <summary>
    /// 成就任務已經完成了,可以領取獎勵了
    /// </summary>
    private const string CLAIM_REWARD_SPRITE = "btn_claim";
    /// <summary>
    /// 等待完成成就
    /// </summary>
    private const string WAIT_SPRITE = "btn_warning";

    public dfPanel ThisPanel;
    public dfLabel TitleLabel;
    public dfScrollPanel StarPanel;
    public dfProgressBar ProgressBar;
    public dfLabel ProgressText;
    public dfSprite DoneIcon;
    public dfButton Button;
    public dfLabel RewardLabel;
    public dfTextureSprite RewardIcon;
    public dfLabel CompleteLabel;
    /// <summary>
    /// 已完成時的圖示動畫
    /// </summary>
    public dfTweenVector2 DoneIconSizeTween;

    private MissionVO.AchievementData db;

    /// <summary>
    /// 是否顯示禮物盒動畫
    /// </summary>
    private bool mIsShowReward;
    /// <summary>
    /// 任務狀態
    /// 0 = 未完成，待進行
    /// 1 = 等待領取
    /// 3 = 已領取
    /// </summary>
    private int mAchievementStatus;

    void Start()
    {
        // This is a client-wide event, so every live tile hears each finished achievement;
        // mIsShowReward is what limits the reaction to the tile that sent the claim.
        Client.Instance.OnFinishAchievement += OnFinishAchievement;
        Button.Click += Button_Click;
        DoneIconSizeTween.TweenCompleted += DoneIconSizeTween_TweenCompleted;
    }

    void OnDestroy()
    {
        // Client.Instance can outlive this tile, so the handler is detached here to stop calls
        // into a destroyed component.
        Client.Instance.OnFinishAchievement -= OnFinishAchievement;
    }

    public int VirtualScrollItemIndex { get; set; }

    /// <summary>
    /// 將資料撒進靜態模板UI,並更新樣式
    /// </summary>
    public void OnScrollPanelItemVirtualize(object data)
    {
        // Any failure while filling, such as data of another type, is logged as one generic error;
        // widgets already set before the failure keep their new values.
        try
        {
            ThisPanel.Show();
            // A reused tile must not carry a pending claim from the record it showed before.
            mIsShowReward = false;
            // `as` gives null for other types, so the next line throws and the catch below handles
            // it.
            db = data as MissionVO.AchievementData;
            mAchievementStatus = db.Stats;
            TitleLabel.Text = dfGuiTools.GetLang(db.ID);
            Ixvirex.CommonTools.SetRatingStar(StarPanel, db.Star);
            // Starts from all state widgets hidden; a status other than 0, 1 or 3 leaves them all
            // hidden.
            HideThisPanelStat();

            switch (mAchievementStatus)
            {
                case 0:
                    Button.Show();
                    // The bar is shown only for a positive target; e.g. Condition 10 and Num 4
                    // fill it to 4 of 10 with text "4/10".
                    ProgressBar.IsVisible = db.Condition > 0;
                    if (ProgressBar.IsVisible)
                    {
                        ProgressBar.MaxValue = db.Condition;
                        ProgressBar.Value = db.Num;
                        ProgressText.Text = string.Format("{0}/{1}", db.Num, db.Condition);
                    }
                    Button.Text = dfGuiTools.GetLang("btn065");
                    Button.BackgroundSprite = WAIT_SPRITE;
                    Button.TextColor = Color.red;
                    // Disabled for status 0; Button_Click also ignores clicks in this status.
                    Button.IsInteractive = false;
                    break;
                case 1:
                    CompleteLabel.Show();
                    Button.Show();
                    Button.Text = dfGuiTools.GetLang("btn008");
                    Button.TextColor = Color.white;
                    Button.BackgroundSprite = CLAIM_REWARD_SPRITE;
                    Button.IsInteractive = true;
                    break;
                case 3:
                    DoneIcon.Show();
                    CompleteLabel.Show();
                    // Resets the icon to its sprite's native pixel size each time the tile is
                    // filled.
                    DoneIcon.Size = DoneIcon.SpriteInfo.sizeInPixels;
                    break;
            }

            // If the reward ID is missing from the inbox table, only a warning is logged and the
            // reward label and icon are not updated.
            if (GameDataDownloader.InboxData.ContainsKey(db.RewardID))
            {
                var rewardData = GameDataDownloader.InboxData[db.RewardID];
                RewardLabel.Text = rewardData.Num.ToString();
                Ixvirex.CommonTools.AddIconTexture(RewardIcon, rewardData.SmallIcon, Vector2.one * 40);
            }
            else
            {
                Debug.LogWarning("沒有該禮物盒編號 : " + db.RewardID);
            }
        }
        catch (Exception)
        {
            Debug.LogError("AchievementUI is Error");
        }
    }

    public dfPanel GetDfPanel()
    {
        return ThisPanel;
    }

    /// <summary>
    /// 隱藏所有狀態物件
    /// </summary>
    private void HideThisPanelStat()
    {
        ProgressBar.Hide();
        CompleteLabel.Hide();
        DoneIcon.Hide();
        Button.Hide();
    }

    /// <summary>
    /// 成到取得獎勵的後續處理程續
    /// </summary>
    private void OnFinishAchievement()
    {
        if (mIsShowReward)
        {
            // Writes to the shared data record so a later refill shows status 3.
            // mAchievementStatus itself is not changed here.
            db.Stats = 3;
            mIsShowReward = false;
            Button.Hide();
            DoneIcon.Show();
            DoneIconSizeTween.Play();
        }
    }

    private void DoneIconSizeTween_TweenCompleted(dfTweenPlayableBase sender)
    {
        // Runs after the done icon's tween ends, passing null to MissionUI.
        MissionUI.Instance.ShowRewardCheckBox(null);
    }

    #region Controller
    private void Button_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        switch (mAchievementStatus)
        {
            case 0:
                break;
            case 1:
                // The flag marks this tile as the one waiting for OnFinishAchievement. The command
                // wraps the ID in a one-element array, e.g. finish_achievement ["a1"].
                mIsShowReward = true;
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("finish_achievement [\"{0}\"]", db.ID));
                break;
            case 3:
                break;
        }
    }
    #endregion 
}
