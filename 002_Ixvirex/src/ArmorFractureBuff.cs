using UnityEngine;

public class ArmorFractureBuff : Buff {}
