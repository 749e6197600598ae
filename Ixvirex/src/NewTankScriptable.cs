/*
 * Asset type whose serialized list holds TankDataElement entries.
 */
using UnityEngine;

public class NewTankScriptable : ScriptableBase<TankDataElement>
{
}
