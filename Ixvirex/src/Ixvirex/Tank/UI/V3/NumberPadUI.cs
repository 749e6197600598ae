/*
 * Runs a lobby pop-up keypad where the player enters a fixed-length friend room number and asks
 * the server to join that room. Digit buttons fill the label slots from left to right through a
 * shared cursor. Once every slot is filled, the digits lock and Join unlocks. Join joins the slots
 * into a socket command, and the reply comes back through the client's friend-room-join event,
 * which is subscribed only between OpenPopUI and ClosePopUI. Clear resets the slots, cursor, hints
 * and buttons, and closing always runs it so the next open starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Localization = Localization2;

namespace Ixvirex.Tank.UI.V3
{

	public class NumberPadUI : MonoSingleton<NumberPadUI>, IPopPanel
	{
		const string PREFAB_PATH = (
		"Prefab/Lobby3/BattleModeUI/NumberPadUI");
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private UnityEngine.Canvas m_Canvas;

		[UnityEngine.SerializeField]
		private UnityEngine.CanvasGroup m_CanvasGroup;
		
		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Button> m_NumberBtns;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_ClearBtn;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_JoinBtn;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Text> m_NumberLabels;

		[UnityEngine.SerializeField]
		private System.Collections.Generic.List<UnityEngine.UI.Image> m_ErrorHints;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Button m_CloseBtn;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_TipsText;
		#endregion

		/// <summary>
		/// Next slot in m_NumberLabels to fill. It ranges from 0 to the label count and is reset
		/// only by ClearBtn_Click.
		/// </summary>
		private int mIndex;

		private bool mIsNetworkRunning;

		public bool IsOpen;
		
		public UIEnum.UI UID
		{
			get { return UIEnum.UI.NUMBER_PAD_UI; }
		}
		
		public void OpenPopUI(bool isPush, params object[] args)
		{
			IsVisible = true;
			IsOpen = true;

			// The handler is added here and removed in ClosePopUI, so join replies reach the pad
			// only while it is open. Each open must be paired with a close to keep one
			// subscription.
			Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
		}
		
		public void ClosePopUI()
		{
			// Resets the input before hiding, so a reopened pad shows empty slots and the default
			// tip. This also plays the click sound.
			ClearBtn_Click();
			IsVisible = false;
			IsOpen = false;

			Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
		}

		#region - Instance -

		/// <summary>
		/// Creates the pad under the lobby's top UI root on first use, then hands it to
		/// UIPanelManager. If the lobby or its root is missing, nothing is created or opened. If
		/// adding the prefab yields no instance, an error is logged but Open is still called.
		/// </summary>
		public static void InstanceUI()
		{
			if (MonoSingleton<NumberPadUI>.Instance == null)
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

				if (MonoSingleton<NumberPadUI>.Instance == null)
				{
					UnityEngine.Debug.LogError("Prefab/Lobby3/BattleModeUI/NumberPadUILoading Is Null");
				}
			}

			UIPanelManager.Open(MonoSingleton<NumberPadUI>.Instance, false);
		}

		#endregion

		#region - UI Show -

		/// <summary>
		/// Visibility is carried by the CanvasGroup alpha, interactable and raycast flags rather
		/// than the GameObject's active state, so the object and its listeners stay alive while
		/// hidden.
		/// </summary>
		public static bool IsVisible
		{
			get { return MonoSingleton<NumberPadUI>.Instance.m_CanvasGroup != null && MonoSingleton<NumberPadUI>.Instance.m_CanvasGroup.alpha > 0f; }
			private set
			{ 
				MonoSingleton<NumberPadUI>.Instance.m_CanvasGroup.alpha = value ? 1f : 0f;
				MonoSingleton<NumberPadUI>.Instance.m_CanvasGroup.interactable = value;
				MonoSingleton<NumberPadUI>.Instance.m_CanvasGroup.blocksRaycasts = value;
			}
		}

		#endregion
		
		#region - MonoBehaviour -

		protected override void Awake()
		{
			base.Awake();

			m_CloseBtn.onClick.AddListener(delegate()
			{ 
				UIPanelManager.Close(MonoSingleton<NumberPadUI>.Instance);
			});

			// Each button sends the text of its child Text as the digit, so the label shown on a
			// button is the value it enters.
			m_NumberBtns.ForEach(b => { b.onClick.AddListener
				(() => NumberBtns_Click(b.GetComponentInChildren<UnityEngine.UI.Text>().text)); });
			m_ErrorHints.ForEach(e => {e.SetActive(false); });
			m_ClearBtn.onClick.AddListener(ClearBtn_Click);
			m_JoinBtn.onClick.AddListener(JoinBtn_Click);
			// Join starts disabled until every slot is filled.
			m_JoinBtn.interactable = false;
		}
        
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		#endregion

		#region --- 主要事件 ---

		/// <summary>
		/// Setting this also drives Join: true (request in flight) disables it and false enables
		/// it, so a reply re-arms Join whatever the slots hold.
		/// </summary>
		public bool IsNetworkRunning
		{
			get { return mIsNetworkRunning; }
			set
			{
				mIsNetworkRunning = value;
				m_JoinBtn.interactable = !value;
			}
		}

		/// <summary>
		/// Join is disabled first. For return code 1 or 0, setting IsNetworkRunning to false
		/// re-enables it, while any other code leaves it disabled. On 0, a numeric errMsg is used
		/// as a localization key (for example "12" shows Localize("12")), and any other text is
		/// shown as is.
		/// </summary>
		void Instance_OnFriendRoomJoin(int returnCode, string roomId, string errMsg)
		{
			m_JoinBtn.interactable = false;
			
			if (returnCode == 1)
			{
				IsNetworkRunning = false;
			}
			else if (returnCode == 0)
			{
				IsNetworkRunning = false;

				int code = 0;
				if (int.TryParse(errMsg, out code))
				{
					m_TipsText.text = Localization.Localize(code.ToString());
				}
				else
				{
					m_TipsText.text = errMsg;
				}

				m_ErrorHints.ForEach(e => {e.SetActive(true); });
			}
		}

		private void NumberBtns_Click(string targetNumber)
		{
			SoundMgr.ClickSound();
			// Writes the digit into the current slot and advances the cursor. With four labels,
			// the fourth press makes mIndex 4, which locks every digit button so the cursor can't
			// pass the list.
			m_NumberLabels[mIndex++].text = targetNumber;
			if (mIndex == m_NumberLabels.Count)
			{
				m_NumberBtns.ForEach(b => { b.interactable = false; });
				m_JoinBtn.interactable = true;
			}
		}

		private void ClearBtn_Click()
		{
			SoundMgr.ClickSound();
			
			m_TipsText.text = Localization.Localize("inf090");
			m_ErrorHints.ForEach(e => {e.SetActive(false); });
			m_NumberLabels.ForEach(l => { l.text = string.Empty; });
			m_NumberBtns.ForEach(b => { b.interactable = true; });
			m_JoinBtn.interactable = false;
			mIndex = 0;
		}

		private void JoinBtn_Click()
		{
			SoundMgr.ClickSound();
			
			// Nothing is sent unless every slot holds text.
			if (!m_NumberLabels.TrueForAll(l => l.text != string.Empty))
			{
				return;
			}
			
			m_JoinBtn.interactable = false;
			IsNetworkRunning = true;
			// Slots are joined in list order: labels "1","2","3","4" give "1234", which is sent as
			// friend_room_join ["1234"].
			string roomId = string.Concat(m_NumberLabels.ConvertAll(l => l.text).ToArray());
			Networking.NetworkManager.Instance.WriteSocket(string.Format("friend_room_join [\"{0}\"]",roomId));
		}

		#endregion
	}
}
