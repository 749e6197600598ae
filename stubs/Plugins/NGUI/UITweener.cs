// Replacement for NGUI: UITweener and its tweens (TweenPosition, TweenRotation, TweenScale, TweenAlpha, TweenColor), run while enabled.
using UnityEngine;

/// <summary>Moves a factor 0..1 over duration seconds in Update while enabled, and applies it between from and to.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public delegate void OnFinished(UITweener tween);

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public int tweenGroup;
	public OnFinished onFinished;
	private float factor;
	private float direction = 1f;
	private float delayLeft;

	/// <summary>Plays toward to (forward) or back toward from, from where the factor is now.</summary>
	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		delayLeft = delay;
		enabled = true;
	}

	/// <summary>Puts the tween back at the start of its current direction.</summary>
	public void Reset()
	{
		factor = direction < 0 ? 1f : 0f;
		Sample(factor, false);
	}

	public void Sample(float value, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(value), isFinished);
	}

	protected abstract void OnUpdate(float value, bool isFinished);

	private void Update()
	{
		if (delayLeft > 0f)
		{
			delayLeft -= Time.deltaTime;
			return;
		}
		factor += duration > 0f ? direction * Time.deltaTime / duration : direction;
		if (style == Style.Loop && (factor > 1f || factor < 0f))
			factor -= Mathf.Floor(factor);
		else if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = factor > 1f ? 2f - factor : -factor;
			direction = -direction;
		}
		if (style == Style.Once && (factor >= 1f || factor <= 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			enabled = false;
			if (onFinished != null)
				onFinished(this);
			return;
		}
		Sample(factor, false);
	}

	/// <summary>Finds or adds the tween on the object and plays it forward from the start over duration seconds.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.factor = 0f;
		tween.direction = 1f;
		tween.delayLeft = tween.delay;
		tween.onFinished = null;
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float value, bool isFinished)
	{
		transform.localPosition = from * (1f - value) + to * value;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float value, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), value);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation.eulerAngles;
		tween.to = rot.eulerAngles;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float value, bool isFinished)
	{
		transform.localScale = from * (1f - value) + to * value;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

/// <summary>Fades the widget on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float value, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.alpha = Mathf.Lerp(from, to, value);
	}
}

/// <summary>Colours the widget on the same object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float value, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = Color.Lerp(from, to, value);
	}
}
