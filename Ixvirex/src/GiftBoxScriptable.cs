/*
 * Asset type holding a serialized list of GiftBoxElement entries.
 */
using UnityEngine;
public class GiftBoxScriptable : ScriptableBase<GiftBoxElement>
{
}
