/*
 * Asset type holding a serialized list of DriverComboElement entries.
 */
using UnityEngine;

public class DriverComboScriptable : ScriptableBase<DriverComboElement>
{
}
