using UnityEngine;

/// <summary>
/// Canvas attach main camera. Bind Canvas to camera alias '/UICamera', 
/// Set to enabled only once.
/// </summary>
public class CanvasAttachMainCamera : MonoBehaviour
{
    [SerializeField]
    Canvas TargetCanvas;
    /// <summary>
    /// Runs in Awake so the camera is bound before the canvas first renders. GameObject.Find
    /// returns null when no root "/UICamera" exists, and GetComponent would then throw.
    /// </summary>
    void Awake()
    {
        if (TargetCanvas == null)
        {
            Debug.LogError("canvas is null");
        }
        else
        {
            Camera mainCamera = GameObject.Find("/UICamera").GetComponent<Camera>();
            if (mainCamera == null)
            {
                Debug.LogError("UICamera is null");
            }
            // This assignment still runs when the camera lookup failed, so worldCamera is then set
            // to null.
            TargetCanvas.worldCamera = mainCamera;
        }
    }
    
}
