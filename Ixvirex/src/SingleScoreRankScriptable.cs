/*
 * Asset type holding a serialized list of SingleScoreRankElement entries.
 */
using UnityEngine;

public class SingleScoreRankScriptable : ScriptableBase<SingleScoreRankElement>
{
}
