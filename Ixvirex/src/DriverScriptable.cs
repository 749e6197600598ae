/*
 * Asset type holding a serialized list of DriverElement entries.
 */
using UnityEngine;

public class DriverScriptable : ScriptableBase<DriverElement>
{
}
