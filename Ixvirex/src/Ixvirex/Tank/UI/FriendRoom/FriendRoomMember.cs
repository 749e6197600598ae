/*
 * Draws one player slot in the room screen. Refresh shows the slot from a member entry, or as an
 * empty grey slot when given null, and stores the member id and room id that the ready, not-ready
 * and kick buttons use. Sub-weapon icons come from the member data and are redrawn when the client
 * raises a gun2 update keyed by account id. A kick request goes to the parent FriendRoomMatch,
 * which asks for confirmation before sending.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.FriendRoom
{
	[NullCheckable]
	public class FriendRoomMember : MonoBehaviour
	{
		const string FRAME_GREY = "frame_grey";
		const string FRAME_BLUE = "frame_blue";
		const string FRAME_RED = "frame_red";

		const string GRADIENT_GREY = "gradientBG_grey";
		const string GRADIENT_BLUE = "gradientBG_blue";
		const string GRADIENT_RED = "gradientBG_red";

		public dfPanel Control = null;
		public dfPanel DataPanel = null;
		public dfSprite OwnerSprite = null;
		[SkipNullCheck]
		public dfSprite Flag = null;
		[SkipNullCheck]
		public dfSprite Rank = null;
		public dfTextureSprite Tank = null;
		public dfLabel Nickname = null;
		public dfSprite Ready = null;
		public dfLabel Prepare = null;
		public dfButton ReadyBtn = null;
		public dfButton NotReadyBtn = null;
		public dfButton KickBtn = null;
		[SkipNullCheck]
		public List<dfTextureSprite> SubWeapons = null;

		/// <summary>
		/// Null while the slot is empty; FriendRoomMatch.Fill matches on it to keep members in
		/// place.
		/// </summary>
		public string Id { get; private set; }
		string mRoomId = string.Empty;
		/// <summary>
		/// Scratch flag that FriendRoomMatch.Fill resets and sets during each placement.
		/// </summary>
		public bool Used = false;

		Vector2 mTankSize;
		Vector2 mGun2Size;

		/// <summary>
		/// The sizes are taken before any icon is loaded, so every later AddIconTexture call gets
		/// the layout size. All sub-weapon icons share the first one's size.
		/// </summary>
		void Start()
		{
			this.mTankSize = this.Tank.Size;
			if (this.SubWeapons.Count > 0)
			{
				this.mGun2Size = this.SubWeapons[0].Size;
			}

			// Ready sends state 1 and not-ready sends state 0; both are skipped until Refresh has
			// supplied a room id.
			this.ReadyBtn.Click += ReadyClick(1);
			this.NotReadyBtn.Click += ReadyClick(0);
			this.KickBtn.Click += KickBtn_Click;

			Client.Instance.OnFriendRoomInfoGun2 += Instance_OnFriendRoomInfoGun2;
		}

		void OnDestroy()
		{
			Client.Instance.OnFriendRoomInfoGun2 -= Instance_OnFriendRoomInfoGun2;
		}

		/// <summary>
		/// Only the entry keyed by this slot's account id is used; a value that is not a string
		/// array becomes null and hides every sub-weapon icon.
		/// </summary>
		void Instance_OnFriendRoomInfoGun2(Dictionary<string, object> dict)
		{
			if (!string.IsNullOrEmpty(this.Id) && dict != null && dict.ContainsKey(this.Id))
			{
				FillSubWeapons(dict[this.Id] as string[]);
			}
		}

		MouseEventHandler ReadyClick(int readyState)
		{
			return (dfControl control, dfMouseEventArgs args) =>
			{
				SoundMgr.ClickSound();

				if (!string.IsNullOrEmpty(this.mRoomId))
				{
					NetworkManager.Instance.WriteSocket(
						string.Format("friend_room_ready [\"{0}\",\"{1}\"]", this.mRoomId, readyState));
				}
			};
		}

		void KickBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			if (!string.IsNullOrEmpty(this.Id))
			{
				this.GetComponentInParent<FriendRoomMatch>().Kick(this.Id, this.Nickname.Text);
			}
		}

		public void Refresh(FriendRoomMemberData data, string roomId, bool kickPrivilege, bool blueSet)
		{
			mRoomId = roomId;
			this.Id = (data == null) ? null : data.Id;

			var isFilled = (data != null);
			if (isFilled)
			{
				if (this.Flag != null)
				{
					this.Flag.SpriteName = data.Flag;
				}

				if (this.Rank != null)
				{
					// A level of 7 gives "lv_07"; if the atlas has no sprite by that name, "lv_40"
					// is used instead.
					var rankName = "lv_" + data.Level.ToString("00");
					this.Rank.SpriteName = (this.Rank.Atlas[rankName] == null) ? "lv_40" : rankName;
				}

				CommonTools.AddIconTexture(this.Tank, data.TankId, this.mTankSize);

				// Every "[]" pair is removed from the legion tag before it is put in front of the
				// nickname.
				string bracketTag = (data.Tag == null) ? string.Empty : data.Tag.Replace("[]",string.Empty);

				this.Nickname.Text = bracketTag + data.NickName;

				FillSubWeapons((data.Gun2 == null) ? null : data.Gun2.ToArray());
			}
			else
			{
				FillSubWeapons(null);
			}

			this.Control.BackgroundSprite = (isFilled) ? ((blueSet) ? FRAME_BLUE : FRAME_RED) : FRAME_GREY;
			this.DataPanel.BackgroundSprite = (isFilled) ? ((blueSet)? GRADIENT_BLUE : GRADIENT_RED) : GRADIENT_GREY;
			this.OwnerSprite.IsVisible = isFilled && data.IsRoomOwner;
			if (this.Flag != null) this.Flag.IsVisible = isFilled;
			if (this.Rank != null) this.Rank.IsVisible = isFilled;
			this.Tank.IsVisible = isFilled;
			this.Nickname.IsVisible = isFilled;
			this.Ready.IsVisible = isFilled && data.Ready;
			this.Prepare.IsVisible = isFilled && !data.Ready;
			// The ready and not-ready buttons appear only on the local player's own slot, and the
			// kick button appears only on other players' slots when kick rights are given.
			this.ReadyBtn.IsVisible = isFilled && !data.Ready && data.Id == Client.Instance.SessionInfo.Account;
			this.NotReadyBtn.IsVisible = isFilled && data.Ready && data.Id == Client.Instance.SessionInfo.Account;
			this.KickBtn.IsVisible = isFilled && kickPrivilege && data.Id != Client.Instance.SessionInfo.Account;
		}

		/// <summary>
		/// Icon i is shown only for a non-empty id other than "0", which is the value a null gun2
		/// entry is converted to. Missing trailing ids simply hide the remaining icons.
		/// </summary>
		void FillSubWeapons(string[] subIds)
		{
			for (int i = 0; i < SubWeapons.Count; i++)
			{
				var isFilled = (subIds != null && i < subIds.Length && !string.IsNullOrEmpty(subIds[i]) && subIds[i] != "0");
				if (isFilled)
				{
					CommonTools.AddIconTexture(this.SubWeapons[i], subIds[i] + "_gb", this.mGun2Size);
				}

				this.SubWeapons[i].IsVisible = isFilled;
			}
		}
	}
}
