/*
 * Enemy-selection panel with three tabs: normal, revenge and a top-ten list. Parsed lists are
 * cached per group in mData. RequestData reuses a cached non-empty list or sends loot_enemy_list
 * and hides the scroll view until the OnLootEnemyList reply stores the new list and calls Refresh.
 * Refresh fills the virtual scroll view and preselects the first row. OpenPopUI empties the cache,
 * so each re-entry fetches fresh lists. The top-ten tab shows a countdown message instead of a
 * list until LootGameInfo.Top10Time has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameChooseEnemy : MonoSingleton<LootGameChooseEnemy>, IPopPanel
	{
		/// <summary>
		/// Values start at 1 and are sent to the server as the list type; tab index = value - 1,
		/// which both the reply handler and OnTabClick rely on.
		/// </summary>
		public enum EnemyGroup
		{
			Noraml = 1,
			Revenge,
			KingsRoad
		}

		public Tab Tab;
		public UGUIClipHelpper ScrollRect;
		public GameObject Top10ClosedMsg;
		public CountdownText Top10Countdown;

		private Dictionary<EnemyGroup, List<LootGameEnemy>> mData;
		private EnemyGroup CurrentGroup = EnemyGroup.Noraml;

		public static void Initial(RectTransform parent, EnemyGroup group)
		{
			if (MonoSingleton<LootGameChooseEnemy>.Instance == null)
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameChooseEnemy"));
			else
				Utility.SetActive(MonoSingleton<LootGameChooseEnemy>.Instance, true);

			UIPanelManager.Open(MonoSingleton<LootGameChooseEnemy>.Instance);

			MonoSingleton<LootGameChooseEnemy>.Instance.Top10ClosedMsg.SetActive(false);
			MonoSingleton<LootGameChooseEnemy>.Instance.RequestData(group);
		}

		protected override void Awake()
		{
			base.Awake();

			mData = new Dictionary<EnemyGroup, List<LootGameEnemy>>();
			Tab.OnTabCallback += OnTabClick;
			Client.Instance.OnLootEnemyList += Instance_OnLootEnemyList;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Tab.OnTabCallback -= OnTabClick;
			Client.Instance.OnLootEnemyList -= Instance_OnLootEnemyList;
		}

		void Instance_OnLootEnemyList(int returnCode, int listType, List<object> list, string errMsg)
		{
			if (!gameObject.activeInHierarchy) return;

			if (returnCode == 1)
			{
				// Tab index comes from the reply's list type: a Revenge reply (2) opens tab 1.
				Tab.Open(listType - 1, false);

				CurrentGroup = (EnemyGroup)listType;
				// A reply replaces any list cached for that group.
				mData[CurrentGroup] = LootGameEnemy.Parse(list);

				Refresh();
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		private void RequestData(EnemyGroup group)
		{
			// An empty cached list counts as missing, so a group with no enemies is requested
			// again each time.
			if (mData.ContainsKey(group)
				&& mData[group] != null
				&& mData[group].Count > 0)
			{
				CurrentGroup = group;
				Refresh();
				return;
			}

			Utility.SetActive(ScrollRect, false);
			Socket.WriteSocket(string.Format("loot_enemy_list [\"{0}\"]", (int)group));
		}

		private void Refresh()
		{
			// Requires mData to hold CurrentGroup. An empty list leaves the scroll view as
			// RequestData left it, hidden, and selects nothing.
			if (mData[CurrentGroup].Count > 0)
			{
				Utility.SetActive(ScrollRect, true);
				ScrollRect.Virtualize(mData[CurrentGroup],true);
				// Preselects the first row without the click sound.
				ScrollRect.Cells[0].GetComponent<LootGameEnemyItem>().SelectBtn_Click(false);

				// During the tutorial the first row's confirm button gets a tag and the guide
				// moves past the choose-enemy step.
				if (TeachManager.Guideing)
				{
					ScrollRect.Cells[0].GetComponent<LootGameEnemyItem>().ConfirmBtn.tag = "LootGameEnemyBtn";
					TeachManager.StepEndGoNext(GuideStep.AC_CLICK_LOOTGAME_ENEMY);
				}
			}
		}

		public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_CHOOSE_ENEMY; } }
		public void OpenPopUI(bool isPush, params object[] args)
		{
			gameObject.SetActive(true);

			// 重新進入舊戰報時，要重撈資料
			var keys = new List<EnemyGroup>(mData.Keys);
			foreach(var key in keys)
				mData.Remove(key);
		}

		public void ClosePopUI()
		{
			gameObject.SetActive(false);
		}

		private void OnTabClick(TabButton button)
		{
			// Tab page index is one less than the group value, hence + 1.
			var selected = (EnemyGroup)(button.page + 1);
			// Re-clicking the current tab does nothing. A locked top-ten tab also becomes
			// CurrentGroup, so clicking it again is ignored too.
			if (CurrentGroup == selected)
				return;

			// The top-ten list counts as closed when no game info is loaded or local time is still
			// before Top10Time.
			if (selected == EnemyGroup.KingsRoad 
				&& (MonoSingleton<LootGame>.Instance.LootGameInfo == null || DateTime.Now < MonoSingleton<LootGame>.Instance.LootGameInfo.Top10Time))
			{
				CurrentGroup = selected;
				Utility.SetActive(ScrollRect, false);
				Top10ClosedMsg.SetActive(true);
				// The countdown starts only when a target time is known; otherwise just the closed
				// message shows.
				if (MonoSingleton<LootGame>.Instance.LootGameInfo != null)
					Top10Countdown.Countdown(MonoSingleton<LootGame>.Instance.LootGameInfo.Top10Time);
			}
			else
			{
				RequestData(selected);
				Top10ClosedMsg.SetActive(false);
			}
		}
	}
}
