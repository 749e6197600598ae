/*
 * Keeps a stack of pop-up panels whose last entry is the top one, and opens, closes and re-shows
 * them in stack order. Opening skips a UID already in the stack, may hide the current top, then
 * pushes and shows; closing the top re-shows the entry beneath it, or opens the single-mode home
 * page when the stack empties outside the old lobby garage. Escape closes the top in Update unless
 * the manager is locked or another dialog, process screen or guide is active; on the lone home
 * page it asks whether to log out instead. Each show raises OnPanelChange with the panel's UID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

namespace Ixvirex.Tank.UI.V3
{
	using UI = global::UIEnum.UI;
	public class UIPanelManager : MonoSingleton<UIPanelManager>
	{
		private const string DEBUG_UI_LOG = "DEBUG_UI_LOG";
		private const string DEBUG_UI_FLOW = "DEBUG_UI_FLOW";

		/// <summary>
		/// The home page is recognised only when it is the one entry left in the stack.
		/// </summary>
		private UI HOME_PAGE_UID = UI.SINGLE_MODE_UI;

		public event UnityEngine.Events.UnityAction<UI> OnPanelChange;

		private bool mIsLock;
		private List<PopItem> mPopItems = new List<PopItem>();

        #region "private get"

		private int PopNum
		{
			get
			{
				return mPopItems.Count;
			}
		}

		private	bool HasPop
		{
			get
			{
				return PopNum > 0;
			}
		}

		private bool PopIsEmpty
		{
			get
			{
				return !HasPop;
			}
		}

        #endregion

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Drops every subscriber so listeners are not called through a destroyed manager.
			OnPanelChange = null;
		}

        #region "static get"

        public static bool HasInstance
		{
			get
			{
				return UIPanelManager.Instance != null;
			}
		}

		public static bool HasPopItem
		{
			get
			{
				if (UIPanelManager.Instance == null) return false;
				return UIPanelManager.Instance.HasPop;
			}
		}

		public static int PopItemNum
		{
			get
			{
				if (UIPanelManager.Instance == null) return 0;
				return UIPanelManager.Instance.PopNum;
			}
		}

		public static bool PopItemsIsEmpty
		{
			get
			{
				if (UIPanelManager.Instance == null) return true;
				return UIPanelManager.Instance.PopIsEmpty;
			}
		}

		public static bool IsLock
		{
			get
			{
				if (UIPanelManager.Instance == null) return false;
				return UIPanelManager.Instance.mIsLock;
			}
		}

		/// <summary>
		/// Without an instance a new empty list is returned, so changes to it never reach the
		/// manager.
		/// </summary>
		public static List<PopItem> PopItems
		{
			get
			{
				if (UIPanelManager.Instance == null) return new List<PopItem>();
				return UIPanelManager.Instance.mPopItems;
			}
		}

        #endregion

        #region "static function"

        public static void AddPanelChangeListener(UnityEngine.Events.UnityAction<UI> listener)
		{
			if (UIPanelManager.Instance != null)
			{
				UIPanelManager.Instance.OnPanelChange += listener;
			}
		}

		public static void RemovePanelChangeListener(UnityEngine.Events.UnityAction<UI> listener)
		{
			if (UIPanelManager.Instance != null)
			{
				UIPanelManager.Instance.OnPanelChange -= listener;
			}
		}

		public static bool CheckUIExist(UI UID)
		{
			return UIPanelManager.Instance != null ? UIPanelManager.Instance.CheckContain(UID) : false;
		}

		public static bool CheckPopItemIsLast(UI UID)
		{
			if (UIPanelManager.Instance != null)
			{
				PopItem lastPopItem = UIPanelManager.Instance.GetLastPopItem();
				// Compares by UID, so any panel with the top entry's UID counts as last.
				return lastPopItem != null && UID == lastPopItem.UID;
			}

			return false;
		}

		public static void Open(IPopPanel panel, bool closePrevious = true, params object[] args)
		{
			// Only a null panel is ignored; this and the other calls below assume the instance
			// exists. Callers that name no closePrevious open a page that hides the previous top.
			if (panel == null) return;

			UIPanelManager.Instance.OpenPanel(new PopItem(panel, closePrevious, args), false);
		}

		public static void OpenAfterRemoveAll(IPopPanel panel, params object[] args)
		{
			UIPanelManager.Instance.OpenAfterRemovePops(new PopItem(panel, true, args));
		}

		public static void Close(IPopPanel panel)
		{
			UIPanelManager.Instance.ClosePanel(panel, true);
		}

		public static void OpenAssignPop(UI uid, params object[] args)
		{
			UIPanelManager.Instance.InsOpenAssignPop(uid, args);
		}

		public static void CloseLast()
		{
			if (UIPanelManager.Instance != null) UIPanelManager.Instance.InsCloseLast();
		}

		public static void RemovePops()
		{
			if (UIPanelManager.Instance != null) UIPanelManager.Instance.InsRemovePops();
		}

		public static void Lock()
		{
			if (UIPanelManager.Instance != null) UIPanelManager.Instance.InsSetLock(true);
		}

		public static void UnLock()
		{
			if (UIPanelManager.Instance != null) UIPanelManager.Instance.InsSetLock(false);
		}

        #endregion

        #region "private function"

        /// <summary>
        /// Each entry is closed without reopening the one below, so no home page opens in between;
        /// the new panel is then pushed onto the empty stack.
        /// </summary>
        private void OpenAfterRemovePops(PopItem panel)
		{
			InsRemovePops();

			OpenPanel(panel, true);
		}

		private void InsRemovePops()
		{
			PopItem lastPopItem = null;
			while ((lastPopItem = GetLastPopItem()) != null)
			{
				ClosePanel(lastPopItem, false);
			}
		}

		/// <summary>
		/// Rewinds the stack to the topmost entry with this UID and shows it. Example: stack
		/// A,B,C,D and uid B give lastIndex 1 and removeNum 4-1-1=2, closing D then C. If the UID
		/// is absent nothing is closed and the current top is shown again.
		/// </summary>
		private void InsOpenAssignPop(UI uid, params object[] args)
		{
			int lastIndex = mPopItems.FindLastIndex(p => p.UID == uid);
			if (lastIndex != -1)
			{
				int removeNum = mPopItems.Count - lastIndex - 1;

				for (int index = 0; index < removeNum; index++)
				{
					ClosePanel(GetLastPopItem(), false);
				}
			}

			if (HasPop)
            {
				PopItem popItem = GetLastPopItem();

				// New arguments replace the stored ones only when some are passed; the panel
				// receives them only if it was hidden, since Show runs just then.
				if (args.Length > 0)
				{
					popItem.Arguments = args;
				}

				ShowPanel(popItem, false);
			}
		}

		private void OpenPanel(PopItem popItem, bool removeAll)
		{
			// Opening a UID that is already stacked does nothing, not even bringing it to the top.
			if (CheckContain(popItem.UID))
			{
				return;
			}

			if (HasPop && popItem.ClosePrevious)
			{
				HidePanel(GetLastPopItem());
			}

			AddPopItem(popItem);
			ShowPanel(popItem, true);
		}

		private void ClosePanel(IPopPanel panel, bool openPrevious)
		{
			ClosePanel(GetPopItem(panel), openPrevious);
		}

		private void ClosePanel(PopItem popItem, bool openPrevious)
		{
			if (PopIsEmpty)
			{
				return;
			}

			// Must be read before removal, because afterwards the last entry is the one beneath.
			bool isLast = CheckPopItemIsLast(popItem);

			HidePanel(popItem);
			RemovePopItem(popItem);

            if (openPrevious && isLast)
            {
                if (HasPop)
                {
                    // Re-shown with push false so the panel can tell a return from a fresh open.
                    ShowPanel(GetLastPopItem(), false);
                }
                else if (IsAutoOpenHomePage())
                {
                    OpenHomePage();
                }
            }

            // Once only the home page remains the lobby's home button is hidden.
            if (CheckHomeBtnHide())
            {
                HideHomeBtn();
            }
		}

		private void InsCloseLast()
		{
			if (IsDisplayLeaveDialog())
			{
				DisplayLeaveDialog();
			}
			else
			{
				ClosePanel(GetLastPopItem(), true);
			}
		}

		private void AddPopItem(PopItem popItem)
		{
			mPopItems.Add(popItem);
		}

		private void RemovePopItem(PopItem popItem)
		{
			mPopItems.Remove(popItem);
		}

		/// <summary>
		/// Show runs only for a hidden item, but the change notice is raised on every call,
		/// including re-showing an item already shown.
		/// </summary>
		private void ShowPanel(PopItem popItem, bool push)
		{
			if (popItem.IsHide)
			{
				popItem.Show(push);
			}

			NoticePanelChange(popItem.UID);
		}

		private void HidePanel(PopItem popItem)
		{
			if (popItem.IsShow)
			{
				popItem.Hide();
			}
		}

		private void InsSetLock(bool isLock)
		{
			mIsLock = isLock;
		}

		private void Update()
		{
			// CheckPopLock also blocks Escape on an empty stack, so InsCloseLast never runs here
			// without an item.
			if (mIsLock || CheckPopLock())
			{
				return;
			}

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				InsCloseLast();
			}
		}

		/// <summary>
		/// Searches from the top down and matches by UID, so the topmost entry with that UID is
		/// returned; null if none.
		/// </summary>
		private PopItem GetPopItem(IPopPanel panel)
		{
			for (int index = mPopItems.Count - 1; index >= 0; index--)
			{
				PopItem popItem = mPopItems[index];
				IPopPanel popPanel = popItem.PopPanel;

				if (panel.UID == popPanel.UID)
				{
					return popItem;
				}
			}

			return null;
		}

		private PopItem GetLastPopItem()
		{
			return HasPop ? mPopItems[mPopItems.Count - 1] : null;
		}

		private bool CheckContain(UI uid)
		{
			return mPopItems.Exists(popItem => popItem.PopPanel.UID == uid);
		}

		private bool CheckPopLock()
		{
			// Escape is ignored while the stack is empty, a process screen or check box dialog is
			// open, or a guide is running.
			return PopIsEmpty || ProcessUI.IsEnable || CheckBoxUI.IsEnable || TeachManager.Guideing;
		}

		private bool IsHomePage()
		{
			return PopNum == 1 && GetLastPopItem().UID == HOME_PAGE_UID;
		}

		private bool IsDisplayLeaveDialog()
		{
			return IsHomePage();
		}

		private bool CheckPopItemIsLast(PopItem popItem)
		{
			PopItem lastPopItem = GetLastPopItem();
			return popItem.UID == lastPopItem.UID;
		}

		private bool CheckHomeBtnHide()
		{
			return IsHomePage();
		}

		private void HideHomeBtn()
		{
			Lobby.Instance.Info.ShowHomeBtn(false);
		}

		private bool IsAutoOpenHomePage()
		{
            return !Lobby.Instance.Info.InOldLobbyGarage;
		}

		private void OpenHomePage()
		{
			SingleModeUI.Open();
		}

        #endregion

        #region "notice call"

        private void DisplayLeaveDialog()
		{
			string title = Localization2.GetLang("inf041");
			string content = Localization2.GetLang("cnt016");
			string okButtonText = Localization2.GetLang("btn002");
			string cancelButtonText = Localization2.GetLang("btn001");

			// OK runs CommonUIMgr.Logout; cancel passes null, so the dialog just closes.
			CheckBoxUI.OpenUI(title, content, null, CommonUIMgr.Logout, okButtonText, cancelButtonText, TextAnchor.MiddleCenter);
		}

		private void NoticePanelChange(UI uid)
		{
			if (OnPanelChange != null)
			{
				OnPanelChange(uid);
			}
		}

		#endregion

		#region "file debug"

		/// <summary>
		/// Conditional methods: calls to them are removed at compile time unless the matching
		/// symbol is defined.
		/// </summary>
		[Conditional(DEBUG_UI_LOG)]
		private void DebugPopItems()
		{
			for(int index = 0; index < mPopItems.Count; index++)
			{
				PopItem popItem = mPopItems[index];
				Log("popItem index => " + index + ", uid => " + popItem.UID);
			}
		}

		[Conditional(DEBUG_UI_FLOW)]
		private void DebugFlow(string format, params object[] args)
		{
			Log(format, args);
		}

		[Conditional(DEBUG_UI_LOG)]
		private void Log(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		[Conditional(DEBUG_UI_LOG)]
		private void Log(string msg)
		{
		}

		#endregion
	}
}
