/*
 * Asset type holding a serialized list of DecalElement entries.
 */
using UnityEngine;

public class DecalScriptable : ScriptableBase<DecalElement>
{
}
