/*
 * Asset type holding a serialized list of TacticsWarMapElement entries.
 */
using UnityEngine;

public class TacticsWarMapScriptable : ScriptableBase<TacticsWarMapElement>
{
}
