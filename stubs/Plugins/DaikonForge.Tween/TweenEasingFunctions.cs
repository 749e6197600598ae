// Replacement for DaikonForge.Tween: TweenEasingFunctions, the easing curves (progress 0..1 in, eased progress out).
using UnityEngine;

namespace DaikonForge.Tween
{
	public static class TweenEasingFunctions
	{
		private const float Back = 1.70158f;

		public static float Linear(float t)
		{
			return t;
		}

		public static float EaseInExpo(float t)
		{
			return t <= 0 ? 0 : Mathf.Pow(2, 10 * (t - 1));
		}

		public static float EaseOutExpo(float t)
		{
			return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
		}

		public static float EaseInOutExpo(float t)
		{
			return t < 0.5f ? EaseInExpo(t * 2) / 2 : 0.5f + EaseOutExpo(t * 2 - 1) / 2;
		}

		public static float EaseOutQuint(float t)
		{
			t -= 1;
			return t * t * t * t * t + 1;
		}

		public static float EaseOutBack(float t)
		{
			t -= 1;
			return t * t * ((Back + 1) * t + Back) + 1;
		}

		public static float EaseInOutBack(float t)
		{
			float s = Back * 1.525f;
			t *= 2;
			if (t < 1)
				return 0.5f * (t * t * ((s + 1) * t - s));
			t -= 2;
			return 0.5f * (t * t * ((s + 1) * t + s) + 2);
		}

		public static float EaseInOutCirc(float t)
		{
			t *= 2;
			if (t < 1)
				return -0.5f * (Mathf.Sqrt(1 - t * t) - 1);
			t -= 2;
			return 0.5f * (Mathf.Sqrt(1 - t * t) + 1);
		}

		/// <summary>Out to the end value and back: a damped shake that ends where it began.</summary>
		public static float Punch(float t)
		{
			if (t <= 0 || t >= 1)
				return 0;
			return Mathf.Sin(t * Mathf.PI * 3) * (1 - t);
		}

		public static float Bounce(float t)
		{
			if (t < 1 / 2.75f)
				return 7.5625f * t * t;
			if (t < 2 / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
