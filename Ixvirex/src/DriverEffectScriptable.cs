/*
 * Asset type holding a serialized list of DriverEffectElement entries.
 */
using UnityEngine;

public class DriverEffectScriptable : ScriptableBase<DriverEffectElement>
{
}
