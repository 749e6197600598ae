/*
 * Asset type holding a serialized list of SpGunElement entries.
 */
using UnityEngine;

public class SpGunScriptable : ScriptableBase<SpGunElement>
{
}
