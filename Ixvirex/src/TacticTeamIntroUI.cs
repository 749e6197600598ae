/*
 * Shows one team's intro banner. In Awake it finds its team from the parent TeamControlUI, fills
 * in the influence text, name and base power, and builds an entry and an exit timeline.
 * PlayIntroTweenIn activates the name and base-power boxes and slides them in from one side. When
 * they land, EventShowTerrainEffect is raised. About three seconds after the start, the exit
 * timeline slides the boxes back out and then deactivates them.
 */
using DaikonForge.Tween;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Perform/TacticTeamIntroUI")]
public class TacticTeamIntroUI : MonoBehaviour
{
    /// <summary>
    /// Maps influence values to localization keys; None is handled separately in GetInfluenceText,
    /// and any other value not listed here throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<TacticsPerformDatabase.emInfluence, string> INFLUENCE_NAME = new Dictionary<TacticsPerformDatabase.emInfluence, string>
    {
        { TacticsPerformDatabase.emInfluence.East, "war012" },
        { TacticsPerformDatabase.emInfluence.West, "war013" },
    };

    public event Action EventShowTerrainEffect;

    private int mTeam = 0;

    [SerializeField]
    private LocalizeText m_InfluenceLocalize;
    [SerializeField]
    private Text m_NameText;
    [SerializeField]
    private RectTransform m_NameRTs;
    [SerializeField]
    private RectTransform m_BasePowerRTs;
    [SerializeField]
    private TeamPowerUI m_TeamPowerUI;
    [SerializeField]
    private RectTransform m_EffectContainer;

    /// <summary>
    /// Set from the team direction in Awake and multiplied by a box width to get its off-screen x;
    /// -1 with a 300-wide box gives -300.
    /// </summary>
    private float mDir = 0.0f;
    private TacticsPerformDatabase.TeamData mData = null;
    /// <summary>
    /// Fetched and cached on first read, so mTeam must be set before any access; Awake assigns it
    /// first.
    /// </summary>
    private TacticsPerformDatabase.TeamData Data
    {
        get
        {
            if (mData == null)
            {
                mData = TacticsPerformDatabase.GetTeamData(mTeam);
            }

            return mData;
        }
    }

    private TweenTimeline mTimelineTweenIn = new TweenTimeline();
    private TweenTimeline mTimelineTweenOut = new TweenTimeline();

    private void Awake()
    {
        mTeam = GetComponentInParent<TeamControlUI>().Team;
        mDir = TacticsPerformDatabase.GetTeamDirection(mTeam);
        m_InfluenceLocalize.SetLangKey(GetInfluenceText());
        m_NameText.text = Data.Name;
        m_TeamPowerUI.SetBaseValue(Data.BasePower);
        InitTween();
    }

    private void OnDestroy()
    {
        EventShowTerrainEffect = null;
    }

    private void InitTween()
    {
        mTimelineTweenIn.Add(0.0f, GetNameTweenIn());
        // A zero-length wait at 3.0 seconds stretches the timeline, so its completion and the
        // automatic exit come three seconds after the start rather than when the one-second slide
        // ends.
        mTimelineTweenIn.Add(3.0f, new TweenBase[] {
            new TweenWait(0.0f),
        });
        mTimelineTweenIn.OnCompleted(tweenBase => PlayIntroTweenOut());

        mTimelineTweenOut.Add(0.0f, GetNameTweenOut());
        mTimelineTweenOut.OnCompleted(tweenBase => CloseIntroUI());
    }

    private TweenBase[] GetNameTweenIn()
    {
        // Starts one box width off toward mDir and eases to x 0 over one second; both boxes move
        // together in a concurrent group.
        var nameTween = new Tween<float>()
            .SetStartValue(mDir * m_NameRTs.sizeDelta.x)
            .SetEndValue(0.0f)
            .SetDuration(1.0f)
            .SetEasing(TweenEasingFunctions.EaseOutQuint)
            .OnExecute(x => TweenTools.SetAnchoredPosition(m_NameRTs, 0, x));

        var basePowerTween = new Tween<float>()
            .SetStartValue(mDir * m_BasePowerRTs.sizeDelta.x)
            .SetEndValue(0.0f)
            .SetDuration(1.0f)
            .SetEasing(TweenEasingFunctions.EaseOutQuint)
            .OnExecute(x => TweenTools.SetAnchoredPosition(m_BasePowerRTs, 0, x));

        var groupTween = new TweenGroup();
        groupTween.SetMode(TweenGroupMode.Concurrent);
        groupTween.AppendTween(nameTween, basePowerTween);
        // The terrain effect notice fires once both slides finish, about one second in.
        groupTween.OnCompleted(tweenBase => NotifyPlayTerrainEffect());
        return new TweenBase[] { groupTween };
    }

    private void NotifyPlayTerrainEffect()
    {
        if (EventShowTerrainEffect != null)
        {
            EventShowTerrainEffect();
        }
    }

    private TweenBase[] GetNameTweenOut()
    {
        // The start value is read from the current position when the tween starts, so the exit
        // continues from wherever an interrupted entry left the box.
        var nameTween = new Tween<float>()
            .OnSyncStartValue(() => m_NameRTs.anchoredPosition.x)
            .SetEndValue(mDir * m_NameRTs.sizeDelta.x)
            .SetDuration(0.3f)
            .SetEasing(TweenEasingFunctions.EaseOutQuint)
            .OnExecute(x => TweenTools.SetAnchoredPosition(m_NameRTs, 0, x));

        var basePowerTween = new Tween<float>()
            .OnSyncStartValue(() => m_BasePowerRTs.anchoredPosition.x)
            .SetEndValue(mDir * m_BasePowerRTs.sizeDelta.x)
            .SetDuration(0.3f)
            .SetEasing(TweenEasingFunctions.EaseOutQuint)
            .OnExecute(x => TweenTools.SetAnchoredPosition(m_BasePowerRTs, 0, x));

        var groupTween = new TweenGroup();
        groupTween.SetMode(TweenGroupMode.Concurrent);
        groupTween.AppendTween(nameTween, basePowerTween);
        return new TweenBase[] { groupTween };
    }

    public void PlayIntroTweenIn()
    {
        OpenIntroUI();

        mTimelineTweenIn.Play();
        SoundMgr.PlaySfx2D("intro_team");
    }

    public void PlayIntroTweenOut()
    {
        // Stopping the entry first keeps it from competing with the exit; the State check then
        // keeps a second call from restarting an exit already in progress.
        mTimelineTweenIn.Stop();

        if (mTimelineTweenOut.State == TweenState.Playing)
        {
            return;
        }

        mTimelineTweenOut.Play();
    }

    public void AddTerrainPower(int power)
    {
        // The floating text starts at the effect container's world position.
        m_TeamPowerUI.CreateTextWithTween(power, m_EffectContainer.position, 52);
    }

    public void RemvoeTerrainPower()
    {
        m_TeamPowerUI.RemoveAllText();
    }

    private string GetInfluenceText()
    {
        if (Data.Influence == TacticsPerformDatabase.emInfluence.None)
        {
            return "Unknow";
        }

        return INFLUENCE_NAME[Data.Influence];
    }

    private void OpenIntroUI()
    {
        // Activated before Play so the slides are visible; CloseIntroUI hides the boxes again when
        // the exit completes.
        m_NameRTs.gameObject.SetActive(true);
        m_BasePowerRTs.gameObject.SetActive(true);
    }

    private void CloseIntroUI()
    {
        m_NameRTs.gameObject.SetActive(false);
        m_BasePowerRTs.gameObject.SetActive(false);
    }
}
