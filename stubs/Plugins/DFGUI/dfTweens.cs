// Replacement for DFGUI: the tweens (dfTweenPlayableBase, dfTweenFloat, dfTweenVector2, dfTweenVector3, dfTweenRotation, dfTweenGroup, dfSpriteAnimation) and dfComponentMemberInfo.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A control and the name of one of its members (property or field) a tween writes.</summary>
[Serializable]
public class dfComponentMemberInfo
{
	public dfControl Component;
	public string MemberName;

	/// <summary>Writes the value to the member, turning Vector2 into Vector3 and back where the member needs it.</summary>
	public void SetValue(object value)
	{
		if (Component == null || string.IsNullOrEmpty(MemberName)) return;
		Type type = Component.GetType();
		PropertyInfo property = type.GetProperty(MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		FieldInfo field = property == null ? type.GetField(MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
		Type memberType = property != null ? property.PropertyType : field != null ? field.FieldType : null;
		if (memberType == null) return;
		if (memberType == typeof(Vector2) && value is Vector3) value = (Vector2)(Vector3)value;
		else if (memberType == typeof(Vector3) && value is Vector2) value = (Vector3)(Vector2)value;
		if (property != null) property.SetValue(Component, value, null);
		else field.SetValue(Component, value);
	}
}

/// <summary>Anything that plays over time and says when it starts and completes.</summary>
public abstract class dfTweenPlayableBase : MonoBehaviour
{
	public event TweenNotification TweenStarted;
	public event TweenNotification TweenCompleted;

	public abstract bool IsPlaying { get; }
	public abstract void Play();
	public abstract void Stop();
	public abstract void Reset();

	protected void RaiseStarted() { if (TweenStarted != null) TweenStarted(this); }
	protected void RaiseCompleted() { if (TweenCompleted != null) TweenCompleted(this); }
}

/// <summary>
/// Moves a value from StartValue to EndValue over Length seconds (after StartDelay), eased by
/// Function, writing it to Target each frame.
/// </summary>
public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
	public dfComponentMemberInfo Target;
	public T StartValue;
	public T EndValue;
	public float Length = 1f;
	public float StartDelay;
	public bool AutoRun;
	public dfEasingType Function = dfEasingType.Linear;

	bool playing;
	float elapsed;

	public override bool IsPlaying { get { return playing; } }

	protected abstract T Lerp(T start, T end, float time);

	protected virtual void Awake()
	{
		// An unset target drives the control the tween sits on (or the nearest one above).
		if (Target == null) Target = new dfComponentMemberInfo();
		if (Target.Component == null) Target.Component = GetComponentInParent<dfControl>();
	}

	protected virtual void Start()
	{
		if (AutoRun) Play();
	}

	public override void Play()
	{
		playing = true;
		elapsed = -StartDelay;
		RaiseStarted();
	}

	public override void Stop() { playing = false; }

	public override void Reset()
	{
		playing = false;
		if (Target != null) Target.SetValue(StartValue);
	}

	protected virtual void Update()
	{
		if (!playing) return;
		elapsed += Time.deltaTime;
		if (elapsed < 0f) return;
		float time = Length > 0f ? Mathf.Clamp01(elapsed / Length) : 1f;
		if (Target != null) Target.SetValue(Lerp(StartValue, EndValue, dfEasingFunctions.GetFunction(Function)(0f, 1f, time)));
		if (time < 1f) return;
		playing = false;
		RaiseCompleted();
	}
}

public class dfTweenFloat : dfTweenComponent<float>
{
	protected override float Lerp(float start, float end, float time) { return start + (end - start) * time; }
}

public class dfTweenVector2 : dfTweenComponent<Vector2>
{
	protected override Vector2 Lerp(Vector2 start, Vector2 end, float time) { return start + (end - start) * time; }
}

public class dfTweenVector3 : dfTweenComponent<Vector3>
{
	protected override Vector3 Lerp(Vector3 start, Vector3 end, float time) { return start + (end - start) * time; }
}

public class dfTweenRotation : dfTweenComponent<Quaternion>
{
	protected override Quaternion Lerp(Quaternion start, Quaternion end, float time) { return Quaternion.Lerp(start, end, time); }
}

/// <summary>Plays its tweens together and completes when none of them plays any more.</summary>
public class dfTweenGroup : dfTweenPlayableBase
{
	public List<dfTweenPlayableBase> Tweens = new List<dfTweenPlayableBase>();
	bool playing;

	public override bool IsPlaying { get { return playing; } }

	public override void Play()
	{
		playing = true;
		RaiseStarted();
		foreach (dfTweenPlayableBase tween in Tweens)
			if (tween != null) tween.Play();
	}

	public override void Stop()
	{
		playing = false;
		foreach (dfTweenPlayableBase tween in Tweens)
			if (tween != null) tween.Stop();
	}

	public override void Reset()
	{
		playing = false;
		foreach (dfTweenPlayableBase tween in Tweens)
			if (tween != null) tween.Reset();
	}

	void LateUpdate()
	{
		if (!playing) return;
		foreach (dfTweenPlayableBase tween in Tweens)
			if (tween != null && tween.IsPlaying) return;
		playing = false;
		RaiseCompleted();
	}
}

/// <summary>Shows the sprites named in Frames on the sprite beside it, one after the other, over Length seconds.</summary>
public class dfSpriteAnimation : dfTweenPlayableBase
{
	public List<string> Frames = new List<string>();
	public float Length = 1f;
	bool playing;
	float elapsed;

	public override bool IsPlaying { get { return playing; } }

	public override void Play()
	{
		playing = true;
		elapsed = 0f;
		RaiseStarted();
	}

	public override void Stop() { playing = false; }

	public override void Reset()
	{
		playing = false;
		ShowFrame(0);
	}

	void Update()
	{
		if (!playing) return;
		elapsed += Time.deltaTime;
		float time = Length > 0f ? Mathf.Clamp01(elapsed / Length) : 1f;
		ShowFrame(Mathf.Min((int)(time * Frames.Count), Frames.Count - 1));
		if (time < 1f) return;
		playing = false;
		RaiseCompleted();
	}

	void ShowFrame(int index)
	{
		dfSprite sprite = GetComponent<dfSprite>();
		if (sprite != null && index >= 0 && index < Frames.Count) sprite.SpriteName = Frames[index];
	}
}
