/*
 * Shows one floating driver portrait over a tank and animates it in and out. SetParam loads the
 * driver figure and pins the HUD to the tank's transform through UIFollow3DObject. Awake builds
 * two DaikonForge tween groups once: the in-group shrinks the HUD from double to base size while
 * fading it in and plays a sound, and the out-group grows it back toward double size while fading
 * it out. TacticDriverIntroHUDManager calls SetParam after instantiating the prefab, schedules the
 * groups, and ends with Release.
 */
using DaikonForge.Tween;
using UnityEngine;

[AddComponentMenu("Tactics/Perform/TacticDriverIntroHUD")]
public class TacticDriverIntroHUD : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private RectTransform m_RTs;

    [SerializeField]
    private uGUILoadDriverFigure m_LoadDriverFigure;

    private TankUnit mTankUnit;

    private TacticsPerformDatabase.TacticTankInfo mTankInfo;

    private UIFollow3DObject mUIFollow;

    /// <summary>
    /// Only x and y are used, because the offset is cast to Vector2 before SetOffset, which gives
    /// (0, 1).
    /// </summary>
    private static readonly Vector3 OFFSET = new Vector3(0, 1, 0);

    private const float FADE_IN_DURATION = 0.3f;

    private const float FADE_OUT_DURATION = 0.1f;

    public TweenGroup GroupTweenIn { get; private set; }

    public TweenGroup GroupTweenOut { get; private set; }

    /// <summary>
    /// Alpha starts at 0 so the HUD stays hidden until the in-group plays. The tweens are built
    /// before SetParam, so they capture the prefab's sizeDelta as the base size.
    /// </summary>
    private void Awake()
    {
        m_CanvasGroup.alpha = 0f;
        mUIFollow = GetComponent<UIFollow3DObject>();
        InitTween();
    }

    public void SetParam(Canvas canvas, Camera mainCam, TankUnit tankUnit)
    {
        mTankUnit = tankUnit;
        mTankInfo = mTankUnit.TankInfo;
        // A null or empty DriverID loads no figure, but the follow setup below still runs.
        if (!string.IsNullOrEmpty(mTankInfo.DriverID))
        {
            m_LoadDriverFigure.LoadFigure(mTankInfo.DriverID, new Vector2(60, 70), null);
        }
        mUIFollow.SetParam(canvas, mainCam);
        mUIFollow.SetOffset((Vector2)OFFSET);
        mUIFollow.SetFollow(mTankUnit.TankTs);
    }

    /// <summary>
    /// Both groups are stopped before the destroy so that their OnExecute callbacks no longer write
    /// to this object's CanvasGroup and RectTransform.
    /// </summary>
    public void Release()
    {
        GroupTweenIn.Stop();
        GroupTweenOut.Stop();
        Destroy(gameObject);
    }

    #region Tween

    private void InitTween()
    {
        GroupTweenIn = GetGroupTweenIn();
        GroupTweenIn.OnStarted(tweenBase =>
        {
            SoundMgr.PlaySfx2D("driver_intro");
        });
        GroupTweenOut = GetGroupTweenOut();
    }

    private TweenGroup GetGroupTweenIn()
    {
        // These values are fixed when the tween is built. With a base sizeDelta of 100x50, the HUD
        // shrinks from 200x100 to 100x50 over 0.3s.
        var tweenOpenSize = Tween<Vector2>.Obtain()
            .SetStartValue(m_RTs.sizeDelta * 2)
            .SetEndValue(m_RTs.sizeDelta)
            .SetDuration(FADE_IN_DURATION)
            .SetEasing(TweenEasingFunctions.EaseInOutCirc)
            .OnExecute(size =>
            {
                m_RTs.sizeDelta = size;
            });

        var tweenFade = Tween<float>.Obtain()
            .SetStartValue(0)
            .SetEndValue(1)
            .SetDuration(FADE_IN_DURATION)
            .SetEasing(TweenEasingFunctions.Linear)
            .OnExecute(alpha =>
            {
                m_CanvasGroup.alpha = alpha;
            });

        var tweenGroup = TweenGroup.Obtain();
        tweenGroup.SetAutoCleanup(true);
        tweenGroup.SetMode(TweenGroupMode.Concurrent);
        // The group is Concurrent, so the wait appended after this also starts alongside the size
        // and fade tweens.
        tweenGroup.AppendTween(tweenOpenSize, tweenFade);
        // 播放動畫結束時的停等時間
        tweenGroup.AppendTween(new TweenWait(2));
        return tweenGroup;
    }

    private TweenGroup GetGroupTweenOut()
    {
        // The start values are read when the group plays, so the out-animation begins from
        // wherever the in-animation stopped. The end size is the base size captured in Awake,
        // times two.
        var tweenCloseSize = Tween<Vector2>.Obtain()
            .OnSyncStartValue(() =>
            {
                return m_RTs.sizeDelta;
            })
            .SetEndValue(m_RTs.sizeDelta * 2)
            .SetDuration(FADE_OUT_DURATION)
            .SetEasing(TweenEasingFunctions.EaseInOutBack)
            .OnExecute(size =>
            {
                m_RTs.sizeDelta = size;
            });

        var tweenFade = Tween<float>.Obtain()
            .OnSyncStartValue(() =>
            {
                return m_CanvasGroup.alpha;
            })
            .SetEndValue(0)
            .SetDuration(FADE_OUT_DURATION)
            .SetEasing(TweenEasingFunctions.Linear)
            .OnExecute(alpha =>
            {
                m_CanvasGroup.alpha = alpha;
            });

        var tweenGroup = TweenGroup.Obtain();
        tweenGroup.SetAutoCleanup(true);
        tweenGroup.SetMode(TweenGroupMode.Concurrent);
        tweenGroup.AppendTween(tweenCloseSize, tweenFade);
        return tweenGroup;
    }

    public void PlayTweenIn()
    {
        GroupTweenIn.Play();
    }

    private void StopTweenIn()
    {
        GroupTweenIn.Stop();
    }

    /// <summary>
    /// 播放Tween-Out 会先停止Tween-In
    /// </summary>
    public void PlayTweenOut()
    {
        // Stopping the in-group first keeps both groups from writing size and alpha at once. A
        // call while the out-group is already playing returns early, so that group is not
        // restarted.
        StopTweenIn();
        if (GroupTweenOut.State == TweenState.Playing)
        {
            return;
        }
        GroupTweenOut.Play();
    }
    #endregion Tween
}
