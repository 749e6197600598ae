using UnityEngine;

public class PlayerReport {}
