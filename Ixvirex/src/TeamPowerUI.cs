/*
 * Shows a team's power total and animates additions to it. Each addition is a pooled floating text
 * that flies to the total while its font shrinks; when it lands, its value goes into mFinalValue,
 * the target. CurrentValue is what the number text shows, and a coroutine eases it toward the
 * target while a looping sound plays. SetBaseValue sets both values and stops anything running.
 * RemoveAllText releases every text still in flight and applies its value at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DaikonForge.Tween;

[AddComponentMenu("Tactics/Perform/TeamPowerUI")]
public class TeamPowerUI : MonoBehaviour
{
    public enum Sign
    {
        Plus,
        Minus,
    }

    private const int TEXT_MIN_SIZE = 5;
    /// <summary>
    /// Green for gains and for zero, red for losses.
    /// </summary>
    private static readonly Dictionary<Sign, Color> SIGN_COLOR = new Dictionary<Sign, Color>()
    {
        { Sign.Plus, new Color(0.659f, 1, 0, 1) },
        { Sign.Minus, new Color(1, 0, 0, 1) },
    };

    [Range(0, 1)]
    [SerializeField]
    private int m_Team = 0;
    [SerializeField]
    private NumText m_TotalNumText;

    private int mCurrentValue;
    private int mFinalValue;
    private float mRunNumberDuration = 1.0f;
    private IEnumerator mRunNumberIE;
    private SoundUnit mLoopSfxUnit;
    /// <summary>
    /// Texts still in flight. Being in this list marks a text as not yet released, so its value is
    /// added only once.
    /// </summary>
    private List<TweenData> mTweenDataList = new List<TweenData>();

    private int CurrentValue
    {
        set
        {
            mCurrentValue = value;
            m_TotalNumText.Text = mCurrentValue.ToString();
        }

        get
        {
            return mCurrentValue;
        }
    }

    public void CreateTextWithTween(int addValue, Vector3 endPosition, int fontSize)
    {
        var poolMgr = MonoSingleton<TacticBattleUIManager>.Instance.PowerTextManager;
        // Zero counts as Plus and gets a "+" prefix, while negatives keep their own minus sign: 5
        // shows "+5" and -3 shows "-3".
        var sign = (addValue >= 0) ? Sign.Plus : Sign.Minus;
        var text = poolMgr.Obtain();
        text.fontSize = fontSize;
        text.color = SIGN_COLOR[sign];
        text.text = string.Format("{0}{1}", (sign == Sign.Plus) ? "+" : string.Empty, addValue);
        text.rectTransform.position = endPosition;
        var tween = GetTween(text, fontSize);
        tween.Name = addValue.ToString();

        var tweenData = new TweenData() { Text = text, AddValue = addValue, Tween = tween };
        mTweenDataList.Add(tweenData);

        // The Contains check skips texts that RemoveAllText has already released, so their value
        // is not added twice.
        tween.OnCompleted((TweenBase tweenBase) =>
        {
            if (mTweenDataList.Contains(tweenData))
            {
                ReleaseText(tweenData, true);
            }
        });

        tween.Play();
    }

    public class TweenData
    {
        public Text Text;
        public int AddValue;
        public TweenBase Tween;
    }

    private TweenGroup GetTween(Text text, int fontSize)
    {
        var group = TweenGroup.Obtain();
        group.SetMode(TweenGroupMode.Concurrent);
        group.SetAutoCleanup(true);

        var posTween = text.TweenMoveTo(m_TotalNumText.transform.position);
        posTween.SetDuration(1.0f);
        posTween.SetEasing(TweenEasingFunctions.EaseInExpo);
        posTween.SetAutoCleanup(true);

        var sizeTween = Tween<int>.Obtain();
        // The start size is read from the text when the tween syncs, which is the fontSize set in
        // CreateTextWithTween.
        sizeTween.OnSyncStartValue(() => { return text.fontSize; });
        // The font shrinks to at most 5, for example from 20 down to 5; sizes of 5 or less end
        // where they started.
        sizeTween.SetEndValue(fontSize > TEXT_MIN_SIZE ? TEXT_MIN_SIZE : fontSize);
        sizeTween.SetDuration(1.0f);
        sizeTween.SetEasing(TweenEasingFunctions.EaseInExpo);
        sizeTween.SetAutoCleanup(true);
        sizeTween.OnExecute(size =>
        {
            text.fontSize = size;
        });

        group.AppendTween(posTween, sizeTween);
        return group;
    }

    public void RemoveAllText()
    {
        StopRunNumber();
        StopLoopSfx();
        // Each release removes entry 0, so the loop ends. Each value is applied directly, without
        // the count-up.
        while (mTweenDataList.Count > 0)
        {
            ReleaseText(mTweenDataList[0], false);
        }
    }

    private void ReleaseText(TweenData tweenData, bool run)
    {
        // Stops the tween, returns the text to the pool, then adds its value; run chooses between
        // counting up and jumping.
        tweenData.Tween.Stop();
        mTweenDataList.Remove(tweenData);
        MonoSingleton<TacticBattleUIManager>.Instance.PowerTextManager.Release(tweenData.Text);
        AddFinal(tweenData.AddValue, run);
    }

    public void SetBaseValue(int baseValue)
    {
        StopRunNumber();
        StopLoopSfx();
        // Afterwards the shown value and the target are equal, so no count-up is left pending.
        StopAllCoroutines();
        CurrentValue = baseValue;
        mFinalValue = CurrentValue;
    }

    private void AddFinal(int addValue, bool run)
    {
        // Additions pile up, so several texts landing close together sum into one target, and each
        // restart of the count-up heads for the latest total.
        mFinalValue += addValue;

        if (run)
            PlayRunNumber();
        else CurrentValue = mFinalValue;
    }

    #region PlayRunNumber

    private void StopRunNumber()
    {
        if (mRunNumberIE != null)
        {
            StopCoroutine(mRunNumberIE);
            mRunNumberIE = null;
        }
    }

    private void PlayRunNumber()
    {
        StopRunNumber();
        StartCoroutine(mRunNumberIE = RunNumberLoop());
    }

    private IEnumerator RunNumberLoop()
    {
        PlayLoopSfx();

        // Works in floats and rounds up for display, so 124.2 shows as 125.
        float current = CurrentValue;
        float target = mFinalValue;
        float startTime = Time.time;
        // Each frame SmoothStep moves current toward target by a t that grows with time since
        // start, and current is replaced each time. Once t reaches 1 the result equals target
        // exactly and the loop ends, about mRunNumberDuration seconds after starting.
        while (current != target)
        {
            float t = (Time.time - startTime) / mRunNumberDuration;
            current = Mathf.SmoothStep(current, target, t);
            CurrentValue = Mathf.CeilToInt(current);
            yield return null;
        }

        StopLoopSfx();
        mRunNumberIE = null;
    }

    #endregion PlayRunNumber

    private void PlayLoopSfx()
    {
        // Any earlier loop is stopped first, so only one loop sound plays at a time.
        StopLoopSfx();
        mLoopSfxUnit = SoundMgr.PlayLoopSfx2D("expLoop");
    }

    private void StopLoopSfx()
    {
        if (mLoopSfxUnit != null)
        {
            mLoopSfxUnit.Stop();
            mLoopSfxUnit = null;
        }
    }
}
