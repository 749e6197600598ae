using UnityEngine;

/// <summary>
/// Track-trail settings loaded from the level bundle ("TankTrackTrail") and copied onto each
/// tank's trail.
/// </summary>
public class TrailData : ScriptableObject
{
    public PigeonCoopToolkit.Effects.Trails.PCTrailRendererData RendererData;
    public int MaxNumberOfPoints = 50;
    public float MinVertexDistance = 0.1f;
}
