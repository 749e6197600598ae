/*
 * Asset type holding a serialized list of TacticsWarRankRewardElement entries.
 */
using UnityEngine;

public class TacticsWarRankRewardScriptable : ScriptableBase<TacticsWarRankRewardElement>
{
}
