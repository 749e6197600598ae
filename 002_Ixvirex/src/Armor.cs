using UnityEngine;

public class Armor {}
