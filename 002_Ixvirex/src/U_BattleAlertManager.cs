using UnityEngine;

public class U_BattleAlertManager : UGUISingleton<U_BattleAlertManager> {}
