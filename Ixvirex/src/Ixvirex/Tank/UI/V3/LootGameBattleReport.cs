/*
 * Lazily builds a battle-report panel from a resource prefab under the lobby's top UI and keeps a
 * static reference to the live copy. A tab control switches between one battle-report page, used
 * for both attack and defense, and a message page. Awake stores the instance and hooks the tab and
 * the client's exclamation-prompt event, and OnDestroy undoes all three. OpenUI creates the panel
 * on first use and hands it to UIPanelManager, which then drives OpenPopUI and ClosePopUI. Showing
 * and hiding toggle the canvas and raycaster and leave the GameObject alone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameBattleReport : MonoBehaviour, IPopPanel
	{
		/// <summary>
		/// Values double as tab indices: OnTabClick casts button.page straight to this enum, and
		/// Attack is index 0.
		/// </summary>
		public enum PageType
		{
			Attack,
			Defense,
			Message,
		}

		static LootGameBattleReport mInstance = null;
		public static LootGameBattleReport Instance { get { return mInstance; } }

		[SerializeField]
		private Canvas m_Canvas;
		[SerializeField]
		private GraphicRaycaster m_Graphic;
		[SerializeField]
		private BattleReportPage m_BattleReport;
		[SerializeField]
		private MessagePage m_MessagePage;
		[SerializeField]
		private Image m_DefenseReportNotify;
		[SerializeField]
		private Tab m_Tab;

		void Awake()
		{
			// OpenUI checks Instance again right after CreateInstance, so it depends on this Awake
			// having run while the prefab was being added.
			mInstance = this;
			m_Tab.OnTabCallback += OnTabClick;
			Client.Instance.OnExclamationPrompt += Instance_OnExclamationPrompt;
		}

		void OnDestroy() 
		{
			mInstance = null;
			m_Tab.OnTabCallback -= OnTabClick;
			Client.Instance.OnExclamationPrompt -= Instance_OnExclamationPrompt;
		}

		/// <summary>
		/// Reports failure only through logs: if the prefab or the lobby's top UI is missing,
		/// Instance stays null and OpenUI opens nothing.
		/// </summary>
		static void CreateInstance()
		{
			var lootGameBattleReport = Resources.Load("Prefab/Lobby3/LootGame/BattleReport/LootGameBattleReport", typeof(GameObject)) as GameObject;
			if(lootGameBattleReport == null) 
			{
				DebugHelper.LogError("The LootGameBattleReport prefab is not exist !!!");
				return;
			}

			// With no UITop, nothing is created and no error is logged.
			var lobbyTop = Lobby.Instance.UITop;
			if(lobbyTop != null) 
			{
				var lootGameBattleReport_Copy = uGUITools.AddPrefab(lobbyTop, lootGameBattleReport);
				if(lootGameBattleReport_Copy == null) 
				{
					DebugHelper.LogError("LootGameBattleReport create game object error !!!");
				}
			}
		}

		public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_BATTLE_REPORT; } }
		public static void OpenUI()
		{
			if(Instance == null)
				CreateInstance();

			if(Instance != null)
				UIPanelManager.Open(Instance);
		}

		public void CloseUI()
		{
			UIPanelManager.Close(Instance);
		}

		/// <summary>
		/// Only a push refreshes the notify icon and resets to the Attack tab; a non-push open just
		/// shows the panel with its previous tab.
		/// </summary>
		public void OpenPopUI(bool isPush, params object[] args)
		{
			ShowUI(true);

			if(isPush)
			{
				SetNotify();
				m_Tab.Open((int)PageType.Attack, true);
			}
		}

		public void ClosePopUI()
		{
			ShowUI(false);
		}

		/// <summary>
		/// Disabling only the Canvas and GraphicRaycaster keeps the object active, so its event
		/// hooks and tab state stay in place while it is hidden.
		/// </summary>
		private void ShowUI(bool isShow)
		{
			m_Canvas.enabled = isShow;
			m_Graphic.enabled = isShow;
		}

		/// <summary>
		/// Attack and Defense share m_BattleReport, which is told which type to show; any other
		/// page index falls through to the message page.
		/// </summary>
		void OnTabClick(TabButton button)
		{
			var type = (PageType)button.page;
			switch(type)
			{
				case PageType.Attack:
				case PageType.Defense:
					m_MessagePage.Close();
					m_BattleReport.Open(type);
					break;
				default:
					m_BattleReport.Close();
					m_MessagePage.Open();
					break;
			}
		}

		private void SetNotify()
		{
			m_DefenseReportNotify.enabled = Client.Instance.SessionInfo.DefenseReportNotification;
		}

		/// <summary>
		/// The prompt strings are ignored; any prompt just rereads the defense-report flag from the
		/// session.
		/// </summary>
		void Instance_OnExclamationPrompt(string[] exclamationPrompts)
		{
			SetNotify();
		}
	}
}
