/// <summary>
/// Bit flags for tank input, where Fire combines 4, 8 and 16 into 28, and All combines every bit
/// into 127.
/// </summary>
[System.Flags]
public enum TankInputFunction
{
    None = 0,
    Move = 1,
    Cam = 2,
    FireWhenClickIcon = 4,
    FireWhenClickScreen = 8,
    FireWhenDragOnTarget = 16,
    SpFire = 32,
    Periscope = 64,
    Fire = FireWhenClickIcon | FireWhenClickScreen | FireWhenDragOnTarget,
    All = Move | Cam | Fire | SpFire | Periscope,
}
