/*
 * Heals a living tank, capped at MaxHp. Activation adds the first value as flat HP, and each
 * interval tick adds the second value as a percent of MaxHp. The local player sees a green number,
 * and the damage effect is refreshed with the new HP ratio.
 */
using UnityEngine;

public class RepairBuff : Buff
{
    public override void ActiveBuff()
    {
        if (TankBehaviour.HP <= 0) return;
        base.ActiveBuff();
        if (mValA > 0)
        {
            TankBehaviour.HP = (TankBehaviour.HP + (int)mValA) > TankBehaviour.MaxHp ? TankBehaviour.MaxHp : (TankBehaviour.HP + (int)mValA);
            if (MainGame.RefTank == TankBehaviour)
                BuffUIMsg("\n\n +" + mValA, new Color(100.0f / 255.0f, 1.0f, 0));
            TankBehaviour.EffectManager.PlaySufferEffect(TankBehaviour.HP / (float)TankBehaviour.MaxHp);
        }
    }

    public override void IntervalBuff()
    {
        base.IntervalBuff();

        // The second value is a percentage: MaxHp 800 and mValB 5 give 40 HP per tick, and the
        // cast drops any fraction.
        int _val = (int)(TankBehaviour.MaxHp * ( mValB / 100.0f));
        TankBehaviour.HP = (TankBehaviour.HP + _val) > TankBehaviour.MaxHp ? TankBehaviour.MaxHp : (TankBehaviour.HP + _val);
        if (MainGame.RefTank == TankBehaviour)
            BuffUIMsg("\n\n +" + _val, new Color(100.0f / 255.0f, 1.0f, 0));
        TankBehaviour.EffectManager.PlaySufferEffect(TankBehaviour.HP / (float)TankBehaviour.MaxHp);
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }
}
