/*
 * Asset type holding a serialized list of EmotionElement entries.
 */
using UnityEngine;

public class EmotionScriptable : ScriptableBase<EmotionElement>
{
}
