/*
 * Asset type holding a serialized list of TacticsTeamElement entries.
 */
using UnityEngine;

public class TacticsTeamScriptable : ScriptableBase<TacticsTeamElement>
{
}
