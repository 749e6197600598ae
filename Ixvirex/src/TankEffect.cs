using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;


/// <summary>
/// 구현 Base
/// </summary> 
public abstract class TankEffectBase<T> : ITankEffect
{
	protected T[] mEffects;																//! 이펙트 
	protected System.Timers.Timer mTime;												//! 타이머
	
	public TankEffectBase()
	{
		mTime = new System.Timers.Timer();
		// AutoReset off makes the timer fire once per SetEnabled(true), for a pulse-style effect.
		mTime.AutoReset = false;
		mTime.Elapsed += new System.Timers.ElapsedEventHandler(OnCloseEffect);
	}

	~TankEffectBase()
	{
		mTime.Elapsed -= new System.Timers.ElapsedEventHandler(OnCloseEffect);
		mTime.Dispose();
		mTime = null;
	}

	/// <summary>
	/// 이펙트 비활성화 처리 (타이머에의한..)
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">The event data.</param>
	private void OnCloseEffect(object sender, System.Timers.ElapsedEventArgs e)
	{
		// Runs on a thread-pool thread, not Unity's main thread, when the interval expires.
		SetEnabled( false );
	}
	

	/// <summary>
	/// 이펙트 활성화/비활성화
	/// </summary>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public virtual void SetEnabled( bool _enabled )
	{
		mTime.Stop();
		// The timer restarts only when enabled with a positive interval; an interval left at its
		// default still auto-closes.
		if( _enabled && mTime.Interval > 0 ) mTime.Start();
	}
	
	/// <summary>
	/// 딜레이 시간 설정 (펄스형..)
	/// </summary>
	/// <param name="_interval">Interval.</param>
	public void SetInterval( double _interval )
	{
		mTime.Interval = _interval;
	}
}

/// <summary>
/// 트랙 이펜트 구현체
/// </summary>
public class TankTrailEffect<T> : TankEffectBase<T> where T : TrailRenderer_Base
{
	public TankTrailEffect( T[] effects )
	{
		mEffects = effects;
	}

	public override void SetEnabled (bool _enabled)
	{
		base.SetEnabled (_enabled);

		// mEffects must be non-null; the constructor stores the array as given.
		for( int i=0;i<mEffects.Length;++i )
		{
			mEffects[i].Emit = _enabled;
		}
	}
}
