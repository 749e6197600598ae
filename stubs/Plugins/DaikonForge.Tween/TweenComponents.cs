// Replacement for DaikonForge.Tween.Components: the tween components (playable base, value tweens, object scale, component group).
using System.Collections.Generic;
using UnityEngine;

namespace DaikonForge.Tween.Components
{
	public delegate void TweenComponentNotification(TweenPlayableComponent sender);

	public abstract class TweenPlayableComponent : MonoBehaviour
	{
		public event TweenComponentNotification TweenStarted;
		public event TweenComponentNotification TweenCompleted;

		public abstract bool IsPlaying { get; }
		public abstract void Play();
		public abstract void Stop();

		protected void RaiseStarted()
		{
			if (TweenStarted != null)
				TweenStarted(this);
		}

		protected void RaiseCompleted()
		{
			if (TweenCompleted != null)
				TweenCompleted(this);
		}
	}

	public abstract class TweenComponentBase : TweenPlayableComponent
	{
		[SerializeField] protected float duration = 1f;
		[SerializeField] protected float delay;
		[SerializeField] protected TweenDirection direction;
		[SerializeField] protected TweenLoopType loopType;

		public float Duration { get { return duration; } set { duration = value; } }
		public float StartDelay { get { return delay; } set { delay = value; } }
		public TweenDirection PlayDirection { get { return direction; } set { direction = value; } }
	}

	/// <summary>Moves a value from StartValue to EndValue in the set direction; Apply puts it on the object.</summary>
	public abstract class TweenComponent<T> : TweenComponentBase
	{
		[SerializeField] protected T startValue;
		[SerializeField] protected T endValue;
		private Tween<T> tween;

		public T StartValue { get { return startValue; } set { startValue = value; } }
		public T EndValue { get { return endValue; } set { endValue = value; } }
		public T CurrentValue { get; private set; }
		/// <summary>The component and its public member (property or field) that the tween moves, as the Inspector names them; none: the value alone.</summary>
		public Component Target { get; set; }
		public string MemberName { get; set; }

		public override bool IsPlaying
		{
			get { return tween != null && tween.State != TweenState.Stopped; }
		}

		public override void Play()
		{
			Stop();
			tween = Tween<T>.Obtain()
				.SetStartValue(startValue)
				.SetEndValue(endValue)
				.SetDuration(duration)
				.SetDelay(delay)
				.SetLoopType(loopType)
				.OnExecute(Apply)
				.OnStarted(sender => RaiseStarted())
				.OnCompleted(sender => RaiseCompleted());
			tween.PlayDirection = direction;
			tween.Play();
		}

		public override void Stop()
		{
			if (tween != null)
				tween.Stop();
		}

		protected virtual void Apply(T value)
		{
			CurrentValue = value;
			if (Target != null && !string.IsNullOrEmpty(MemberName))
			{
				var property = Target.GetType().GetProperty(MemberName);
				if (property != null)
					property.SetValue(Target, value, null);
				else
					Target.GetType().GetField(MemberName).SetValue(Target, value);
			}
		}
	}

	public class TweenFloatProperty : TweenComponent<float> { }

	public class TweenVector2Property : TweenComponent<Vector2> { }

	public class TweenVector3Property : TweenComponent<Vector3> { }

	public class TweenColorProperty : TweenComponent<Color> { }

	public class TweenObjectScale : TweenComponent<Vector3>
	{
		protected override void Apply(Vector3 value)
		{
			base.Apply(value);
			transform.localScale = value;
		}
	}

	/// <summary>Plays its tweens together or one after another and completes when the last one has.</summary>
	public class TweenComponentGroup : TweenPlayableComponent
	{
		[SerializeField] protected List<TweenPlayableComponent> tweens = new List<TweenPlayableComponent>();
		[SerializeField] protected TweenGroupMode mode;
		[SerializeField] protected TweenDirection direction;
		private int pending;
		private int next;

		public TweenDirection PlayDirection { get { return direction; } set { direction = value; } }

		public override bool IsPlaying
		{
			get { return pending > 0; }
		}

		public override void Play()
		{
			Stop();
			pending = tweens.Count;
			next = 0;
			RaiseStarted();
			if (pending == 0)
			{
				// Like a playing tween's, an empty group's completion comes in a later frame: callers subscribe after Play.
				StartCoroutine(CompleteEmpty());
				return;
			}
			if (mode == TweenGroupMode.Concurrent)
			{
				while (next < tweens.Count)
					PlayNext();
			}
			else
				PlayNext();
		}

		public override void Stop()
		{
			pending = 0;
			StopAllCoroutines();
			foreach (var tween in tweens)
			{
				tween.TweenCompleted -= ChildCompleted;
				tween.Stop();
			}
		}

		private System.Collections.IEnumerator CompleteEmpty()
		{
			yield return null;
			RaiseCompleted();
		}

		private void PlayNext()
		{
			var tween = tweens[next++];
			var component = tween as TweenComponentBase;
			if (component != null)
				component.PlayDirection = direction;
			tween.TweenCompleted += ChildCompleted;
			tween.Play();
		}

		private void ChildCompleted(TweenPlayableComponent sender)
		{
			sender.TweenCompleted -= ChildCompleted;
			pending--;
			if (pending == 0)
				RaiseCompleted();
			else if (mode == TweenGroupMode.Sequential)
				PlayNext();
		}
	}
}
