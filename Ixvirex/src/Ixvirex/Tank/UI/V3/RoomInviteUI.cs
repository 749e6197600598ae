/*
 * Runs the lobby pop-up for inviting players to a friend room, with two sub-panels chosen by room
 * type. The normal panel, for 2v2 and 5v5 rooms, shows the room id and offers a LINE share plus
 * world and legion broadcasts. The legion panel, for legion-versus-legion rooms, takes a legion id
 * from a keypad and invites that legion. SetUI must run before any invite, because the room id and
 * type it stores go into each command. Every server invite is a battle_invite socket command whose
 * reply comes back through the client's battle-invite event. Success starts cooldowns on the used
 * buttons and closes the panel.
 */
using System;
using System.Collections.Generic;
using Ixvirex.Networking;
using Localization = Localization2;

namespace Ixvirex.Tank.UI.V3
{
	/// <summary>
	/// Inspector-set references for the legion-versus-legion panel: digit keypad, clear and invite
	/// buttons, the typed legion id with its hint and error text, and the invite cooldown label.
	/// </summary>
	[System.Serializable]
	public class LegionInvite
	{
		public UnityEngine.GameObject m_LegionInviteUI;
		public System.Collections.Generic.List<UnityEngine.UI.Button> NumberBtns;
		public UnityEngine.UI.Button ClearBtn;
		public UnityEngine.UI.Button InviteBtn;
		public UnityEngine.UI.Image InviteHint;
		public UnityEngine.UI.Text InviteLegionId;
		public UnityEngine.UI.Text InviteError;
		public CountdownText LegionCountdown;
	}

	/// <summary>
	/// Inspector-set references for the 2v2/5v5 panel. The world and legion buttons each have their
	/// own cooldown label.
	/// </summary>
	[System.Serializable]
	public class NormalInvite
	{
		public UnityEngine.GameObject m_NormalInviteUI;
		public UnityEngine.UI.Button LINEBtn;
		public UnityEngine.UI.Button WorldBtn;
		public UnityEngine.UI.Button LegionBtn;
		public UnityEngine.UI.Text RoomId;
		public CountdownText WorldCountdown;
		public CountdownText LegionCountdown;
	}

	public class RoomInviteUI : MonoSingleton<RoomInviteUI>, IPopPanel
	{
		const string PREFAB_PATH = (
		"Prefab/Lobby3/BattleModeUI/RoomInviteUI");
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private UnityEngine.CanvasGroup m_CanvasGroup;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_CloseBtn;

		[UnityEngine.SerializeField]
		private LegionInvite m_Legion;

		[UnityEngine.SerializeField]
		private NormalInvite m_Normal;
		
		#endregion
		
		/// <summary>
		/// Room type and id stored by SetUI and embedded in every battle_invite command.
		/// </summary>
		private FriendRoom.RoomType mRoomType;

		private string mRoomId;
		
		public UIEnum.UI UID
		{
			get { return UIEnum.UI.ROOM_INVITE_UI; }
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			IsVisible = true;
			// The LINE button disables itself when clicked, so each open re-enables it.
			m_Normal.LINEBtn.interactable = true;
		}
		
		public void ClosePopUI()
		{
			IsVisible = false;
		}

		#region - Instance -

		public static void InstanceUI()
		{
			if (MonoSingleton<RoomInviteUI>.Instance == null)
			{
				if (MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null)
				{
					uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, UnityEngine.Resources.Load(PREFAB_PATH) as UnityEngine.GameObject);
				}
				else
				{
					UnityEngine.Debug.LogError("LobbyCanvas is Null Not Create");
					return;
				}

				if (MonoSingleton<RoomInviteUI>.Instance == null)
				{
					UnityEngine.Debug.LogError("Prefab/Lobby3/BattleModeUI/RoomInviteUILoading Is Null");
				}
			}

			UIPanelManager.Open(MonoSingleton<RoomInviteUI>.Instance, false);
		}

		#endregion

		#region - UI Show -
		
		public static bool IsVisible
		{
			get { return MonoSingleton<RoomInviteUI>.Instance.m_CanvasGroup != null && MonoSingleton<RoomInviteUI>.Instance.m_CanvasGroup.alpha > 0f; }
			private set
			{ 
				MonoSingleton<RoomInviteUI>.Instance.m_CanvasGroup.alpha = value ? 1f : 0f;
				MonoSingleton<RoomInviteUI>.Instance.m_CanvasGroup.interactable = value;
				MonoSingleton<RoomInviteUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
			}
		}

		#endregion
		
		#region - MonoBehaviour -

		protected override void Awake()
		{
			base.Awake();

			m_CloseBtn.onClick.AddListener(CloseBtn_Click);

			m_Legion.NumberBtns.ForEach(
				b => { b.onClick.AddListener(() => NumberBtns_Click(b.GetComponentInChildren<UnityEngine.UI.Text>().text));});
			m_Legion.ClearBtn.onClick.AddListener(ClearBtn_Click);
			m_Legion.InviteBtn.onClick.AddListener(InviteBtn_Click);
			m_Normal.LINEBtn.onClick.AddListener(LINEBtn_Click);
			m_Normal.WorldBtn.onClick.AddListener(WorldBtn_Click);
			m_Normal.LegionBtn.onClick.AddListener(LegionBtn_Click);
			
			// Subscribed in Awake and removed in OnDestroy, so replies are handled even while the
			// panel is hidden.
			Client.Instance.OnBattleInvite += Instance_OnBattleInvite;
			
			// The legion button is shown only when the session legion id is neither empty nor "0".
			// This is read once, when the panel is created.
			bool legionBtnActive = Client.Instance.SessionInfo.LegionID != string.Empty && 
			                       Client.Instance.SessionInfo.LegionID != "0";
			m_Normal.LegionBtn.interactable = legionBtnActive;
			m_Normal.LegionBtn.SetActive(legionBtnActive);
			m_Normal.LegionCountdown.SetActive(legionBtnActive);
		}
        
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnBattleInvite -= Instance_OnBattleInvite;
		}

		#endregion

		#region --- 切換 ---

		/// <summary>
		/// 切換個人與軍團版本
		/// </summary>
		public void SetUI(string roomId, FriendRoom.RoomType roomType)
		{
			mRoomId = roomId;
			mRoomType = roomType;

			// Only these three room types switch panels. Any other type stores the id and type but
			// leaves both panels as they were.
			switch (roomType)
			{
				case FriendRoom.RoomType.TwoVsTwo:
				case FriendRoom.RoomType.FiveVsFive:
					m_Normal.m_NormalInviteUI.SetActive(true);
					m_Legion.m_LegionInviteUI.SetActive(false);
					m_Normal.RoomId.text = string.Format(Localization.Localize("inf137"), roomId);
					break;
				case FriendRoom.RoomType.LegionVsLegion:
					m_Normal.m_NormalInviteUI.SetActive(false);
					m_Legion.m_LegionInviteUI.SetActive(true);
					// Entering the legion panel clears any legion id, hint and error left from
					// earlier use.
					ClearBtn_Click();
					break;
			}
		}

		#endregion
		
		#region --- 主要事件 ---

		/// <summary>
		/// Code 0 is an error: the error text and hint show, and the world and legion buttons are
		/// re-enabled. A numeric errMsg becomes a localized line in the legion panel, or a socket
		/// error alert when that panel is inactive; other text shows "Error". Code 1 is success: a
		/// message is posted, the used buttons enter cooldown, the legion input is cleared and the
		/// panel closes. Any other code does nothing.
		/// </summary>
		void Instance_OnBattleInvite(int code, string errMsg)
		{
			if (code == 0) // error
			{
				m_Legion.InviteError.SetActive(true);
				m_Legion.InviteHint.SetActive(true);
				if (m_Normal.m_NormalInviteUI.activeInHierarchy)
				{
					m_Normal.WorldBtn.interactable = true;
					// isActiveAndEnabled is false when Awake hid the button for a player without a
					// legion, so that button is left untouched.
					if (m_Normal.LegionBtn.isActiveAndEnabled)
					{
						m_Normal.LegionBtn.interactable = true;
					}
				}
				int result = 0;
				if (int.TryParse(errMsg, out result))
				{
					if (m_Legion.m_LegionInviteUI.activeInHierarchy)
					{
						m_Legion.InviteError.text = Localization.Localize(errMsg);
					}
					else
					{
						LobbyAlertUI.AddSocketError(errMsg);
					}
				}
				else
				{
					m_Legion.InviteError.text = "Error";
				}
			}
			else if (code == 1) // success 
			{
				LobbyAlertUI.AddMessage(Localization.Localize("team013"));

				if (m_Normal.m_NormalInviteUI.activeInHierarchy)
				{
					Countdown(m_Normal.WorldBtn, m_Normal.WorldCountdown);
					if (m_Normal.LegionBtn.isActiveAndEnabled)
					{
						Countdown(m_Normal.LegionBtn, m_Normal.LegionCountdown);
					}
				}
				if (m_Legion.m_LegionInviteUI.activeInHierarchy)
				{
					Countdown(m_Legion.InviteBtn, m_Legion.LegionCountdown);
					ClearBtn_Click();
				}
				CloseUI();
			}
		}

		/// <summary>
		/// Disables the button and starts a countdown of 5 on the label. The completion callback
		/// re-enables the button.
		/// </summary>
		private void Countdown(UnityEngine.UI.Button btn, CountdownText countdownLabel)
		{
			btn.interactable = false;
			countdownLabel.Countdown(5, () => { btn.interactable = true; });
		}

		private void CloseBtn_Click()
		{
			CloseUI();
		}

		private void CloseUI()
		{
			UIPanelManager.Close(MonoSingleton<RoomInviteUI>.Instance);
		}

		#endregion

		#region --- 軍團 ---

		private void NumberBtns_Click(string inputStr)
		{
			SoundMgr.ClickSound();
			m_Legion.InviteHint.SetActive(false);
			// Digits are appended in press order, so pressing 1, 2, 3 gives "123". The hint hides
			// as soon as the input changes.
			m_Legion.InviteLegionId.text += inputStr;
		}

		private void ClearBtn_Click()
		{
			SoundMgr.ClickSound();
			
			m_Legion.InviteHint.SetActive(false);
			m_Legion.InviteLegionId.text = string.Empty;
			m_Legion.InviteError.SetActive(false);
		}

		private void InviteBtn_Click()
		{
			SoundMgr.ClickSound();
			// An empty legion id sends nothing and leaves any earlier error showing.
			if (m_Legion.InviteLegionId.text.Length == 0)
			{
				return;
			}
			m_Legion.InviteError.SetActive(false);
			// The first argument picks the invite kind. Kind 3 carries the typed legion id as the
			// third argument, while the world (1) and legion (2) buttons send it empty. The player
			// count is read from MultiRoomUI.
			NetworkManager.Instance.WriteSocket(string.Format(
				"battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"]", 3, mRoomId,
				m_Legion.InviteLegionId.text, (int) mRoomType, MultiRoomUI.Instance.RoomPlayerNum));
		}

		#endregion

		#region --- 一般 ---

		private void LINEBtn_Click()
		{
			m_Normal.LINEBtn.interactable = false;
			SoundMgr.ClickSound();
			// Shares a localized text with the room id filled in, no image and a clipboard
			// caption, then closes without waiting for any reply.
			string ShareStr = string.Format(Localization.instance.Get("inf089"), mRoomId);
			string ImagePath = string.Empty;
			string ClipboardStr = Localization.instance.Get("10051");  // 複製ID為…… / Copy room id to clipboard
			IxvirexInvite.ShowLineInvite(ShareStr, ImagePath, ClipboardStr, null, null);
			CloseUI();
		}

		private void WorldBtn_Click()
		{
			// The world and guild buttons are re-enabled by the countdown after a success
			// reply, or at once on an error reply.
			m_Normal.WorldBtn.interactable = false;
			SoundMgr.ClickSound();
			NetworkManager.Instance.WriteSocket(string.Format(
				"battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"]", 1, mRoomId, string.Empty, (int) mRoomType,
				MultiRoomUI.Instance.RoomPlayerNum));
		}

		private void LegionBtn_Click()
		{
			m_Normal.LegionBtn.interactable = false;
			SoundMgr.ClickSound();
			// Same command as the world button but with kind 2. The third argument is empty
			// because no legion id is typed here.
			NetworkManager.Instance.WriteSocket(string.Format(
				"battle_invite [\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\"]", 2, mRoomId, string.Empty, (int) mRoomType,
				MultiRoomUI.Instance.RoomPlayerNum));
		}
		
		#endregion
	}
}
