/*
 * Drives the friend-room screen by turning button clicks into text commands written to the socket
 * and redrawing itself from the room events raised by Client.Instance. The open or join event
 * shows the screen and empties every slot, and RefreshRoomInfo then fills it each time room info
 * arrives. That refresh records whether the local account owns the room and stores the local
 * member entry in mData, which the side-change and close handlers read later. When every member is
 * ready, a countdown coroutine runs, and for the owner it ends by clicking the battle button.
 * Client events are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.FriendRoom
{
	[NullCheckable]
	public class FriendRoomMatch : MonoBehaviour
	{
		public dfControl Control = null;
		public List<Lobby2TweenPosition> HeaderFooterTweens = null;
		public List<Lobby2TweenPosition> TwoPlayerTweens = null;
		public List<Lobby2TweenPosition> FivePlayerTweens = null;
		public dfLabel RoomId = null;
		public dfLabel BattleCountdown = null;
		public dfButton InviteBtn = null;
		public dfButton CloseBtn = null;
		public dfButton ChangeSideBtn = null;
		public dfButton BattleBtn = null;
		public dfControl TwoPlayerContainer = null;
		public dfControl FivePlayerContainer = null;
		public FriendRoomInvite Invite = null;
		/// <summary>
		/// BluePlayers and RedPlayers are the slots for two-versus-two rooms, and Blue5Players and
		/// Red5Players serve every other room type; RefreshRoomInfo picks one pair per refresh.
		/// </summary>
		public List<FriendRoomMember> BluePlayers = null;
		public List<FriendRoomMember> RedPlayers = null;
		public List<FriendRoomMember> Blue5Players = null;
		public List<FriendRoomMember> Red5Players = null;
		public dfPanel KickPanel = null;
		public dfLabel KickLabel = null;
		public dfButton KickOkBtn = null;
		public dfButton KickCancelBtn = null;
		public dfButton GameModeBtn = null;
		public dfPanel GameModePanel = null;
		public dfButton TeamDMBtn = null;
		public dfButton BloodyBattleBtn = null;

		/// <summary>
		/// The local account's own member entry from the last room info; it stays null until
		/// RefreshRoomInfo first runs.
		/// </summary>
		private FriendRoomMemberData mData = null;
		private bool mIsOwner = false;
		/// <summary>
		/// Account id stored by Kick and sent by the kick confirm button; nothing here clears it
		/// after sending.
		/// </summary>
		private string mKickId;

		public bool IsOwner
		{
			get { return mIsOwner; }
		}

		/// <summary>
		/// Each Client handler added here is removed in OnDestroy, so the shared client keeps no
		/// handler belonging to a destroyed component.
		/// </summary>
		void Start()
		{
			this.InviteBtn.Click += InviteBtn_Click;
			this.ChangeSideBtn.Click += ChangeSideBtn_Click;
			this.BattleBtn.Click += BattleBtn_Click;
			this.CloseBtn.Click += CloseBtn_Click;
			this.KickOkBtn.Click += KickOkBtn_Click;
			this.KickCancelBtn.Click += KickCancelBtn_Click;

			this.GameModeBtn.Click += SelectGameModeBtn_Click;
			// Each mode button gets its own closure capturing its GameMode, so one factory serves
			// both buttons.
			this.TeamDMBtn.Click += SelectGameModeHandler(GameMode.Destroy);
			this.BloodyBattleBtn.Click += SelectGameModeHandler(GameMode.BloodyBattle);
			// Clicking anywhere outside the mode panel hides it, which pairs with the toggle on
			// GameModeBtn.
			this.GameModePanel.LeaveFocus += (dfControl sender, dfFocusEventArgs args) =>
			{
				this.GameModePanel.IsVisible = false;
			};

			Client.Instance.OnFriendRoomOpen += Instance_OnFriendRoomOpen;
			Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
			Client.Instance.OnFriendRoomMode += Instance_OnFriendRoomMode;
			Client.Instance.OnFriendRoomInfo += Instance_OnFriendRoomInfo;
			Client.Instance.OnFriendRoomToLobby += Instance_OnFriendRoomToLobby;
			Client.Instance.OnFriendRoomLeave += Instance_OnFriendRoomLeave;
		}

		void OnDestroy()
		{
			Client.Instance.OnFriendRoomOpen -= Instance_OnFriendRoomOpen;
			Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
			Client.Instance.OnFriendRoomMode -= Instance_OnFriendRoomMode;
			Client.Instance.OnFriendRoomInfo -= Instance_OnFriendRoomInfo;
			Client.Instance.OnFriendRoomToLobby -= Instance_OnFriendRoomToLobby;
			Client.Instance.OnFriendRoomLeave -= Instance_OnFriendRoomLeave;
		}

		void InviteBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			this.Invite.Open(this.RoomId.Text, this.mData.Type);
		}

		/// <summary>
		/// Sends the team opposite the local one, so a player in team 0 sends "1"; without room
		/// info yet, nothing is sent.
		/// </summary>
		void ChangeSideBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			if (this.mData != null)
			{
				NetworkManager.Instance.WriteSocket(
					string.Format("friend_room_side [\"{0}\",\"{1}\"]", this.RoomId.Text, this.mData.AnotherTeam));
			}
		}

		void BattleBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			// Stopping the countdown first keeps it from reaching its own DoClick and sending the
			// battle command a second time.
			StopAllCoroutines();
			NetworkManager.Instance.WriteSocket(
				string.Format("friend_room_battle [\"{0}\"]", this.RoomId.Text));
		}

		/// <summary>
		/// A null control means the call came from Leave, which skips the sound. The owner closes
		/// the whole room and anyone else only leaves it; before any room info exists, the leave
		/// command is sent.
		/// </summary>
		void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (control != null)
				SoundMgr.ClickSound();

			if (this.mData != null && this.mData.IsRoomOwner)
			{
				NetworkManager.Instance.WriteSocket(
					string.Format("friend_room_close [\"{0}\"]", this.RoomId.Text));
			}
			else
			{
				NetworkManager.Instance.WriteSocket(
					string.Format("friend_room_leave [\"{0}\"]", this.RoomId.Text));
			}
		}

		/// <summary>
		/// The kick command goes out only if Kick stored an id, and the confirmation panel is
		/// hidden in either case.
		/// </summary>
		void KickOkBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			if (!string.IsNullOrEmpty(this.mKickId))
			{
				NetworkManager.Instance.WriteSocket(
					string.Format("friend_room_kick [\"{0}\",\"{1}\"]", this.RoomId.Text, this.mKickId));
			}

			this.KickPanel.IsVisible = false;
		}

		void KickCancelBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			this.KickPanel.IsVisible = false;
		}

		void SelectGameModeBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			this.GameModePanel.IsVisible = !this.GameModePanel.IsVisible;
		}

		/// <summary>
		/// The mode is sent as its integer enum value, for example "friend_room_mode
		/// [\"&lt;room&gt;\",\"&lt;int&gt;\"]".
		/// </summary>
		MouseEventHandler SelectGameModeHandler(GameMode gameMode)
		{
			return (dfControl sender, dfMouseEventArgs args) =>
			{
				NetworkManager.Instance.WriteSocket(
						string.Format("friend_room_mode [\"{0}\",\"{1}\"]", this.RoomId.Text, (int)gameMode));
			};
		}

		/// <summary>
		/// Success reuses the join path to show the screen and empty every slot before filling it;
		/// in the reverse order the join reset would wipe the freshly filled slots.
		/// </summary>
		void Instance_OnFriendRoomOpen(int returnCode, FriendRoomInfo roomInfo, string errMsg)
		{
			if (returnCode == 1)
			{
				Instance_OnFriendRoomJoin(1, roomInfo.RoomId, null);
				RefreshRoomInfo(roomInfo);
			}
		}

		/// <summary>
		/// On success (return code 1) the screen is shown, the two player layouts are hidden, and
		/// all slots in both layouts are emptied; any other code is ignored here.
		/// </summary>
		void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
		{
			if (returnCode == 1)
			{
				this.Control.IsVisible = true;

				this.HeaderFooterTweens.ForEach(t => t.Hide(true));
				this.HeaderFooterTweens.ForEach(t => t.Show(false));

				// Only one of these layouts is shown again, by RefreshRoomInfo, once the room type
				// is known.
				this.TwoPlayerTweens.ForEach(t => t.Hide(true));
				this.FivePlayerTweens.ForEach(t => t.Hide(true));

				// Empty slots hold a null Id, so the first RefreshRoomInfo call places members in
				// slot order rather than keeping earlier positions.
				foreach (FriendRoomMember m in this.BluePlayers)
				{
					m.Refresh(null, string.Empty, false, true);
				}

				foreach (FriendRoomMember m in this.RedPlayers)
				{
					m.Refresh(null, string.Empty, false, false);
				}

				foreach (FriendRoomMember m in this.Blue5Players)
				{
					m.Refresh(null, string.Empty, false, true);
				}

				foreach (FriendRoomMember m in this.Red5Players)
				{
					m.Refresh(null, string.Empty, false, false);
				}
			}
		}

		/// <summary>
		/// Only failures (return code 0) are reported; a successful mode change appears through the
		/// next room info.
		/// </summary>
		void Instance_OnFriendRoomMode(int returnCode, string errMsg)
		{
			if (returnCode == 0)
				LobbyAlert.AddSocketError(errMsg);
		}

		void Instance_OnFriendRoomInfo(FriendRoomInfo roomInfo)
		{
			RefreshRoomInfo(roomInfo);
		}

		/// <summary>
		/// Room info cannot be refreshed while the screen is hidden, so the event is ignored then.
		/// Non-owners see the server message, and every visible member is sent back to the parent
		/// FriendRoom screen.
		/// </summary>
		void Instance_OnFriendRoomToLobby(string errMsg)
		{
			if (this.Control.IsVisible == false)
				return;

			if (!mIsOwner)
			{
				LobbyAlert.AddSocketError(errMsg);
			}

			this.GetComponentInParent<FriendRoom>().Open();
		}

		void Instance_OnFriendRoomLeave(int returnCode)
		{
			if (returnCode == 1)
			{
				this.GetComponentInParent<FriendRoom>().Open();
			}
		}

		/// <summary>
		/// Redraws the whole screen from one room info. For example, with two members who are both
		/// ready in a two-versus-two room, the battle button is enabled and the countdown starts.
		/// If one of them is not ready, the button is disabled, its label is reset and any running
		/// countdown is stopped.
		/// </summary>
		void RefreshRoomInfo(FriendRoomInfo info)
		{
			this.RoomId.Text = info.RoomId.ToString();
			this.mIsOwner = (info.Owner == Client.Instance.SessionInfo.Account);

			this.BattleBtn.IsVisible = this.mIsOwner;
			this.BattleCountdown.Text = string.Empty;

			if (info.Members.Count > 1 &&
				info.Members.TrueForAll(m => m.Ready) &&
				(info.Type == RoomType.TwoVsTwo || info.HaveTwoTeams()))
			{
				this.BattleBtn.IsEnabled = true;
				StartCoroutine(Countdown(this.mIsOwner));
			}
			else
			{
				this.BattleBtn.IsEnabled = false;
				this.BattleBtn.GetComponentInChildren<dfLabel>().Text = dfGuiTools.GetLang("btn053");
				StopAllCoroutines();
			}

			// ChangeSideBtn is disabled once the local member is ready and is hidden in
			// LegionVsLegion rooms.
			this.mData = info.Members.Find(m => m.Id == Client.Instance.SessionInfo.Account);
			this.ChangeSideBtn.IsEnabled = !this.mData.Ready;
			this.ChangeSideBtn.IsVisible = (info.Type != RoomType.LegionVsLegion);

			var roomOwner = info.Members.Find(m => m.Id == info.Owner);
			// Invite is hidden only when the local member is in a LegionVsLegion room with a
			// legion tag different from the owner's; if the owner is missing from the members, it
			// stays visible.
			this.InviteBtn.IsVisible = roomOwner == null || !(this.mData.Type == RoomType.LegionVsLegion && this.mData.Tag != roomOwner.Tag);
			// Only the owner can change the mode, and only before marking ready.
			this.GameModeBtn.IsEnabled = roomOwner != null && roomOwner.Id == Client.Instance.SessionInfo.Account && !roomOwner.Ready;
			this.GameModeBtn.Text = GetGameModeText(info.Mode);

			if (info.Type == RoomType.TwoVsTwo)
			{
				this.FivePlayerContainer.Hide();
				this.TwoPlayerContainer.Show();
				this.TwoPlayerTweens.ForEach(t => t.Show(false));

				// Team 0 fills blue slots and team 1 fills red; a member with any other team value
				// appears in neither.
				Fill(info.RoomId, this.mIsOwner, true, this.BluePlayers, info.Members.FindAll(m => m.Team == 0));
				Fill(info.RoomId, this.mIsOwner, false, this.RedPlayers, info.Members.FindAll(m => m.Team == 1));
			}
			else
			{
				this.TwoPlayerContainer.Hide();
				this.FivePlayerContainer.Show();
				this.FivePlayerTweens.ForEach(t => t.Show(false));

				Fill(info.RoomId, this.mIsOwner, true, this.Blue5Players, info.Members.FindAll(m => m.Team == 0));
				Fill(info.RoomId, this.mIsOwner, false, this.Red5Players, info.Members.FindAll(m => m.Team == 1));
			}
		}

		/// <summary>
		/// Modes with no mapped label show the enum name instead.
		/// </summary>
		string GetGameModeText(GameMode gameMode)
		{
			switch (gameMode)
			{
				case GameMode.Destroy: return dfGuiTools.GetLang("mod001");
				case GameMode.Melee: return dfGuiTools.GetLang("mod002");
				case GameMode.BloodyBattle: return dfGuiTools.GetLang("mod006");
			}

			return gameMode.ToString();
		}

		/// <summary>
		/// Counts from 10 down to 0 inclusive, which is eleven ticks one second apart. The owner
		/// sees the number on the battle button under its label, and everyone else sees it in
		/// BattleCountdown. If the coroutine is not stopped by a refresh or a battle click, the
		/// owner's client clicks the battle button itself.
		/// </summary>
		IEnumerator Countdown(bool isRoomOwner)
		{
			int t = 10;
			while (t >= 0)
			{
				var yellowTime = string.Format("[color #FFFF00]{0}[/color]", t);

				if (isRoomOwner)
					this.BattleBtn.GetComponentInChildren<dfLabel>().Text = string.Format("{0}\n{1}", dfGuiTools.GetLang("btn053"), yellowTime);
				else
					this.BattleCountdown.Text = string.Format(dfGuiTools.GetLang("inf091"), yellowTime);

				yield return new WaitForSeconds(1);
				t--;
			}

			if (isRoomOwner)
			{
				this.BattleBtn.DoClick();
			}
		}

		/// <summary>
		/// Uses two passes so members stay in their current slots. For example, if slots show A and
		/// B and the new data is B and C, the first pass keeps B in slot 1 and leaves slot 0
		/// unused. The second pass puts C into slot 0. The Used flags on the data place each member
		/// once. Slots left without a member get null and show empty, and members beyond the slot
		/// count are not shown.
		/// </summary>
		void Fill(string roomId, bool kickPrivilege, bool blueSet, List<FriendRoomMember> players, List<FriendRoomMemberData> data)
		{
			// 아바타, 닉네임, 준비중, 킥버튼이 갱신된 팀원의 데이터 보이도록 하기 위해서 초기화 처리함.
			for (int i = 0; i < players.Count; i++)
			{
				players[i].Used = false;

				if (!string.IsNullOrEmpty(players[i].Id))
				{
					var foundData = data.Find(m => m.Id == players[i].Id);
					if (foundData != null)
					{
						foundData.Used = true;
						players[i].Refresh(foundData, roomId, kickPrivilege, blueSet);
						players[i].Used = true;
					}
				}
			}

			// The second pass fills each unclaimed slot with the first unplaced member, in list
			// order.
			for (int i = 0; i < players.Count; i++)
			{
				if (players[i].Used)
					continue;

				var foundData = data.Find(m => m.Used == false);
				if (foundData != null)
					foundData.Used = true;

				players[i].Refresh(foundData, roomId, kickPrivilege, blueSet);
				players[i].Used = true;
			}
		}

		/// <summary>
		/// Leaves or closes the room exactly as the close button would, but without the click
		/// sound.
		/// </summary>
		public void Leave()
		{
			CloseBtn_Click(null, null);
		}

		/// <summary>
		/// Only opens the confirmation; the kick command is sent later by KickOkBtn_Click.
		/// </summary>
		public void Kick(string id, string nickname)
		{
			this.KickPanel.IsVisible = true;
			this.KickLabel.Text = string.Format(dfGuiTools.GetLang("inf082"), nickname);
			this.mKickId = id;
		}
	}
}
