/*
 * Asset type holding a serialized list of MonthlyBonusElement entries.
 */
using UnityEngine;
public class MonthlyBonusScriptable : ScriptableBase<MonthlyBonusElement>
{
}
