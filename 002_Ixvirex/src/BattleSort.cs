using UnityEngine;

public static class BattleSort {}
