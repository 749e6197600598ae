/*
 * Keeps one TankReplace object per tank id, created on the first ShowTank and reused afterwards.
 * Hidden models are parked at local position (888,888,888) rather than destroyed, so switching
 * tanks rebuilds nothing. A single repair effect Animator is instantiated from REPAIR_PREFAB on
 * demand and driven through its triggers. Decoration ids are turned into paint colour and texture
 * paths through DecalData. EnsureInstance creates the one static instance, and OnDestroy clears
 * it.
 */
using Ixvirex.Tank.UI.V3;
using System.Collections.Generic;
using UnityEngine;

public class TankModelManager : MonoBehaviour
{
	private const string REPAIR_PREFAB = "Art/UIEffect/Repair";

	// 用來顯示戰車升級修理的動畫
	private Animator mRepairAnimator;

	// 戰車的 replace 需要一次生成，以方便快速換裝
	private Dictionary<string, TankReplace> mTanks;
	private ClientTankInfo mCurrentTank;

	#region -------- Ensure Instance

	private static TankModelManager instance = null;

	/// <summary>
	/// Creates a new GameObject carrying this component only when no instance exists. Unity runs
	/// Awake during AddComponent, so mTanks is ready before the first ShowTank.
	/// </summary>
	public static TankModelManager EnsureInstance()
	{
		if (instance == null)
		{
			GameObject tankModelManager = new GameObject("TankModelManager");
			instance = tankModelManager.AddComponent<TankModelManager>();
		}

		return instance;
	}
	#endregion

	void Awake()
	{
		mTanks = new Dictionary<string, TankReplace>();
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Every cached model except the requested one is parked away. The requested model is then
	/// created, or moved back onto the Reborn spawn transform.
	/// </summary>
	public void ShowTank(ClientTankInfo tank)
	{
		mCurrentTank = tank;

		foreach (var t in mTanks)
		{
			if (t.Key != mCurrentTank.Id)
			{
				t.Value.transform.localPosition = Vector3.one * 888f;
			}
		}

		var rebornTransform = MonoSingleton<Reborn>.Instance.RebornGO.transform;

		if (!mTanks.ContainsKey(tank.Id))
		{
			var go = new GameObject(tank.Id);
			go.transform.parent = transform;
			go.transform.position = rebornTransform.position;
			go.transform.rotation = rebornTransform.rotation;

			var replace = go.AddComponent<TankReplace>();
			mTanks[tank.Id] = replace;

			string paint;
			string skin;
			// The tank's Paint id becomes a colour and texture pair, and both are empty when the
			// id is empty or unknown.
			GetPaintSkinForTankReplace(tank.Paint, out paint, out skin);
			replace.CreateLobbyTank(tank.Id, skin, paint, tank.Decals, tank.Skin);
		}
		else
		{
			var go = mTanks[tank.Id].gameObject;
			go.transform.position = rebornTransform.position;
			go.transform.rotation = rebornTransform.rotation;
		}

		// Starts the repair loop or ends it, depending on the tank's repair flag.
		RepairAnimation(tank.RepairFlag);
	}

	/// <summary>
	/// Parks every model and the repair effect but keeps the cache, so the next ShowTank only
	/// repositions.
	/// </summary>
	public void HideTank()
	{
		foreach (var kv in mTanks)
		{
			kv.Value.transform.localPosition = Vector3.one * 888f;
		}

		if (mRepairAnimator != null)
		{
			mRepairAnimator.transform.localPosition = Vector3.one * 888f;
		}
	}

	/// <summary>
	/// Clears all three triggers first, so only endTrigger is pending when the animator next
	/// evaluates.
	/// </summary>
	public void RepairFinishAnimation()
	{
		if (mRepairAnimator != null)
		{
			mRepairAnimator.ResetTrigger("startTrigger");
			mRepairAnimator.ResetTrigger("endTrigger");
			mRepairAnimator.ResetTrigger("endTrigger2");
			mRepairAnimator.SetTrigger("endTrigger");
		}
	}

	/// <summary>
	/// itemId 是 decorationId，以customization的ITEMID
	/// </summary>
	/// <param name="tankId"></param>
	/// <param name="itemId"></param>
	public void ChangePaintAndSkin(string tankId, string itemId)
	{
		// Ids not yet built by ShowTank are ignored.
		if (mTanks.ContainsKey(tankId))
		{
			string paint;
			string skin;
			GetPaintSkinForTankReplace(itemId, out paint, out skin);
			mTanks[tankId].ChangePaintAndSkin(paint, skin);
		}
	}

	/// <summary>
	/// itemId 是 decorationId，以customization的ITEMID
	/// </summary>
	/// <param name="tankId"></param>
	/// <param name="itemId"></param>
	public void ChangeDecal(string tankId, string itemId)
	{
		if (mTanks.ContainsKey(tankId))
		{
			mTanks[tankId].ChangeDecal(itemId);
		}
	}

	/// <summary>
	/// itemId 是 decorationId，以customization的ITEMID
	/// </summary>
	/// <param name="tankId"></param>
	/// <param name="itemId"></param>
	public void ChangeTonTex(string tankId, string itemId)
	{
		if (mTanks.ContainsKey(tankId))
		{

			mTanks[tankId].ChangeTonTex(itemId);
		}
	}

	/// <summary>
	/// When shown, the effect is placed at the spawn point and started only if it is not already in
	/// Repairloop, so repeated ShowTank calls do not restart it. When hidden, endTrigger2 fires
	/// unless the effect is already in RepairEnd or endTrigger is pending.
	/// </summary>
	private void RepairAnimation(bool show)
	{
		if (show)
		{
			if (mRepairAnimator == null)
			{
				GameObject go = Resources.Load<GameObject>(REPAIR_PREFAB);

				if (go != null)
				{
					var rebornTransform = MonoSingleton<Reborn>.Instance.RebornGO.transform;
					GameObject effect = Instantiate(go) as GameObject;
					effect.transform.position = rebornTransform.position;
					effect.transform.rotation = rebornTransform.rotation;

					mRepairAnimator = effect.GetComponent<Animator>();
				}
			}

			if (mRepairAnimator != null)
			{
				mRepairAnimator.transform.position = MonoSingleton<Reborn>.Instance.RebornGO.transform.position;
				bool isStart = mRepairAnimator.GetCurrentAnimatorStateInfo(mRepairAnimator.gameObject.layer).IsName("Repairloop");

				if (isStart == false)
				{
					mRepairAnimator.ResetTrigger("startTrigger");
					mRepairAnimator.ResetTrigger("endTrigger");
					mRepairAnimator.ResetTrigger("endTrigger2");
					mRepairAnimator.SetTrigger("startTrigger");
				}
			}
		}
		else if (mRepairAnimator != null)
		{
			bool isEnd = mRepairAnimator.GetCurrentAnimatorStateInfo(mRepairAnimator.gameObject.layer).IsName("RepairEnd");

			if (isEnd == false && mRepairAnimator.GetBool("endTrigger") == false)
			{
				mRepairAnimator.ResetTrigger("startTrigger");
				mRepairAnimator.ResetTrigger("endTrigger");
				mRepairAnimator.ResetTrigger("endTrigger2");
				mRepairAnimator.SetTrigger("endTrigger2");
			}
		}
	}

	/// <summary>
	///TankReplace 需要原本東西的 ResourcePath
	///並不像是 TankModel 可以直接給 decorationId
	///此 function 是由 decorationId 換到 ResourcePath
	/// </summary>
	/// <param name="lobbyPaintId">已不含顏色及貼圖，故參數名稱改成lobbyPaintId</param>
	public static void GetPaintSkinForTankReplace(string lobbyPaintId, out string paint, out string skin)
	{
		// Empty and unknown ids both yield empty paint and skin. Otherwise the DecalData entry
		// supplies PaintColor as paint and PaintTex as skin.
		if (string.IsNullOrEmpty(lobbyPaintId))
		{
			paint = skin = string.Empty;
			return;
		}

		if(GameDataDownloader.DecalData.ContainsKey(lobbyPaintId))
		{
			var decalElement = GameDataDownloader.DecalData[lobbyPaintId];
			paint = decalElement.PaintColor;
			skin = decalElement.PaintTex;
		}
		else
		{
			paint = skin = string.Empty;
		}
	}
}
