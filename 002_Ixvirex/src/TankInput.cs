using UnityEngine;

/// <summary>
/// The battle controls' root object, reached through Instance.
/// </summary>
public class TankInput : MonoSingleton<TankInput> {
}
