using UnityEngine;

/// <summary>
/// Spins its object by Velocity (degrees per second on each axis), as a loading spinner.
/// </summary>
public class AutoRotate : MonoBehaviour
{
    public Vector3 Velocity = new Vector3(0f, 0f, -200f);

    private void Update()
    {
        transform.Rotate(Velocity * Time.deltaTime);
    }
}
