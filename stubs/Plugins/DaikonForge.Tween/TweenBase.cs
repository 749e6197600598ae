// Replacement for DaikonForge.Tween: the tween base class, its enums and delegates, and the frame-loop driver.
using System.Collections.Generic;
using UnityEngine;

namespace DaikonForge.Tween
{
	public enum TweenDirection { Forward, Reverse, Forwards = Forward, Backwards = Reverse }

	public enum TweenState { Stopped, Paused, Playing }

	public enum TweenLoopType { None, Loop, PingPong }

	public enum TweenGroupMode { Sequential, Concurrent }

	/// <summary>Maps the linear progress 0..1 to the eased progress.</summary>
	public delegate float TweenEasingCallback(float time);

	public delegate void TweenCallback(TweenBase sender);

	public abstract class TweenBase
	{
		public string Name;
		public TweenDirection PlayDirection { get; set; }
		public TweenState State { get; protected set; }
		protected bool autoCleanup;

		public event TweenCallback TweenStarted;
		public event TweenCallback TweenCompleted;

		public bool IsPlaying
		{
			get { return State != TweenState.Stopped; }
		}

		public virtual void Play()
		{
			Stop();
			State = TweenState.Playing;
			TweenDriver.Add(this);
			if (TweenStarted != null)
				TweenStarted(this);
		}

		public virtual void Stop()
		{
			State = TweenState.Stopped;
			TweenDriver.Remove(this);
		}

		public void Pause()
		{
			if (State == TweenState.Playing)
				State = TweenState.Paused;
		}

		public void Resume()
		{
			if (State == TweenState.Paused)
				State = TweenState.Playing;
		}

		/// <summary>Stops and puts the value back at its start.</summary>
		public virtual void Rewind()
		{
			Stop();
		}

		/// <summary>Jumps to the end; a playing tween completes.</summary>
		public virtual void FastForward()
		{
			if (State != TweenState.Stopped)
				Complete();
		}

		/// <summary>Hands the tween back; nothing is pooled here, so it only stops.</summary>
		public void Release()
		{
			Stop();
		}

		/// <summary>Advances a playing tween by one frame.</summary>
		internal abstract void Update(float deltaTime);

		protected void Complete()
		{
			Stop();
			if (TweenCompleted != null)
				TweenCompleted(this);
		}
	}

	/// <summary>Hidden object whose Update advances every playing tween.</summary>
	internal class TweenDriver : MonoBehaviour
	{
		private static readonly List<TweenBase> running = new List<TweenBase>();
		private static TweenDriver instance;

		internal static void Add(TweenBase tween)
		{
			if (instance == null)
			{
				var go = new GameObject("[TweenDriver]");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TweenDriver>();
			}
			if (!running.Contains(tween))
				running.Add(tween);
		}

		internal static void Remove(TweenBase tween)
		{
			running.Remove(tween);
		}

		private void Update()
		{
			foreach (var tween in running.ToArray())
			{
				if (tween.State == TweenState.Playing)
					tween.Update(Time.deltaTime);
			}
		}
	}
}
