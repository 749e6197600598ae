/// <summary>
/// Equipment kinds numbered 0 to 9; Turret is 2 here but 4 in TankComponent.
/// </summary>
public enum TankEquipmentType
{
    Null = 0,
    Gun = 1,
    Turret = 2,
    Body = 3,
    SubWeapon = 4,
    Paint = 5,
    Camouflage = 6,
    Decal = 7,
    TonTex = 8,
    Tank = 9,
}
