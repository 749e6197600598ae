/*
 * Asset type holding a serialized list of TacticsBattleScoreElement entries.
 */
using UnityEngine;

public class TacticsBattleScoreScriptable : ScriptableBase<TacticsBattleScoreElement>
{
}
