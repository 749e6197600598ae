/*
 * Tank part kinds, from None = 0 through Gun = 1 up to SubWeapon = 5.
 */
using UnityEngine;

// TankComponent值對照BundleType
public enum TankComponent
{
    None    = 0,
    Gun     = 1,
    Hull    = 2,
    Track   = 3,
    Turret  = 4,
    SubWeapon = 5,
}
