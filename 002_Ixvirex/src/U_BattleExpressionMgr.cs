using UnityEngine;

public class U_BattleExpressionMgr : UGUISingleton<U_BattleExpressionMgr> {}
