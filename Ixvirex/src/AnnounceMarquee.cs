/*
 * Shows formatted broadcast messages one at a time in a sliding marquee strip. ShowAnnounceMarquee
 * formats a message through BroadcastTools and adds it to a static queue shared by every instance.
 * It creates the panel from its prefab when no instance exists, then calls Play. Play takes one
 * message, puts it in a lazily built label and starts a slide-in tween. When that tween completes,
 * a slide-out tween starts, and its completion calls Play again until the queue has nothing to
 * give, then hides the panel. mTweenIsEnd and mIsPlay gate Play, so only one message animates at a
 * time and playback can be paused.
 */
using UnityEngine;

public class AnnounceMarquee : MonoSingleton<AnnounceMarquee>
{

    private const string THE_PANEL_PATH = @"Prefab/UI/BattleMessage/AnnounceMarqueePanel";
    /// <summary>
    /// Static, so messages queued before any panel exists are kept and later drained by whichever
    /// instance plays.
    /// </summary>
    private static DoubleQueue<string> mMsgList = new DoubleQueue<string>();

    public dfPanel ThisPanel;
    public dfSprite CloseIcon;
    public dfFontBase LabelFont;

    private dfPanel mMarquee;
    private dfLabel mMsgLabel;
    private dfTweenVector3 mMarqueeTweenPosIn;
    private dfTweenVector3 mMarqueeTweenPosOut;
    /// <summary>
    /// False from the moment a message starts until its out tween completes; calls to Play in
    /// between leave new messages waiting in the queue.
    /// </summary>
    private bool mTweenIsEnd = true;
    private bool mIsPlay = true;

    private void Start()
    {
        CloseIcon.Click += CloseIcon_Click;
    }

    public static void ShowAnnounceMarquee(string input, bool isInsertMsg, params string[] msg)
    {

        // Messages are dropped, not queued, unless the lobby exists and the control of its first
        // tween is visible.
        if (MonoSingleton<Lobby2>.Instance != null)
        {
            if (MonoSingleton<Lobby2>.Instance.Tweens[0].Control.IsVisible)
            {
                mMsgList.Enqueue(BroadcastTools.ParseBroadcastMsg(input, msg), isInsertMsg);
                if (MonoSingleton<AnnounceMarquee>.Instance == null)
                {
                    CreateAnnounceMarqueePanel();
                }

                // Checked again because CreateAnnounceMarqueePanel does nothing when no GUI
                // manager is found, which leaves the instance null.
                if (MonoSingleton<AnnounceMarquee>.Instance)
                {
                    MonoSingleton<AnnounceMarquee>.Instance.Play();
                }
            }
        }
    }

    #region 創立跑馬燈 panel
    public static void CreateAnnounceMarqueePanel()
    {
        dfGUIManager gui;
        if (dfGuiTools.TryGetGuiManager(out gui))
        {
            GameObject obj = Resources.Load(THE_PANEL_PATH) as GameObject;
            dfControl control = gui.AddPrefab(obj);
            control.RelativePosition = Vector2.zero;
            control.BringToFront();
        }
    }
    #endregion

    public static void ControlPlay(bool isPlay)
    {
        //設定跑馬燈的播放狀態
        if (MonoSingleton<AnnounceMarquee>.Instance == null)
        {
            CreateAnnounceMarqueePanel();
        }

        // Creation can fail for the same reason, so the play state is only stored on a real
        // instance.
        if (MonoSingleton<AnnounceMarquee>.Instance == null)
            return;

        MonoSingleton<AnnounceMarquee>.Instance.mIsPlay = isPlay;

        if (MonoSingleton<AnnounceMarquee>.Instance.mIsPlay)
        {
            MonoSingleton<AnnounceMarquee>.Instance.Play();
        }
        else
        {
            MonoSingleton<AnnounceMarquee>.Instance.ThisPanel.Hide();
        }
    }


    public void Play()
    {
        if (mTweenIsEnd && mIsPlay && mMsgList.Continue)
        {
            ThisPanel.Show();
            mTweenIsEnd = false;

            if (mMarquee == null)
            {
                AddMarqueePanel();
            }
            MsgParse(mMsgList.Dequeue());
            mMarqueeTweenPosIn.Play();
        }

        // A paused marquee is hidden even when no message was dequeued by this call.
        if (mIsPlay == false)
        {
            ThisPanel.Hide();
        }
    }

    public void ClearMsg()
    {
        // Replaces rather than empties the static queue, so pending messages are discarded for
        // every instance.
        mMsgList = new DoubleQueue<string>();
    }

    #region 增加暱稱跑馬燈框
    private void AddMarqueePanel()
    {
        mMarquee = ThisPanel.AddControl<dfPanel>();
        mMarquee.Width = ThisPanel.Width;
        mMarquee.Height = 40f;
        // Starts one panel width to the right, matching the in tween's start value so the first
        // frame does not jump.
        mMarquee.RelativePosition = new Vector2(ThisPanel.Width, 0);
        mMarquee.Pivot = dfPivotPoint.MiddleCenter;

        mMarqueeTweenPosIn = mMarquee.gameObject.AddComponent<dfTweenVector3>();
        mMarqueeTweenPosOut = mMarquee.gameObject.AddComponent<dfTweenVector3>();

        mMarqueeTweenPosOut.AutoRun = mMarqueeTweenPosIn.AutoRun = false;
        // Both tweens drive the member named RelativePosition, so this string must match the
        // property name on the panel.
        mMarqueeTweenPosIn.Target = mMarqueeTweenPosOut.Target = new dfComponentMemberInfo
        {
            Component = mMarquee,
            MemberName = "RelativePosition",
        };

        mMarqueeTweenPosIn.StartValue = new Vector3(ThisPanel.Width, 0, 0);
        mMarqueeTweenPosIn.EndValue = mMarqueeTweenPosOut.StartValue = Vector3.zero;
        // Example: with ThisPanel.Width 800 the strip slides from x 800 to 0 in 2 s, holds for the
        // 3 s start delay, then slides from 0 to -800 in 2 s, so each message takes about 7 s.
        mMarqueeTweenPosOut.EndValue = -mMarqueeTweenPosIn.StartValue;
        mMarqueeTweenPosOut.StartDelay = 3f;
        mMarqueeTweenPosIn.Length = mMarqueeTweenPosOut.Length = 2f;
        mMarqueeTweenPosIn.Function = mMarqueeTweenPosOut.Function = dfEasingType.Linear;


        mMarqueeTweenPosIn.TweenCompleted += TweenInCompleted;
        mMarqueeTweenPosOut.TweenCompleted += TweenOutCompleted;
    }
    #endregion

    private void TweenOutCompleted(dfTweenPlayableBase sender)
    {
        // Set before calling Play, which would otherwise refuse to start the next message.
        mTweenIsEnd = true;

        if (mMsgList.Continue)
        {
            Play();
        }
        else
        {
            ThisPanel.IsVisible = false;
        }
    }

    private void TweenInCompleted(dfTweenPlayableBase sender)
    {
        mMarqueeTweenPosOut.Play();
    }

    #region 訊息分類器
    private void MsgParse(string msg)
    {
        if (mMsgLabel == null)
        {
            mMsgLabel = mMarquee.AddControl<dfLabel>();
            mMsgLabel.Font = LabelFont;
            mMsgLabel.Size = mMarquee.Size;
            mMsgLabel.Pivot = dfPivotPoint.MiddleCenter;
            mMsgLabel.RelativePosition = Vector2.zero;
            mMsgLabel.TextAlignment = TextAlignment.Center;
            mMsgLabel.VerticalAlignment = dfVerticalAlignment.Bottom;
            mMsgLabel.TextScale = 2f;
            // Markup inside the message string is rendered rather than shown as text.
            mMsgLabel.ProcessMarkup = true;
            mMsgLabel.Outline = true;
            mMsgLabel.OutlineSize = 2;
            mMsgLabel.IsInteractive = false;
            // The label is added after the close icon, so the icon is raised again to stay
            // clickable above it.
            CloseIcon.BringToFront();
        }

        ThisPanel.Show();
        mMsgLabel.Text = msg;
    }
    #endregion

    #region CloseButton
    private void CloseIcon_Click(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Only hides the panel; queued messages remain, and the next Play call shows the panel
        // again.
        ThisPanel.IsVisible = false;
    }
    #endregion
}
