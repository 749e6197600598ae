/*
 * Asset type holding a serialized list of RewardElement entries.
 */
using UnityEngine;

public class RewardScriptable : ScriptableBase<RewardElement>
{
}
