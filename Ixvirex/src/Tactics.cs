/*
 * Keeps one tactics-mode controller alive across scene loads. Awake attaches a socket component,
 * builds battle power thresholds from the downloaded score data, indexes the flag sprites by name
 * and creates a modal UI that also persists. Begin runs two coroutines in turn: the first loads
 * the Tactics scene, then the second additively loads the TacticWorld map, wires drag input to
 * that map and initializes the main menu. OnLevelWasLoaded compares the previous scene name to
 * decide whether the menu shows a result, and destroys both objects once a lobby or load scene is
 * reached. The remaining methods map names and power values to sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Ixvirex;


[AddComponentMenu("Tactics/Tactics")]
public class Tactics : MonoSingleton<Tactics>
{
	#region CONSTANT

	const string BG_MUSIC_ID = "TacticLobby_OGG";

	public const float LOADING_MAX_TIMEOUT = 5.0f;

	public static readonly Color TACTICS_COLOR_BLUE = new UnityEngine.Color( 0 / 255.0f, 210 / 255.0f, 255 / 255.0f );
	public static readonly Color TACTICS_COLOR_RED = new UnityEngine.Color( 244 / 255.0f, 45 / 255.0f, 45 / 255.0f );
	public static readonly Color TACTICS_COLOR_GREEN = new UnityEngine.Color( 168 / 255.0f, 1f, 0 / 255.0f );

	/// <summary>
	/// These hex strings hold the same RGB as the Color fields above: 00d2ff is 0,210,255 (blue)
	/// and f42d2d is 244,45,45 (red).
	/// </summary>
	public const string TACTICS_COLOR_BLUE_STRING = "00d2ff";
	public const string TEAM_1_COLOR_STRING = "00d2ff";
	public const string TEAM_2_COLOR_STRING = "f42d2d";

	#endregion

	#region INSPECTOR

	/// <summary>
	/// Also sets the length of BattlePowerValues, and GetBattlePowerOrderFromValue reads indices up
	/// to 22 and can return 23, so this array needs at least 24 entries.
	/// </summary>
	public Sprite[] BattlePowerSprites;
	/// <summary>
	/// The name lookups below index TroopSprites, FormationSprites and TerrainSprites at 0 to 4, so
	/// each needs five entries in that order.
	/// </summary>
	public Sprite[] TroopSprites;
	public Sprite[] FormationSprites;
	public Sprite[] TerrainSprites;

	[System.Serializable]
	public class FlagSprite
	{
		public Sprite sprite;
		public string name;
	}
	/// <summary>
	/// Copied into mFlagSprites in Awake, where a repeated name overwrites the earlier entry;
	/// GetFlagSprite needs an entry named "OT".
	/// </summary>
	public FlagSprite[] Flags;

	/// <summary>
	/// Filled in Awake from the score data rather than from the inspector, with one threshold per
	/// battle power sprite.
	/// </summary>
	[System.NonSerialized]
	public int[] BattlePowerValues;

	[SerializeField] protected GameObject m_ModalPrefab;

	#endregion


	readonly Dictionary<string, Sprite> mFlagSprites = new Dictionary<string, Sprite>();

	readonly TacticsDataInfo mTacticsDataInfo = new TacticsDataInfo();
	readonly TacticsStatus mTacticsStatus = new TacticsStatus();
	readonly TacticsPerformDatabase mPerformDatabase = new TacticsPerformDatabase();
	TacticsSocket mTacticsSocket;
	ModalUI mModalUI;
	TacticsMap mMap;
	string mLoadedLevelName;

	/// <summary>
	/// True only when the Tactics scene was entered from a scene whose name starts with TacticMap;
	/// later handed to MainMenu.Initialize.
	/// </summary>
	bool mNeedShowResult;

	#region PROPERTY

	public TacticsMap Map { get { return mMap; } }
	public ModalUI Modal { get { return mModalUI; } }

	public TacticsDataInfo TacticsDataInfo{ get { return mTacticsDataInfo; } }
	public TacticsStatus Status{ get { return mTacticsStatus; } }
	public TacticsPerformDatabase PerformDatabase{ get { return mPerformDatabase; } }

	#endregion


	#region Internal

	protected override void Awake()
	{
		base.Awake();

		// Seeds the previous-scene name so that the first OnLevelWasLoaded can tell which scene it
		// came from.
		mLoadedLevelName = Application.loadedLevelName;

		DontDestroyOnLoad( gameObject );

		mTacticsSocket = gameObject.AddComponent<TacticsSocket>();

		// Thresholds whose key is missing, or all of them when the score data is null, stay 0, and
		// any non-negative power meets a 0 threshold.
		BattlePowerValues = new int[this.BattlePowerSprites.Length];
		if( GameDataDownloader.TacticsBattleScoreData != null )
		{
			var tacticsBattleScoreData = GameDataDownloader.TacticsBattleScoreData;
			TacticsBattleScoreElement elem;
			for( int i = 0; i < BattlePowerValues.Length; ++i )
			{
				// For example, i = 3 looks up the key "FFP03".
				if( tacticsBattleScoreData.TryGetValue( string.Format( "FFP{0:D2}", i ), out elem ) )
				{
					BattlePowerValues[i] = elem.Score;
				}
			}
		}

		for ( int i = 0; i < Flags.Length; ++i )
		{
			mFlagSprites[Flags[i].name] = Flags[i].sprite;
		}

		// The modal is its own root object, so it needs its own DontDestroyOnLoad and is destroyed
		// explicitly in OnLevelWasLoaded.
		var obj = Instantiate( this.m_ModalPrefab ) as GameObject;
		mModalUI = obj.GetComponent<ModalUI>();

		DontDestroyOnLoad( obj );
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	void OnLevelWasLoaded( int level )
	{
		// Here mLoadedLevelName still holds the previous scene's name; it is overwritten only at
		// the end of this method.
		switch( Application.loadedLevelName )
		{
			case "NewLobby":
			case "NewLoad":
			{
				Destroy( mModalUI.gameObject );
				// Reaching the lobby or load scene ends tactics mode, so the modal and this
				// singleton are destroyed together.
				Destroy( gameObject );
				break;
			}

			case "Tactics":
			{
				if( mLoadedLevelName.StartsWith( "TacticMap" ) )
					mNeedShowResult = true;
				else
					mNeedShowResult = false;

				break;
			}
		}

		mLoadedLevelName = Application.loadedLevelName;
	}

	IEnumerator LoadTacticsScene()
	{
		yield return new WaitForSeconds( 1f );

		var op = Application.LoadLevelAsync( "Tactics" );
		// While activation is held back, Unity stops the async progress at 0.9, so the loop waits
		// for the load to finish before the scene is allowed to switch.
		op.allowSceneActivation = false;
		while( op.progress < 0.9f ) yield return null;
		op.allowSceneActivation = true;

		yield return op;
		
		// The chain continues only if the loaded scene has a root TacticsCanvas; otherwise no
		// music plays and no map is loaded.
		var map = GameObject.Find( "/TacticsCanvas" );
		if( map != null )
		{
			PlayMusic();

			StartCoroutine( LoadMapScene( "TacticWorld" ) );
		}
	}

	IEnumerator LoadMapScene( string map )
	{
		yield return new WaitForSeconds( 1f );

		var time = Time.realtimeSinceStartup;
		var op = Application.LoadLevelAdditiveAsync( map );
		op.allowSceneActivation = false;
		while( op.progress < 0.9f ) yield return null;
		op.allowSceneActivation = true;

		yield return op;

		// If there is no root TacticWorld, mMap and the drag handler stay unchanged, but the
		// canvas is still enabled and the menu initialized.
		var world = GameObject.Find( "/TacticWorld" );
		if( world != null )
		{
			mMap = world.GetComponent<TacticsMap>();
			TacticsUI.Instance.WorldDragger.WorldDragged = mMap.World_OnDragged;
		}

		// Makes the map load last at least 3 seconds from its start: 1.2 s elapsed gives a further
		// 1.8 s wait, and more than 3 s gives no wait.
		time = 3f - ( Time.realtimeSinceStartup - time );
		if( time > 0f )
			yield return new WaitForSeconds( time );

		TacticsUI.Instance.RootCanvas.enabled = true;
		
		TacticsUI.Instance.MainMenu.Initialize( mNeedShowResult );
	}

	#endregion


	#region Public Method

	/// <summary>
	/// Entry point for tactics mode; the full chain waits 1 s before each scene load, plus the 3 s
	/// minimum for the map.
	/// </summary>
	public void Begin()
	{
		StartCoroutine( LoadTacticsScene() );
	}

	public void End()
	{
		// Sends a fixed status command through the same socket that WriteSocket uses.
		mTacticsSocket.WriteSocket( "session_status [1]" );
	}

	public void WriteSocket( string data )
	{
		mTacticsSocket.WriteSocket( data );
	}

	#endregion


	#region Static Method

	static void PlayMusic()
	{
		SoundMgr.PlayMusicFadeIn( BG_MUSIC_ID, true, 0.75f );
	}

	/// <summary>
	/// Example: 90061 gives "1d:01h:01m:01s", and 3725 gives "01h:02m:05s"; the day part appears
	/// only when d &gt; 0.
	/// </summary>
	public static string GetTimeString( int second )
	{
		var s = ( second % 60 );
		var m = ( second / 60 ) % 60;
		var h = ( second / 3600 ) % 24;
		var d = ( second / 86400 );

		return string.Format( "{0}{1:D2}h:{2:D2}m:{3:D2}s",
				d > 0 ? string.Format( "{0}d:", d.ToString() ) : string.Empty,
				h, m, s );
	}

	public Sprite GetTroopSpriteByName( string name )
	{
		// An unknown name returns null, and the two lookups below do the same.
		switch( name )
		{
			case "armyATK": return this.TroopSprites[0];
			case "armyAVG": return this.TroopSprites[1];
			case "armyDEF": return this.TroopSprites[2];
			case "armySPD": return this.TroopSprites[3];
			case "armySRD": return this.TroopSprites[4];
		}

		return null;
	}

	public Sprite GetFormationSpriteByName( string name )
	{
		switch( name )
		{
			case "armyATK": return this.FormationSprites[0];
			case "armyAVG": return this.FormationSprites[1];
			case "armyDEF": return this.FormationSprites[2];
			case "armySPD": return this.FormationSprites[3];
			case "armySRD": return this.FormationSprites[4];
		}

		return null;
	}

	public Sprite GetTerrainSpriteByName( string name )
	{
		switch( name )
		{
			case "terrain001": return this.TerrainSprites[0];
			case "terrain002": return this.TerrainSprites[1];
			case "terrain003": return this.TerrainSprites[2];
			case "terrain004": return this.TerrainSprites[3];
			case "terrain005": return this.TerrainSprites[4];
		}

		return null;
	}

	public Sprite GetBattlePowerSpriteFromValue( int power )
	{
		// Turns power into a tier index, then uses that index for the sprite.
		return this.BattlePowerSprites[GetBattlePowerOrderFromValue( power )];
	}

	public Sprite GetFlagSprite( string country )
	{
		Sprite spr;
		// A missing key or a null sprite falls back to "OT", and the dictionary indexer throws if
		// "OT" was never registered.
		if( mFlagSprites.TryGetValue( country, out spr ) && spr != null )
			return spr;
		else
			return mFlagSprites["OT"];
	}

	/// <summary>
	/// Expects descending thresholds, with index 0 the highest, and returns the smallest i whose
	/// threshold power meets, found by nested binary comparisons. Power below BattlePowerValues[22]
	/// gives 23 without reading index 23. Example: with [11]=400, [5]=700, [8]=550 and [9]=480, a
	/// power of 500 passes 11, fails 5 and 8, passes 9 and returns 9.
	/// </summary>
	public int GetBattlePowerOrderFromValue( int power )
		{
			if( power >= BattlePowerValues[11] )
			{
				if( power >= BattlePowerValues[5] )
				{
					if( power >= BattlePowerValues[2] )
					{
						if( power >= BattlePowerValues[0] )
							return 0;
						else if( power >= BattlePowerValues[1] )
							return 1;
						else
							return 2;
					}
					else
					{
						if( power >= BattlePowerValues[3] )
							return 3;
						else if( power >= BattlePowerValues[4] )
							return 4;
						else
							return 5;
					}
				}
				else
				{
					if( power >= BattlePowerValues[8] )
					{
						if( power >= BattlePowerValues[6] )
							return 6;
						else if( power >= BattlePowerValues[7] )
							return 7;
						else 
							return 8;
					}

					// Reached only when power is below BattlePowerValues[8], because that branch
					// returns.
					if( power >= BattlePowerValues[9] )
						return 9;
					else if( power >= BattlePowerValues[10] )
						return 10;
					else
						return 11;
				}
			}
			else if( power >= BattlePowerValues[17] )
			{
				if( power >= BattlePowerValues[14] )
				{
					if( power >= BattlePowerValues[12] )
						return 12;
					else if( power >= BattlePowerValues[13] )
						return 13;
					else
						return 14;
				}
				else
				{
					if( power >= BattlePowerValues[15] )
						return 15;
					else if( power >= BattlePowerValues[16] )
						return 16;
					else
						return 17;
				}
			}
			else if( power >= BattlePowerValues[20] )
			{
				if( power >= BattlePowerValues[18] )
					return 18;
				else if( power >= BattlePowerValues[19] )
					return 19;
				else
					return 20;
			}
			else
			{
				if( power >= BattlePowerValues[21] )
					return 21;
				else if( power >= BattlePowerValues[22] )
					return 22;
				else
					return 23;
			}
		}

	#endregion
}
