/*
 * Asset type holding a serialized list of ItemElement entries.
 */
using UnityEngine;

public class ItemScriptable : ScriptableBase<ItemElement> 
{
}
