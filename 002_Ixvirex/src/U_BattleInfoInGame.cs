using System.Collections.Generic;
using UnityEngine;

public class U_BattleInfoInGame : U_BattleInfoBase
{
}
