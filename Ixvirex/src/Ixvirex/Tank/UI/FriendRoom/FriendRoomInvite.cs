/*
 * Runs a friend room's invite panel, which shows either a share layout for two-vs-two and
 * five-vs-five rooms or a legion-id keypad for legion-vs-legion rooms. Button handlers send a
 * "battle_invite" socket command holding a channel number (1, 2 or 3), the room id, an optional
 * target legion id and the room type as an int. Server replies come back through
 * Client.Instance.OnBattleInvite. mRoomId and mRoomType are set only by Open, so the send handlers
 * depend on it having run. Opening hides the parent room's chat button and closing shows it again.
 */
using Ixvirex.Networking;
using UnityEngine;

namespace Ixvirex.Tank.UI.FriendRoom
{
	public class FriendRoomInvite : MonoBehaviour
	{
		public dfPanel Container;
		public dfButton CloseBtn;
		public LegionInvite Legion;
		public NormalInvite Normal;

		private string mRoomId;
		private RoomType mRoomType;

		private void Start()
		{
			CloseBtn.Click += CloseBtn_Click;

			Legion.NumberBtns.ForEach(b => b.Click += NumberBtns_Click);
			Legion.ClearBtn.Click += ClearBtn_Click;
			Legion.InviteBtn.Click += InviteBtn_Click;

			Normal.LINEBtn.Click += LINEBtn_Click;
			Normal.WorldBtn.Click += WorldBtn_Click;
			Normal.LegionBtn.Click += LegionBtn_Click;

			// Unsubscribed in OnDestroy so the client singleton stops calling into a destroyed
			// panel.
			Client.Instance.OnBattleInvite += Instance_OnBattleInvite;
		}

		private void OnDestroy()
		{
			Client.Instance.OnBattleInvite -= Instance_OnBattleInvite;
		}

		public void Open(string roomId, RoomType roomType)
		{
			Container.IsVisible = true;

			GetComponentInParent<FriendRoom>().ChatBtn.IsVisible = false;

			mRoomId = roomId;
			mRoomType = roomType;

			switch (roomType)
			{
				case RoomType.TwoVsTwo:
				case RoomType.FiveVsFive:
					{
						Normal.Container.IsVisible = true;
						Normal.RoomId.Text = string.Format(dfGuiTools.GetLang("inf137"), roomId);

						// A player counts as having a legion when the ID is neither empty nor "0".
						var hasLegion = Client.Instance.SessionInfo.LegionID != string.Empty
							&& Client.Instance.SessionInfo.LegionID != "0";

						var legionUp = Normal.LegionBtn.RelativePosition.y;
						var containerHeight = Normal.Container.Size.y;

						// A legion button lying past the container's bottom means the container is
						// still in its short form. For example, button y 300 and height 250 with a
						// legion gives a height of 360. These checks stop repeated Open calls from
						// resizing the container twice.
						if (hasLegion && legionUp > containerHeight)
						{
							Normal.Container.Size += Vector2.up * 110f;
						}

						if (!hasLegion && legionUp < containerHeight)
						{
							Normal.Container.Size -= Vector2.up * 110f;
						}

						Legion.Container.IsVisible = false;
					}
					break;
				case RoomType.LegionVsLegion:
					{
						Normal.Container.IsVisible = false;

						Legion.Container.IsVisible = true;
						// The null control resets the keypad without playing the click sound.
						ClearBtn_Click(null, null);
					}
					break;
			}
		}

		private void Instance_OnBattleInvite(int code, string errMsg)
		{
			// Code 0 is a failure. A numeric errMsg is used as a text key, and it is shown inline
			// only while the keypad is visible. Any other errMsg shows a plain "Error".
			if (code == 0)
			{
				Legion.InviteError.IsVisible = true;

				int errorCode;
				if (int.TryParse(errMsg, out errorCode))
				{
					if (Legion.Container.IsVisible)
					{
						Legion.InviteError.Text = dfGuiTools.GetLang(errMsg);
					}
					else
					{
						LobbyAlert.AddSocketError(errMsg);
					}
				}
				else
				{
					Legion.InviteError.Text = "Error";
				}
			}
			else if (code == 1)
			{
				LobbyAlert.AddMessage(dfGuiTools.GetLang("team013"));

				Countdown(Normal.WorldBtn, Normal.WorldCountdown);
				Countdown(Normal.LegionBtn, Normal.LegionCountdown);
				Countdown(Legion.InviteBtn, Legion.LegionCountdown);

				Close();
			}
		}

		private void Countdown(dfButton btn, CountdownLabel countdownLabel)
		{
			btn.IsEnabled = false;

			// The button is re-enabled only from the countdown's completion callback.
			countdownLabel.Countdown(5, () =>
			{
				btn.IsEnabled = true;
			});
		}

		private void CloseBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			var battleLobby = GetComponentInParent<FriendRoom>();

			if (battleLobby != null)
			{
				battleLobby.OnBackClick();
			}
		}

		private void Close()
		{
			Container.IsVisible = false;
			GetComponentInParent<FriendRoom>().ChatBtn.IsVisible = true;
		}

		private void NumberBtns_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();
			Legion.InviteHint.IsVisible = false;
			// Each keypad button appends its own label, which builds up the legion id one press at
			// a time.
			Legion.InviteLegionId.Text += ((dfButton)control).Text;
		}

		private void ClearBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (control != null)
			{
				SoundMgr.ClickSound();
			}

			Legion.InviteHint.IsVisible = true;
			Legion.InviteLegionId.Text = string.Empty;

			Legion.InviteError.IsVisible = false;
		}

		private void InviteBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			// An empty id sends nothing, though the click sound still plays.
			if (Legion.InviteLegionId.Text.Length == 0)
			{
				return;
			}

			Legion.InviteError.IsVisible = false;

			// Channel 3 targets the typed legion id.
			NetworkManager.Instance.WriteSocket(string.Format("battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\"]",
				3, mRoomId, Legion.InviteLegionId.Text, (int)mRoomType));
		}

		private void LINEBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			var message = string.Format(Localization2.instance.Get("inf089"), mRoomId);
			var input = string.Empty;
			var title = Localization2.instance.Get("10051");

			// No prefilled input or callbacks are given, so the panel closes right after handing
			// off.
			IxvirexInvite.ShowLineInvite(message, input, title, null, null);

			Close();
		}

		private void WorldBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			// This is the same command as the keypad invite, but it uses channel 1 and an empty
			// target id.
			NetworkManager.Instance.WriteSocket(string.Format("battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\"]",
				1, mRoomId, string.Empty, (int)mRoomType));

			Close();
		}

		private void LegionBtn_Click(dfControl control, dfMouseEventArgs mouseEvent)
		{
			SoundMgr.ClickSound();

			NetworkManager.Instance.WriteSocket(string.Format("battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\"]",
				2, mRoomId, string.Empty, (int)mRoomType));

			Close();
		}
	}
}
