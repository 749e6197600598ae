using UnityEngine;

public class U_TankUIManager : UGUISingleton<U_TankUIManager> {}
