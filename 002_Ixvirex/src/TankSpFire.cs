using UnityEngine;

public class TankSpFire : Fire {}
