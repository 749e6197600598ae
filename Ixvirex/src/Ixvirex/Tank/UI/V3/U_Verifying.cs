/*
 * Shows a legion application awaiting approval. Refresh stores the legion id and starts a
 * countdown. When the countdown ends and the panel is visible, it sends get_legion_info. Cancel
 * sends cancel_legion_apply with the id, and a successful reply makes the parent U_Legion re-run
 * its info handler. A legion-channel Join chat for the stored id under this player's nickname
 * either refreshes at once or, when the panel is hidden, tells DetailUI to request data on show.
 */
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class U_Verifying:UGUIContainer
	{
		public Text Info;
		public CountdownText Countdown;
		public Button CancelBtn;

		string mId;

		void Start()
		{
			CancelBtn.onClick.AddListener(CancelBtn_Click);
			Client.Instance.OnCancelLegionApply += Instance_OnCancelLegionApply;
			Client.Instance.OnChannelInfo += Instance_OnChannelInfo;
		}

		void OnDestroy()
		{
			Client.Instance.OnCancelLegionApply -= Instance_OnCancelLegionApply;
			Client.Instance.OnChannelInfo -= Instance_OnChannelInfo;
		}

		void Instance_OnCancelLegionApply(int returnCode, string errMsg)
		{
			if (returnCode == 1) {
				GetComponentInParent<U_Legion>().Instance_OnGetLegionInfo(1, null, null);
			} else {
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		void Instance_OnChannelInfo(ChatVO chat)
		{
			// 已申請成功, 等待批准時
			if(chat.ChatChannel == Channel.Legion &&
				mId == chat.Uid &&
				chat.ChatCmdKey == ChatVO.CmdKey.Join && 
				chat.NickName == Client.Instance.SessionInfo.Nickname ){
				// 回至列表, 觸發重新指令
				if(this.IsVisible) {
					NetworkManager.Instance.WriteSocket("get_legion_info");
				}
				else {
					UGUISingleton<U_Legion>.Instance.DetailUI.RequestDataOnShow = true;
				}
			}
		}

		void CancelBtn_Click()
		{
			SoundMgr.ClickSound();
			NetworkManager.Instance.WriteSocket (
				string.Format("cancel_legion_apply [\"{0}\"]"
					, mId)
			);
		}

		/// <summary>
		/// 由外部啟動
		/// </summary>
		/// <param name="legionData">Legion data.</param>
		public void Refresh(LegionData legionData)
		{
			this.IsVisible = true;
			mId = legionData.Id;
			this.Info.text = string.Format(
				dfGuiTools.GetLang("lgn013"), legionData.Name
			);
			this.Countdown.Countdown(
				(int)(legionData.Time - Time.realtimeSinceStartup),
				() => {
					if(this.IsVisible) {
						NetworkManager.Instance.WriteSocket("get_legion_info");
					}
				}
			);
		}
	}
}
