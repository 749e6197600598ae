// Stand-in for Unity: Light, light probes, lightmaps, Terrain, particles, Gizmos and GL (state only).
namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public int cullingMask { get; set; } = -1;
	}

	public class LightProbes : Object { }

	public class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
		public static LightmapsMode lightmapsMode { get; set; }
	}

	public class TerrainData : Object
	{
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
		/// <summary>
		/// Always 0 here, whereas Unity returns the heightmap sample at (x, y).
		/// </summary>
		public float GetHeight(int x, int y) { return 0f; }
	}

	public class Terrain : Behaviour
	{
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Terrain terrain in Object.FindObjectsOfType<Terrain>())
					if (terrain.enabled) return terrain;
				return null;
			}
		}
		public TerrainData terrainData { get; set; } = new TerrainData();
		/// <summary>
		/// Unity samples the heightmap and returns the height relative to the terrain's own
		/// position. This stub returns the terrain's world y for any position, as if the surface
		/// were flat.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
	}

	public class ParticleSystem : Component
	{
		bool playing;

		public Color startColor { get; set; } = Color.white;
		public bool loop { get; set; } = true;
		public float time { get; set; }
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public bool enabled { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
	}
}
