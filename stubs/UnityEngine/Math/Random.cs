// Stand-in for Unity: Random, a seeded pseudo-random source.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random();

		public static int seed { set { generator = new System.Random(value); } }

		// Float range includes both ends; int range excludes max.
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// NextDouble stays below 1, so neither value nor the float Range ever returns its top end;
		/// Unity's include both ends.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 point;
				do point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (point.sqrMagnitude > 1f);
				return point;
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 point;
				do point = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
				while (point.sqrMagnitude > 1f);
				return point;
			}
		}
		public static Vector3 onUnitSphere { get { Vector3 point; do point = insideUnitSphere; while (point.sqrMagnitude < 1E-06f); return point.normalized; } }
		public static Quaternion rotationUniform
		{
			get
			{
				float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
