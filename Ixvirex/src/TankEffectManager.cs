using UnityEngine;

public class TankEffectManager : MonoBehaviour 
{
	#region 캐싱
	private TankReplace mTankReplace;		//! 파츠 관리자

	/// <summary>
	/// 파츠 관리자 초기화 
	/// </summary>
	private TankReplace TankReplace
	{
		get
		{
			if( mTankReplace == null ) 
				mTankReplace = GetComponent< TankReplace >();
			
			return mTankReplace;
		}
	}
	#endregion
	
	/// <summary>
	/// 탱크 연기 설정
	/// </summary>
	public void EnableTailpipeSmoke( bool _enabled )
	{
		// Requires a TankReplace on the same object; the getter returns null otherwise.
		TankReplace.EnableSmoke(_enabled);
	}
	
	/// <summary>
	/// 탱크 트랙 자국 설정
	/// </summary>
	public void EnableTrackTrail( bool _enabled )
	{
		TankReplace.EnableTrackTrail( _enabled );
	}

	/// <summary>
	/// 피격 연출
	/// </summary>
	/// <param name="ratio">Ratio.</param>
	public void PlaySufferEffect( float ratio)
	{
	}
}
