using System.Collections.Generic;
using UnityEngine;

public class BattleInfoInGame : MonoSingleton<BattleInfoInGame>
{
    public class PlayerData : U_BattleInfoBase.PlayerData
    {
    }
}
