using UnityEngine;

/// <summary>
/// The battle controls' root object, reached through Instance.
/// </summary>
public class TankInput : MonoSingleton<TankInput> {
	public dfSprite PauseSprite;
	public GameObject HUD;           // the HUD's live display area
	public GameObject GameInfoPanel; // the countdown
	/// <summary>The controls the player may use; the tutorials switch them off and on.</summary>
	public TankInputFunction EnabledFunction = TankInputFunction.All;
}
