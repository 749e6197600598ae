/*
 * Holds the player's tactics data parsed from server dictionaries. Refresh sends the "array",
 * "driver" and "tank" sub-dictionaries to three setters, and each setter rebuilds its collection
 * from scratch. Driver and tank entries combine per-entry levels with stats from the downloaded
 * GameDataDownloader tables. The arrangement holds every formation in the downloaded formation
 * data, keyed by formation id and then by formation position. FormationTankInfo is the tank and
 * driver id pair for one slot; UpdateTroopsArrangeInfo stores cloned copies of these pairs and
 * CheckTankInFormation reads them.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex;

/// <summary>
/// 유저의 전략 게임 데이터
/// </summary>
public class TacticsDataInfo
{
	//유저 소유드라이버 목록
	List<TacticsDriverInfo> mOwnDriverList = new List<TacticsDriverInfo>();
	//유저 소유탱크 목록
	List<TacticsTankInfo> mOwnTankList = new List<TacticsTankInfo>();

	
	//<부대 ID<부대원치수, 부대원정보>>
	Dictionary<string,Dictionary<int, FormationTankInfo>> mTroopsArrangeList = new Dictionary<string, Dictionary<int, FormationTankInfo>>();
#region PROPERTY

	/// <summary>
	/// 유저 드라이버 리스트
	/// </summary>
	public List<TacticsDriverInfo> DriverList { get { return mOwnDriverList; }}
	/// <summary>
	/// 유저 탱크 리스트
	/// </summary>
	public List<TacticsTankInfo> OwnTankList { get { return mOwnTankList; }}
	
	/// <summary>
	/// 부대 배치 정보
	/// </summary>
	public Dictionary<string, Dictionary<int, FormationTankInfo>> TroopsArrangeList { get { return mTroopsArrangeList; } }
#endregion

	public void Refresh( Dictionary<string, object> dict )
	{
		// A missing key yields an empty dictionary, so the matching setter clears its collection;
		// for the arrangement, every formation is filled with empty slots.
		var data = Utility.GetDictionaryValue<string, object>( dict, "array", new Dictionary<string, object>() );
		SetTroopsArrangeInfo( data );
		
		data = Utility.GetDictionaryValue<string, object>( dict, "driver", new Dictionary<string,object>() );
		SetTacticsDriverInfo( data );
		
		data = Utility.GetDictionaryValue<string, object>( dict, "tank", new Dictionary<string,object>() );
		SetTacticsTankInfo( data );
	}
	public void SetTacticsDriverInfo( Dictionary<string,object> dictDriverInfo ) 
	{
		//드라이버 정보 설정
		mOwnDriverList.Clear();
		
		foreach( var kv in dictDriverInfo )
		{
			// Reading the value through the helper returns null for an entry that is not a
			// dictionary, and such entries are skipped; the key is the driver's serial id.
			var dictDriverValue = Utility.GetDictionaryValue<string, object>( dictDriverInfo, kv.Key, null );
			if( dictDriverValue != null )
			{
				var level = Utility.GetIntValue<string, object>( dictDriverValue, "level", 0 );
				var ability = Utility.GetIntValue<string, object>( dictDriverValue, "total_plus", 0 );
				var driverId = Utility.GetStringValue<string, object>( dictDriverValue, "item_id", string.Empty );
				// The driver is added even if its constructor returned early for missing table
				// data, which leaves null ids and zero stats.
				var driver = new TacticsDriverInfo( kv.Key, driverId, level, ability, true );
				mOwnDriverList.Add( driver );
			}
		}
		
		mOwnDriverList.Sort( TacticsDriverInfo.DriverSort );
	}
	public void SetTacticsTankInfo( Dictionary<string, object> dictTankInfo )
	{
		//탱크 정보 설정
		mOwnTankList.Clear();
		
		foreach( var kv in dictTankInfo )
		{
			var dictTankValue = Utility.GetDictionaryValue<string, object>( dictTankInfo, kv.Key, null );
			if( dictTankValue != null )
			{
				//탱크 강화 정보 갯수가 Dictionary count 4개 아니면 
				//탱크 파괴 되었으면 tank정보에서 지워주는 임시 코드
				if( dictTankValue.Count != 4 ) continue;
				var power = Utility.GetIntValue<string, object>( dictTankValue, "power_lv", 0 );
				var speed = Utility.GetIntValue<string, object>( dictTankValue, "speed_lv", 0 );
				var reload = Utility.GetIntValue<string, object>( dictTankValue, "reload_lv", 0 );
				var armor = Utility.GetIntValue<string, object>( dictTankValue, "armor_lv", 0 );
				// The constructor takes armor, power, reload and speed in that order, which
				// differs from the read order above.
				var tank = new TacticsTankInfo( kv.Key, armor, power, reload, speed, true );
				mOwnTankList.Add( tank );
			}
		}
	}

	public void SetTroopsArrangeInfo( Dictionary<string,object> dictArrangeInfo )
	{
		//부대별 부대원 배치 정보 설정
		TroopsArrangeList.Clear();
		
		// Loops over the downloaded formation table rather than the server data, so server
		// formation ids missing from that table are ignored and every known formation gets an
		// entry.
		foreach( var kv in GameDataDownloader.TacticsFormationData )
		{
			var troopsArraylist = Utility.GetListValue<string, object>( dictArrangeInfo, kv.Key, null );
			if( troopsArraylist == null ) //부대 배치 정보 없으면 기본값으로 생성
			{
				troopsArraylist = new List<object>();
				for( int i = 0; i < kv.Value.FormationPosition.Length; i++ )
				{
					troopsArraylist.Add( new string[] { "0", "0" } );
				}
			}
			
			var dicArrange = new Dictionary<int, FormationTankInfo>();
			
			for( int i = 0; i < kv.Value.FormationPosition.Length; i++ )
			{
				var arrange = new FormationTankInfo();
				if( i < troopsArraylist.Count )
				{
					// Each element is read as a pair of strings, tank id then driver serial id,
					// where "0" marks an empty slot.
					var member = troopsArraylist[i] as string[];
					if( member.Length == 2 )
					{
						arrange.TankId = member[0] == "0" ? string.Empty : member[0];
						arrange.DriverSerialId = member[1] == "0" ? string.Empty : member[1];
					}
					else
					{
						arrange.TankId = string.Empty;
						arrange.DriverSerialId = string.Empty;
					}
				}
				else //부대원수 만큼 정보가 없으면 빈 정보로 설정
				{
					arrange.TankId = string.Empty;
					arrange.DriverSerialId = string.Empty;
				}
				// Keyed by the position value, not by the loop index: FormationPosition {1,3,5}
				// gives keys 1, 3 and 5, and a repeated position overwrites the earlier slot.
				dicArrange[kv.Value.FormationPosition[i]] = arrange;
			}
			TroopsArrangeList[kv.Key] = dicArrange;
		}
	}

	public void UpdateTroopsArrangeInfo( string formationId, Dictionary<int, FormationTankInfo> arrange )
	{
		Dictionary<int, FormationTankInfo> dicArrange;
		// Unknown formation ids are ignored, and a known formation is replaced whole, so positions
		// missing from arrange are dropped.
		if( mTroopsArrangeList.TryGetValue( formationId, out dicArrange ) )
		{
			var newinfo = new Dictionary<int, FormationTankInfo>();
			foreach( var v in arrange )
			{
				// Storing clones means later edits to the caller's FormationTankInfo objects don't
				// change the stored arrangement.
				newinfo[v.Key] = v.Value.Clone();
			}
			
			mTroopsArrangeList[formationId] = newinfo;
		}
	}
	
	//부대원 1명이라도 있으면 true
	public bool CheckTankInFormation( string formationId )
	{
		bool bCheck = false;
		
		Dictionary<int, FormationTankInfo> dicArrange = null;
		if( TroopsArrangeList.TryGetValue( formationId, out dicArrange ) )
		{
			foreach( var kv in dicArrange )
			{
				// Only a tank id counts, so a slot that has just a driver does not; an unknown
				// formation id returns false.
				if( false == string.IsNullOrEmpty( kv.Value.TankId ) )
				{
					bCheck = true;
					break;
				}
			}
		}
		
		return bCheck; 
	}
}

public class TacticsDriverInfo
{
	string mSerialId;

	string mId;
	int mRank;
	int mLevel;
	int mPower;
	int mArmor;
	string mTerrainFit;
	float mTerrainNum;
	string mFormationFit;
	int mFormationNum;
	int mAbilityNumber;

	bool mIsOwn;

	#region PROPERTY

	public string SerialId { get { return mSerialId; } }
	public string Id{ get { return mId; } }
	public int Rank{ get { return mRank; } }
	public int Level{ get{return mLevel; }}
	public int Power{ get { return mPower; } }
	public int Armor{ get{ return mArmor; } }
	public string TerrainFit{ get { return mTerrainFit; } }
	public float TerrainNum{ get { return mTerrainNum; } }
	public string FormationFit{ get { return mFormationFit; } }
	public int FormationNum{ get { return mFormationNum; } }
	public int AbilityNumber{ get { return mAbilityNumber; } }
	public bool isOwn{ get { return mIsOwn; } }
	#endregion

	public TacticsDriverInfo( string serialId, string driverId, int level, int ability, bool isOwn )
	{
		// Returning early leaves every field at its default: ids null, stats 0 and isOwn false.
		if( GameDataDownloader.DriverData == null )
			return;
			
		DriverElement driverElem;
		if( GameDataDownloader.DriverData.TryGetValue( driverId, out driverElem ) == false )
		{
			Debuger.Log( string.Format( "DriverData not found : {0}", driverId ) );
			return;
		}
		
		mSerialId = serialId;
		mId = driverId;
		mRank = driverElem.Rank;
		mLevel = level;
		
		// Example: ability 5 with effects 1, 2 and 3 gives 5 + 6 + 30 = 41.
		mAbilityNumber = ability + driverElem.Effect1Num + driverElem.Effect2Num + driverElem.Effect3Num + 30;
		
		float value;
		//드라이버 수치 설정
		GrowElementExtension.TryGetGrowAccumulate( GameDataDownloader.GrowDriverData, driverElem.GrowPower, level, out value );
		mPower = Utility.ConvertToInt32( value, 0 ) + driverElem.Power;
		GrowElementExtension.TryGetGrowAccumulate( GameDataDownloader.GrowDriverData, driverElem.GrowArmor, level, out value );
		mArmor = Utility.ConvertToInt32( value, 0 ) + driverElem.Armor;
		mTerrainFit = string.IsNullOrEmpty( driverElem.TerrainFit ) ? string.Empty : driverElem.TerrainFit;
		mTerrainNum = driverElem.TerrainNum;
		mFormationFit = string.IsNullOrEmpty( driverElem.FormationFit ) ? string.Empty : driverElem.FormationFit;
		mFormationNum = driverElem.FormationNum;

			mIsOwn = isOwn;
	}
	
	//정렬 expression function
	public static int DriverSort( TacticsDriverInfo lhs, TacticsDriverInfo rhs )
	{
		// The arguments are swapped, so the sort is descending: rank 5 comes before rank 3, ties
		// fall back to id in reverse string order, then to the higher level first.
		int compare = rhs.Rank.CompareTo( lhs.Rank );
		if( compare != 0 ) return compare;
		
		compare = string.Compare( rhs.Id, lhs.Id );
		if( compare != 0 ) return compare;

		return rhs.Level.CompareTo( lhs.Level );
	}
}

public class TacticsTankInfo
{
	readonly string mTankId;
	readonly int mHp;
	readonly int mAtk;
	readonly int mDef;
	readonly int mSpd;
	readonly bool mIsOwn;
	
	#region PROPERTY
	public string TankId{ get { return mTankId; } }
	public int Hp{ get { return mHp; } }
	public int Atk{ get { return mAtk; } }
	public int Def { get { return mDef; } }
	public int Spd { get { return mSpd; } }
	public bool isOwn { get { return mIsOwn; } }
	#endregion
	
	public TacticsTankInfo( string TankId, int ArmorLv, int PowerLv, int ReloadLv, int SpeedLv, bool isOwn )
	{
		// A missing table or key leaves TankId null, every stat 0 and isOwn false.
		if( GameDataDownloader.TacticsTeamData == null ) return;
		
		// Team table keys are "f" plus the tank id, so tank "12" looks up "f12".
		var tacticsDataKey = "f" + TankId;
		TacticsTeamElement teamData;
		if( GameDataDownloader.TacticsTeamData.TryGetValue( tacticsDataKey, out teamData ) )
		{
			mTankId = TankId;
			mIsOwn = isOwn;
			
			// The +4 adds one to each of the four levels, so all four at 10 give 44 and the full
			// max is added. Example: Hp 100, HpMax 200 and levels 2, 3, 1, 0 give 10, and 100 +
			// 2000/44 ≈ 145.45 truncates to 145.
			int upgradeLevel = ArmorLv + PowerLv + ReloadLv + SpeedLv + 4;
			
			//업그레이드 포인트 총화가 44이므로 44당 강화 수치를 곱해줌
			mHp = ( int )( teamData.Hp + teamData.HpMax * upgradeLevel / 44.0f );
			mAtk = ( int )( teamData.Atk + teamData.AtkMax * upgradeLevel / 44.0f );
			mDef = ( int )( teamData.Def + teamData.DefMax * upgradeLevel / 44.0f );
			mSpd = ( int )( teamData.Spd + teamData.SpdMax * upgradeLevel / 44.0f ) ;
		}		
	}
}

public class FormationTankInfo
{
	/// <summary>
	/// An empty string marks an empty slot, which is what a "0" from the server becomes.
	/// </summary>
	public string TankId = string.Empty;
	public string DriverSerialId = string.Empty;
	
	public FormationTankInfo Clone()
	{
		var newInfo = new FormationTankInfo() { TankId = this.TankId, DriverSerialId = this.DriverSerialId };
		return newInfo;
	}
}
