using UnityEngine;

public class U_UIHitManager : MonoSingleton<U_UIHitManager> {}
