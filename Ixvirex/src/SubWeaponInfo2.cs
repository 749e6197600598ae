using System;
using System.Collections.Generic;
using Ixvirex;


/// <summary>보조무기 정보</summary>
public class SubWeaponInfo2
{
	private string mId;		//보조무기 ID
	private int mType;		//0 : 발사 1 : 설치
	private float mLifeTime;		//투사체 개수 or 보조무기 지속시간
	private float mSpeed;		//발사체 속도
	private float mKeepTime;		//투사체 유지 시간
	private float mTriggerRange;		//인식 사거리
	private float mVal;		//특정 변수 
	private float mVal2;	//추가 변수
	private float mPower;		//공격력
	private float mReload;		//재장전 시간
	private float mRange;		//폭발 범위
	private string mBullet;		//투사체
	private string mFire;		//발사 이펙트
	private string mExplosion;		//폭발 이펙트
	private int mUpgradeCount;	//업그레이드 레벨
	private int mAmount;		//보유 수량
	private int mRestAmount;	//누적 수량
	private string mBuffId;		//버프ID
	private float mBuffRate;		//버프 발생 확률
	private string mBuffIdForMe;		//버프ID
	private float mBuffRateForMe;		//버프 발생 확률
	private int mBulletNum;		//동시 발사 개수
	private float mOffsetX;		//발사 x 보정
	private float mDegreeY;		//발사 각도 y 보정
	private float mPowerDecrease;		//거리별 데미지 감소량


	internal SubWeaponInfo2(Dictionary<string, object> dict)
	{
		mId = dict.GetStringValue("id", string.Empty);
		mPower = dict.GetFloatValue("power", 0f);
		mReload = dict.GetFloatValue("reload", 0f);
		mRange = dict.GetFloatValue("explode_range", 0f);
		// bullet_count is stored as LifeTime and is read as either a projectile count or a
		// duration, depending on the summary.
		mLifeTime = dict.GetFloatValue("bullet_count", 0f);
		mSpeed = dict.GetFloatValue("fly_speed", 0f);
		mKeepTime = dict.GetFloatValue("keeping_time", 0f);
		mTriggerRange = dict.GetFloatValue("sense_range", 0f);
		mVal = dict.GetFloatValue("sp_variable", 0f);
		mVal2 = dict.GetFloatValue("sp_variable2", 0f);
		mBullet = dict.GetStringValue("bullet", string.Empty);
		mFire = dict.GetStringValue("fire", string.Empty);
		mExplosion = dict.GetStringValue("explosion", string.Empty);
		mUpgradeCount = dict.GetIntValue("g2_lv", 0);
		mAmount = dict.GetIntValue("amount", 0);
		// When rest_amount is absent, the remaining count starts equal to amount, so a fresh
		// weapon is full.
		mRestAmount = dict.GetIntValue("rest_amount", mAmount);
		mType = dict.GetIntValue("type", 0);
		// The target buff id comes from a nested "buff" object, but its rate comes from the
		// top-level "buff_rate". The self buff id, buff_forme, is a plain string at the top level.
		var buffDict = dict.GetDictionaryValue("buff", new Dictionary<string, object>());
		mBuffId = buffDict.GetStringValue("id", string.Empty);
		// Rates are kept as floats, unlike the integer percent used by BuffData.Rate.
		mBuffRate = dict.GetFloatValue("buff_rate", 0f);
		mBuffIdForMe = dict.GetStringValue("buff_forme", string.Empty);
		mBuffRateForMe = dict.GetFloatValue("buff_rate_forme", 0f);
		mBulletNum = dict.GetIntValue("bullet_num", 0);
		mOffsetX = dict.GetFloatValue("offsetX", 0f);
		mDegreeY = dict.GetFloatValue("degreeY", 0f);
		mPowerDecrease = dict.GetFloatValue("powerDecrease", 0f);
	}

	#region Properties
	/// <summary>ID</summary>
	public string Id {
		get {
			return mId;
		}
	}

	/// <summary>공격력</summary>
	public float Power {
		get {
			return mPower;
		}
	}

	/// <summary>사용 이후 재장전 시간</summary>
	public float Reload {
		get {
			return mReload;
		}
	}

	/// <summary>폭발범위</summary>
	public float Range {
		get {
			return mRange;
		}
	}

	/// <summary>투사체 개수 or 발사체 수명</summary>
	public float LifeTime {
		get {
			return mLifeTime;
		}
	}

	/// <summary>발사체 속도</summary>
	public float Speed {
		get {
			return mSpeed;
		}
	}

	/// <summary>투사체 유지시간</summary>
	public float KeepTime {
		get {
			return mKeepTime;
		}
	}

	/// <summary>인식반경</summary>
	public float TriggerRange {
		get {
			return mTriggerRange;
		}
	}

	/// <summary>특정 변수</summary>
	public float Val {
		get {
			return mVal;
		}
	}

	/// <summary>추가 변수</summary>
	public float Val2 {
		get {
			return mVal2;
		}
	}

	/// <summary>투사체</summary>
	public string Bullet {
		get {
			return mBullet;
		}
	}

	/// <summary>발사 이펙트</summary>
	public string Fire {
		get {
			return mFire;
		}
	}

	/// <summary>폭발 이펙트</summary>
	public string Explosion {
		get {
			return mExplosion;
		}
	}

	/// <summary>업그레이드 레벨</summary>
	public int UpgradeCount {
		get {
			return mUpgradeCount;
		}
	}

	/// <summary>보유수량</summary>
	public int Amount {
		get {
			return mAmount;
		}
	}

	/// <summary>소모수량</summary>
	public int RestAmount {
		get {
			return mRestAmount;
		}
		// The setter has no bounds. Use treats any value of 0 or below as empty.
		set {
			mRestAmount = value;
		}
	}

	/// <summary>종류. 0 발사, 1 설치</summary>
	public int Type {
		get {
			return mType;
		}
	}
	
	/// <summary>버프 ID | 255 공백, 254 기본어택</summary>
	public string BuffId {
		get {
			return mBuffId;
		}
	}

	/// <summary>버프 발동 확률</summary>
	public float BuffRate {
		get {
			return mBuffRate;
		}
	}
	
	/// <summary>버프 ID | 255 공백, 254 기본어택</summary>
	public string BuffIdForMe {
		get {
			return mBuffIdForMe;
		}
	}
	
	/// <summary>버프 발동 확률</summary>
	public float BuffRateForMe {
		get {
			return mBuffRateForMe;
		}
	}
	
	public int BulletNum
	{
		get {
			return mBulletNum;
		}
	}
	
	public float OffsetX
	{
		get {
			return mOffsetX;
		}
	}
	
	public float DegreeY
	{
		get {
			return mDegreeY;
		}
	}
	
	public float PowerDecrease
	{
		get {
			return mPowerDecrease;
		}
	}
	#endregion

	/// <summary>클라이언트에 보내는 형식으로 직렬화한다</summary>
	public Dictionary<string, object> SerializeToClient()
	{
		var dict = new Dictionary<string, object>();
		dict.Add("id", mId);
		dict.Add("type", mType);
		dict.Add("power", mPower);
		dict.Add("reload", mReload);
		dict.Add("explode_range", mRange);
		dict.Add("bullet_count", mLifeTime);
		dict.Add("fly_speed", mSpeed);
		dict.Add("keeping_time", mKeepTime);
		dict.Add("sense_range", mTriggerRange);
		dict.Add("sp_variable", mVal);
		dict.Add("bullet", mBullet);
		dict.Add("fire", mFire);
		dict.Add("explosion", mExplosion);
		dict.Add("g2_lv", mUpgradeCount);
		dict.Add("amount", mAmount);
		dict.Add("rest_amount", mRestAmount);
		dict.Add("buff_rate", mBuffRate);
		dict.Add("bullet_num", mBulletNum);
		dict.Add("offsetX", mOffsetX);
		dict.Add("degreeY", mDegreeY);
		return dict;
	}

	/// <summary>
	/// Returns the count before decrementing. With 3 left it returns 3 and leaves 2. At 0 or below
	/// nothing changes and the current value is returned, so only a positive return means a unit
	/// was spent.
	/// </summary>
	public int Use()
	{
		if (mRestAmount > 0)
			return mRestAmount--;
		return mRestAmount;
	}
}
