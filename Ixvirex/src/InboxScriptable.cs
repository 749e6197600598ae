/*
 * Asset type holding a serialized list of InboxElement entries.
 */
using UnityEngine;
public class InboxScriptable : ScriptableBase<InboxElement>
{
}
