using UnityEngine;

/// <summary>
/// 카메라 위치에 출력할 효과 처리용.
/// </summary>
public class CameraEffectManager : MonoBehaviour
{
	#region 에니메이션 파라메터
	/// <summary>
	/// 버프에 의한 카메라 효과
	/// </summary>
	public enum Buff
	{
		None = 0,													//! 없음
		Noise,														//! 잡음
	}
	/// <summary>
	/// Parameter names must match the controller loaded in InitAni.
	/// </summary>
	static readonly int HASH_BUFF_STATUS = Animator.StringToHash("status");	
	static readonly int HASH_BUFF_TRIGGER = Animator.StringToHash("trigger");	
	#endregion

	private Animator mCamAni;														//! 카메라 에니메이터
	private Buff mBuff = Buff.None;													//! 버프 종류

	/// <summary>
	/// 카메라 에니메이터 초기화 함수
	/// </summary>
	public Animator CamAni
	{
		get 
		{
			// Created lazily so the animator and controller are set up on first use, even if no
			// Animator was on the object.
			if( mCamAni == null )
				mCamAni = InitAni();
			
			return mCamAni;
		}
	}

	Animator InitAni()
	{
		Animator ani = GetComponent<Animator>();
		if( ani == null )
		{
			ani = gameObject.AddComponent<Animator>();
		}
		ani.applyRootMotion = false;
		ani.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Art/NoiseCameraTexture/CameraEffect");
		return ani;
	}

	/// <summary>
	/// 카메라 효과가 동작중인가?
	/// </summary>
	/// <value><c>true</c> if this instance is buff play; otherwise, <c>false</c>.</value>
	public bool IsBuffPlay
	{
		get
		{
			return mBuff != Buff.None;
		}
	}

	/// <summary>
	/// 버프를 활성화 시킴
	/// </summary>
	/// <param name="buff">Buff.</param>
	public void SetBuffEffect(int buff)
	{
		// Any int is cast without checking, so values outside the enum still count as a playing
		// buff.
		mBuff = (Buff)buff;
		CamAni.SetInteger(HASH_BUFF_STATUS, buff);
		// The trigger is fired even when switching to None, so the controller can leave the
		// current effect.
		CamAni.SetTrigger(HASH_BUFF_TRIGGER);
	}

	/// <summary>
	/// 버프 끄기.
	/// </summary>
	public void ResetBuffEffect()
	{
		// Turning off goes through the same path, passing status 0.
		SetBuffEffect((int)Buff.None);
	}
}
