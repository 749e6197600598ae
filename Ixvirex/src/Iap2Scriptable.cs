/*
 * Asset type holding a serialized list of Iap2Element entries.
 */
using UnityEngine;

public class Iap2Scriptable : ScriptableBase<Iap2Element>
{
}
