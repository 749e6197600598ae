/*
 * Base component for timed effects on a tank. SetBuff stores the target tank, the duration and two
 * effect values, and caps the totals when the same buff stacks. Start or Launch then calls
 * ActiveBuff. Update counts the timer down and calls IntervalBuff each Interval seconds. Disabling
 * the component resets the timer and both values. Subclasses apply their effects by overriding
 * ActiveBuff, IntervalBuff and OnDisable.
 */
using UnityEngine;

public class Buff : MonoBehaviour
{
    public BuffData RefBuff;
    public Tank TankBehaviour;

    protected float mValA;
    protected float mValB;

    protected float mTimer;
    protected float mIntervalTime;

    protected float mDefaultTime;

    /// <summary>
    /// A timer of exactly -1 marks a buff that Update never counts down and never disables.
    /// </summary>
    public bool Permanent { get { return mTimer == -1; } }

    public float TimePercent { get { return mTimer / mDefaultTime; } }

    void Start()
    {
        ActiveBuff();
    }
    protected virtual void Update()
    {
        // Turning the component off when the tank dies triggers OnDisable, which lets subclasses
        // undo their changes to the tank.
        enabled = TankBehaviour.HP > 0;
        if (TankBehaviour.HP <= 0 || Permanent) return;

        if ( mTimer > 0)
        {
            mTimer -= Time.deltaTime;
            if (RefBuff.Interval > 0)
            {
                mIntervalTime += Time.deltaTime;
                if (mIntervalTime >= RefBuff.Interval)
                {
                    IntervalBuff();
                    mIntervalTime = 0f;
                }
            }
        }
        else enabled = false;
    }
    public virtual void OnDisable()
    {
        mTimer = 0;
        mValA = 0;
        mValB = 0;
    }
    public virtual Buff SetBuff(BuffData buff, Tank tank)
    {
        TankBehaviour = tank;
        RefBuff = buff;
        mIntervalTime = 0;
        if (buff.PileTime > 0)
        {
            // Reapplying adds EffectTime to the time left, capped at (PileTime + 1) * EffectTime.
            // For example, with PileTime 2, EffectTime 5 and 12 seconds left, the result is
            // min(15, 17) = 15.
            mTimer = (buff.PileTime + 1) * buff.EffectTime < mTimer + buff.EffectTime ? (buff.PileTime + 1) * buff.EffectTime : mTimer + buff.EffectTime;
        }
        else mTimer = RefBuff.EffectTime;
        if (buff.PileEffect > 0)
        {
            // The values stack in the same way, capped at (PileEffect + 1) times the base value.
            mValA = ((buff.PileEffect + 1) * buff.Value1) < (mValA + buff.Value1) ? ((buff.PileEffect + 1) * buff.Value1) : (mValA + buff.Value1);
            mValB = ((buff.PileEffect + 1) * buff.Value2) < (mValB + buff.Value2) ? ((buff.PileEffect + 1) * buff.Value2) : (mValB + buff.Value2);
        }
        else
        {
            mValA = buff.Value1;
            mValB = buff.Value2;
        }
        // TimePercent measures against this span, so each new application restarts it from full.
        mDefaultTime = mTimer;
        return this;
    }
    public virtual void BuffUIMsg(string msg, Color color)
    {
        if (Network.isServer) return;
        GameInfoUI.Instance.MyMsgShow(msg, color);
    }
    public virtual void Launch()
    {
        // ActiveBuff runs again only after the buff was inactive, so relaunching a running buff
        // does not apply its effect a second time.
        if (!enabled)
        {
            enabled = true;
            ActiveBuff();
        }
    }

    public virtual void ActiveBuff()
    {
    }
    public virtual void IntervalBuff()
    {
    }
}
