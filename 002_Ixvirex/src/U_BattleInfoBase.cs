using System.Collections.Generic;
using UnityEngine;

public class U_BattleInfoBase : UGUISingleton<U_BattleInfoBase>
{
    public class PlayerData
    {
    }
}
