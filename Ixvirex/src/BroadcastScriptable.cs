/*
 * Asset type holding a serialized list of BroadcastElement entries.
 */
using UnityEngine;

public class BroadcastScriptable : ScriptableBase<BroadcastElement>
{
}
