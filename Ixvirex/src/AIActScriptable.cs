/*
 * Asset type holding a serialized list of AIActElement entries.
 */
using UnityEngine;

public class AIActScriptable : ScriptableBase<AIActElement>
{
}
