/*
 * Asset type holding a serialized list of TacticsFormationElement entries.
 */
using UnityEngine;

public class TacticsFormationScriptable : ScriptableBase<TacticsFormationElement>
{
}
