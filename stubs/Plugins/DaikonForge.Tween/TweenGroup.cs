// Replacement for DaikonForge.Tween: TweenGroup, TweenTimeline and TweenWait, tweens that run other tweens or wait.
using System.Collections.Generic;

namespace DaikonForge.Tween
{
	/// <summary>Plays its tweens together (Concurrent) or one after another (Sequential).</summary>
	public class TweenGroup : TweenBase
	{
		private readonly List<TweenBase> tweens = new List<TweenBase>();
		private TweenGroupMode mode;
		private int current;

		public static TweenGroup Obtain()
		{
			// This always builds a new group, while the library's Obtain reuses pooled instances.
			return new TweenGroup();
		}

		public TweenGroup SetMode(TweenGroupMode groupMode) { mode = groupMode; return this; }
		public TweenGroup SetAutoCleanup(bool cleanup) { autoCleanup = cleanup; return this; }
		public TweenGroup AppendTween(params TweenBase[] tweenList) { tweens.AddRange(tweenList); return this; }
		public TweenGroup OnStarted(TweenCallback callback) { TweenStarted += callback; return this; }
		public TweenGroup OnCompleted(TweenCallback callback) { TweenCompleted += callback; return this; }

		public override void Play()
		{
			base.Play();
			current = 0;
			if (mode == TweenGroupMode.Concurrent)
			{
				foreach (var tween in tweens)
					tween.Play();
			}
			else if (tweens.Count > 0)
				tweens[0].Play();
		}

		public override void Stop()
		{
			base.Stop();
			foreach (var tween in tweens)
				tween.Stop();
		}

		public override void FastForward()
		{
			foreach (var tween in tweens)
				tween.FastForward();
			base.FastForward();
		}

		internal override void Update(float deltaTime)
		{
			if (mode == TweenGroupMode.Concurrent)
			{
				foreach (var tween in tweens)
				{
					if (tween.State != TweenState.Stopped)
						return;
				}
				Complete();
				return;
			}
			if (current < tweens.Count && tweens[current].State != TweenState.Stopped)
				return;
			current++;
			if (current < tweens.Count)
				tweens[current].Play();
			else
				Complete();
		}
	}

	/// <summary>Starts each tween at its own time after Play.</summary>
	public class TweenTimeline : TweenBase
	{
		private readonly List<KeyValuePair<float, TweenBase>> entries = new List<KeyValuePair<float, TweenBase>>();
		private readonly List<TweenBase> started = new List<TweenBase>();
		private float elapsed;

		public static TweenTimeline Obtain()
		{
			return new TweenTimeline();
		}

		public TweenTimeline Add(float time, params TweenBase[] tweens)
		{
			foreach (var tween in tweens)
				entries.Add(new KeyValuePair<float, TweenBase>(time, tween));
			return this;
		}

		public TweenTimeline OnStarted(TweenCallback callback) { TweenStarted += callback; return this; }
		public TweenTimeline OnCompleted(TweenCallback callback) { TweenCompleted += callback; return this; }

		public override void Play()
		{
			base.Play();
			elapsed = 0;
			started.Clear();
			Update(0);
		}

		public override void Stop()
		{
			base.Stop();
			foreach (var entry in entries)
				entry.Value.Stop();
		}

		internal override void Update(float deltaTime)
		{
			elapsed += deltaTime;
			bool busy = false;
			foreach (var entry in entries)
			{
				if (!started.Contains(entry.Value))
				{
					if (entry.Key > elapsed)
					{
						busy = true;
						continue;
					}
					started.Add(entry.Value);
					entry.Value.Play();
				}
				if (entry.Value.State != TweenState.Stopped)
					busy = true;
			}
			if (!busy)
				Complete();
		}
	}

	/// <summary>Does nothing for a number of seconds (a pause inside a group).</summary>
	public class TweenWait : TweenBase
	{
		private readonly float seconds;
		private float elapsed;

		public TweenWait(float seconds)
		{
			this.seconds = seconds;
		}

		public static TweenWait Obtain(float seconds)
		{
			return new TweenWait(seconds);
		}

		public TweenWait OnCompleted(TweenCallback callback) { TweenCompleted += callback; return this; }

		public override void Play()
		{
			elapsed = 0;
			base.Play();
		}

		internal override void Update(float deltaTime)
		{
			elapsed += deltaTime;
			if (elapsed >= seconds)
				Complete();
		}
	}
}
