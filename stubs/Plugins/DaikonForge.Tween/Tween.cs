// Replacement for DaikonForge.Tween: Tween<T>, a value moved from a start to an end over a duration with easing.
using System;
using UnityEngine;

namespace DaikonForge.Tween
{
	public class Tween<T> : TweenBase
	{
		private static readonly Func<T, T, float, T> lerp = (Func<T, T, float, T>)TweenMath.Lerp(typeof(T));
		private static readonly Func<T, T, T> add = (Func<T, T, T>)TweenMath.Add(typeof(T));

		public T StartValue;
		public T EndValue;
		public float Duration = 1f;
		public float Delay;
		public T CurrentValue { get; private set; }
		public TweenLoopType LoopType;
		public TweenEasingCallback Easing = TweenEasingFunctions.Linear;
		private bool endIsRelative;
		private Action<T> execute;
		private Func<T> syncStart;
		private Func<T> syncEnd;
		private T target;
		private float elapsed;
		private float delayLeft;

		public static Tween<T> Obtain()
		{
			// This always builds a new tween, while the library's Obtain hands out a pooled
			// instance instead.
			return new Tween<T>();
		}

		public Tween<T> SetStartValue(T value) { StartValue = value; return this; }
		public Tween<T> SetEndValue(T value) { EndValue = value; return this; }
		public Tween<T> SetDuration(float seconds) { Duration = seconds; return this; }
		public Tween<T> SetDelay(float seconds) { Delay = seconds; return this; }
		public Tween<T> SetEasing(TweenEasingCallback easing) { Easing = easing; return this; }
		public Tween<T> SetLoopType(TweenLoopType loopType) { LoopType = loopType; return this; }
		public Tween<T> SetEndRelative(bool relative) { endIsRelative = relative; return this; }
		public Tween<T> SetAutoCleanup(bool cleanup) { autoCleanup = cleanup; return this; }
		public Tween<T> OnExecute(Action<T> callback) { execute = callback; return this; }
		public Tween<T> OnSyncStartValue(Func<T> callback) { syncStart = callback; return this; }
		public Tween<T> OnSyncEndValue(Func<T> callback) { syncEnd = callback; return this; }
		public Tween<T> OnStarted(TweenCallback callback) { TweenStarted += callback; return this; }
		public Tween<T> OnCompleted(TweenCallback callback) { TweenCompleted += callback; return this; }

		public override void Play()
		{
			Sync();
			elapsed = 0;
			delayLeft = Delay;
			base.Play();
		}

		public override void Rewind()
		{
			Stop();
			Sync();
			elapsed = 0;
			Apply(0);
		}

		public override void FastForward()
		{
			if (State == TweenState.Stopped)
				Sync();
			Apply(1);
			base.FastForward();
		}

		private void Sync()
		{
			if (syncStart != null)
				StartValue = syncStart();
			if (syncEnd != null)
				EndValue = syncEnd();
			target = endIsRelative ? add(StartValue, EndValue) : EndValue;
		}

		private void Apply(float time)
		{
			float progress = PlayDirection == TweenDirection.Forward ? time : 1f - time;
			CurrentValue = lerp(StartValue, target, Easing(progress));
			if (execute != null)
				execute(CurrentValue);
		}

		internal override void Update(float deltaTime)
		{
			if (delayLeft > 0)
			{
				delayLeft -= deltaTime;
				if (delayLeft > 0)
					return;
				deltaTime = -delayLeft;
			}
			elapsed += deltaTime;
			float time = Duration > 0 ? Mathf.Clamp01(elapsed / Duration) : 1f;
			Apply(time);
			if (time < 1f)
				return;
			if (LoopType == TweenLoopType.None)
			{
				Complete();
				return;
			}
			elapsed = 0;
			if (LoopType == TweenLoopType.PingPong)
				PlayDirection = PlayDirection == TweenDirection.Forward ? TweenDirection.Reverse : TweenDirection.Forward;
		}
	}

	/// <summary>Linear interpolation (unclamped, so overshooting easings work) and addition per value type.</summary>
	internal static class TweenMath
	{
		internal static Delegate Lerp(Type type)
		{
			if (type == typeof(float)) return new Func<float, float, float, float>((a, b, t) => a + (b - a) * t);
			if (type == typeof(int)) return new Func<int, int, float, int>((a, b, t) => Mathf.RoundToInt(a + (b - a) * t));
			if (type == typeof(Vector2)) return new Func<Vector2, Vector2, float, Vector2>((a, b, t) => a + (b - a) * t);
			if (type == typeof(Vector3)) return new Func<Vector3, Vector3, float, Vector3>((a, b, t) => a + (b - a) * t);
			if (type == typeof(Color)) return new Func<Color, Color, float, Color>((a, b, t) => a + (b - a) * t);
			if (type == typeof(Quaternion)) return new Func<Quaternion, Quaternion, float, Quaternion>((a, b, t) => Quaternion.Slerp(a, b, t));
			return null;
		}

		internal static Delegate Add(Type type)
		{
			if (type == typeof(float)) return new Func<float, float, float>((a, b) => a + b);
			if (type == typeof(int)) return new Func<int, int, int>((a, b) => a + b);
			if (type == typeof(Vector2)) return new Func<Vector2, Vector2, Vector2>((a, b) => a + b);
			if (type == typeof(Vector3)) return new Func<Vector3, Vector3, Vector3>((a, b) => a + b);
			if (type == typeof(Color)) return new Func<Color, Color, Color>((a, b) => a + b);
			if (type == typeof(Quaternion)) return new Func<Quaternion, Quaternion, Quaternion>((a, b) => a * b);
			return null;
		}
	}
}
