/*
 * Runs the lobby confirmation pop-up for kicking a player from a friend room. A caller fills it
 * through SetUI with the room id, the target id and a nickname for the prompt. Confirming sends a
 * friend_room_kick socket command for that pair. Confirm, cancel and the close button all close
 * the panel through UIPanelManager. As in the other lobby pop-ups, visibility is switched through
 * the CanvasGroup rather than by deactivating the object.
 */
namespace Ixvirex.Tank.UI.V3
{
	public class RoomKickUI : MonoSingleton<RoomKickUI>, IPopPanel
	{
		const string PREFAB_PATH = (
		"Prefab/Lobby3/BattleModeUI/RoomKickUI");

		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_KickPanel;
		[UnityEngine.SerializeField]
		private UnityEngine.CanvasGroup m_CanvasGroup;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_CloseBtn;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_KickLabel;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_KickOkBtn;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_KickCancelBtn;

		/// <summary>
		/// Target and room ids kept from the last SetUI call. They are not cleared on close, so a
		/// later confirm without SetUI reuses them.
		/// </summary>
		private string mKickId;
		private string mRoomId;

		public UIEnum.UI UID
		{
			get { return UIEnum.UI.ROOM_KICK_UI; }
		}
		
		public void OpenPopUI(bool isPush, params object[] args)
		{
			IsVisible = true;
		}
		
		public void ClosePopUI()
		{
			IsVisible = false;
		}

		#region - Instance -

		/// <summary>
		/// Builds the panel under the lobby top root on first use, then opens it. A missing lobby
		/// root skips both steps.
		/// </summary>
		public static void InstanceUI()
		{
			if (MonoSingleton<RoomKickUI>.Instance == null)
			{
				if (MonoSingleton<Lobby>.Instance != null && MonoSingleton<Lobby>.Instance.UITop != null)
				{
					uGUITools.AddPrefab(
						MonoSingleton<Lobby>.Instance.UITop, UnityEngine.Resources.Load(PREFAB_PATH) as UnityEngine.GameObject);
				}
				else
				{
					UnityEngine.Debug.LogError("LobbyCanvas is Null Not Create");
					return;
				}

				if (MonoSingleton<RoomKickUI>.Instance == null)
				{
					UnityEngine.Debug.LogError("Prefab/Lobby3/BattleModeUI/RoomKickUILoading Is Null");
				}
			}

			UIPanelManager.Open(MonoSingleton<RoomKickUI>.Instance, false);
		}

		#endregion

		#region - UI Show -

		public static bool IsVisible
		{
			get { return MonoSingleton<RoomKickUI>.Instance.m_CanvasGroup != null && 
				MonoSingleton<RoomKickUI>.Instance.m_CanvasGroup.alpha > 0f; }
			private set
			{ 
				MonoSingleton<RoomKickUI>.Instance.m_CanvasGroup.alpha = value ? 1f : 0f;
				MonoSingleton<RoomKickUI>.Instance.m_CanvasGroup.interactable = value;
				MonoSingleton<RoomKickUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
			}
		}

		#endregion
		
		#region - MonoBehaviour -

		protected override void Awake()
		{
			base.Awake();

			m_KickOkBtn.onClick.AddListener(KickOkBtn_Click);
			m_KickCancelBtn.onClick.AddListener(KickCancelBtn_Click);
			m_CloseBtn.onClick.AddListener(delegate()
			{ 
				SoundMgr.ClickSound();
				UIPanelManager.Close(MonoSingleton<RoomKickUI>.Instance);
			});
		}
        
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		#endregion

		#region --- 主要事件 ---

		/// <summary>
		/// 送出踢人封包
		/// </summary>
		private void KickOkBtn_Click()
		{
			SoundMgr.ClickSound();
			// With no target set, the command is skipped but the panel still closes. For example,
			// room "55" and id "9" give friend_room_kick ["55","9"].
			if (!string.IsNullOrEmpty(mKickId))
			{
				Networking.NetworkManager.Instance.WriteSocket(string.Format("friend_room_kick [\"{0}\",\"{1}\"]", mRoomId, mKickId));
			}
			UIPanelManager.Close(MonoSingleton<RoomKickUI>.Instance);
		}

		/// <summary>
		/// 關閉踢人介面
		/// </summary>
		private void KickCancelBtn_Click()
		{
			SoundMgr.ClickSound();
			UIPanelManager.Close(MonoSingleton<RoomKickUI>.Instance);
		}

		/// <summary>
		/// 設置資料
		/// </summary>
		public void SetUI(string roomId, string id, string nickname)
		{
			// Shows the kick panel and fills the localized prompt with the nickname. The ids are
			// stored for KickOkBtn_Click.
			m_KickPanel.SetActive(true);
			m_KickLabel.text = string.Format(Localization2.Localize("inf082"), nickname);
			mKickId = id;
			mRoomId = roomId;
		}
		
		#endregion
	}
}
