using UnityEngine;

/// <summary>
/// The level-up part of the DFGUI driver info (DriverInfo.LevelUIInfo, optional there).
/// DriverDetail's calls on it (ExpBonus, IsShowEnd, IsSkip, CloseThisPanel, UpgradeDriver,
/// CheckEffectIsMax) are not written yet.
/// </summary>
public class DriverLevelUpInfo : MonoBehaviour
{
}
