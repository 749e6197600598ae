/*
 * Queues in-battle notices on four channels and plays each channel one notice at a time: broadcast
 * banners, personal expressions such as kill streaks, item rewards, and buff messages. Every Add
 * method enqueues a MsgBox and calls ShowBattleUIMsg, which starts whichever channel is idle. Each
 * tween completion handler set up in Awake starts a coroutine that waits, hides the panel, sets
 * that channel's idle flag and calls ShowBattleUIMsg again. Broadcasts and expressions share
 * mWaitPlaySound so their sounds are spaced apart, and CheckAndPlay resets all flags after a clear
 * or a stall.
 */
using DaikonForge.Tween.Components;
using Ixvirex;
using Ixvirex.Tank.UI.V3;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戰鬥訊息顯示管理器
/// </summary>
public class U_BattleMsgManager : MonoSingleton<U_BattleMsgManager>
{
    private const string EXP_MODE_SCORE_ICON = "ExpMode-icon_EXP";
    private const string DEFAULT_MODE_SCORE_ICON = "icon_driverscoreL";

    private const string MY_TEAM_PLAYER_COLOR = "<color=#00ccff>{0}</color>";
    private const string ENEMY_TEAM_PLAYER_COLOR = "<color=#ff0000>{0}</color>";

    private const string FIRSTBLOOD_IMG = "Msg-msg_firstblood";
    private const string FIRSTBLOOD_SOUND = "Firstblood";

    private const string REVENGE_IMG = "Msg-msg_revenge";
    private const string REVENGE_SOUND = "Revenge";

    private const string POINT_IMG = "icon_scoreL";
    private const string POINT_SOUND = "Point";

    private const string MERIT_IMG = "icon_driverscoreL";

    public UGUIContainer Expression_Container;
    public TweenComponentGroup Expression_TweenGroup;
    public Image Expression_Image;
    public Image ExpressionGetItemIcon;
    public Text ExpressionGetItemLabel;

    public UGUIContainer Reward_Container;
    public TweenFloatProperty RewardTween;
    public Image RewardItemIcon;
    public Text RewardItemLabel;

    public UGUIContainer Message_Container;
    public Text Message_Title;
    public Text Message_Info;
    public Image Message_Icon;
    public TweenFloatProperty MessageTween;

    public UGUIContainer BroadcastContainer;
    public TweenComponentGroup BroadcastTweenGround;
    public Text BroadcastLabel;
    public Image BroadcastBackGround;

    /// <summary>
    /// Set when a broadcast or expression starts and cleared by the completion coroutines after a
    /// delay; while it is set, another broadcast or expression has to wait.
    /// </summary>
    private bool mWaitPlaySound = false;
    /// <summary>
    /// Keeps more than one WaitSoundPlay retry from running at the same time.
    /// </summary>
    private bool mNowIsWaitSound = false;
    /// <summary>
    /// Keeps CheckAndPlay from being started again while one is already pending.
    /// </summary>
    private bool mClearIsStart = false;

    private Queue<MsgBox> mBroadcastMsgQueue;
    private Queue<MsgBox> mExpressionQueue;
    private Queue<MsgBox> mRewardQueue;
    private Queue<MsgBox> mMessageQueue;

    private int mIndex;

    /// <summary>
    /// Delay in seconds used by every wait coroutine, both before a panel closes and before the
    /// sound gate is released.
    /// </summary>
    private float m_WaitEndTime = 1.2f;

    /// <summary>
    /// Channel idle flags: this one covers expressions and rewards together, mBuffIsShowEnd covers
    /// buff messages, and mBroadcastIsEnd covers broadcasts.
    /// </summary>
    private bool mIsShowEnd = true;
    private bool mBuffIsShowEnd = true;
    private bool mBroadcastIsEnd = true;

    public event System.Action<bool> OnBloodWarning;

    /// <summary>
    /// Indexed by kill number minus one in AddKillUIMsg.
    /// </summary>
    private string[] EnemyKillMsgSpriteName = new string[]
    {
        "enemykilled","doublekill","triplekill","ultrakill"
    };

    /// <summary>
    /// Sound names for Gold, Coin and Fuel rewards; Points uses POINT_SOUND instead, and Message
    /// plays no sound.
    /// </summary>
    private Dictionary<RewardTableType, string> mSoundPath = new Dictionary<RewardTableType, string>();
    private string mBroadCastSound = string.Empty;

    protected override void Awake()
    {
        base.Awake();

        // All panels start hidden, and the queues are built before any tween handler can fire.
        this.Expression_Container.ObjectEnable = false;
        this.Reward_Container.ObjectEnable = false;
        this.Message_Container.ObjectEnable = false;
        this.BroadcastContainer.ObjectEnable = false;

        mExpressionQueue = new Queue<MsgBox>();
        mRewardQueue = new Queue<MsgBox>();
        mMessageQueue = new Queue<MsgBox>();
        mBroadcastMsgQueue = new Queue<MsgBox>();

        // Expression and reward tweens share WaitNext because they share one channel; buff tweens
        // use WaitNextBuff.
        this.Expression_TweenGroup.TweenCompleted += delegate (TweenPlayableComponent tween)
        {
            this.StartCoroutine(this.WaitNext());
        };

        this.RewardTween.TweenCompleted += delegate (TweenPlayableComponent tween)
        {
            this.StartCoroutine(this.WaitNext());
        };

        this.MessageTween.TweenCompleted += delegate (TweenPlayableComponent tween)
        {
            this.StartCoroutine(this.WaitNextBuff());
        };

        // Broadcast completion runs two coroutines at once: WaitNextSoundPlay frees the sound gate
        // after one delay, while WaitNextBroadcast hides the banner after two.
        this.BroadcastTweenGround.TweenCompleted += delegate (TweenPlayableComponent tween)
        {
            this.StartCoroutine(this.WaitNextBroadcast());
            this.StartCoroutine(this.WaitNextSoundPlay());
        };

        mSoundPath.Add(RewardTableType.Coin, "Coin");
        mSoundPath.Add(RewardTableType.Gold, "Gold");
        mSoundPath.Add(RewardTableType.Points, "Integral");
        mSoundPath.Add(RewardTableType.Fuel, "Fuel");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clearing the event drops every subscriber held by this singleton.
        this.OnBloodWarning = null;
    }

    /// <summary>
    /// 傳入場內系統訊息並播出
    /// </summary>
    public void AddBroadcastMsg(List<object> list)
    {
        // Entry 0 is the loudspeaker type and entry 1 the player's account; later entries depend
        // on the type.
        BattleLoudspeaker.emLoudspeakerType type = (BattleLoudspeaker.emLoudspeakerType)Utility.GetIntValue(list, 0, 0);
        string playerAccount = Utility.GetStringValue(list, 1, string.Empty);

        string playername = GetPlayerName(playerAccount);
        string s = string.Empty;
        string mSound = string.Empty;

        switch (type)
        {
            case BattleLoudspeaker.emLoudspeakerType.None:
                break;

            case BattleLoudspeaker.emLoudspeakerType.FirstBlood:
                s = string.Format(Localization2.GetLang("btl017"), playername);
                break;

            case BattleLoudspeaker.emLoudspeakerType.Kill:
                // Only streaks of four or more are announced, and the count shown in the text is
                // capped at 9. For example, 12 kills formats the text with 9 but still passes 12
                // to pick the text key and sound.
                int killnum = Utility.GetIntValue(list, 2, 0);
                int clampKillNum = Mathf.Clamp(killnum, 0, 9);
                if(clampKillNum < 4)
                {
                    return;
                }
                s = string.Format(GetKillBroadcastMsg(killnum), playername, clampKillNum);
                mSound = GetKillBroadcastSound(killnum);
                break;

            case BattleLoudspeaker.emLoudspeakerType.BreakOff:
                string targetPlayerName = GetPlayerName(Utility.GetStringValue(list, 2, string.Empty));
                s = string.Format(Localization2.GetLang("btl016"), playername, targetPlayerName);
                mSound = "bc_kill_S_0";
                break;

            case BattleLoudspeaker.emLoudspeakerType.EatTeamBlood:
                int point = Utility.GetIntValue(list, 2, 0);
                // The wording depends on whether the named player is on the local team.
                string lang = IsSameTeam(playerAccount) ?
                    Localization2.GetLang("btl020") :
                    Localization2.GetLang("btl021");

                s = string.Format(lang, playername, point);
                mSound = "teamEnergy";
                break;

            case BattleLoudspeaker.emLoudspeakerType.ExhaustTeamBlood:
                // Here entry 1 is read as a team ID and compared with the local team. The result
                // is also passed to OnBloodWarning subscribers.
                int teamId = Utility.GetIntValue(list, 1, 0);
                bool isMyTeam = MainGame.TeamID == teamId;
                s = string.Format(
                    isMyTeam ? 
                    Localization2.GetLang("btl022") : 
                    Localization2.GetLang("btl023"));

                mSound = "teamWarming";
                if (OnBloodWarning != null)
                {
                    OnBloodWarning(isMyTeam);
                }
                break;
                
            case BattleLoudspeaker.emLoudspeakerType.KeyKill:
                string keyPlayer = GetPlayerName(Utility.GetStringValue(list, 2, string.Empty));
                s = string.Format(dfGuiTools.GetLang("btl024"), playername, keyPlayer);
                break;

            default:
                break;
        }

        // Types that produce no text, such as None, enqueue nothing. An unknown account gives an
        // empty name rather than skipping the message.
        if (!string.IsNullOrEmpty(s))
        {
            this.mBroadcastMsgQueue.Enqueue(new MsgBox(string.Empty, s, mSound));
            this.ShowBattleUIMsg();
        }
    }
    /// <summary>
    /// Goes to the broadcast channel with no sound; killcount and bonusExp fill in the localized
    /// text.
    /// </summary>
    public void AddExpModeMsg(int killcount, int bonusExp)
    {
        string text = string.Empty;
        text = string.Format(Localization2.GetLang("btl027"), killcount, bonusExp);

        if (!string.IsNullOrEmpty(text))
        {
            this.mBroadcastMsgQueue.Enqueue(new MsgBox(string.Empty, text, null));
            this.ShowBattleUIMsg();
        }
    }

    /// <summary>
    /// 傳入第一血訊息游標
    /// </summary>
    public void AddFirstBloodMsg()
    {
        // The empty Msg makes ShowPersonalExpression parse no amount, so outside exp mode the
        // score icon and label stay hidden.
        mExpressionQueue.Enqueue(new MsgBox(FIRSTBLOOD_IMG, string.Empty, FIRSTBLOOD_SOUND));
        ShowBattleUIMsg();
    }

    /// <summary>
    /// 傳入復仇訊息游標
    /// </summary>
    public void AddRevengeMsg()
    {
        mExpressionQueue.Enqueue(new MsgBox(REVENGE_IMG, string.Empty, REVENGE_SOUND));
        ShowBattleUIMsg();
    }

    /// <summary>
    /// 傳入殺敵訊息並播出
    /// </summary>
    public void AddKillUIMsg(int no, int score)
    {
        // Streak numbers are capped to 1..4; for example no = 6 plays sprite "Msg-msg_ultrakill"
        // with sound "kill_4". The score becomes the amount shown beside the icon.
        no = Mathf.Clamp(no, 1, 4);
        mExpressionQueue.Enqueue(new MsgBox(string.Format("Msg-msg_{0}", EnemyKillMsgSpriteName[no - 1]), score.ToString(), string.Format("kill_{0}", no)));
        ShowBattleUIMsg();
    }

    /// <summary>
    /// 傳入Buff訊息並播出
    /// </summary>
    public void AddBuffMsg(string buffId)
    {
        // Buff IDs go to the message channel, which runs on its own and ignores the sound gate.
        if (!string.IsNullOrEmpty(buffId))
        {
            mMessageQueue.Enqueue(new MsgBox(string.Empty, buffId, string.Empty));
            ShowBattleUIMsg();
        }
    }

    /// <summary>
    /// 取得獎勵型態訊息並播出
    /// </summary>
    public void AddGetItemMsg(string id, int amount = -1)
    {
        if (string.IsNullOrEmpty(id) || GameDataDownloader.RewardData == null)
        {
            return;
        }

        RewardElement _re;
        if (GameDataDownloader.RewardData.TryGetValue(id, out _re))
        {
            switch ((RewardTableType)_re.R_Type)
            {
                case RewardTableType.None:
                    break;


                case RewardTableType.Points:
                    // A negative amount, including the default -1, falls back to the table's NUM.
                    // For example, NUM 50 shows "50" here and "+50" for Gold, Coin or Fuel.
                    if (amount < 0)
                    {
                        amount = _re.NUM;
                    }
                    mRewardQueue.Enqueue(new MsgBox(MERIT_IMG, amount.ToString(), POINT_SOUND));
                    break;

                case RewardTableType.Gold:
                case RewardTableType.Coin:
                case RewardTableType.Fuel:
                    if (amount < 0)
                    {
                        amount = _re.NUM;
                    }
                    // Gold, Coin and Fuel use the item ID as the sprite name and look up their
                    // sound in mSoundPath.
                    mRewardQueue.Enqueue(new MsgBox(_re.ItemId, string.Format("+{0}", amount), mSoundPath[(RewardTableType)_re.R_Type]));
                    break;

                case RewardTableType.Message:
                    // Message rewards carry a buff ID and are shown through the buff channel.
                    mMessageQueue.Enqueue(new MsgBox(string.Empty, _re.Buff, string.Empty));
                    break;
            }
        }
        // Called even when the ID is not in the table, which only advances any pending queues.
        ShowBattleUIMsg();
    }

    /// <summary>
    /// 一般訊息無法掠奪戰局
    /// </summary>
    public void ShowPlunderInadequate()
    {
        mRewardQueue.Enqueue(new MsgBox("SI999",  Localization2.Localize("btl002"), string.Empty));
        ShowBattleUIMsg();
    }

    /// <summary>
    /// 清除所有接收的字元
    /// </summary>
    public void ClearAllMsg()
    {
        // Only the expression, reward and buff queues are emptied; the broadcast queue and banner
        // keep running.
        mRewardQueue.Clear();
        mExpressionQueue.Clear();
        mMessageQueue.Clear();

        // The expression and reward channel stays marked busy until CheckAndPlay, 1.5 s later,
        // resets every flag and resumes playback.
        mIsShowEnd = false;
        CloseAllUIMsgPanel();

        if (!mClearIsStart)
        {
            mClearIsStart = true;
            this.StartCoroutine(CheckAndPlay());
        }
    }

    /// <summary>
    /// 新增提示訊息 (整合提示UI)
    /// </summary>
    public void AddTipMsg(string msg)
    {
        LobbyAlertUI.AddMessage(msg);
    }

    public static void AddMessage(string s)
    {
        MonoSingleton<U_BattleMsgManager>.Instance.AddTipMsg(s);
    }

    #region private function

    /// <summary>
    /// 顯示戰鬥訊息
    /// </summary>
    void ShowBattleUIMsg()
    {
        // The buff channel is checked first and runs independently of the others.
        if (mBuffIsShowEnd && mMessageQueue.Count > 0)
        {
            this.ShowMessage(mMessageQueue.Dequeue());
            mBuffIsShowEnd = false;
        }

        //若跑馬燈已播完且仍有訊息則播放下一則
        if (mBroadcastIsEnd && mBroadcastMsgQueue.Count > 0 && (!mWaitPlaySound))
        {
            // Starting a broadcast takes the shared sound gate, so no expression can start until
            // the gate is released.
            mWaitPlaySound = true;
            this.ShowBroadcastMsg(mBroadcastMsgQueue.Dequeue());
            mBroadcastIsEnd = false;
        }
        else if (mBroadcastIsEnd && mBroadcastMsgQueue.Count > 0 && mWaitPlaySound && !mNowIsWaitSound)
        {
            // A broadcast that is waiting only on the sound gate schedules one WaitSoundPlay retry
            // instead of polling.
            mNowIsWaitSound = true;
            this.StartCoroutine(this.WaitSoundPlay());
        }

        if (mIsShowEnd)
        {
            //若尚有表情訊息需播放
            if (mExpressionQueue.Count > 0 && (!mWaitPlaySound))
            {
                // Expressions take priority over rewards and also take the sound gate.
                mIsShowEnd = false;
                mWaitPlaySound = true;
                this.ShowPersonalExpression(this.mExpressionQueue.Dequeue());
                return;
            }
            else if (mExpressionQueue.Count > 0 && mWaitPlaySound && !mNowIsWaitSound)
            {
                mNowIsWaitSound = true;
                this.StartCoroutine(this.WaitSoundPlay());
                return;
            }
            //若僅有獎勵則播放獎勵提示
            else if (mRewardQueue.Count > 0)
            {
                // Rewards start without checking the sound gate.
                mIsShowEnd = false;
                this.ShowReward(mRewardQueue.Dequeue());
                return;
            }
            // Reaching this line means the reward queue is empty, so the channel is marked idle
            // only if no expression remains. An expression still waiting on a pending sound retry
            // leaves the channel busy, and CheckAndPlay is scheduled to reset it.
            mIsShowEnd = (mExpressionQueue.Count == 0 && mRewardQueue.Count == 0) ? true : false;

            if (!mClearIsStart)
            {
                if (mExpressionQueue.Count > 0 || mRewardQueue.Count > 0)
                {
                    mClearIsStart = true;
                    this.StartCoroutine(CheckAndPlay());
                }
            }
        }
    }

    void ShowBroadcastMsg(MsgBox msgBox)
    {
        BroadcastLabel.text = msgBox.Msg;
        BroadcastContainer.ObjectEnable = true;
        BroadcastTweenGround.Play();
        PlaySfx2D(msgBox.SoundPath);
    }

    /// <summary>
    /// 顯示個人表情訊息並播出
    /// </summary>
    void ShowPersonalExpression(MsgBox msgBox)
    {
        this.Expression_Container.ObjectEnable = true;
        PlaySfx2D("show");
        PlaySfx2D(msgBox.SoundPath);
        UGUISpriteTool.ChangerSprite(this.Expression_Image, msgBox.SpriteName);
        this.Expression_Image.SetNativeSize();

        int amount = 0;

        // In exp mode the exp icon is shown with U_ExpModeUIMgr.KillOneExp as the amount.
        // Otherwise the amount is parsed from Msg, giving 0 when Msg is not a number.
        UGUISpriteTool.ChangerSprite(ExpressionGetItemIcon, Client.Instance.IsExpMode ? EXP_MODE_SCORE_ICON : DEFAULT_MODE_SCORE_ICON);
        ExpressionGetItemIcon.SetNativeSize();
        if (Client.Instance.IsExpMode)
        {
            amount = U_ExpModeUIMgr.KillOneExp;
        }
        else
        {
            int.TryParse(msgBox.Msg, out amount);
        }

        // The icon and label are hidden for zero or negative amounts, though the label text is
        // still set.
        bool hasValue = amount > 0;

        ExpressionGetItemIcon.enabled = hasValue;
        ExpressionGetItemLabel.enabled = hasValue;

        ExpressionGetItemLabel.text = "+" + amount;
        this.Expression_TweenGroup.Play();
    }

    /// <summary>
    /// 顯示獎勵訊息並播出
    /// </summary>
    void ShowReward(MsgBox msgBox)
    {
        this.Reward_Container.ObjectEnable = true;
        PlaySfx2D(msgBox.SoundPath);
        UGUISpriteTool.ChangerSprite(this.RewardItemIcon, msgBox.SpriteName);
        // Reward icons are forced to 146 by 146 rather than their native size.
        this.RewardItemIcon.rectTransform.sizeDelta = new Vector2(146f, 146f);
        this.RewardItemLabel.text = msgBox.Msg;
        ((TweenComponent<float>)this.RewardTween).Play();
    }

    void ShowMessage(MsgBox msgBox)
    {
        this.Message_Container.ObjectEnable = true;
        // Msg holds a buff key: the title localizes the key itself, and the info line localizes
        // the key with "1" appended. The icon loads "icon_" plus the key.
        this.Message_Title.text = Localization2.Localize(msgBox.Msg);
        this.Message_Info.text = Localization2.Localize(msgBox.Msg + "1");
        StartCoroutine(U_BuffIconMgr.GetBuffIcon(Message_Icon, "icon_" + msgBox.Msg));
        ((TweenComponent<float>)this.MessageTween).Play();
        PlaySfx2D(msgBox.SoundPath);
    }

    void CloseAllUIMsgPanel()
    {
        this.Expression_Container.ObjectEnable = false;
        this.Reward_Container.ObjectEnable = false;
        this.Message_Container.ObjectEnable = false;
    }

    string GetPlayerName(string account)
    {
        string result = string.Empty;

        // Returns an empty string when the flow manager, its network behaviour or the account is
        // missing, or when no tank has that owner. Otherwise the legion and player names are
        // wrapped in the blue tag for the local team or the red tag for others.
        if(GameFlowMgr.Instance != null && GameFlowMgr.Instance.NetworkFooBehaviour != null && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(account))
        {
            var allTanks = GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks();
            Tank targetTank = allTanks.FirstOrDefault(t => t.Owner == account);

            if (targetTank != null)
            {
                result = string.Format(MainGame.TeamID == targetTank.TeamID ? MY_TEAM_PLAYER_COLOR : ENEMY_TEAM_PLAYER_COLOR, (targetTank.LegionName + targetTank.PlayerName));
            }
        }
        return result;
    }

    bool IsSameTeam(string account)
    {
        // An empty account, or an owner not found among the tanks, counts as not being on the same
        // team.
        if (!string.IsNullOrEmpty(account))
        {
            var allTanks = GameFlowMgr.Instance.NetworkFooBehaviour.GetAllTanks();
            Tank targetTank = allTanks.FirstOrDefault(t => t.Owner == account);

            if (targetTank != null)
            {
                return MainGame.TeamID == targetTank.TeamID;
            }
        }
        return false;
    }

    /// <summary>
    /// 取得廣播訊息音效
    /// </summary>
    string GetKillBroadcastSound(int killNum)
    {
        // Kill counts are clamped to 0..9, and from 9 upward the parity of the raw count picks one
        // of two sound variants. For example, 4 gives "bc_Kill_4_0" and 11 gives "bc_Kill_9_1".
        int index = Mathf.Clamp(killNum, 0, 9);
        int rand = index >= 9 ? killNum % 2 : 0;
        return string.Format("bc_Kill_{0}_{1}", index, rand);
    }

    /// <summary>
    /// 取得廣播訊息語系代號
    /// </summary>
    string GetKillBroadcastMsg(int killNum)
    {
        int index = Mathf.Clamp(killNum, 0, 9);
        // From 9 upward the parity of the raw count picks between two keys; then 5 is added and
        // the number is padded to three digits. For example, 5 kills gives "btl010", 12 gives
        // "btl014" and 13 gives "btl015".
        int mKillNum = index == 9 ? index + (killNum % 2) : index;

        mKillNum += 5;

        return dfGuiTools.GetLang("btl" + mKillNum.ToString("D3"));
    }

    #endregion

    #region 協同程序

    IEnumerator WaitSoundPlay()
    {
        // Retries ShowBattleUIMsg after the delay; the sound gate itself is released by the
        // completion coroutines, not here.
        yield return new WaitForSeconds(this.m_WaitEndTime);

        mNowIsWaitSound = false;
        this.ShowBattleUIMsg();
    }

    IEnumerator WaitNextSoundPlay()
    {
        // Releases the sound gate one delay after a broadcast ends, while the banner stays up
        // until WaitNextBroadcast finishes.
        if (mWaitPlaySound)
            yield return new WaitForSeconds(this.m_WaitEndTime);

        mWaitPlaySound = false;
        this.ShowBattleUIMsg();
    }

    IEnumerator WaitNextBroadcast()
    {
        if (mWaitPlaySound)
            yield return new WaitForSeconds(this.m_WaitEndTime);

        mWaitPlaySound = false;
        // A second delay keeps the banner visible before it is hidden and the broadcast channel is
        // freed.
        yield return new WaitForSeconds(this.m_WaitEndTime);
        this.BroadcastContainer.ObjectEnable = false;
        mBroadcastIsEnd = true;
        this.ShowBattleUIMsg();
    }

    IEnumerator WaitNextBuff()
    {
        // Buff panels close one delay after their tween finishes.
        yield return new WaitForSeconds(this.m_WaitEndTime);
        this.Message_Container.ObjectEnable = false;
        mBuffIsShowEnd = true;
        this.ShowBattleUIMsg();
    }

    /// <summary>
    /// 訊息播出與播出視窗關閉間距時間控制
    /// </summary>
    IEnumerator WaitNext()
    {
        // The sound gate is held for one delay and the panel for a second one. Both the expression
        // and reward panels are hidden because they share this channel.
        if (mWaitPlaySound)
            yield return new WaitForSeconds(this.m_WaitEndTime);

        mWaitPlaySound = false;
        yield return new WaitForSeconds(this.m_WaitEndTime);
        this.Expression_Container.ObjectEnable = false;
        this.Reward_Container.ObjectEnable = false;
        mIsShowEnd = true;
        this.ShowBattleUIMsg();
    }

    IEnumerator CheckAndPlay()
    {
        // After 1.5 s every channel flag is reset to idle, discarding the state left by a clear or
        // a blocked expression, and playback resumes.
        yield return new WaitForSeconds(1.5f);

        mIsShowEnd = true;
        mBuffIsShowEnd = true;
        mBroadcastIsEnd = true;
        mNowIsWaitSound = false;
        mWaitPlaySound = false;
        mClearIsStart = false;
        ShowBattleUIMsg();
    }
    #endregion

    #region Class
    private enum RewardTableType
    {
        None = 0,
        Gold = 1,
        Coin = 2,
        Points = 3,
        Message = 4,
        Fuel = 5,
    }

    /// <summary>
    /// Holds one queued notice; depending on the channel, Msg is display text, an amount or a buff
    /// key.
    /// </summary>
    private class MsgBox
    {
        public string SpriteName;
        public string Msg;
        public string SoundPath;

        public MsgBox(string spriteName, string msg, string soundPath = "")
        {
            SpriteName = spriteName;
            Msg = msg;
            SoundPath = soundPath;
        }
    }

    /// <summary>
    /// Null or empty sound names are skipped, so notices without a sound can pass either one.
    /// </summary>
    static void PlaySfx2D(string sfx)
    {
        if (string.IsNullOrEmpty(sfx)) return;

        SoundMgr.PlaySfx2D(sfx);
    }
    #endregion
}
