/*
 * Friend-selection panel used both to pick an ally before an attack and to set the friend who
 * defends; mAttack picks the mode. Initial sets the mode and title and sends loot_friend_list with
 * 1 for attack or 2 for defense. The OnLootFriendList reply fills the virtual list and preselects
 * the first friend when allowed. SelectFriend rebuilds the skill list from the drivers on the
 * player's recent tank plus the friend's effects, and fills the combo slots with the friend's
 * driver included. Confirming either auto-joins a loot game or sends loot_def_friend, whose reply
 * updates LootGame's defender and every friend's cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	using Driver = global::Driver;
	public class LootGameChooseFriend : MonoSingleton<LootGameChooseFriend>, IPopPanel
	{
		public LootGameFriend Selected { get; private set; }

		public Text Title;
		public UGUIClipHelpper FriendScrollRect;

		public ScrollRect SkillScrollRect;
		public GameObject SkillItemPrefab;
		private ScrollRectHelper<SkillInfo, SkillItem> mSkillHelper;

		/// <summary>
		/// Fixed slots for combo skills; combos beyond their count are logged and not shown.
		/// </summary>
		public SkillItem[] ComboSkillItems;

		public GameObject FightAlonePanel;
		public Button FightAloneBtn;

		private List<LootGameFriend> mFriends;
		private bool mAttack;

		/// <summary>
		/// The fight-alone button's color also serves as state: DISABLE while a friend is selected,
		/// ENABLE otherwise, and the click handler compares against it.
		/// </summary>
		readonly Color DISABLE = new Color(1f, 1f, 1f, 0.5f);
		readonly Color ENABLE = new Color(1f, 1f, 1f, 1f);

		const int SKILL_INFO_POINT_LENGTH = 2;

		public static void Initial(RectTransform parent, bool attack)
		{
			if (MonoSingleton<LootGameChooseFriend>.Instance == null)
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameChooseFriend"));
			else
				Utility.SetActive(MonoSingleton<LootGameChooseFriend>.Instance, true);

			UIPanelManager.Open(MonoSingleton<LootGameChooseFriend>.Instance);

			// Set before RequestData, because the request's list type and the reply handler both
			// read mAttack.
			MonoSingleton<LootGameChooseFriend>.Instance.mAttack = attack;
			MonoSingleton<LootGameChooseFriend>.Instance.Title.text = Localization2.GetLang(attack ? "loot021" : "loot030");
			MonoSingleton<LootGameChooseFriend>.Instance.RequestData();
		}

		protected override void Awake()
		{
			base.Awake();

			mSkillHelper = new ScrollRectHelper<SkillInfo, SkillItem>
				(
				SkillScrollRect,
				SkillItemPrefab,
				(skillInfo, skillItem, index) =>
				{
					skillItem.SetSkillInfo(skillInfo);
					// Odd rows get the alternate background: index 0 false, index 1 true.
					skillItem.SetBackground(index % 2 == 0 ? false : true);
				}
				);

			Client.Instance.OnLootFriendList += Instance_OnLootFriendList;
			Client.Instance.OnLootDefFriend += Instance_OnLootDefFriend;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnLootFriendList -= Instance_OnLootFriendList;
			Client.Instance.OnLootDefFriend -= Instance_OnLootDefFriend;
		}

		void Start()
		{
			FightAloneBtn.onClick.AddListener(() =>
			{
				SoundMgr.ClickSound();
				// Two-step behavior: the first press while a friend is selected clears the
				// selection, lights the button and redraws the rows; a press with the button lit
				// starts the battle with no friend.
				if (ENABLE != FightAloneBtn.image.color)
				{
					SelectFriend(null);
					foreach (var f in FriendScrollRect.Cells)
						f.GetComponent<LootGameFriendItem>().Refresh();
				}
				else SendAutoJoin(null);
			});
		}

		void Instance_OnLootFriendList(int returnCode, int listType, List<object> list, string errMsg)
		{
			if (!gameObject.activeInHierarchy) return;

			if (returnCode == 1)
			{
				// Selection is cleared before the list is replaced, so no stale friend survives a
				// reload.
				Selected = null;

				mFriends = LootGameFriend.Parse(list);

				// LootGameFriendItem.Attack is static, so every row reads the mode set here.
				LootGameFriendItem.Attack = mAttack;
				FightAlonePanel.SetActive(mAttack);

				Utility.SetActive(FriendScrollRect, true);
				// Brings the just-reactivated scroll view's layout up to date before Virtualize
				// builds cells.
				Canvas.ForceUpdateCanvases();
				FriendScrollRect.Virtualize(mFriends,true);

				// Defense mode always preselects the first friend; attack mode only if that friend
				// is not cooling down. Otherwise SelectFriend(null) shows the player's own skills
				// and lights fight-alone.
				if (mFriends.Count > 0 && (!mAttack || !mFriends[0].InCoolDown))
				{
					FriendScrollRect.Cells[0].GetComponent<LootGameFriendItem>().SelectBtn_Click(false);

					if (TeachManager.Guideing)
					{
						FriendScrollRect.Cells[0].GetComponent<LootGameFriendItem>().ConfirmBtn.tag = "LootGameFriendBtn";
						TeachManager.StepEndGoNext(GuideStep.AC_CLICK_LOOTGAME_FRIEND);
					}
				}
				else
					SelectFriend(null);
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		/// <summary>
		/// On success friendIdOrErrMsg holds the chosen friend's MUID; on failure it holds the
		/// error text.
		/// </summary>
		void Instance_OnLootDefFriend(int returnCode, string friendIdOrErrMsg, int defDuration, string tank)
		{
			if (returnCode == 1)
			{
				var friend = mFriends.Find(f => f.MUID == friendIdOrErrMsg);
				// An id not found in mFriends, such as the empty id sent to switch back to the
				// system character, clears LootGame's defender.
				if (friend != null)
					MonoSingleton<LootGame>.Instance.SetDefFriend(friend, tank, defDuration);
				else
					MonoSingleton<LootGame>.Instance.SetDefFriend(null, string.Empty, 0);

				// Only the chosen friend gets defDuration as cooldown; every other friend is reset
				// to 0.
				mFriends.ForEach(f => { f.SetCountDown((f.MUID == friendIdOrErrMsg) ? defDuration : 0); });

				foreach (var f in FriendScrollRect.Cells)
					f.GetComponent<LootGameFriendItem>().Refresh();
			}
			else
			{
				LobbyAlertUI.AddSocketError(friendIdOrErrMsg);
			}
		}

		private void RequestData()
		{
			Utility.SetActive(FriendScrollRect, false);
			Socket.WriteSocket(string.Format("loot_friend_list [\"{0}\"]", mAttack ? 1 : 2));
		}

		#region Interface
		public void SelectFriend(LootGameFriend friend)
		{
			Selected = friend;
			// Drivers are those in LobbyData whose SerialId appears on the recent tank's driver
			// list.
			var tank = LobbyData.AllTankInfo.Find(t => t.Id == Client.Instance.SessionInfo.RecentTankId);
			var drivers = LobbyData.AllDrivers.FindAll(d => tank.Drivers.Exists(tankDriver => d.SerialId == tankDriver.SerialId));
			List<SkillInfo> skills = new List<SkillInfo>();
			SkillInfo.SkillCategory(skills, drivers, 1, SKILL_INFO_POINT_LENGTH);

			if (friend != null)
			{
				// The friend's effects are layered onto the same skill list the player's drivers
				// produced.
				foreach (var kpv in friend.Effect)
					SkillInfo.SetSkill(skills, kpv.Key, kpv.Value, 0, SKILL_INFO_POINT_LENGTH);
			}

			mSkillHelper.UpdateContent(skills);

			// A placeholder driver carrying only the friend's image id is added after the skill
			// list is built, so it counts for combos but not for the skills above.
			if (friend != null) drivers.Add(new Driver(string.Empty, friend.DriverImageId, 0d, 0, 0, 0, 0, 0, 0, null, false));

			var comboBuff = new List<TankCalculator.ComboSkillData>();
			TankCalculator.TryGetDriverComboBuff(GameDataDownloader.DriverComboData, drivers, comboBuff);

			// With 3 slots and 2 combos, slots 0 and 1 are filled and slot 2 hidden; with 4
			// combos, all 3 are filled and an error is logged.
			int i = 0;
			foreach (var cb in comboBuff)
			{
				if (i < ComboSkillItems.Length)
				{
					Utility.SetActive(ComboSkillItems[i], true);
					ComboSkillItems[i].SetSkillInfoAsCombo(cb, drivers);
					++i;
				}
				else
				{
					DebugHelper.LogError(string.Format("not enough items, ComboSkillItems.Length:{0}, comboBuff.Count:{1}", ComboSkillItems.Length, comboBuff.Count));
					break;
				}
			}

			for (; i < ComboSkillItems.Length; ++i)
				Utility.SetActive(ComboSkillItems[i], false);

			FightAloneBtn.image.color = friend != null ? DISABLE : ENABLE;
		}

		public void ConfirmFriend(LootGameFriend friend)
		{
			if (friend == null)
			{
				DebugHelper.LogError("confirm friend, which is null");
				return;
			}

			if (mAttack)
				SendAutoJoin(friend);
			else
			{
				// Picking the current defender (matched by name) again sends an empty id instead
				// of the friend's MUID.
				if (friend.Name == MonoSingleton<LootGame>.Instance.LootGameInfo.DefenceFriendName)
					Socket.WriteSocket(string.Format("loot_def_friend [\"{0}\"]", string.Empty)); //  切回系統人物 (string.Empty)
				else
					Socket.WriteSocket(string.Format("loot_def_friend [\"{0}\"]", friend.MUID));
			}
		}

		public void SendAutoJoin(LootGameFriend friend)
		{
			// An empty friend id means fighting alone.
			Client.SetLootGameFriend(friend == null ? string.Empty : friend.MUID);
			Client.Instance.AutoJoinGame((int)GameMode.Loot_Game, 1);
		}
		#endregion


		public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_CHOOSE_FRIEND; } }
		public void OpenPopUI(bool isPush, params object[] args)
		{
			gameObject.SetActive(true);
		}

		public void ClosePopUI()
		{
			gameObject.SetActive(false);
		}
	}
}
