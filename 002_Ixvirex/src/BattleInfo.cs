using System.Collections.Generic;
using UnityEngine;

public class BattleInfo : MonoSingleton<BattleInfo>
{
    public class PlayerData : U_BattleInfoBase.PlayerData
    {
    }
}
