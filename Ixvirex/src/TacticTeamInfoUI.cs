/*
 * Drives the in-battle team power panel. In Awake it shows each of the two teams' base plus
 * terrain power and builds two reusable timelines: the entry slides the panel up, swings the power
 * boxes and driver rows in, then pops a VS icon, and the exit reverses these steps. TweenIn either
 * plays the entry or jumps it to its end. Both paths raise OnDriverContainerTweenEnd, with true
 * after playback and false after a skip. The other public methods pass per-team effects, shakes
 * and power values to the TeamPowerUI and TeamDriverUI arrays, indexed by team.
 */
using DaikonForge.Tween;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Perform/TacticTeamInfoUI")]
public class TacticTeamInfoUI : MonoBehaviour
{
    /// <summary>
    /// Driver rows move on anchored component 1 between -50 and +50, up on entry and back down on
    /// exit.
    /// </summary>
    private const float TEAM_DRIVER_MOVE_VALUE = 50.0f;

    [SerializeField]
    private RectTransform m_TeamInfoRTs;

    [SerializeField]
    private RectTransform[] m_PowerRTs;

    [SerializeField]
    private RectTransform[] m_DriverRTs;

    [SerializeField]
    private TacticBattleUIManager m_BattleUIMgr;

    [SerializeField]
    private TeamPowerUI[] m_TeamPowerUIs;

    [SerializeField]
    private TeamDriverUI[] m_TeamDriverUIs;

    [SerializeField]
    private Image m_VsIcon;

    /// <summary>
    /// Raised when the driver rows start appearing; the argument is true when the entry timeline
    /// reached that point by playing and false when TweenIn(false) skipped it.
    /// </summary>
    public event Action<bool> OnDriverContainerTweenEnd;

    private TweenTimeline mTimelineTweenIn = TweenTimeline.Obtain();
    private TweenTimeline mTimelineTweenOut = TweenTimeline.Obtain();
    /// <summary>
    /// Every entry tween except the zero-length notify wait, kept so they can be rewound when the
    /// timeline starts and fast-forwarded on a skip; since the wait is not here, FastForwardTweenIn
    /// raises its event itself.
    /// </summary>
    private List<TweenBase> mTweenInList = new List<TweenBase>();

    private void Awake()
    {
        // Team indices 0 and 1 are fixed here, so m_TeamPowerUIs must hold at least two entries.
        for (int team = 0; team < 2; ++team)
        {
            SetBaseWithTerrainValue(team);
        }

        // Built once here, so the VS icon's sizeDelta is read at this moment and reused on every
        // play.
        InitTweenIn();
        InitTweenOut();
    }

    private void OnDestroy()
    {
        OnDriverContainerTweenEnd = null;
    }

    // 기본 전력치에 지형 효과를 추가합니다.
    private void SetBaseWithTerrainValue(int team)
    {
        TacticsPerformDatabase.TeamData data = GetTeamData(team);
        SetBaseValue(team, data.BasePower + data.TerrainPower);
    }

    #region TweenIn
    private void InitTweenIn()
    {
        TweenBase[] moveUpTweens = GetMoveUpTweenIn();
        // Offsets in seconds: the panel rises from 0 to 1.0; the power boxes, driver rows and
        // driver notice all start at 0.8 while the rise is still finishing; the VS icon starts at
        // 2.2.
        mTimelineTweenIn.Add(0.0f, moveUpTweens);
        TweenBase[] powerTweens = GetPowerTweenIn();
        mTimelineTweenIn.Add(0.8f, powerTweens);
        TweenBase[] driverTweens = GetDriversTweenIn();
        mTimelineTweenIn.Add(0.8f, driverTweens);
        mTimelineTweenIn.Add(0.8f, GetNotifyDriverAppearEvent());
        TweenBase[] vsIconTweens = GetVsIconTweenIn();
        mTimelineTweenIn.Add(2.2f, vsIconTweens);
        // Runs on every Play, so a replay restarts each tween from its first frame.
        mTimelineTweenIn.OnStarted(TimelineTweenInInit);

        mTweenInList.AddRange(moveUpTweens);
        mTweenInList.AddRange(powerTweens);
        mTweenInList.AddRange(driverTweens);
        mTweenInList.AddRange(vsIconTweens);
    }

    // TweenTimeline의 Play를 여러 번 호출할 때 TweenIn이 누적 실행되는 버그가 있어서
    // Play전에 모든 Tween을 초기 시점으로 이동시킴
    private void TimelineTweenInInit(TweenBase tweenBase)
    {
        foreach (TweenBase tween in mTweenInList)
        {
            tween.Rewind();
        }
    }

    private TweenBase[] GetMoveUpTweenIn()
    {
        // Slides the whole panel on anchored component 1 from -250 up to 0 over one second;
        // EaseInOutBack overshoots slightly at both ends.
        TweenBase tween = Tween<float>.Obtain()
            .SetStartValue(-250.0f)
            .SetEndValue(0.0f)
            .SetDuration(1.0f)
            .SetEasing(TweenEasingFunctions.EaseInOutBack)
            .OnExecute(y => TweenTools.SetAnchoredPosition(m_TeamInfoRTs, 1, y));

        return new TweenBase[] { tween };
    }

    // 전력치 이동 애니메이션.
    private TweenBase[] GetPowerTweenIn()
    {
        int teamNum = m_DriverRTs.Length;
        TweenBase[] powerTweens = new TweenBase[teamNum];

        for (int team = 0; team < teamNum; ++team)
        {
            // Maps team 0 to -1 and team 1 to +1 to mirror the motion: team 0 goes from -250 to
            // +140 and team 1 from +250 to -140 on component 0, so each box moves inward from its
            // own side.
            float mirrored = (team - 0.5f) * 2.0f;
            var targetRTs = m_PowerRTs[team];

            var powerTween = Tween<float>.Obtain()
                .SetStartValue(250.0f * mirrored)
                .SetEndValue(-140.0f * mirrored)
                .SetDuration(0.5f)
                .SetEasing(TweenEasingFunctions.EaseOutBack)
                .OnExecute(x => TweenTools.SetAnchoredPosition(targetRTs, 0, x));

            powerTweens[team] = powerTween;
        }

        return powerTweens;
    }

    // 출전 드라이버 위치 표시 애니메이션.
    private TweenBase[] GetDriversTweenIn()
    {
        int teamNum = m_DriverRTs.Length;
        TweenBase[] powerTweens = new TweenBase[teamNum];

        for (int team = 0; team < teamNum; ++team)
        {
            float mirrored = (team - 0.5f) * 2.0f;
            var targetRTs = m_DriverRTs[team];

            // Both teams' rows take the same path, 0.1 seconds from -50 to +50, with no mirroring.
            var powerTween = Tween<float>.Obtain()
                .SetStartValue(-TEAM_DRIVER_MOVE_VALUE)
                .SetEndValue(TEAM_DRIVER_MOVE_VALUE)
                .SetDuration(0.1f)
                .SetEasing(TweenEasingFunctions.EaseOutBack)
                .OnExecute(n => TweenTools.SetAnchoredPosition(targetRTs, 1, n));

            powerTweens[team] = powerTween;
        }

        return powerTweens;
    }

    private TweenBase[] GetNotifyDriverAppearEvent()
    {
        // A zero-length wait placed at 0.8 on the timeline acts as a timed callback, raising the
        // driver-appear event with true as soon as it completes.
        var waitTween = TweenWait.Obtain(0.0f);
        waitTween.OnCompleted(tweenBase => NotifyDriverAppear(true));

        return new TweenBase[] { waitTween };
    }

    private TweenBase[] GetVsIconTweenIn()
    {
        float duration = 0.4f;
        var alphaTween = Tween<float>.Obtain();
        alphaTween.SetStartValue(0.0f);
        alphaTween.SetEndValue(1.0f);
        alphaTween.SetDuration(duration);
        alphaTween.SetEasing(TweenEasingFunctions.Linear);
        // Fades channel 3 of the icon's color from 0 to 1 over the same 0.4 seconds as the shrink.
        alphaTween.OnExecute(n => TweenTools.SetColor(m_VsIcon, 3, n));

        var vsRTs = m_VsIcon.rectTransform;
        // The captured size is the resting size; the icon starts at three times it and shrinks
        // back, so 100x100 starts at 300x300.
        var originalSize = vsRTs.sizeDelta;
        var scaleTween = Tween<Vector2>.Obtain();
        scaleTween.SetStartValue(originalSize * 3.0f);
        scaleTween.SetEndValue(originalSize);
        scaleTween.SetDuration(duration);
        scaleTween.SetEasing(TweenEasingFunctions.EaseInExpo);
        scaleTween.OnExecute(size => vsRTs.sizeDelta = size);
        // The sound plays when the shrink starts, 2.2 seconds into the entry timeline.
        scaleTween.OnStarted(tweenBase => 
        {
            SoundMgr.PlaySfx2D("ui_vs");
        });

        return new TweenBase[] { alphaTween, scaleTween };
    }
    #endregion TweenIn

    #region TweenOut
    private void InitTweenOut()
    {
        // Runs the entry in reverse order: VS icon at 0, drivers at 0.3, power boxes at 0.6 and
        // the panel drop at 1.0; each exit tween lasts one second except the 0.5-second icon
        // tweens.
        mTimelineTweenOut.Add(0.0f, GetVsIconTweenOut());
        mTimelineTweenOut.Add(0.3f, GetDriversTweenOut());
        mTimelineTweenOut.Add(0.6f, GetPowerTweenOut());
        mTimelineTweenOut.Add(1.0f, GetMoveDownTweenOut());
    }
    
    private TweenBase[] GetDriversTweenOut()
    {
        int teamNum = m_DriverRTs.Length;
        TweenBase[] powerTweens = new TweenBase[teamNum];

        for (int team = 0; team < teamNum; ++team)
        {
            float mirrored = (team - 0.5f) * 2.0f;
            var targetRTs = m_DriverRTs[team];

            var powerTween = Tween<float>.Obtain()
                .SetStartValue(TEAM_DRIVER_MOVE_VALUE)
                .SetEndValue(-TEAM_DRIVER_MOVE_VALUE)
                .SetDuration(1.0f)
                .SetEasing(TweenEasingFunctions.EaseInOutBack)
                .OnExecute(n => TweenTools.SetAnchoredPosition(targetRTs, 1, n));

            powerTweens[team] = powerTween;
        }

        return powerTweens;
    }

    private TweenBase[] GetPowerTweenOut()
    {
        int teamNum = m_PowerRTs.Length;
        TweenBase[] powerTweens = new TweenBase[teamNum];

        for (int team = 0; team < teamNum; ++team)
        {
            float mirrored = (team - 0.5f) * 2.0f;
            var targetRTs = m_PowerRTs[team];

            // The reverse of the entry path: team 0 goes from +140 back to -250 over one second.
            var powerTween = Tween<float>.Obtain()
                .SetStartValue(-140.0f * mirrored)
                .SetEndValue(250.0f * mirrored)
                .SetDuration(1.0f)
                .SetEasing(TweenEasingFunctions.EaseInOutBack)
                .OnExecute(x => TweenTools.SetAnchoredPosition(targetRTs, 0, x));

            powerTweens[team] = powerTween;
        }

        return powerTweens;
    }

    private TweenBase[] GetMoveDownTweenOut()
    {
        var moveTween = Tween<float>.Obtain()
            .SetStartValue(0.0f)
            .SetEndValue(-250.0f)
            .SetDuration(1.0f)
            .SetEasing(TweenEasingFunctions.EaseInOutBack)
            .OnExecute(x => TweenTools.SetAnchoredPosition(m_TeamInfoRTs, 1, x));

        return new TweenBase[] { moveTween };
    }

    private TweenBase[] GetVsIconTweenOut()
    {
        float duration = 0.5f;
        var alphaTween = Tween<float>.Obtain()
            .SetStartValue(1.0f)
            .SetEndValue(0.0f)
            .SetDuration(duration)
            .SetEasing(TweenEasingFunctions.Linear)
            .OnExecute(n => TweenTools.SetColor(m_VsIcon, 3, n));

        var vsRTs = m_VsIcon.rectTransform;
        // Starts from the size read in Awake and grows to three times it while fading out.
        var originalSize = vsRTs.sizeDelta;
        var scaleTween = Tween<Vector2>.Obtain()
            .SetStartValue(originalSize)
            .SetEndValue(originalSize * 3.0f)
            .SetDuration(duration)
            .SetEasing(TweenEasingFunctions.EaseInExpo)
            .OnExecute(size => vsRTs.sizeDelta = size);

        return new TweenBase[] { alphaTween, scaleTween };
    }
    #endregion TweenOut

    // 전력치가 보이도록 애니메이션 재생.
    public void TweenIn(bool tweenIn)
    {
        // True plays the timeline with the show sound; false stops it and snaps every entry tween
        // to its end state.
        if (tweenIn)
        {
            PlayTweenIn();
        }
        else
        {
            FastForwardTweenIn();
        }
    }

    private void PlayTweenIn()
    {
        mTimelineTweenIn.Play();
        SoundMgr.PlaySfx2D("ui_show");
    }

    private void FastForwardTweenIn()
    {
        // Stopping first keeps the timeline from driving the tweens after they are forced to their
        // end values.
        mTimelineTweenIn.Stop();
        foreach (var tween in mTweenInList)
        {
            tween.FastForward();
        }

        // The notify wait is not in mTweenInList, so the event is raised here directly, with false
        // to mark the skip.
        NotifyDriverAppear(false);
    }

    // 전력치가 잘 보이지 않도록 애니메이션 재생.
    public void TweenOut()
    {
        mTimelineTweenOut.Play();
    }

    // 배치효과 출력.
    public void PlayArrangeEffect(int team)
    {
        var data = GetTeamData(team);
        var data2 = GetTeamData(TacticsPerformDatabase.GetAnotherTeam(team));

        // 배치보너스가 0이면 폐기된 감독. 이펙트 출력시키지 말기.
        if (data.ArrangePower == 0 && data2.ArrangePower == 0)
        {
            return;
        }

        // The effect plays on the team control UI's effect manager, and the floating power text
        // starts from that manager's EffectPoint.
        var uiEffectMgr = m_BattleUIMgr.GetTeamControlUI(team).UIEffectMgr;
        uiEffectMgr.PlayArrangeEffect();
        m_TeamPowerUIs[team].CreateTextWithTween(data.ArrangePower, uiEffectMgr.EffectPoint, 52);
    }

    // 배치효과 삭제.
    public void RemoveArrangeEffect(int team)
    {
        // Undoes PlayArrangeEffect by clearing the floating texts and stopping the manager's
        // effect.
        m_TeamPowerUIs[team].RemoveAllText();
        m_BattleUIMgr.GetTeamControlUI(team).UIEffectMgr.RemoveArrangeEffect();
    }

    public void SetBaseValue(int team, int power)
    {
        // Replaces the displayed base value; SetBaseWithTerrainValue and SetFinalPower both go
        // through here.
        m_TeamPowerUIs[team].SetBaseValue(power);
    }

    private void NotifyDriverAppear(bool tweenIn)
    {
        // The check skips the call when no one has subscribed; OnDestroy clears all subscribers.
        if (OnDriverContainerTweenEnd != null)
        {
            OnDriverContainerTweenEnd(tweenIn);
        }
    }

    // 드라이버컨테이너 보너스 증가 트윈 재생
    public void PlayDriverAdditionTweenIn(int team)
    {
        m_TeamDriverUIs[team].PlayDriverPowerTween();
    }

    // 드라이버 데미지 흔들림 애니메이션
    public void PlayDamageShake(int team, int seat)
    {
        m_TeamDriverUIs[team].PlayDamageShake(seat);
    }

    public void SetDriverNoise(int team, int seat)
    {
        m_TeamDriverUIs[team].SetNoise(seat);
    }

    public void SetFinalPower(int team)
    {
        // Shows PowerSum in place of the base plus terrain figure set in Awake.
        SetBaseValue(team, GetTeamData(team).PowerSum);
    }

    private TacticsPerformDatabase.TeamData GetTeamData(int team)
    {
        // Every team lookup in this class passes its index straight to TacticsPerformDatabase
        // here.
        return TacticsPerformDatabase.GetTeamData(team);
    }
}
