using UnityEngine;

public class TankUIMgr : MonoSingleton<TankUIMgr> {}
