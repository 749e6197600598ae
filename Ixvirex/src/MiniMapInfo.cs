/*
 * Holds four edge values and a terrain size as a reusable asset.
 */
using UnityEngine;

public class MiniMapInfo : ScriptableObject {
	public float Left;
	public float Top;
	public float Right;
	public float Bottom;
	public Vector2 TerrainSize = Vector2.one;
}
