// Stand-in for Unity: Time (frame clock driven by Engine.Tick).
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static float frameDeltaTime;
		static float fixedAccumulator;
		static bool inFixedStep;
		static float levelLoadTime;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }
		/// <summary>
		/// Returns the raw scaled frame delta; Unity smooths this value over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return frameDeltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		internal static void BeginFrame(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			// The frame delta is not capped here, unlike Unity, which clamps deltaTime to
			// Time.maximumDeltaTime.
			frameDeltaTime = dt * timeScale;
			time += frameDeltaTime;
			fixedAccumulator += frameDeltaTime;
		}

		// True while another fixed step fits in the frame (at most 10 a frame).
		internal static bool StepFixed()
		{
			if (fixedDeltaTime <= 0f || fixedAccumulator < fixedDeltaTime) return false;
			if (fixedAccumulator > fixedDeltaTime * 10f) fixedAccumulator = fixedDeltaTime * 10f;
			fixedAccumulator -= fixedDeltaTime;
			fixedTime += fixedDeltaTime;
			inFixedStep = true;
			return true;
		}

		internal static void EndFixed() { inFixedStep = false; }
		internal static void LevelLoaded() { levelLoadTime = time; }
	}
}
