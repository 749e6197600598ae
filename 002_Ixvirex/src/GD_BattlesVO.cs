using UnityEngine;

public class GD_BattlesVO {}
