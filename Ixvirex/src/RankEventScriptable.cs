/*
 * Asset type holding a serialized list of RankEventElement entries.
 */
using UnityEngine;

public class RankEventScriptable : ScriptableBase<RankEventElement>
{
}
