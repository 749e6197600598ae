/*
 * Asset type holding a serialized list of TacticsTerrainElement entries.
 */
using UnityEngine;

public class TacticsTerrainScriptable : ScriptableBase<TacticsTerrainElement> 
{
}
