/*
 * Popup for editing a legion's join type and info text, opened through IPopPanel with a LegionData
 * as its first argument. Refresh copies name, tag and info into the fields and turns on the toggle
 * for the type. Confirm sends edit_legion_type_and_info only when the info or the selected type
 * differs from mData, and otherwise just closes. SocketComplete handles the reply. On success it
 * applies the change to mData and refreshes DetailUI; on failure it restores DetailUI's info and
 * alerts. In either case it then closes the popup if still visible.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class U_View:UGUIContainer, IPopPanel
	{
		public Text NameTextbox;
		public Text TagTextbox;
		public InputField InfoTextbox;
		public Toggle VerifyCheckbox;
		public Toggle FreeCheckbox;
		public Toggle CloseCheckbox;
		public U_EditorUI EditorUI;
		public Button EditorBtn;
		public Button ConfirmBtn;

		// 連線中禁止重複連線
		protected bool mSocketRunning = false;
		// 連線完成立即關閉
		protected bool mCloseAfterSocket = false;

		LegionData mData;
		// 可還原
		string mLegionName;
		// 可還原
		string mLegionTag;
		// 可還原
		string mLegionInfo;

		public UIEnum.UI UID
		{
			get 
			{
				return UIEnum.UI.LEGION_VIEW_UI;
			}
		}
		
		public void OpenPopUI(bool isPush, params object[] args)
		{
			this.IsVisible = true;
			// args[0] must be a LegionData.
			Refresh(args[0] as LegionData);
		}
		
		public void ClosePopUI()
		{
			this.IsVisible = false;
			// Closing shows the legion detail panel again.
			UGUISingleton<U_Legion>.Instance.DetailUI.IsVisible = true;
		}

		void Start()
		{
			EditorBtn.onClick.AddListener(EditorBtn_Click);
			ConfirmBtn.onClick.AddListener(Confirm_Click);
			Client.Instance.OnEditLegionTypeAndInfo += Instance_OnEditLegionTypeAndInfo;
		}

		void OnDestroy()
		{
			Client.Instance.OnEditLegionTypeAndInfo -= Instance_OnEditLegionTypeAndInfo;
		}

		void Instance_OnEditLegionTypeAndInfo(int returnCode, int type, string info, string errMsg)
		{
			// Replies that arrive before any Refresh has set mData are ignored.
			if (mData != null) {
				SocketComplete(returnCode, errMsg, delegate {
					// Only the local copy changes here. SocketComplete then redraws DetailUI from
					// mData.
					mData.Type = (LegionType)type;
					mData.Info = info;
				});
			}
		}

		void SocketComplete(int returnCode, string errMsg, System.Action action)
		{
			if (returnCode == 1) {
				action.Invoke ();
				UGUISingleton<U_Legion>.Instance.DetailUI.Refresh (mData);
			}
			// 有連線問題時, 恢復原本資訊
			else {
				// On failure mData is left as it was.
				UGUISingleton<U_Legion>.Instance.DetailUI.RefreshInfoOnly ();
				LobbyAlertUI.AddSocketError (errMsg);
			}
			// 有可能立即關閉
			if (this.IsVisible) {
				UIPanelManager.CloseLast ();
			}
		}

		void EditorBtn_Click()
		{
			IsVisible = false;
			// Hides this popup and opens the editor with the same LegionData.
			UIPanelManager.Open(EditorUI, false, mData);
		}

		void Confirm_Click()
		{
			// The comparison is against mData, not the saved mLegion fields.
			if(this.InfoTextbox.text != mData.Info || GetLegionTypeFromUI() != mData.Type)  {
				// 有資料調整
				NetworkManager.Instance.WriteSocket (
					string.Format("edit_legion_type_and_info [\"{0}\",\"{1}\"]", 
						(int)GetLegionTypeFromUI(), EscapeArg(this.InfoTextbox.text)));
			} 
			else {
				UIPanelManager.CloseLast();
			}
		}

		/// <summary>
		/// Same escaping as U_Search: backslashes first, then quotes; null is returned unchanged.
		/// </summary>
		static string EscapeArg(string value)
		{
			if (value == null) {
				return value;
			}
			return value.Replace ("\\", "\\\\").Replace ("\"", "\\\"");
		}

		void Refresh(LegionData legionData)
		{
			this.IsVisible = true;
			mSocketRunning = false;
			mData = legionData;
			this.NameTextbox.text = mLegionName = legionData.Name;
			this.TagTextbox.text = mLegionTag = legionData.Tag;
			this.InfoTextbox.text = mLegionInfo = legionData.Info;
			SetUILegionType(legionData.Type);
		}

		LegionType GetLegionTypeFromUI()
		{
			// Free wins when both Free and Verify are on. With neither on, the type is Closed.
			if (FreeCheckbox.isOn) {
				return LegionType.FreeJoin;
			}
			if(VerifyCheckbox.isOn) {
				return LegionType.RequireVerify;
			}
			return LegionType.Closed;
		}

		void SetUILegionType(LegionType type)
		{
			// Only the matching toggle is turned on. A type not listed here changes no toggle.
			switch (type) {
			case LegionType.FreeJoin:
				this.FreeCheckbox.isOn = true;
				break;
			case LegionType.RequireVerify:
				this.VerifyCheckbox.isOn = true;
				break;
			case LegionType.Closed:
				this.CloseCheckbox.isOn = true;
				break;
			}
		}
	}
}
