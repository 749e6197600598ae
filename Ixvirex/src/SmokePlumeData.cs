/*
 * A settings asset for a smoke plume: trail renderer data, how many points and how often, and the
 * forces applied.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

public class SmokePlumeData : ScriptableObject {
	public PCTrailRendererData RendererData;
	public int MaxNumberOfPoints;
	public float TimeBetweenPoints;
	public Vector3 ConstantForce;
	public float RandomForceScale;
}
