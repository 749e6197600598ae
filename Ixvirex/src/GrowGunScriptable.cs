/*
 * Asset type holding a serialized list of GrowGunElement entries.
 */
using UnityEngine;

public class GrowGunScriptable : ScriptableBase<GrowGunElement>
{
}
