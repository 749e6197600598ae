/*
 * Builds and reskins a tank model under a TankReplace object. It puts a placeholder or loading
 * prefab in place, then loads the tank model and its ton textures, paint, camouflage and decal
 * from asset bundles by ID, each load awaited in turn. It then swaps the loaded model in and
 * builds its material. Loaded assets live in instance fields (mTankPartAssets slot [0,0] model,
 * [0,1] diffuse, [0,2] normal, plus mSkinTexture, mDecalTexture and mColor), and UpdateMaterial
 * reads them, so the loaders must finish before the material is rebuilt. One TankPlugin object
 * made in the constructor is moved onto each new body and supplies the aim group and ground
 * sensors to the battle components. The Change* coroutines wait on mPendingTasks so they do not
 * overlap a running build.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PigeonCoopToolkit.Effects.Trails;

public class TankReplacer
{
#region STATIC_VARIABLE
	/// <summary>
	/// Shader property names of the tank material. They are turned into integer IDs once below, so
	/// each SetTexture and SetColor call skips a string lookup.
	/// </summary>
	private const string TANK_SHADER_MAIN_PRY_NAME = "_MainTex";
	private const string TANK_SHADER_NORMAL_PRY_NAME = "_BumpMap";
	private const string TANK_SHADER_SKIN_PRY_NAME = "_SkinTex";
	private const string TANK_SHADER_DECAL_PRY_NAME = "_DecalTex";
	private const string TANK_SHADER_COLOR_PRY_NAME = "_Color";
	private const string TANK_SHADER_SKIN_COLOR_PRY_NAME = "_SkinColor";
	private const string TANK_SHADER_COLOR_GAIN_PRY_NAME = "_ColorGain";
	private const string TANK_SHADER_SKIN_COLOR_GAIN_PRY_NAME = "_SkinColorGain";
	
	private const int TANK_PART_COUNT = 4;
	private const int TANK_EQUIP_COUNT = 7;
	private const int TANK_TYPE_COUNT = 4;

	/// <summary>
	/// ReplaceToDefault is the only method that sets this scale. Models loaded from bundles, and
	/// the placeholder in CreateTacticTank, keep their prefab scale.
	/// </summary>
	private static readonly Vector3 TANK_HULL_SCALE = new Vector3(10.0f, 10.0f, 10.0f);
	/// <summary>
	/// These statics load from Resources when the class is first used. DEFAULT_MATERIAL is one
	/// shared instance for every tank that lacks a diffuse or normal texture. TANK_MATERIAL3 is
	/// only a template that UpdateMaterial copies.
	/// </summary>
	private static readonly Material DEFAULT_MATERIAL = new Material(Resources.Load<Material>("Material/TankDefault"));
	private static readonly Material TANK_MATERIAL3 = new Material(Resources.Load<Material>("Material/TankMaterial3"));
	/// <summary>
	/// Fallback paint. mColor is reset to this instance before loads, and it stays on it when a
	/// Paint bundle gives no asset.
	/// </summary>
	public static readonly TankColor TANK_DEFAULT_COLOR = ScriptableObject.CreateInstance<TankColor>();
	
	private static readonly int TANK_MATERIAL_MAIN_TEX_ID = Shader.PropertyToID(TANK_SHADER_MAIN_PRY_NAME);
	private static readonly int TANK_MATERIAL_NORMAL_TEX_ID = Shader.PropertyToID(TANK_SHADER_NORMAL_PRY_NAME);
	private static readonly int TANK_MATERIAL_SKIN_TEX_ID = Shader.PropertyToID(TANK_SHADER_SKIN_PRY_NAME);
	private static readonly int TANK_MATERIAL_DECAL_TEX_ID = Shader.PropertyToID(TANK_SHADER_DECAL_PRY_NAME);
	private static readonly int TANK_MATERIAL_MAIN_COL_ID = Shader.PropertyToID(TANK_SHADER_COLOR_PRY_NAME);
	private static readonly int TANK_MATERIAL_SKIN_COL_ID = Shader.PropertyToID(TANK_SHADER_SKIN_COLOR_PRY_NAME);
	private static readonly int TANK_MATERIAL_MAIN_COL_GAIN_ID = Shader.PropertyToID(TANK_SHADER_COLOR_GAIN_PRY_NAME);
	private static readonly int TANK_MATERIAL_SKIN_COL_GAIN_ID = Shader.PropertyToID(TANK_SHADER_SKIN_COLOR_GAIN_PRY_NAME);
	
	// Animator hash ID
	private static readonly int TANK_LOADING_START_TRIGGER_ID = Animator.StringToHash("startTrigger");
	/// <summary>
	/// Both triggers are fired on the loading prefab's Animator, one before and one after
	/// CreateLobbyTank's bundle loads.
	/// </summary>
	private static readonly int TANK_LOADING_END_TRIGGER_ID = Animator.StringToHash("endTrigger");
#endregion

#region STATIC_VARIABLE
	private static readonly Object[,] TANK_DEFAULT_PARTS = new Object[TANK_PART_COUNT + 1, 5];
	/// <summary>
	/// Shown under the name "TankTII" while CreateLobbyTank loads. Afterwards it is renamed and
	/// destroyed after 4 seconds.
	/// </summary>
	private static readonly Object TANK_LOADING_PREFAB = Resources.Load<GameObject>("Art/UIEffect/Tankloading");
	/// <summary>
	/// Instantiated once per TankReplacer. Its aim group and ground sensors are captured in the
	/// constructor.
	/// </summary>
	private static readonly Object TANK_PLUGIN = Resources.Load("Prefab/TankPlugin");
	/// <summary>
	/// Placeholder model used by ReplaceToDefault and as the interim model in CreateTacticTank.
	/// </summary>
	private static readonly Object NEW_TANK_PREFAB = Resources.Load<GameObject>("Tank/TankTII/TankTII");
	/// <summary>
	/// Assigned to the track Animator of models that ReplaceParts builds.
	/// </summary>
	private static readonly RuntimeAnimatorController TANK_TRACK_ANIMATION_CONTROLLER = Resources.Load<RuntimeAnimatorController>("Tank/Animation/TrackRoot");
#endregion
#region PUBLIC_VARIABLE
	public TankColor Color { get { return mColor; } }
	/// <summary>
	/// Returns the last loaded camouflage. It is null after a reset or after a load that found no
	/// texture.
	/// </summary>
	public Texture Camouflage { get { return mSkinTexture; } }
#endregion
#region MEMBER_VARIABLE
	private Texture mSkinTexture;
	private Texture mDecalTexture;

	/// <summary>
	/// Holds a reference to the shared default instance, so every replacer starts with the same
	/// TankColor object.
	/// </summary>
	private TankColor mColor = TANK_DEFAULT_COLOR;

	/// <summary>
	/// Single row of slots. LoadTankFromAssetBundle writes the model prefab to [0,0]. The TonTex
	/// load writes the diffuse texture to [0,1] and the normal map to [0,2].
	/// </summary>
	private Object[,] mTankPartAssets = new Object[1, TANK_TYPE_COUNT];
	public class TankLoadParam
	{
		public TankReplace Replace;
		public TankInfo3 TankInfo;
	}
	
	/// <summary>
	/// Indexed by casting Tank.Part values to int, so those values must stay below TANK_PART_COUNT
	/// + 1.
	/// </summary>
	private Transform[] mPartTransforms = new Transform[TANK_PART_COUNT + 1];
	
	/// <summary>
	/// Counts running ReplaceParts and CreateLobbyTank loads. ChangePaintAndSkin, ChangeDecal and
	/// ChangeTonTex wait until it reaches zero, then hold it above zero while they run.
	/// </summary>
	private int mPendingTasks = 0;

	private bool mInGameMode;
	/// <summary>
	/// These flags are stored so that trails attached later start in the current on or off state.
	/// </summary>
	private bool mSmokeEnabled;
	private bool mTrackTrailEnabled;

	private Transform mTankPlugin;
	private Transform mAimGroup;
	private GroundSensor[] mGroundSensors;
	
	private List<SmokePlume> mSmokeEffects = new List<SmokePlume>();
	private List<Trail> mTrackEffects = new List<Trail>();
#endregion
	/// <summary>
	/// Instantiates the plugin prefab and takes its aim group and ground sensors. If the prefab has
	/// a TankPlugin component, that component supplies both and its rotate sensor is turned off.
	/// Otherwise the children are looked up by name.
	/// </summary>
	public TankReplacer(TankReplace replace)
	{
		Transform root = replace.transform;
		GameObject tankPlugIn = Object.Instantiate(TANK_PLUGIN) as GameObject;
		tankPlugIn.name = "TankPlugin";
		tankPlugIn.layer = replace.gameObject.layer;
		TankPlugin tankPlugInComponent = tankPlugIn.GetComponent<TankPlugin>();
		mTankPlugin = tankPlugIn.transform;
		
		if(tankPlugInComponent)
		{
			mAimGroup = tankPlugInComponent.AimGroup;
			mGroundSensors = tankPlugInComponent.GroundSensors;
			tankPlugInComponent.SetRotateSensorEnabled(false);
		}
		else		// 하위 버전 호환
		{
			// Fallback lookup. RotateSensor must exist, and the array is sized by its child count,
			// so that count must be at least four for indices 0 to 3. A child missing by name
			// leaves a null slot.
			Transform target;
			mAimGroup = mTankPlugin.FindChild("AimGroup");
			Transform rotateSensor = mTankPlugin.FindChild("RotateSensor");
			
			mGroundSensors = new GroundSensor[rotateSensor.childCount];
			
			target = rotateSensor.FindChild("Left_Front");
			if(target)
				mGroundSensors[0] = target.GetComponent<GroundSensor>();		// Left_Front
			
			target = rotateSensor.FindChild("Right_Front");
			if(target)
				mGroundSensors[1] = target.GetComponent<GroundSensor>();		// Right_Front
			
			target = rotateSensor.FindChild("Left_Back");
			if(target)
				mGroundSensors[2] = target.GetComponent<GroundSensor>();		// Left_Back
			
			target = rotateSensor.FindChild("Right_Back");
			if(target)
				mGroundSensors[3] = target.GetComponent<GroundSensor>();		// Right_Back
				
			rotateSensor.gameObject.SetActive(false);
		}
		
		mSmokeEnabled = false;
		mTrackTrailEnabled = false;

		// The plugin stays inactive until AddRequiredComponentsForGame turns it on.
		tankPlugIn.SetActive(false);
		
		// Until ReplaceToDefault or ReplaceParts moves the plugin onto a body, it sits directly
		// under the replace root.
		root = replace.transform;
		ResetTankPlugin(root);
	}

	/// <summary>
	/// If either the diffuse or the normal slot is null, the shared DEFAULT_MATERIAL is used and
	/// skin, decal and color are ignored. Otherwise a fresh copy of TANK_MATERIAL3 gets both
	/// textures, the current skin and decal (either may be null), and mColor's colors and gains.
	/// For example, after ChangeTonTex with an empty id both slots are null, so a loaded paint does
	/// not show.
	/// </summary>
	private void UpdateMaterial(TankParts parts)
	{
		Material material;

		if(null == mTankPartAssets[0, 1] || null == mTankPartAssets[0, 2])
		{
			material = DEFAULT_MATERIAL;
		}
		else
		{
			// Because the template is copied, per-tank textures and colors never land on the
			// shared asset. Each call allocates a new material.
			material = new Material(TANK_MATERIAL3);
			// The slots hold plain Objects. A texture that is not a Texture2D becomes null here
			// even though it passed the null check above.
			material.SetTexture(TANK_MATERIAL_MAIN_TEX_ID, mTankPartAssets[0, 1] as Texture2D);
			material.SetTexture(TANK_MATERIAL_NORMAL_TEX_ID, mTankPartAssets[0, 2] as Texture2D);
			material.SetTexture(TANK_MATERIAL_SKIN_TEX_ID, mSkinTexture);
			material.SetTexture(TANK_MATERIAL_DECAL_TEX_ID, mDecalTexture);
			material.SetColor(TANK_MATERIAL_MAIN_COL_ID, mColor.MainColor);
			material.SetColor(TANK_MATERIAL_SKIN_COL_ID, mColor.SkinColor);
			material.SetFloat(TANK_MATERIAL_MAIN_COL_GAIN_ID, mColor.MainColorGain);
			material.SetFloat(TANK_MATERIAL_SKIN_COL_GAIN_ID, mColor.SkinColorGain);
		}

		parts.SetMaterial(material);
	}

	/// <summary>
	/// Puts a diffuse and a normal map on the tank's material. Today's tank is one model with one
	/// material, so the textures cover the whole tank; a null skin keeps the current one.
	/// </summary>
	public void ReplaceMaterial(TankParts parts, Texture main, Texture normal, Texture skin)
	{
		// The textures are stored in the shared slots, so later rebuilds such as ChangeDecal keep
		// them.
		mTankPartAssets[0, 1] = main;
		mTankPartAssets[0, 2] = normal;
		if (skin != null)
			mSkinTexture = skin;
		UpdateMaterial(parts);
	}

	/// <summary>
	/// Replaces any "TankTII" child with the default prefab scaled by TANK_HULL_SCALE, records four
	/// part transforms and moves the plugin onto the body. Object.Destroy is deferred to the end of
	/// the frame, so for the rest of this frame both the old and the new "TankTII" are children of
	/// root.
	/// </summary>
	public void ReplaceToDefault(TankReplace replace)
	{
		Transform root = replace.transform;

		mInGameMode = false;
		
		// 탱크 파츠 삭제
		Transform oldTank = root.FindChild("TankTII");
		if(null != oldTank)
			Object.Destroy(oldTank.gameObject);
		
		GameObject tempTank = Object.Instantiate(NEW_TANK_PREFAB) as GameObject;
		tempTank.name = "TankTII";
		Transform tempTankT = tempTank.transform;
		tempTankT.parent = root;
		tempTankT.localPosition = Vector3.zero;
		tempTankT.localScale = TANK_HULL_SCALE;
		tempTankT.localRotation = Quaternion.identity;
		
		TankParts tankParts = tempTankT.GetComponent<TankParts>();
		
		mPartTransforms[(int)Tank.Part.Body] = tankParts.GetPart(Tank.Part.Body);
		mPartTransforms[(int)Tank.Part.Turret] = tankParts.GetPart(Tank.Part.Turret);
		mPartTransforms[(int)Tank.Part.MainLaunchPoint] = tankParts.GetPart(Tank.Part.MainLaunchPoint);
		mPartTransforms[(int)Tank.Part.SubLaunchPoint] = tankParts.GetPart(Tank.Part.SubLaunchPoint);

		ResetTankPlugin(mPartTransforms[(int)Tank.Part.Body]);

		// This runs after ResetTankPlugin, so the plugin, which took the body's old layer, is also
		// switched to the Tank layer.
		GameObjectTools.SetLayerInChildren(replace.gameObject, Layers.Tank);
		replace.gameObject.layer = Layers.Tank;
	}

	/// <summary>
	/// Loads in this order: model, ton textures, decal, camouflage, paint. If a model loaded, the
	/// placeholder is swapped for it and wired up. If not, the placeholder stays and only the
	/// counter and the socket task are cleared. Root must already have a "TankTII" child, or the
	/// FindChild result is null and .gameObject throws.
	/// </summary>
	public IEnumerator ReplaceParts(TankReplace replace, TankInfo3 tank_info, bool battle = false)
	{
		++mPendingTasks;
		
		Transform root = replace.transform;
		GameObject tempTank = root.FindChild("TankTII").gameObject;

		mInGameMode = false;

		yield return replace.StartCoroutine(LoadTankFromAssetBundle(replace, tank_info.Id));
		string skin = string.Empty;
		string paint = string.Empty;
		// The paint id is resolved into a paint name and a camouflage name. Camouflage therefore
		// comes from the paint, while tank_info.SkinId is loaded as the TonTex textures.
		TankModelManager.GetPaintSkinForTankReplace(tank_info.PaintId, out paint, out skin);
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, tank_info.SkinId, TankEquipmentType.TonTex));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, tank_info.DecalId, TankEquipmentType.Decal));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, skin, TankEquipmentType.Camouflage));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, paint, TankEquipmentType.Paint));

		if(null != mTankPartAssets[0, 0])
		{
			// The destroy only happens at frame end, so the placeholder is first unparented and
			// deactivated. That keeps it out of the FindChild, layer and GetComponent calls made
			// on root below.
			tempTank.transform.parent = null;
			tempTank.SetActive(false);
			Object.Destroy(tempTank);

			tempTank = Object.Instantiate(mTankPartAssets[0, 0]) as GameObject;
			tempTank.name = "TankTII";
			Transform tempTankT = tempTank.transform;
			tempTankT.parent = root;
			tempTankT.localPosition = Vector3.zero;
			tempTankT.localRotation = Quaternion.identity;
			
			TankParts tankParts = tempTankT.GetComponent<TankParts>();
			if(tankParts == null)
			{
				tankParts = tempTank.AddComponent<TankParts>();
			}

			mPartTransforms[(int)Tank.Part.Body] = tankParts.GetPart(Tank.Part.Body);
			mPartTransforms[(int)Tank.Part.Turret] = tankParts.GetPart(Tank.Part.Turret);
			// For bundle models, both launch points are the turret transform.
			mPartTransforms[(int)Tank.Part.MainLaunchPoint] = mPartTransforms[(int)Tank.Part.Turret];
			mPartTransforms[(int)Tank.Part.SubLaunchPoint] = mPartTransforms[(int)Tank.Part.Turret];

			ResetTankPlugin(mPartTransforms[(int)Tank.Part.Body]);

			if(tankParts.TrackAnimator != null)
			{
				tankParts.TrackAnimator.runtimeAnimatorController = TANK_TRACK_ANIMATION_CONTROLLER;
			}

			// Trails are attached with the current mTrackTrailEnabled flag.
			AttachTrackTrail(tankParts);
			AttachSmoke(tankParts);
			
			UpdateMaterial(tankParts);

			if(battle == true)
			{
				AddRequiredComponentsForGame(replace);
			}

			// 배틀탱크 초기화는 FindTankParts 후에 수행함
			GameObjectTools.SetLayerInChildren(root.gameObject, Layers.Tank);
			root.gameObject.layer = Layers.Tank;

			// The Tank is notified only when a model was loaded and a Tank component exists.
			Tank tank = replace.GetComponent<Tank>();
			if(tank != null)
			{
				tank.OnLoadingFinished();
			}
		}

		--mPendingTasks;
		
		// Cleared whether or not the model loaded.
		Socket.TankLoadingTask = null;
	}

	/// <summary>
	/// Clears paint, skin, decal and ton textures, then shows an animated loading prefab under the
	/// name "TankTII" while the model and accessories load. Unlike ReplaceParts, it does not move
	/// the plugin, attach trails or set launch points.
	/// </summary>
	public IEnumerator CreateLobbyTank(TankReplace replace, string tid, string skin, string paint, string decal, string ton_tex)
	{
		++mPendingTasks;
		
		Transform root = replace.transform;

		// 이전 데이터 삭제
		mInGameMode = false;
		// Empty accessory ids return early without touching these fields, so resetting here makes
		// them fall back to defaults instead of keeping the previous tank's look.
		mColor = TANK_DEFAULT_COLOR;
		mSkinTexture = null;
		mDecalTexture = null;
		mTankPartAssets[0, 1] = null;
		mTankPartAssets[0, 2] = null;
		Transform tempTank = root.FindChild("TankTII");
		if(tempTank != null)
		{
			Object.Destroy(tempTank.gameObject);
		}

		GameObject loadingObj = Object.Instantiate(TANK_LOADING_PREFAB) as GameObject;
		Animator loading = loadingObj.GetComponent<Animator>();

		loadingObj.name = "TankTII";
		tempTank = loadingObj.transform;
		tempTank.parent = root;
		tempTank.localPosition = Vector3.zero;
		tempTank.localRotation = Quaternion.identity;
		
		loading.SetTrigger(TANK_LOADING_START_TRIGGER_ID);
		yield return replace.StartCoroutine(LoadTankFromAssetBundle(replace, tid));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, ton_tex, TankEquipmentType.TonTex));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, skin, TankEquipmentType.Camouflage));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, paint, TankEquipmentType.Paint));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, decal, TankEquipmentType.Decal));
		loading.SetTrigger(TANK_LOADING_END_TRIGGER_ID);
		
		// Renamed so it no longer matches "TankTII" lookups while it plays its end animation
		// during the 4-second delayed destroy.
		loadingObj.name = "TankLoading";
		Object.Destroy(loadingObj, 4.0f);
		
		// If no model loaded, the counter is still released on this early exit. The loading object
		// is already set to be destroyed, so root is left with no "TankTII" child.
		if(null == mTankPartAssets[0, 0])
		{
			--mPendingTasks;
			yield break;
		}
		
		GameObject tankObj = Object.Instantiate(mTankPartAssets[0, 0]) as GameObject;
		tankObj.name = "TankTII";
		Transform tempTankT = tankObj.transform;
		tempTankT.parent = root;
		tempTankT.localPosition = Vector3.zero;
		tempTankT.localRotation = Quaternion.identity;
			
		TankParts tankParts = tempTankT.GetComponent<TankParts>();
		if(tankParts == null)
		{
			tankParts = tankObj.AddComponent<TankParts>();
		}
		
		mPartTransforms[(int)Tank.Part.Body] = tankParts.GetPart(Tank.Part.Body);
		mPartTransforms[(int)Tank.Part.Turret] = tankParts.GetPart(Tank.Part.Turret);

		UpdateMaterial(tankParts);
		
		GameObjectTools.SetLayerInChildren(root.gameObject, Layers.Tank);
		root.gameObject.layer = Layers.Tank;

		--mPendingTasks;
	}

	/// <summary>
	/// Works like CreateLobbyTank, but uses the default prefab as the placeholder, does not reset
	/// earlier accessory state, does not touch mPendingTasks, and adds TrackAnimation to the root.
	/// The model tid must load: a null [0,0] slot makes Instantiate throw.
	/// </summary>
	public IEnumerator CreateTacticTank(TankReplace replace, string tid, string skin, string paint, string decal, string ton_tex)
	{
		GameObject rootGo = replace.gameObject;
		Transform rootTs = replace.transform;

		rootGo.layer = Layers.Tank;

		string tankName = "TankTII";

		// loading tank
		GameObject tempTankGo = Object.Instantiate(NEW_TANK_PREFAB) as GameObject;
		Transform tempTankTs = tempTankGo.transform;

		tempTankGo.name = tankName;
		tempTankTs.SetParent(rootTs);
		tempTankTs.localPosition = Vector3.zero;
		tempTankTs.localRotation = Quaternion.identity;

		GameObjectTools.SetLayerInChildren(rootGo, rootGo.layer);

		yield return replace.StartCoroutine(LoadTankFromAssetBundle(replace, tid));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, ton_tex, TankEquipmentType.TonTex));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, skin, TankEquipmentType.Camouflage));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, paint, TankEquipmentType.Paint));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, decal, TankEquipmentType.Decal));

		// Waiting until the end of the frame lets the deferred destroy of the placeholder finish
		// before a second "TankTII" is added.
		Object.Destroy(tempTankGo);
		yield return new WaitForEndOfFrame();

		// instance tank
		GameObject tankGo = Object.Instantiate(mTankPartAssets[0, 0]) as GameObject;
		tankGo.name = tankName;
		Transform tankTs = tankGo.transform;
		tankTs.SetParent(rootTs);
		tankTs.localPosition = Vector3.zero;
		tankTs.localRotation = Quaternion.identity;

		TankParts tankParts = tankGo.GetComponent<TankParts>();
		if(tankParts == null)
		{
			tankParts = tankGo.AddComponent<TankParts>();
		}
		
		mPartTransforms[(int)Tank.Part.Body] = tankParts.GetPart(Tank.Part.Body);		
		mPartTransforms[(int)Tank.Part.Turret] = tankParts.GetPart(Tank.Part.Turret);
		
		UpdateMaterial(tankParts);

		// Each call adds another TrackAnimation component to the root.
		TrackAnimation trackAnimation = rootGo.AddComponent<TrackAnimation>();
		trackAnimation.SetParam(tankParts.TrackAnimator);
	
		GameObjectTools.SetLayerInChildren(rootGo, rootGo.layer);
	}

	/// <summary>
	/// Waits for loads to finish, then resets paint and skin so empty ids fall back to defaults,
	/// loads both, and rebuilds the material on the first TankParts under the replace object. The
	/// result shows only if ton textures are present.
	/// </summary>
	public IEnumerator ChangePaintAndSkin(TankReplace replace, string paint, string skin)
	{
		// Polls once per frame. Coroutines run on the main thread, so nothing else can start
		// between this check and the increment.
		while(mPendingTasks > 0)
			yield return null;
		
		++mPendingTasks;

		mColor = TANK_DEFAULT_COLOR;
		mSkinTexture = null;

		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, paint, TankEquipmentType.Paint));
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, skin, TankEquipmentType.Camouflage));

		UpdateMaterial(replace.GetComponentInChildren<TankParts>());

		--mPendingTasks;
	}

	/// <summary>
	/// An empty or failed decal id leaves the decal null, which removes it from the rebuilt
	/// material.
	/// </summary>
	public IEnumerator ChangeDecal(TankReplace replace, string decal)
	{
		while(mPendingTasks > 0)
			yield return null;
		
		++mPendingTasks;
		
		mDecalTexture = null;
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, decal, TankEquipmentType.Decal));
		
		UpdateMaterial(replace.GetComponentInChildren<TankParts>());
		
		--mPendingTasks;
	}
	
	/// <summary>
	/// Both slots are cleared first, so an empty or failed id leaves UpdateMaterial using
	/// DEFAULT_MATERIAL.
	/// </summary>
	public IEnumerator ChangeTonTex(TankReplace replace, string tontex)
	{
		while(mPendingTasks > 0)
			yield return null;
		
		++mPendingTasks;
		
		mTankPartAssets[0, 1] = null;
		mTankPartAssets[0, 2] = null;			
		yield return replace.StartCoroutine(LoadAccessoriesFromAssetBundle(replace, tontex, TankEquipmentType.TonTex));
		
		UpdateMaterial(replace.GetComponentInChildren<TankParts>());
		
		--mPendingTasks;
	}

	/// <summary>
	/// Stores the flag and passes it through ClearSystem to each smoke effect in mSmokeEffects.
	/// </summary>
	public void EnableSmoke(bool enable)
	{
		mSmokeEnabled = enable;

		for(int i = 0; i < mSmokeEffects.Count; ++i)
		{
			mSmokeEffects[i].ClearSystem(mSmokeEnabled);
		}
	}

	/// <summary>
	/// Applies the flag to each trail already attached. Trails attached later read
	/// mTrackTrailEnabled when they are created.
	/// </summary>
	public void EnableTrackTrail(bool enable)
	{
		mTrackTrailEnabled = enable;

		for(int i = 0; i < mTrackEffects.Count; ++i)
		{
			mTrackEffects[i].ClearSystem(mTrackTrailEnabled);
		}
	}

	/// <summary>
	/// Adds a Trail to each child of the Effect_Track part, using the shared settings in
	/// LevelLoader.TankTrackTrailData. If those settings are null, no trail is added. Each new
	/// trail is appended to mTrackEffects so EnableTrackTrail can reach it.
	/// </summary>
	private void AttachTrackTrail(TankParts parts)
	{
		if(LevelLoader.TankTrackTrailData != null)
		{
			Trail trail;

			Transform root = parts.GetPart(Tank.Part.Effect_Track);
			int count = root.childCount;
			GameObject obj;
			for(int i = 0; i < count; ++i)
			{
				obj = root.GetChild(i).gameObject;
				trail = obj.AddComponent<Trail>();
				trail.TrailData = LevelLoader.TankTrackTrailData.RendererData;
				trail.MaxNumberOfPoints = LevelLoader.TankTrackTrailData.MaxNumberOfPoints;
				trail.MinVertexDistance = LevelLoader.TankTrackTrailData.MinVertexDistance;
				trail.ClearSystem(mTrackTrailEnabled);
				mTrackEffects.Add(trail);
			}
		}
	}
	
	private void AttachSmoke(TankParts parts)
	{
	}

	/// <summary>
	/// Resets the plugin's local transform to identity with unit scale under the given parent and
	/// copies the parent's layer. Under the default hull, this means the plugin takes on the hull's
	/// 10x world scale.
	/// </summary>
	private void ResetTankPlugin(Transform root)
	{
		mTankPlugin.parent = root;
		mTankPlugin.localPosition = Vector3.zero;
		mTankPlugin.localRotation = Quaternion.identity;
		mTankPlugin.localScale = Vector3.one;
		mTankPlugin.gameObject.layer = root.gameObject.layer;
	}

	/// <summary>
	/// Clears the model slot first, so any failure (empty id, no bundle unit, null bundle) leaves
	/// it null, which callers check. The asset inside the bundle must be named the same as tid.
	/// </summary>
	private IEnumerator LoadTankFromAssetBundle(TankReplace replace, string tid)
	{
		mTankPartAssets[0, 0] = null;
		
		if(string.IsNullOrEmpty(tid))
		{
			yield break;
		}
		
		AssetLoader.csBundleUnit bundleUnit = AssetLoader.Instance.Load(AssetLoader.AssetFolder.TankPart, tid);
		if (null == bundleUnit)
		{
			yield break;
		}
		
		// 번들 파일 다운로드 대기
		yield return replace.StartCoroutine(bundleUnit.WaitForLoading());
		
		AssetBundle bundle = bundleUnit.Target;
		
		if( bundle != null )
		{
			AssetBundleRequest req = bundle.LoadAsync(tid, typeof(GameObject));

			yield return req;

			Object tankPartAsset = req.asset;

			mTankPartAssets[0, 0] = tankPartAsset;
		}
	}

	/// <summary>
	/// An empty id or an unknown type returns without changing state. Once a unit is found but its
	/// bundle is null, Camouflage and Decal are set to null, Paint is set to TANK_DEFAULT_COLOR,
	/// and TonTex leaves both texture slots unchanged.
	/// </summary>
	private IEnumerator LoadAccessoriesFromAssetBundle(TankReplace replace, string id, TankEquipmentType type)
	{
		if (string.IsNullOrEmpty(id))
		{
			yield break;
		}
		
		AssetLoader.AssetFolder folder_type;
		switch (type)
		{
		case TankEquipmentType.Camouflage:
			folder_type = AssetLoader.AssetFolder.Skin;
			break;
		case TankEquipmentType.Paint:
			folder_type = AssetLoader.AssetFolder.Paint;
			break;
		case TankEquipmentType.Decal:
			folder_type = AssetLoader.AssetFolder.Decal;
			break;
		case TankEquipmentType.TonTex:
			folder_type = AssetLoader.AssetFolder.TonTex;
			break;
		default:
			yield break;
		}
		
		// A null unit returns with the fields unchanged. Callers that need defaults reset those
		// fields before calling.
		AssetLoader.csBundleUnit unit = AssetLoader.Instance.Load(folder_type, id);
		if (null == unit)
		{
			yield break;
		}
		
		// 번들 파일 다운로드 대기
		yield return replace.StartCoroutine(unit.WaitForLoading());
		
		AssetBundle bundle = unit.Target;
		AssetBundleRequest req;

		switch(type)
		{
		case TankEquipmentType.Camouflage:
			Texture skinTexture = null;
			if(bundle != null)
			{
				req = bundle.LoadAsync(id, typeof(Texture));
				yield return req;
				skinTexture = req.asset as Texture;
			}
			mSkinTexture = skinTexture;
			break;
		case TankEquipmentType.Paint:
			TankColor color = TANK_DEFAULT_COLOR;
			if(bundle != null)
			{
				req = bundle.LoadAsync(id, typeof(TankColor));
				yield return req;
				if(req.asset != null)
				{
					// A non-null asset that is not a TankColor makes mColor null through the
					// as-cast.
					color = req.asset as TankColor;
				}
			}
			mColor = color;
			break;
		case TankEquipmentType.Decal:
			Texture decalTexture = null;
			if(bundle != null)
			{
				req = bundle.LoadAsync(id, typeof(Texture));
				yield return req;
				decalTexture = req.asset as Texture;
			}
			mDecalTexture = decalTexture;
			break;
		case TankEquipmentType.TonTex:
			if(bundle != null)
			{
				// A TonTex bundle must contain textures named "Diffuse" and "Normal". Each slot is
				// overwritten, with null when its asset is missing.
				req = bundle.LoadAsync("Diffuse", typeof(Texture));
				yield return req;
				mTankPartAssets [0, 1] = req.asset as Texture;
				req = bundle.LoadAsync("Normal", typeof(Texture));
				yield return req;
				mTankPartAssets [0, 2] = req.asset as Texture;
			}
			break;
		default:
			yield break;
		}
	}

	/// <summary>
	/// Maps Camouflage, Paint and Decal the same way as the switch in
	/// LoadAccessoriesFromAssetBundle. TonTex and every other type fall through to TankPart.
	/// </summary>
	static AssetLoader.AssetFolder GetAssetFolder(TankEquipmentType type)
	{
		switch(type)
		{
		case TankEquipmentType.Camouflage:
			return AssetLoader.AssetFolder.Skin;
		case TankEquipmentType.Paint:
			return AssetLoader.AssetFolder.Paint;
		case TankEquipmentType.Decal:
			return AssetLoader.AssetFolder.Decal;
		}
		
		return AssetLoader.AssetFolder.TankPart;
	}
	
	/// <summary>
	/// 배틀에 필요한 component를 붙인다.
	/// </summary>
	public void AddRequiredComponentsForGame(TankReplace replace)
	{
		// Reuses or adds Tank, adds a Rigidbody only when none is assigned, and links each
		// behaviour back to the Tank. It then activates the plugin and passes on the aim group and
		// sensors before FindTankParts. TankMove, TankFire, GunRotate, TankSpFire, TankNetwork,
		// NetworkView, TankDamage and TankAnimationControl must already be on the object, because
		// they are fetched, not added.
		GameObject go = replace.gameObject;
		Transform t = go.transform;
		
		//common component
		Tank tank_base = go.GetComponent<Tank>();
		if (null == tank_base)
			tank_base = go.AddComponent<Tank>();
		
		if (null == tank_base.Rigid)
		{
			tank_base.Rigid = go.AddComponent<Rigidbody>();
			tank_base.Rigid.mass = 1f;
			tank_base.Rigid.drag = 1f;
			tank_base.Rigid.angularDrag = 1f;
			tank_base.Rigid.collisionDetectionMode = CollisionDetectionMode.Discrete;
			tank_base.Rigid.constraints = RigidbodyConstraints.FreezeRotation;
		}
		// Set on every call, including when the Rigidbody already existed.
		tank_base.Rigid.centerOfMass = Vector3.zero;
		
		tank_base.Trans = t;
		
		tank_base.AnimationBehaviour = go.GetComponent<TankAnimationControl>();
		tank_base.MoveBehaviour = go.GetComponent<TankMove>();
		tank_base.MoveBehaviour.TankBehaviour = tank_base;
		tank_base.FireBehaviour = go.GetComponent<TankFire>();
		tank_base.FireBehaviour.TankBehaviour = tank_base;
		tank_base.GunBehaviour = go.GetComponent<GunRotate>();
		tank_base.GunBehaviour.TankBehaviour = tank_base;
		tank_base.SpFireBehaviour = go.GetComponent<TankSpFire>();
		tank_base.SpFireBehaviour.TankBehaviour = tank_base;
		tank_base.NetworkBehaviour = go.GetComponent<TankNetwork>();
		tank_base.NetworkBehaviour.TankBehaviour = tank_base;
		tank_base.MoveNetworkView = go.GetComponent<NetworkView>();
		tank_base.MoveNetworkView.observed = tank_base.NetworkBehaviour;
		tank_base.DamageBehaviour = go.GetComponent<TankDamage>();
		tank_base.DamageBehaviour.TankBehaviour = tank_base;

		// BuffSystem and TankEffectMgr are added together, only when BuffSystem is missing.
		if(null == tank_base.BuffSystem)
		{
			tank_base.BuffSystem = go.AddComponent<BuffSystem>();
			tank_base.TankEffectMgr = go.AddComponent<TankEffectMgr>();
		}

		// Attach TankPlugin
		mTankPlugin.gameObject.SetActive(true);
		
		tank_base.AimGroup = mAimGroup;
		tank_base.MoveBehaviour.RotateSensorList = mGroundSensors;
				
		tank_base.FindTankParts();
		
		tank_base.AnimationBehaviour.Tank = tank_base;
		// tank_base.TankParts is read only after FindTankParts has run.
		tank_base.AnimationBehaviour.TrackAnimator = tank_base.TankParts.TrackAnimator;
		tank_base.AnimationBehaviour.TrackAnimator.applyRootMotion = false;
		tank_base.AnimationBehaviour.TrackAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		tank_base.AnimationBehaviour.TrackAnimator.updateMode = AnimatorUpdateMode.Normal;
		// Track animation is always on for MainGame.RefTank. Any other tank animates only above
		// quality level 1: at level 1 it is off, at level 2 it is on.
		tank_base.AnimationBehaviour.AnimationEnabled = MainGame.RefTank != tank_base ? QualitySettings.GetQualityLevel() > 1 : true;
	
		tank_base.NetworkBehaviour.ResetTrans();
		tank_base.FindAimTarget();
	}
}
