/*
 * Asset type holding a serialized list of IapElement entries.
 */
using UnityEngine;

public class IapScriptable : ScriptableBase<IapElement>
{
}
