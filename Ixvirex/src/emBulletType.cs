/*
 * Bullet kinds: implicit members count from Parabola = 1 to SelfExplode = 6, and explicit values
 * then resume at 8.
 */
using UnityEngine;


public enum emBulletType
{
    None = 0,
    Parabola,
    Landmine,
    Rocket,
    BeamCannon,
    Linkage,
    SelfExplode,
    FlameBlaze = 8,
    MachineGun = 9,
    Recovery = 10,
    TimeBomb = 11,
    Mortars = 12,
    ExpulsionGun = 13,
    Shield = 14,
    BulletTrail = 99,
    FallBomb = 100,
}
