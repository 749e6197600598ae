/*
 * Asset type holding a serialized list of GlobalRankElement entries.
 */
using UnityEngine;

public class GlobalRankScriptable : ScriptableBase<GlobalRankElement>
{
}
