/*
 * Runs power-up pickups in a networked match. On the server in Normal mode, a coroutine waits ten
 * seconds and finds the spawn points under ROOT. It then asks RPCManager every ten seconds to
 * create an item at a random free point, and mItemDict records which point each guid uses.
 * AddPowerUpItem shows items from pooled objects, ClientTriggerItem hides them and frees their
 * points on the server, and SyncPowerUpItems sends the active ones to a given player.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.Collections;

public class PowerUpItemManager : MonoSingleton<PowerUpItemManager> {

	const string ROOT = "/SceneRoot/Position/Itembox";

	public PowerUpItem ItemPrefab;
	Transform mSpawnRoot;

	/// <summary>
	/// Pool of item objects; hidden ones are reused instead of destroyed.
	/// </summary>
	List<PowerUpItem> Items;
	/// <summary>
	/// Filled only on the server: item guid to spawn child index, so each point holds at most one
	/// live item.
	/// </summary>
	Dictionary<string,int> mItemDict;

	protected override void Awake() {
		base.Awake ();
		Items = new List<PowerUpItem>();
		mItemDict = new Dictionary<string, int>();
	}

	void OnNetworkInstantiate(NetworkMessageInfo info) {
		if (Network.isServer && MainGame.InGameMode == GameMode.Normal) {
			StartCoroutine(CoFindSpawnRoot());
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	IEnumerator CoFindSpawnRoot() {
		yield return new WaitForSeconds(10.0f);
		// If ROOT is missing or has no children, CreateItem never starts.
		if(GetSpawnPoints()) {
			StartCoroutine(CreateItem(10.0f));
		}
	}

	[ContextMenu("CreateItem")]
	IEnumerator CreateItem(float interval) {
		while(true) {

			// Caps live items at half the spawn points, e.g. 7 children allows 7/2 = 3 items.
			if (MainGame.GameStarted && mItemDict.Count < mSpawnRoot.childCount/2) {
				// Makes up to childCount random picks; if every pick hits a taken point, nothing
				// spawns this round.
				for (int i=0; i<mSpawnRoot.childCount; i++) {
					int index = UnityEngine.Random.Range(0, mSpawnRoot.childCount);
					if (!mItemDict.ContainsValue(index)) {
						var spawnPoint = mSpawnRoot.GetChild(index);
						var position = spawnPoint.position;
						string guid = ManagedObject.NewGuid();
						mItemDict[guid] = index;
						// Integer Random.Range excludes its max, so only effects 0 and 1 are
						// chosen.
						RPCManager.Instance.CreatePowerUpItem(position, (PowerUpEffect)UnityEngine.Random.Range(0, 2), guid, "9999");
						break;
					}
				}
			}

			yield return new WaitForSeconds(interval);
		}
	}

	bool GetSpawnPoints() {
		var root = GameObject.Find(ROOT);
		if (root == null) {
			return false;
		} else {
			if (root.transform.childCount == 0) {
				return false;
			} else {
				mSpawnRoot = root.transform;
				return true;
			}
		}

	}

	public void AddPowerUpItem(PowerUpItemData data) {
		// Any pooled item with this guid, shown or hidden, blocks a repeat add.
		if (Items.Exists((i)=>i.Guid == data.guid)) {
			return;
		}


		var item = Items.Find(InactiveItem);
		if (item == null) {
			item = Instantiate(ItemPrefab, data.position, Quaternion.identity) as PowerUpItem;
			// Only new instances get the parent, scale and trigger callback; reused ones already
			// have them.
			item.transform.parent = transform;
			item.transform.localScale = Vector3.one * 2;
			item.OnTrigger = OnTrigger;

			Items.Add(item);
		} 

		item.Effect = (PowerUpEffect)data.effect;
		item.Guid = data.guid;
		item.ItemCode = data.itemCode;
		item.transform.position = data.position;
 
		item.Trigger = true;
		item.enabled = true;
		item.gameObject.SetActive (true);
		SoundEffectManager.Play ("Sound/Effect/itemShow", Vector3.zero);
		if (MiniMap.Instance != null) {
			MiniMap.Instance.AddPowerUpItem(item);
		}
	}

	public void SyncPowerUpItems(NetworkPlayer player) {
		var items = Items.FindAll(ActiveItem);
		if (items.Count > 0) {
			PowerUpItemData[] datas = new PowerUpItemData[items.Count];
			for (int i=0; i<items.Count; i++) {
				datas[i] = new PowerUpItemData(items[i].transform.position, (int)items[i].Effect, items[i].Guid, items[i].ItemCode);
			}
			RPCManager.Instance.CreatePowerUpItem_Batch(player, datas);
		}
	}

	void OnDrawGizmos() {
		if (mSpawnRoot == null) return;

		foreach (Transform spawn in mSpawnRoot) {
			Gizmos.DrawIcon(spawn.position, "brick.jpg", false);
		}
	}



	public void OnTrigger(Tank tank, PowerUpItem item) {
		switch (item.Effect) {
		case PowerUpEffect.Heal:
		case PowerUpEffect.Regeneration:
			tank.ApplyBuff(BuffData.GenerateBuffForPowerUpItem(item.Effect));
			break;
		case PowerUpEffect.CollectItem:
			break;
		default:
			break;
		}
		// Sent after any local buff is applied.
		RPCManager.Instance.TriggerItem(tank.guid, item.Guid, item.Effect, item.ItemCode);

	}
		
	public void ClientTriggerItem(string tankGuid, string itemGuid, PowerUpEffect effect, string collectItemCode) {
		// On the server, removing the guid frees its spawn point for CreateItem.
		var items = Items.FindAll((i)=>i.Guid == itemGuid);
		foreach (var item in items) {
			item.gameObject.SetActive(false);
			if (Network.isServer) {
				mItemDict.Remove(itemGuid);
			}
		}
		if (MainGame.RefTank != null) {
			if (MainGame.RefTank.guid == tankGuid) {// match local tank
				SoundEffectManager.Play ("Sound/Effect/eat", MainGame.RefTank.Trans.position);
				switch (effect) {
				case PowerUpEffect.Heal:
				case PowerUpEffect.Regeneration:
					break;
				case PowerUpEffect.CollectItem:
					break;
				default:
					break;
				}
			}
		}


	}


	#region help predicate

	/// <summary>
	/// Predicates passed to List.Find and FindAll.
	/// </summary>
	bool ActiveItem(PowerUpItem item) {
		return item.gameObject.activeSelf;
	}
	bool InactiveItem(PowerUpItem item) {
		return !item.gameObject.activeSelf;
	}
	#endregion
}
