/*
 * Asset type holding a serialized list of FireRecoilElement entries.
 */
using UnityEngine;

public class FireRecoilScriptable : ScriptableBase<FireRecoilElement>
{
}
