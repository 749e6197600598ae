using UnityEngine;

public class BattleUIMsg : MonoSingleton<BattleUIMsg> {}
