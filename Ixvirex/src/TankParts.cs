using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 탱크를 구성하는 파츠를 관리하는 컴포넌트
/// </summary>
public class TankParts : MonoBehaviour {

	[SerializeField]
	private Transform[]			mParts;									//! 탱크를 구성하는 트랜스폼

	[SerializeField]
	private MeshRenderer[]		mMeshRenderers;							//! 렌더러

	[SerializeField]
	private Animator			mTrackAnimator;							//! 트랙 에니메이션

	[SerializeField]
	private Collider			mCollider;								//! 충돌 콜라이더


	/// <summary>
	/// 트랙 에니메이션 접근자
	/// </summary>
	public Animator TrackAnimator { get { return mTrackAnimator; } }

	/// <summary>
	/// 충돌 콜라이더 접근자
	/// </summary>
	public Collider Collider { get { return mCollider; } }

	#region

	const string TANK_PART_BODY							=	"Body";					//! 몸체
	const string TANK_PART_TRACK_ROOT					=	"TrackRoot";			//! 트랙 루트
	const string TANK_PART_TURRET_PIVOT					=	"TurretPivot";			//! 포탑 회전체
	const string TANK_PART_TURRET						=	"Turret";				//! 포탑
	const string TANK_PART_MAIN_LAUNCH_POINT			=	"MainLaunchPoint";		//! 포신
	const string TANK_PART_SUB_LAUNCH_POINT				=	"2ndLaunchPoint";		//! 보조포
	const string TANK_PART_LAUNCH_PIVOT					=	"LaunchPivot";			//! 스킬 발사 포인트
	const string TANK_PART_EFFECT						=	"Effect";				//! 이펙트 모음
	const string TANK_PART_EFFECT_SMOKER				=	"Smoker";				//! 배기 이펙트
	const string TANK_PART_EFFECT_TRACK					=	"Track";				//! 가시화 이펙트 위치
	const string TANK_PART_TRACK_TRACK					=	"Track";				//! 트랙
	const string TANK_PART_TRACK_WHEEL_BACK				=	"WheelBack";			//! 뒷 바퀴
	const string TANK_PART_TRACK_WHEEL_FRONT			=	"WheelFoward";			//! 앞 바퀴
	const string TANK_PART_COLLIDER						=	"Collider";				//! 충돌 콜라이더
	#endregion

	/// <summary>
	/// 파츠 캐싱
	/// </summary>
	void Awake()
	{
		// Auto-find runs only when the inspector left these empty; serialized values always win
		// over the name-based search below.
		if (mCollider == null || mParts == null || mParts.Length == 0)	{ AutoFindTankParts(); } 
		if (mMeshRenderers == null || mMeshRenderers.Length == 0)		{ AutoFindMeshRenderers(); }
		if (mTrackAnimator == null)										{ AutoFindTrackAnimator(); }
	}

	void OnDestroy()
	{
		// These materials are runtime instances owned by this component, so they are destroyed
		// here rather than left to the asset system.
		MonoBehaviour.DestroyImmediate (mCachedMaterial);
		MonoBehaviour.DestroyImmediate (mCachedOutlineMaterial);
	}

	/// <summary>
	/// 파츠를 가지고 옴
	/// </summary>
	/// <returns>The part.</returns>
	/// <param name="part">Part.</param>
	public Transform GetPart( Tank.Part part )
	{
		// The enum value is used directly as an index, so Tank.Part must stay in the same order as
		// the array built in AutoFindTankParts.
		return mParts[ (int)part];
	}


	Material mCachedMaterial = null;
	Material mCachedOutlineMaterial = null;

	/// <summary>
	/// 탱크의 색상과 아웃라인을 업데이트
	/// </summary>
	/// <param name="m">M.</param>
	public void SetMaterial( Material m )
	{
		List< Material > materials = new List< Material > ();

		// The previous material is destroyed when replaced, so callers hand ownership of m to this
		// component and must not reuse it elsewhere.
		if( m != mCachedMaterial ) MonoBehaviour.DestroyImmediate( mCachedMaterial );
		mCachedMaterial = m;

		materials.Add( mCachedMaterial );

		if( mCachedOutlineMaterial != null )
		{
			materials.Add( mCachedOutlineMaterial );
		}

		Material[] sharedMaterial = materials.ToArray();

		int length = mMeshRenderers.Length;
		for( int i = 0; i < length; ++i )
		{
			// Assigning renderer.materials makes per-renderer copies; the outline, when present,
			// is always the second slot after the main material.
			mMeshRenderers[i].materials = sharedMaterial;
		}
	}


	public void SetOutlineEnabled( bool enabled )
	{
		if( enabled )
		{
			// A new instance is made from the loaded asset so destroying it later leaves the
			// shared resource intact.
			if( mCachedOutlineMaterial == null ) mCachedOutlineMaterial = new Material( Resources.Load<Material>( "Material/Outline" ) );
		}
		else
		{
			MonoBehaviour.DestroyImmediate( mCachedOutlineMaterial );
			mCachedOutlineMaterial = null;
		}

		// Reapplies the current main material so the renderers pick up the added or removed
		// outline slot.
		SetMaterial( mCachedMaterial );
	}

	/// <summary>
	/// 탱크에서 사용하는 파츠를 자동으로 찾는다.
	/// </summary>
	void AutoFindTankParts()
	{
		// Array length comes from Tank.Part.TotalPartsCount, so any part not found stays null.
		mParts = new Transform[ (int)Tank.Part.TotalPartsCount ];

		Transform self = transform;

		// Any missing child throws on the next FindChild call; the catch stops the search there
		// and leaves later parts null and the collider unset.
		try
		{
			//포탑 회전체까지는 공통
			var part = self.FindChild( TANK_PART_BODY );
			mParts [ (int)Tank.Part.Body] = part;
			part = part.FindChild( TANK_PART_TURRET_PIVOT );
			mParts [ (int)Tank.Part.TurretPivot] = part;
			part = part.FindChild( TANK_PART_TURRET );
			mParts [ (int)Tank.Part.Turret] = part;

			mParts [ (int)Tank.Part.MainLaunchPoint] = part.FindChild( TANK_PART_MAIN_LAUNCH_POINT );
			mParts [ (int)Tank.Part.SubLaunchPoint] = part.FindChild( TANK_PART_SUB_LAUNCH_POINT );
			mParts [ (int)Tank.Part.LaunchPivot] = part.FindChild( TANK_PART_LAUNCH_PIVOT );

			//이펙트 파트
			part = self.FindChild( TANK_PART_EFFECT );
			mParts [ (int)Tank.Part.Effect] = part;
			mParts [ (int)Tank.Part.Effect_Smoker] = part.FindChild( TANK_PART_EFFECT_SMOKER );
			// Effect_Track and Track both look for "Track", but under different parents.
			mParts [ (int)Tank.Part.Effect_Track] = part.FindChild( TANK_PART_EFFECT_TRACK ); 

			//트랙이펙트 파트
			part = self.FindChild( TANK_PART_TRACK_ROOT );
			mParts [ (int)Tank.Part.Track ] = part.FindChild( TANK_PART_TRACK_TRACK );
			mParts [ (int)Tank.Part.FrontWheel ] = part.FindChild( TANK_PART_TRACK_WHEEL_FRONT );
			mParts [ (int)Tank.Part.BackWheel ] = part.FindChild( TANK_PART_TRACK_WHEEL_BACK );

			//충돌파트
			part = self.FindChild( TANK_PART_COLLIDER );
			mCollider = part.collider;
		}	
		catch( Exception )
		{
			//실패했습니다.
		}
	}

	/// <summary>
	/// 하위에 있는 모든 메시 렌더러를 캐싱
	/// </summary>
	void AutoFindMeshRenderers()
	{
		mMeshRenderers = GetComponentsInChildren< MeshRenderer > ();
	}

	/// <summary>
	/// 트랙 에니메이터 자동 추가
	/// </summary>
	void AutoFindTrackAnimator()
	{
		// Throws if there is no TrackRoot child; Awake does not catch it.
		GameObject target = transform.FindChild( TANK_PART_TRACK_ROOT ).gameObject;

		if( ( mTrackAnimator = target.GetComponent< Animator >() ) == null )
		{
			mTrackAnimator = target.AddComponent< Animator >();
		}

		mTrackAnimator.applyRootMotion		= false;
		mTrackAnimator.updateMode			= AnimatorUpdateMode.Normal;
		// AlwaysAnimate keeps the tracks moving even when the tank is off screen.
		mTrackAnimator.cullingMode			= AnimatorCullingMode.AlwaysAnimate;
	}

	/// <summary>
	/// 모든 파츠를 자동으로 찾는다.
	/// </summary>
	void AutoFind()
	{
		AutoFindTankParts();
		AutoFindMeshRenderers();
		AutoFindTrackAnimator();
	}
}
