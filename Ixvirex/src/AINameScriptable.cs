/*
 * Asset type holding a serialized list of AINameElement entries.
 */
using UnityEngine;

public class AINameScriptable : ScriptableBase<AINameElement>
{
}
