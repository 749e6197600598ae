/*
 * Separate asset type whose list uses the shared GrowElement type.
 */
using UnityEngine;
public class GrowDriverScriptable : ScriptableBase<GrowElement>
{
}
