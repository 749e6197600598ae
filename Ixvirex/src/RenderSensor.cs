using UnityEngine;

/// <summary>
/// Tracks whether any camera currently renders this object; Unity sends these callbacks only when a
/// Renderer is on the same GameObject.
/// </summary>
public class RenderSensor : MonoBehaviour {

    public bool HasRender { get; set; }

    // Use this for initialization
    void Start () {
        HasRender = false;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnBecameVisible() {
        print(gameObject.name + " OnBecameVisible");
        HasRender = true;
    }

    void OnBecameInvisible() {
        print(gameObject.name + " OnBecameInvisible");
        HasRender = false;
    }


}
