/// <summary>
/// Reports frames per game-time second: timeScale 1 and deltaTime 0.02 give 50.
/// </summary>
public class FPSTester : SpeedTester {
    public override float Value {
        get { return UnityEngine.Time.timeScale / UnityEngine.Time.deltaTime; }
    }
}
