using UnityEngine;

public class U_TankInput : UGUISingleton<U_TankInput> {}
