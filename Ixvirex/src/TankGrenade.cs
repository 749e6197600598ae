/*
 * Three public float fields with defaults, editable in Unity's inspector.
 */
using UnityEngine;

public class TankGrenade : MonoBehaviour
{
	public float forwardV = 40f;
	public float Angel = -10f;
	public float gravity = 10f;
}
