/*
 * Fills one reusable row of the battle scoreboard from a BattleData record handed over by a
 * virtual scrolling list. The scroller calls OnScrollPanelItemVirtualize whenever the row is bound
 * to a record. The row then detaches itself from its previous record and calls Refresh, which
 * writes rank, flag, badge, name, score, kills, deaths and text colour. Refresh also registers
 * PlayBestScore as the record's Callback, so the record can later switch on the best-score mark
 * for the row that is showing it.
 */
using Ixvirex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戰鬥情報顯示訊息
/// </summary>
public class U_BattleInfoItem : UGUIContainer, IUGUIVirtualScrollingTile
{
    /// <summary>
    /// 前三名對應圖片轉換
    /// </summary>
    private static readonly Dictionary<int, string> RANK_SIZE = new Dictionary<int, string>()
    {
        { 1, "icon_1st" },
        { 2, "icon_2nd" },
        { 3, "icon_3rd" }
    };

    /// <summary>
    /// 最佳分數閃動圖片
    /// </summary>
    public Image HighLight;
    /// <summary>
    /// 復仇標籤
    /// </summary>
    [AutoReference]
    public Image Revenge;
    /// <summary>
    /// 名次圖片
    /// </summary>
    [AutoReference]
    public Image RankIcon;
    /// <summary>
    /// 名次文字
    /// </summary>
    [AutoReference]
    public Text RankText;
    /// <summary>
    /// 國旗
    /// </summary>
    [AutoReference]
    public Image Flag;
    /// <summary>
    /// 等級位置
    /// </summary>
    [AutoReference]
    public Image Level;
    /// <summary>
    /// 暱稱
    /// </summary>
    [AutoReference]
    public Text NickNameText;
    /// <summary>
    /// 最高分數
    /// </summary>
    [AutoReference]
    public Image BestScore;
    /// <summary>
    /// 積分
    /// </summary>
    [AutoReference]
    public Text ScoreText;
    /// <summary>
    /// 打死次數
    /// </summary>
    [AutoReference]
    public Text KillsText;
    /// <summary>
    /// 被打死次數
    /// </summary>
    [AutoReference]
    public Text DeathsText;

    /// <summary>
    /// Record the row currently shows; Refresh reads every field from it without a null check, so
    /// Refresh must only run after a successful OnScrollPanelItemVirtualize.
    /// </summary>
    private BattleData mBattleData;

    public int VirtualScrollItemIndex { get; set; }

    public void OnScrollPanelItemVirtualize(object backingListItem)
    {
        BattleData data = backingListItem as BattleData;

        if (data != null)
        {
            // Rows are reused for other records, so the old record's Callback is cleared only
            // while it still points at this row. Otherwise the old record could later light the
            // best-score mark on a row that now shows someone else. A callback already taken over
            // by another row is left alone.
            if (this.mBattleData != null)
            {
                System.Delegate previous = this.mBattleData.Callback;
                if (previous != null && previous.Target == this)
                {
                    this.mBattleData.Callback = null;
                }
            }
            this.mBattleData = data;
            this.Refresh();
        }
        else
        {
            // A null item, or one that is not a BattleData, leaves the row showing its previous
            // record unchanged.
            Debug.LogError("BattleInfo Data is Null", this.gameObject);
        }
    }

    protected override void Awake()
    {
        // The rank icon, rank text and best-score mark stay hidden until the first Refresh decides
        // which rank form to show.
        base.Awake();
        this.BestScore.enabled = false;
        this.RankIcon.enabled = false;
        this.RankText.enabled = false;
    }

    /// <summary>
    /// 重新更新此牌面
    /// </summary>
    public void Refresh()
    {
        // 更新排名資訊
        this.SetRankDisplay(this.mBattleData.Rank);

        // 更新國旗圖片
        UGUISpriteTool.ChangerSprite(this.Flag, this.mBattleData.Flag);
        // 更新等級圖片
        UGUISpriteTool.ChangerSprite(this.Level, this.mBattleData.Badge);

        // 更新暱稱
        this.NickNameText.text = string.Format("{0}{1}", this.mBattleData.LegionName, this.mBattleData.Nickname);
        // 更新積分
        this.ScoreText.text = Utility.ConvertToString(this.mBattleData.Score);
        // 更新打死次數
        this.KillsText.text = Utility.ConvertToString(this.mBattleData.Kills);
        // 更新被打死次數
        this.DeathsText.text = Utility.ConvertToString(this.mBattleData.Deaths);

        // 變更色調
        this.NickNameText.color = this.mBattleData.TextColor;
        this.ScoreText.color = this.mBattleData.TextColor;
        this.KillsText.color = this.mBattleData.TextColor;
        this.DeathsText.color = this.mBattleData.TextColor;

        // 是否為復仇
        this.Revenge.enabled = this.mBattleData.IsRevenge;
        // 是否需要提示為最佳
        this.HighLight.enabled = this.mBattleData.IsHighLight;
        // The mark is reset on every refresh and comes back on only when the record invokes the
        // callback registered on the next line.
        this.BestScore.enabled = false;
        this.mBattleData.Callback = PlayBestScore;
    }

    /// <summary>
    /// 設定排名呈現道哪邊
    /// </summary>
    private void SetRankDisplay(int rank)
    {
        // Melee mode uses medal icons for the top three; every other mode shows the plain number.
        if (MainGame.InGameMode == GameMode.Melee)
        {
            this.RankFormatPvN(rank);
        }
        else
        {
            RankFormatNormal(rank);
        }
    }

    /// <summary>
    /// 正常一般運作
    /// </summary>
    private void RankFormatNormal(int rank)
    {
        this.RankIcon.enabled = false;
        this.RankText.enabled = true;
        this.RankText.text = Utility.ConvertToString(this.mBattleData.Rank);
    }

    /// <summary>
    /// PVN模式分數顯示格式
    /// </summary>
    private void RankFormatPvN(int rank)
    {
        string spriteName = string.Empty;

        // Ranks 1 to 3 map to a sprite name; for example rank 2 shows "icon_2nd" at its native
        // size. Rank 0 or a negative rank misses the table and, like rank 4 and above, falls
        // through to the text form.
        if (rank <= 3)
        {
            string _spriteName;
            if (RANK_SIZE.TryGetValue(rank, out _spriteName))
            {
                this.RankIcon.enabled = true;
                this.RankText.enabled = false;

                UGUISpriteTool.ChangerSprite(this.RankIcon, _spriteName);
                this.RankIcon.SetNativeSize();
            }
            else
            {
                this.RankIcon.enabled = false;
            }
        }
        else
        {
            this.RankIcon.enabled = false;
        }

        // Whenever no icon was chosen, the numeric text takes its place, so exactly one of icon
        // and text ends up enabled.
        if (!this.RankIcon.enabled)
        {
            this.RankText.enabled = true;
            this.RankText.text = Utility.ConvertToString(this.mBattleData.Rank);
        }
    }

    /// <summary>
    /// 更新最佳分數
    /// </summary>
    private void PlayBestScore()
    {
        // Once shown, the best-score mark stays on until the tile is refreshed.
        this.BestScore.enabled = true;
    }
}
