// Replacement for Unity Standard Assets (Unity 4 image effects): ScreenOverlay and DepthOfField34, camera effects that hold their settings (nothing is drawn).
using UnityEngine;

public class ScreenOverlay : MonoBehaviour
{
	public float intensity = 1f;
}

public class DepthOfField34 : MonoBehaviour
{
}
