/*
 * Asset type holding a serialized list of FireRecoilSetElement entries.
 */
using UnityEngine;

public class FireRecoilSetScriptable : ScriptableBase<FireRecoilSetElement>
{
}
