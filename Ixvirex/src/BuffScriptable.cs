/*
 * Asset type holding a serialized list of BuffElement entries.
 */
using UnityEngine;

public class BuffScriptable : ScriptableBase<BuffElement>
{
}
