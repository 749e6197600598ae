/*
 * Draws a radar-style minimap that follows the local player's tank, with icons for other tanks,
 * bases, camps and power-ups. Other game code registers objects through the Add and Remove
 * methods, and each frame Update projects their world XZ offsets from the reference tank into map
 * pixels, clamping off-map tanks and power-ups to the map edge. Layout depends on MapScale and on
 * the terrain ratio from SetMiniMapInfo, so the minimap info must be loaded before positions are
 * meaningful. A zoom toggle switches between a scrolling close view and a whole-map view, and the
 * panel can be slid open or closed by button or drag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;

public partial class MiniMap : MonoSingleton<MiniMap>
{
	/// <summary>
	/// Divides the panel size for the visible half-extent: 2 in the close view, 1 when zoomed to
	/// the whole map.
	/// </summary>
	public float MapScale = 2f;
	const string ICON_ZOOM_OUT = "icon_map_small";
	const string ICON_ZOOM_IN = "icon_map_large";
	bool zoomable = true;
	bool zoom = false;
	/// <summary>
	/// Both sizes are Vector3 literals converted to Vector2, so the z of 1 is dropped.
	/// </summary>
	Vector2 smallSize = new Vector3(220, 250,1);
	Vector2 bigSize = new Vector3(420, 450,1);
	const float zoomDuration = 2;
	/// <summary>
	/// Seconds a base icon keeps its TweenScale running after BaseUnderAttact.
	/// </summary>
	const float AttactTime = 1;

	Dictionary<Base, dfControl> mBaseDict = new Dictionary<Base, dfControl>();
	Dictionary<Camp, dfControl> mCampxDict = new Dictionary<Camp, dfControl>();
	Dictionary<Camp, dfControl> mCamp0Dict = new Dictionary<Camp, dfControl>();
	Dictionary<Camp, dfControl> mCamp1Dict = new Dictionary<Camp, dfControl>();
	Dictionary<Tank, dfControl> mTankDict = new Dictionary<Tank, dfControl>();
	/// <summary>
	/// Edge arrows for tanks outside the visible area; it must hold the same keys as mTankDict,
	/// because UpdateTank indexes it directly.
	/// </summary>
	Dictionary<Tank, dfControl> mTankOutDict = new Dictionary<Tank, dfControl>();
	Dictionary<PowerUpItem, dfControl> mItemDict = new Dictionary<PowerUpItem, dfControl>();
	/// <summary>
	/// Remaining attack-effect seconds per base; it only counts down while positive.
	/// </summary>
	Dictionary<Base, float> mBaseAttactTimerDict = new Dictionary<Base, float>();

	public static int Layer
	{
		// Looked up by name on every access; Unity returns -1 if no layer has that name.
		get
		{
			return LayerMask.NameToLayer("MiniMap");
		}
	}

	#region UI variable
	public GameObject BackgroundGO;
	public GameObject MainTankGO;
	public GameObject BaseTeam0GO;
	public GameObject BaseTeam1GO;
	public GameObject BaseTeam0OutGO;
	public GameObject BaseTeam1OutGO;
	public GameObject TankTeam0GO;
	public GameObject TankTeam1GO;
	public GameObject TankTeamxGO;
	public GameObject TankTeamOutGO;
	public GameObject CampGO;
	public GameObject PowerUpItemGO;
	public dfControl CameraMark;
	public dfSprite MapBtn;
	public dfSprite MapZoomIcon;
	public dfTweenVector3 MapTweenPos;
	public dfControl Line;
	public dfControl MapScreen;
	public dfControl Box;
	public bool EMIBuff;
	public dfTextureSprite BackgroundSprite;
	public dfPanel BackgroundPanel;
	public dfTweenVector3 MapTweenSpritePos;
	public dfTweenVector2 MapTweenMapScale;
	public dfControl ZoomBtn;
	#endregion

	#region private variable
	Tank mRefTank = null;
	Vector2 mBackgroundOffset;
	MiniMapInfo mMiniMapInfo;
	#endregion

#region map parameter
	Vector2 mTerrainRatio = new Vector2();
	Vector2 mTextureSize = new Vector2();
	Vector2 m3Dto2DRatioWithMapScale = new Vector2();
	Vector2 offsetToCenter = new Vector2();
	#endregion

	#region Player UI parameter
	float zoomFactor;
	Vector3 mSaveV3;
	dfSprite mTankSprite = null;
	dfControl mMapControl = null;
	Vector3 down;
	Vector3 up;
	#endregion

	#region user parameter
	bool mMapOpen = true;
	bool mMapIsOpen = false;
	float mDragDistance = 0;
	Vector3 mblPoint;
	#endregion

	protected override void Awake()
	{
		// The open and closed panel positions are taken from the tween as configured, before
		// MapShow overwrites its start and end values.
		up = MapTweenPos.StartValue;
		down = MapTweenPos.EndValue;
		mMapControl = GetComponent<dfControl>();
		base.Awake();
		SetupMiniMap();

		MapTweenPos.TweenCompleted += TweenFinish;
	}

	/// <summary>
	/// Icons may be added before the local team is known, so this waits until MainGame.TeamID
	/// leaves -1 and then recolours and hides every registered tank icon.
	/// </summary>
	IEnumerator Start()
	{
		while (MainGame.TeamID == -1)
		{
			yield return null;
		}

		foreach(KeyValuePair<Tank, dfControl> item in mTankDict)
		{
			item.Value.Color = MainGame.GetTeamIconColor(item.Key.TeamID);
			item.Value.IsVisible = false;
		}

		foreach(KeyValuePair<Tank, dfControl> item in mTankOutDict)
		{
			item.Value.GetComponentInChildren<dfSprite>().Color = MainGame.GetTeamIconColor(item.Key.TeamID);
			item.Value.IsVisible = false;
		}
	}

	/// <summary>
	/// Nothing is drawn until AddTank has supplied the player's own tank as mRefTank.
	/// </summary>
	void Update()
	{
		if (mRefTank == null)
		{
			return;
		}

		UpdateBackground();

		// The zoom factor ramps between 0 and 1 over zoomDuration seconds; for example, a 0.5 s
		// frame while zoomed adds 0.25.
		zoomFactor = Mathf.Clamp01(zoomFactor + (zoom ? 1 : -1) * Time.deltaTime / zoomDuration);

		// With EMIBuff set, only the background keeps scrolling and every icon is frozen where it
		// was.
		if (EMIBuff)
		{
			return;
		}

		UpdateMainTank();

		UpdateCameraMark();

		UpdateTank();

		UpdateBase();

		UpdateCamp();

		UpdatePowerUpItem();

		UpdateAttackEffect();
	}

	/// <summary>
	/// Adding an item again reuses its icon; it is positioned at once only if a reference tank
	/// exists.
	/// </summary>
	public void AddPowerUpItem(PowerUpItem item)
	{
		if (item == null)
		{
			return;
		}

		dfControl mapIcon;
		if (mItemDict.ContainsKey(item))
		{
			mapIcon = mItemDict[item];
		}
		else
		{
			mapIcon = mMapControl.AddPrefab(PowerUpItemGO);
			mItemDict.Add(item, mapIcon);
		}

		if (mRefTank != null)
		{
			UpdatePowerUpItem(item, mapIcon);
		}
	}

	public void AddTank(Tank tk)
	{
		if (tk == null)
		{
			return;
		}

		// The locally owned player tank becomes the map's reference and gets no icon of its own.
		if (tk.MoveNetworkView.isMine && tk.IsPlayer)
		{
			mRefTank = tk;
			return;
		}

		// Each other tank gets two icons, one for inside the map and an arrow for outside; both
		// start hidden until UpdateTank decides which to show.
		if (!mTankDict.ContainsKey(tk))
		{
			dfControl mapIcon = mMapControl.AddPrefab(TankTeam0GO);
			SetTankIconText(tk.Type, mapIcon.gameObject, tk.TeamID);
			mapIcon.Color = MainGame.GetTeamIconColor(tk.TeamID);
			mapIcon.IsVisible = false;

			mTankDict.Add(tk, mapIcon);

			mapIcon = mMapControl.AddPrefab(TankTeamOutGO);
			mapIcon.IsVisible = false;
			mapIcon.gameObject.SetActive(true);
			dfSprite sprite = mapIcon.GetComponentInChildren<dfSprite>();
			if (sprite != null)
			{
				sprite.Color = MainGame.GetTeamIconColor(tk.TeamID);
			}
			mTankOutDict.Add(tk, mapIcon);
		}
	}

	public void SetTankIconText(Tank tank, TankType type)
	{
		if (mTankDict.ContainsKey(tank))
		{
			SetTankIconText(type, mTankDict[tank].gameObject, tank.TeamID);
		}
	}

	/// <summary>
	/// Any type other than Light, Medium or Heavy is labelled "D".
	/// </summary>
	void SetTankIconText(TankType type, GameObject go, int teamID)
	{
		dfLabel label = go.GetComponentInChildren<dfLabel>();

		if (label != null)
		{
			switch (type)
			{
			case TankType.Light:
				label.Text = "L";
				break;
			case TankType.Medium:
				label.Text = "M";
				break;
			case TankType.Heavy:
				label.Text = "H";
				break;
			default:
				label.Text = "D";
				break;
			}
		}

		dfSprite sprite = go.GetComponentInChildren<dfSprite>();
		if (sprite != null)
		{
			sprite.Color = MainGame.GetTeamIconColor(teamID);
		}
	}

	/// <summary>
	/// Both icons are removed together, which keeps mTankDict and mTankOutDict holding the same
	/// keys.
	/// </summary>
	public void RemoveTank(Tank tk)
	{
		if (tk == null)
		{
			return;
		}

		if (mTankDict.ContainsKey(tk))
		{
			dfControl mapIcon = mTankDict[tk];
			mTankDict.Remove(tk);
			Destroy(mapIcon.gameObject);
		}

		if (mTankOutDict.ContainsKey(tk))
		{
			dfControl mapIcon = mTankOutDict[tk];
			mTankOutDict.Remove(tk);
			Destroy(mapIcon.gameObject);
		}
	}

	public void AddBaseOrCamp(RespawnPoint rp)
	{
		if (rp == null)
		{
			return;
		}

		// A Base reuses the team's preplaced icon object, so two bases of one team share the same
		// icon, and a null rp returns before either branch.
		if (rp is Base)
		{
			Base bi = rp as Base;

			if (!mBaseDict.ContainsKey(bi))
			{
				GameObject MapIcon = (bi.TeamID == 0) ? BaseTeam0GO : BaseTeam1GO;
				MapIcon.SetActive(true);
				mBaseDict.Add(bi, MapIcon.GetComponent<dfControl>());
				mBaseAttactTimerDict.Add(bi, 0);
			}
		}
		else if (rp is Camp)
		{
			Camp ci = rp as Camp;
			if (!mCampxDict.ContainsKey(ci))
			{
				dfControl MapIcon = mMapControl.AddPrefab(CampGO);
				mCampxDict.Add(ci, MapIcon);
			}
		}
	}

	/// <summary>
	/// Base icons are scene objects, so removing a base only drops its mappings; camp icons are
	/// instances and are destroyed.
	/// </summary>
	public void RemoveBaseOrCamp(RespawnPoint rp)
	{
		if (rp is Base)
		{
			Base b = rp as Base;
			if (mBaseDict.ContainsKey(b))
			{
				mBaseDict.Remove(b);
			}

			if (mBaseAttactTimerDict.ContainsKey(b))
			{
				mBaseAttactTimerDict.Remove(b);
			}
		}
		else if (rp is Camp && mCampxDict.ContainsKey(rp as Camp))
		{
			dfControl mapIcon = mCampxDict[rp as Camp];
			mCampxDict.Remove(rp as Camp);
			Destroy(mapIcon.gameObject);
		}
	}

	/// <summary>
	/// Expects b to have been added through AddBaseOrCamp, and only bases of the local team pulse,
	/// for AttactTime seconds.
	/// </summary>
	public void BaseUnderAttact(Base b)
	{
		if (mRefTank == null)
		{
			return;
		}

		if (b.TeamID == MainGame.TeamID)
		{
			TweenScale ts = mBaseDict[b].gameObject.GetComponent<TweenScale>();
			if (ts != null)
			{
				ts.enabled = true;
			}
			
			mBaseAttactTimerDict[b] = AttactTime;
		}
	}

	/// <summary>
	/// Out-of-map tank arrows and power-up icons are not touched here.
	/// </summary>
	public void CloseAllIcon()
	{
		foreach(dfControl tk in mTankDict.Values)
		{
			tk.gameObject.SetActive(false);
		}
		foreach(dfControl b in mBaseDict.Values)
		{
			b.gameObject.SetActive(false);
		}
		foreach(dfControl c in mCampxDict.Values)
		{
			c.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Falls back to the scene name "S002" when no level name is available.
	/// </summary>
	void SetupMiniMap()
	{
		string scene = Application.loadedLevelName;
		if (string.IsNullOrEmpty(scene))
		{
			scene = "S002";
		}

		/// default
		mTextureSize = BackgroundSprite.Size;

		// Calling MiniMapFinish with null first gives mMiniMapInfo a default instance and a
		// terrain ratio, so Update can run before any asynchronous load finishes.
		MiniMapFinish(null);

		// Tutorial and built-in maps come from Resources synchronously; any other map is fetched
		// by CommonTools.LoadMiniMap, which calls MiniMapFinish with its asset bundle.
		if ((TutorialBase.Instance != null && TutorialBase.Instance.TutorialLevel == scene) || MapDownloader.IsBuiltInMap(scene))
		{
			LoadMiniInfoInResources(scene);
		}
		else
		{
			CommonTools.LoadMiniMap(scene, MiniMapFinish);
		}
		mTankSprite = MainTankGO.GetComponent<dfSprite>();

		// These are templates that AddPrefab copies, so they are hidden here; base icons are shown
		// later by AddBaseOrCamp.
		BaseTeam0GO.SetActive(false);
		BaseTeam1GO.SetActive(false);
		BaseTeam0OutGO.SetActive(false);
		BaseTeam1OutGO.SetActive(false);
		TankTeam0GO.SetActive(false);
		TankTeam1GO.SetActive(false);
		TankTeamxGO.SetActive(false);
		TankTeamOutGO.SetActive(false);
		CampGO.SetActive(false);
		PowerUpItemGO.SetActive(false);

		MapBtn.Click += (dfControl df, dfMouseEventArgs e) =>
		{
			mMapOpen = !mMapOpen;
			MapShow();
		};

		MapZoomIcon.Click += (dfControl df, dfMouseEventArgs e) =>
		{
			MapZoom(null);
		};
	}

	void LoadMiniInfoInResources(string sceneName)
	{
		// Info and texture share one resource path and are told apart by the requested type.
		mMiniMapInfo = Resources.Load("Minimap/" + sceneName, typeof(ScriptableObject)) as MiniMapInfo;
		BackgroundSprite.Texture = Resources.Load("Minimap/" + sceneName, typeof(Texture)) as Texture;
		// The background is made MapScale times the panel, so only part of it shows through the
		// panel in the close view.
		BackgroundSprite.Width = BackgroundPanel.Size.x * MapScale;
		BackgroundSprite.Height = BackgroundPanel.Size.y * MapScale;
		SetMiniMapInfo();
	}

	void MiniMapFinish(AssetBundle asset)
	{
		string scene = Application.loadedLevelName;
		if (string.IsNullOrEmpty(scene))
		{
			scene = "S002";
		}

		if (asset != null)
		{
			BackgroundSprite.Texture = asset.Load(scene, typeof(Texture)) as Texture;
			mMiniMapInfo = asset.Load(scene, typeof(MiniMapInfo)) as MiniMapInfo;
		}

		// A missing or failed load still leaves a default MiniMapInfo, so the later reads of its
		// fields have an object to use.
		if (mMiniMapInfo == null)
		{
			mMiniMapInfo = ScriptableObject.CreateInstance<MiniMapInfo>();
		}

		SetMiniMapInfo();
	}

	/// <summary>
	/// The real terrain size wins over the stored size; the margins are subtracted and the ratio is
	/// panel pixels per world unit, e.g. a 200 px panel over 1000 usable units gives 0.2.
	/// </summary>
	void SetMiniMapInfo()
	{
		Vector2 terrainSize;

		if (Terrain.activeTerrain != null)
		{
			terrainSize = new Vector2(Terrain.activeTerrain.terrainData.size.x, Terrain.activeTerrain.terrainData.size.z);
		}
		else
		{
			terrainSize = mMiniMapInfo.TerrainSize;
		}

		terrainSize.x -= (mMiniMapInfo.Left + mMiniMapInfo.Right);
		terrainSize.y -= (mMiniMapInfo.Top + mMiniMapInfo.Bottom);
		mTerrainRatio = new Vector2(BackgroundPanel.Size.x / terrainSize.x, BackgroundPanel.Size.y / terrainSize.y);
	}

	/// <summary>
	/// Each call flips between the whole-map view (MapScale 1, 400 px) and the close view (MapScale
	/// 2, 200 px), moving ZoomBtn 200 px with it and playing the position and size tweens.
	/// </summary>
	void MapZoom(GameObject go)
	{
		if (zoomable)
		{
			zoom = !zoom;
			MapZoomIcon.SpriteName = zoom ? ICON_ZOOM_OUT : ICON_ZOOM_IN;
			mMapIsOpen = true;

			Vector2 small = new Vector2(200, 200);
			Vector2 big = new Vector2(400, 400);

			MapScale = zoom ? 1 : 2;
			MapBtn.Size =  zoom ? bigSize : smallSize;
			Line.Size = zoom ? big : small;
			MapTweenMapScale.StartValue = zoom ? small : big;
			MapTweenMapScale.EndValue = zoom ? big : small;

			ZoomBtn.RelativePosition = zoom ? new Vector3(ZoomBtn.RelativePosition.x, ZoomBtn.RelativePosition.y + 200, ZoomBtn.RelativePosition.z) : new Vector3(ZoomBtn.RelativePosition.x, ZoomBtn.RelativePosition.y - 200, ZoomBtn.RelativePosition.z);
			MapTweenSpritePos.StartValue = zoom ? BackgroundSprite.RelativePosition : BackgroundSprite.RelativePosition;
			MapTweenSpritePos.EndValue = zoom ? Vector3.zero : mSaveV3;
			MapTweenSpritePos.Play();

			MapTweenMapScale.Play();
		}
	}

	/// <summary>
	/// Maps a world XZ offset to map XY using a fixed factor of 2 rather than MapScale; with a
	/// ratio of 0.2, a 10-unit x offset becomes 4 px.
	/// </summary>
	void WorldDir2MapDir(ref Vector3 wDir)
	{
		wDir.x = wDir.x * mTerrainRatio.x * 2;
		wDir.y = wDir.z * mTerrainRatio.y * 2;
		wDir.z = 0;
	}

	/// <summary>
	/// Scrolls the background so the reference tank stays at the panel centre, converting its
	/// position past the left and bottom margins into map pixels; in the zoomed view the whole map
	/// sits at the origin.
	/// </summary>
	void UpdateBackground()
	{
		Vector2 realPos = new Vector2
		(
			(mRefTank.Trans.position.x - mMiniMapInfo.Left) * mTerrainRatio.x * MapScale,
			(mRefTank.Trans.position.z - mMiniMapInfo.Bottom) * mTerrainRatio.y * MapScale
		);

		Vector3 center = new Vector3(BackgroundPanel.Size.x/MapScale, -BackgroundSprite.Size.y + BackgroundPanel.Size.y/MapScale, 0);
		Vector3 targetV3 = new Vector3
		(
			center.x - realPos.x,
			center.y + realPos.y,
			0
		);

		if (!zoom)
		{
			BackgroundSprite.RelativePosition = targetV3;
		}
		else
		{
			BackgroundSprite.RelativePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// In the close view the player icon stays fixed at the panel centre; zoomed, it moves to its
	/// absolute map position, shifted left by half the background width.
	/// </summary>
	void UpdateMainTank()
	{
		if (!zoom)
		{
			mTankSprite.RelativePosition = new Vector3(mMapControl.Size.x/MapScale - (mTankSprite.Size.x/2), mMapControl.Size.y/MapScale - mTankSprite.Size.y/2, 0f);
		}
		else
		{
			mTankSprite.RelativePosition = GetRelativePosition(mRefTank.Trans.position) - new Vector3(BackgroundSprite.Size.x + mTankSprite.Size.x, mTankSprite.Size.y, 0)/2;
		}

		MainTankGO.transform.localRotation = Quaternion.identity;
		// The yaw is negated and applied about the UI forward axis, turning the marker with the
		// tank.
		MainTankGO.transform.Rotate(Vector3.forward, -mRefTank.Trans.rotation.eulerAngles.y, Space.World);
	}

	void UpdateCameraMark()
	{
		if (CameraMark != null)
		{
			if (!zoom)
			{
				CameraMark.RelativePosition = new Vector3(mMapControl.Size.x/MapScale - (CameraMark.Size.x/2), mMapControl.Size.y/MapScale - CameraMark.Size.y, 0f);
			}
			else
			{
				// Zoomed, the camera mark keeps a fixed 15 by 50 px offset from the player icon.
				CameraMark.RelativePosition = mTankSprite.RelativePosition - new Vector3(15, 50);
			}
			CameraMark.transform.localRotation = Quaternion.identity;
			CameraMark.transform.Rotate(Vector3.forward, -TankCamera.Instance.Trans.rotation.eulerAngles.y, Space.World);
		}
	}

	void UpdateBase()
	{
		foreach(KeyValuePair<Base, dfControl> kBair in mBaseDict)
		{
			Base bi = kBair.Key;
			Vector3 dir = bi.transform.position - mRefTank.Trans.position;

			WorldDir2MapDir(ref dir);
			bool isContain = IsContain(dir);

			dfControl MapIcon = kBair.Value;
			// Hidden while its position is rewritten; the object itself is active only when the
			// base lies inside the visible area.
			MapIcon.IsVisible = false;

			if (!zoom)
			{
				MapIcon.RelativePosition = GetNewMapPostion(dir);
			}
			else
			{
				MapIcon.RelativePosition = GetRelativePosition(bi.transform.position) - new Vector3(BackgroundSprite.Size.x + MapIcon.Size.x, MapIcon.Size.y, 0)/2;
			}

			MapIcon.gameObject.SetActive(isContain);
			MapIcon.IsVisible = true;
		}
	}

	void UpdateTank()
	{
		foreach(KeyValuePair<Tank, dfControl> kTair in mTankDict)
		{
			Tank tk = kTair.Key;
			dfControl tkInMap = kTair.Value;
			dfControl tkOutOfMap = mTankOutDict[tk];

			bool visiable = tk.Visible;

			if (!visiable)
			{
				tkInMap.gameObject.SetActive(false);
				tkOutOfMap.gameObject.SetActive(false);
			}
			else
			{
				Vector3 dir = tk.Trans.position - mRefTank.Trans.position;

				WorldDir2MapDir(ref dir);
				bool isContain = IsContain(dir);

				// Inside the area the tank icon is placed by offset; outside, the arrow is clamped
				// to the edge and rotated to point toward the tank.
				if (isContain)
				{
					// tank inside the minimap
					tkInMap.RelativePosition = GetNewMapPostion(dir);

					// The label and colour are refreshed only when the icon turns back on, which
					// picks up type changes made while it was hidden.
					if (!tkInMap.gameObject.activeSelf)
					{
						tkInMap.gameObject.SetActive(true);
						SetTankIconText(tk.Type, tkInMap.gameObject, tk.TeamID);
					}

					tkOutOfMap.IsVisible = false;
					tkInMap.IsVisible = true;

					tkOutOfMap.gameObject.SetActive(false);
				}
				else
				{
					// tank outside the minimap
					float angle;
					MiniMapOutConvertToMiniMapBonud(dir.normalized, out dir, out angle);
					tkOutOfMap.RelativePosition = GetNewMapPostion(dir);

					tkOutOfMap.IsVisible = true;
					tkInMap.IsVisible = false;
				
					tkInMap.gameObject.SetActive(false);
					tkOutOfMap.gameObject.SetActive(true);

					tkOutOfMap.transform.rotation = Quaternion.identity;
					tkOutOfMap.transform.Rotate(Vector3.forward, -angle);
				}
			}
		}
	}

	void UpdateCamp()
	{
		foreach(KeyValuePair<Camp, dfControl> cair in mCampxDict)
		{
			Camp ci = cair.Key;
			Vector3 dir = ci.transform.position - mRefTank.Trans.position;

			WorldDir2MapDir(ref dir);
			dfControl MapIcon = cair.Value;

			int teamID = ci.TeamID;

			bool isContain = IsContain(dir);
			MapIcon.IsVisible = isContain;
			MapIcon.gameObject.SetActive(isContain);
			MapIcon.Color = MainGame.GetTeamLabelColor(teamID);

			// Positions are computed only for camps currently shown.
			if (MapIcon.gameObject.activeInHierarchy)
			{
				if (!zoom)
				{
					MapIcon.RelativePosition = GetNewMapPostion(dir);
				}
				else
				{
					MapIcon.RelativePosition = GetRelativePosition(ci.transform.position) - new Vector3(BackgroundSprite.Size.x + MapIcon.Size.x, MapIcon.Size.y, 0)/2;
				}
			}
		}
	}

	void UpdatePowerUpItem()
	{
		foreach(KeyValuePair<PowerUpItem, dfControl> iair in mItemDict)
		{
			UpdatePowerUpItem(iair.Key, iair.Value);
		}
	}

	void UpdatePowerUpItem(PowerUpItem item, dfControl go)
	{
		// An inactive item hides its icon; an off-map item is pinned to the edge with no rotation.
		if (item.gameObject.activeSelf)
		{
			go.gameObject.SetActive(true);
			go.IsVisible = false;
			Vector3 dir = item.transform.position - mRefTank.Trans.position;

			WorldDir2MapDir(ref dir);
			bool isContain = IsContain(dir);

			if (isContain)
			{
				go.RelativePosition = GetNewMapPostion(dir);
			}
			else
			{
				float angle;
				MiniMapOutConvertToMiniMapBonud(dir.normalized, out dir, out angle);
				go.RelativePosition = GetNewMapPostion(dir);
				go.transform.rotation = Quaternion.identity;
			}

			go.IsVisible = true;
		}
		else
		{
			go.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tests against half-extents; a 200 px panel at MapScale 2 accepts offsets under 100 px on
	/// each axis.
	/// </summary>
	bool IsContain(Vector3 pos)
	{
		return Mathf.Abs(pos.x) < BackgroundPanel.Size.x / MapScale && Mathf.Abs(pos.y) < BackgroundPanel.Size.y / MapScale;
	}

	/// <summary>
	/// Offsets are taken from the player icon's centre, and y is subtracted so that a positive
	/// world z moves the icon up on the map.
	/// </summary>
	Vector3 GetNewMapPostion(Vector3 pos)
	{
		return new Vector3(mTankSprite.RelativePosition.x + (mTankSprite.Size.x/2) + pos.x,
		                   mTankSprite.RelativePosition.y + (mTankSprite.Size.y/2) - pos.y, 0);
	}

	/// <summary>
	/// Gives absolute background coordinates with y flipped from the top edge; it uses the sprite
	/// size rather than the panel, so it matches the zoomed view.
	/// </summary>
	Vector3 GetRelativePosition(Vector3 position)
	{
		Vector2 terrainSize;

		if (Terrain.activeTerrain != null)
		{
			terrainSize = new Vector2(Terrain.activeTerrain.terrainData.size.x, Terrain.activeTerrain.terrainData.size.z);
		}
		else
		{
			terrainSize = mMiniMapInfo.TerrainSize;
		}

		terrainSize.x -= (mMiniMapInfo.Left + mMiniMapInfo.Right);
		terrainSize.y -= (mMiniMapInfo.Top + mMiniMapInfo.Bottom);

		Vector2 realPos = new Vector2();
		realPos.x = position.x - mMiniMapInfo.Left;
		realPos.y = position.z - mMiniMapInfo.Bottom;

		Vector2 map3Dto2DRatio = new Vector2(BackgroundSprite.Size.x / terrainSize.x,
		                                     BackgroundSprite.Size.y / terrainSize.y);

		Vector3 rVec3 = new Vector3
		(
			realPos.x * map3Dto2DRatio.x,
			BackgroundSprite.Size.y - realPos.y * map3Dto2DRatio.y,
			0
		);

		return rVec3;
	}

	/// <summary>
	/// Chooses the axis within 45 degrees of dir and stretches dir by half the edge length over
	/// cos(angle) to reach the rectangle. For example, mt 200 at 30 degrees gives 230.9/2, so x
	/// lands at 100. newAngle is 90 right, 270 left, 0 up and 180 down; an exact diagonal matches
	/// no branch and leaves zero.
	/// </summary>
	void MiniMapOutConvertToMiniMapBonud(Vector3 dir, out Vector3 boundPos, out float newAngle)
	{
		float mt = mTextureSize.x / MapScale;
		float mb = mTextureSize.y / MapScale;
		float cosb;
		float c = mb;
		newAngle = 0;

		boundPos = Vector3.zero;

		float a = Vector3.Angle(dir, Vector3.right);

		if (a < 45)
		{
			c = mt;
			cosb = a;
			newAngle = 90;

			float tmp = c/Mathf.Cos(cosb * Mathf.Deg2Rad);
			boundPos = dir * tmp / 2;
			return;
		}
		a = Vector3.Angle(dir, -Vector3.right);
		if (a < 45)
		{
			c = mt;
			cosb = a;
			newAngle = 270;

			float tmp = c/Mathf.Cos(cosb * Mathf.Deg2Rad);
			boundPos = dir * tmp / 2;
			return;
		}
		a = Vector3.Angle(dir, Vector3.up);
		if (a < 45)
		{
			cosb = a;
			newAngle = 0;

			float tmp = c/Mathf.Cos(cosb * Mathf.Deg2Rad);
			boundPos = dir * tmp / 2;
			return;
		}
		a = Vector3.Angle(dir, -Vector3.up);
		if (a < 45)
		{
			cosb = a;
			newAngle = 180;

			float tmp = c/Mathf.Cos(cosb * Mathf.Deg2Rad);
			boundPos = dir * tmp / 2;
			return;
		}
	}

	/// <summary>
	/// The keys are copied first so the timers can be written while the base set is iterated; when
	/// a timer drops below zero, that base's pulse is reset and stopped.
	/// </summary>
	void UpdateAttackEffect()
	{
		List<Base> ba = new List<Base>(mBaseAttactTimerDict.Keys);
		foreach(Base b in ba)
		{
			if (mBaseAttactTimerDict[b] > 0)
			{
				mBaseAttactTimerDict[b] -= Time.deltaTime;		//attact minimap icon effect time
				if (mBaseAttactTimerDict[b] < 0)
				{
					TweenScale ts = mBaseDict[b].gameObject.GetComponent<TweenScale>();
					if (ts != null)
					{
						ts.Reset();
						ts.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Vertical drag is accumulated until it passes 20 px either way; a downward total closes the
	/// map and an upward one opens it, and the total then restarts at 0.
	/// </summary>
	void MapUIDragShow(GameObject go, Vector2 delta)
	{
		mDragDistance += delta.y;

		if (mDragDistance > 20)
		{
			mDragDistance = 0;
			mMapOpen = false;
			MapShow();
		}
		else if (mDragDistance < -20)
		{
			mDragDistance = 0;
			mMapOpen = true;
			MapShow();
		}
	}

	/// <summary>
	/// While zoomed, the open or close request zooms back out instead of sliding the panel.
	/// </summary>
	void MapShow()
	{
		if (!zoom)
		{
			MapTweenPos.StartValue = mMapOpen ? down : up;
			MapTweenPos.EndValue = mMapOpen ? up : down;
			MapTweenPos.Play();
		}
		else
		{
			MapZoom(null);
		}
	}

	void TweenFinish(dfTweenPlayableBase sender)
	{
		// Zooming is allowed only while the map is left open.
		zoomable = mMapOpen;
		mMapIsOpen = false;
	}

	float GetMaterialOffsetToCenter(float tiling)
	{
		// Half the tiling, negated; a tiling of 0.5 gives -0.25.
		return -(tiling/2);
	}
}
