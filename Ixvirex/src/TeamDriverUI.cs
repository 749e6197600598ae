/*
 * Builds a row of driver cards for one team and slides them in one after another once the team
 * info panel finishes its own tween. Awake reads the team's direction, driver power table and tank
 * list from TacticsPerformDatabase. It creates one card per tank, keyed by seat, and places each
 * card's move tween on a shared timeline offset by its Index. A tween-in event plays the timeline;
 * the opposite event stops it and jumps every tween to its end. Callers use the seat keys to shake
 * a card or add noise to it, and to send driver power numbers to TeamPowerUI.
 */
using DaikonForge.Tween;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Tactics/Perform/TeamDriverUI")]
public class TeamDriverUI : MonoBehaviour
{
    /// <summary>
    /// Delay in seconds between cards starting to move, so the card with Index 3 starts at 0.6
    /// seconds.
    /// </summary>
    private const float ANIM_INTERVAL = 0.2f;

    [SerializeField]
    private GameObject m_DriverPrefab = null;
    [SerializeField]
    private RectTransform m_ContainerRTs = null;
    [SerializeField]
    private TacticTeamInfoUI m_TeamInfoUI = null;
    [SerializeField]
    private TeamPowerUI m_TeamPowerUI = null;
    [SerializeField]
    [Range(0, 1)]
    private int m_Team = 0;

    /// <summary>
    /// Multiplies every x position, so its sign decides which side the cards start on and which way
    /// the row grows.
    /// </summary>
    private int mDir = 0;
    /// <summary>
    /// Keyed by seat id; Add throws if two tanks share a seat.
    /// </summary>
    private Dictionary<int, DriverUnit> mDriverDict = new Dictionary<int, DriverUnit>();
    private Dictionary<string, TacticsPerformDatabase.DriverPower> mDriverInfos;
    private TacticsPerformDatabase.TacticTankInfo[] mTankInfos;
    private TweenTimeline mTimeline = new TweenTimeline();
    /// <summary>
    /// Holds the same tweens as the timeline, so each one can be fast-forwarded on its own.
    /// </summary>
    private List<TweenBase> mTweenList = new List<TweenBase>();

    private void Awake()
    {
        mDir = TacticsPerformDatabase.GetTeamDirection(m_Team);
        mDriverInfos = TacticsPerformDatabase.GetTeamData(m_Team).DriverInfos;
        mTankInfos = TacticsPerformDatabase.GetTeamData(m_Team).TankInfos;

        InitDriverList();
        InitTween();
        m_TeamInfoUI.OnDriverContainerTweenEnd += OnTeamInfoTweenEnd;
    }

    private void InitDriverList()
    {
        for (int i = 0; i < mTankInfos.Length; i++)
        {
            var tankInfo = mTankInfos[i];
            var driverID = tankInfo.DriverID;
            var driverUnit = CreateDriverUnit();
            // Every card starts 300 units out on the team's side, and the move tween later reads
            // this as its start value.
            driverUnit.RTs.anchoredPosition = new Vector2(300 * mDir, 0);
            driverUnit.SetParam(tankInfo);

            driverUnit.name = string.Format("driver:{0}_{1}", driverUnit.Index, driverID);
            mDriverDict.Add(tankInfo.SeatId, driverUnit);
        }
    }

    private DriverUnit CreateDriverUnit()
    {
        var driverUnit = Instantiate(m_DriverPrefab) as GameObject;
        var driverUnitRTs = driverUnit.transform as RectTransform;

        GameObjectTools.AddChild(m_ContainerRTs, driverUnitRTs, true, true);
        var driverUnitComp = driverUnit.GetComponent<DriverUnit>();
        return driverUnitComp;
    }

    private void InitTween()
    {
        foreach (var item in mDriverDict)
        {
            InitTween(item.Value);
        }
    }

    private void InitTween(DriverUnit driverUnit)
    {
        var driverMoveIn = GetMoveTweenIn(driverUnit);
        // The start time comes from Index times ANIM_INTERVAL, not from the loop order, so the
        // cards stagger by their Index.
        mTimeline.Add(driverUnit.Index * ANIM_INTERVAL, driverMoveIn);
        mTweenList.AddRange(driverMoveIn);
    }

    private TweenBase[] GetMoveTweenIn(DriverUnit driverUnit)
    {
        var driverUnitRTs = driverUnit.RTs;
        var anchoredPos = driverUnitRTs.anchoredPosition;
        // Moves only x, from the start position to GetEndPoint over 1 second, and pins y to 0 on
        // every step.
        var moveTween = new Tween<float>()
            .SetStartValue(anchoredPos.x)
            .SetEndValue(GetEndPoint(driverUnitRTs.sizeDelta.x, driverUnit.Index))
            .SetDuration(1.0f)
            .SetEasing(TweenEasingFunctions.EaseInOutExpo)
            .OnExecute(x => TweenTools.SetAnchoredPosition(driverUnitRTs, 0, x));

        return new TweenBase[] { moveTween };
    }

    /// <summary>
    /// Lays the cards side by side from -160*dir with 10-unit gaps. With dir 1 and a card width of
    /// 100, index 0 ends at -160 and index 2 at -160 + 2*110 = 60; with dir -1 these become 160 and
    /// -60.
    /// </summary>
    private float GetEndPoint(float size, int index)
    {
        var offset = mDir * -160;
        var spacing = 10;
        var bias = index * (size + spacing) * mDir;
        return offset + bias;
    }

    private void OnTeamInfoTweenEnd(bool tweenIn)
    {
        // false skips the animation, so the cards land at their end positions at once.
        if (tweenIn)
            PlayTweenIn();
        else TweenInFastForward();
    }

    private void PlayTweenIn()
    {
        mTimeline.Play();
        SoundMgr.PlaySfx2D("driver_in");
    }

    /// <summary>
    /// A card whose driver ID has no entry, or whose power is 0, makes no floating text. Every
    /// other card sends a size-20 text to TeamPowerUI, placed at the card's world position.
    /// </summary>
    public void PlayDriverPowerTween()
    {
        foreach (var driverUnit in mDriverDict.Values)
        {
            var power = GetDriverPower(driverUnit.DriverID);
            if (power != 0)
            {
                m_TeamPowerUI.CreateTextWithTween(power, driverUnit.RTs.position, 20);
            }
        }
    }

    private int GetDriverPower(string driverID)
    {
        var power = 0;
        TacticsPerformDatabase.DriverPower driverPower = null;
        if (mDriverInfos.TryGetValue(driverID, out driverPower))
        {
            power = driverPower.Power;
        }

        return power;
    }

    /// <summary>
    /// Seats without a card are ignored; SetNoise treats them the same way.
    /// </summary>
    public void PlayDamageShake(int seat)
    {
        DriverUnit driverUnit = null;
        if (mDriverDict.TryGetValue(seat, out driverUnit))
        {
            driverUnit.PlayShake();
        }
    }

    public void SetNoise(int seat)
    {
        DriverUnit driverUnit = null;
        if (mDriverDict.TryGetValue(seat, out driverUnit))
        {
            driverUnit.SetNoise();
        }
    }

    private void TweenInFastForward()
    {
        // The timeline is stopped so it starts no more cards, then each move tween is pushed to
        // its end.
        mTimeline.Stop();
        foreach (var item in mTweenList)
        {
            item.FastForward();
        }
    }
}
