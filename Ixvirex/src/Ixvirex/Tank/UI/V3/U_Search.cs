/*
 * Legion search panel with three request paths over the socket: a recommended list, a keyword
 * search that pages in more rows while scrolling, and a fetch of one legion by id. Requests go out
 * through NetworkManager.WriteSocket. Replies arrive through Client.Instance events, subscribed in
 * Awake and removed in OnDestroy. mLegionData is the list the scroll panel virtualizes. A search
 * reply at offset 0 rebuilds it, padded with empty LegionData up to the total count, and later
 * pages overwrite those slots in place. The sort buttons are shown for recommended results and
 * hidden by search replies.
 */
using Ixvirex.Networking;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class U_Search:UGUIContainer
	{
		public InputField SearchTextbox;
		public Button SearchBtn;
		public Text TipLabel;
		public Button OrderByScore;
		public Button OrderByNumber;
		public CanvasGroup OrderByScoreC;
		public CanvasGroup OrderByNumberC;
		public UGUIClipHelpper ScrollPanel;
		public UGUIContainer SearchPanel;
		public U_LegionSearchDetailUI DetailUI;

		/// <summary>
		/// Server-reported total for the current search. UpdateItemIndex stops paging once the
		/// requested count reaches it.
		/// </summary>
		int mTotalDataCount = 100;
		/// <summary>
		/// Page size used both for the first search request and for each scroll request.
		/// </summary>
		int mDataCountPerRequest = 25;

		string mSearchKeyword;
		int mRequestedDataCount;	// 已請求的搜尋數據量
		int mScrollItemIndex;		// 滾輪當前索引
		bool mRequestDataOnScroll;	// 滾輪觸發塞選資料

		List<LegionData> mLegionData;

		public bool ShowRecommendLegion = true;

		/// <summary>
		/// Each flag gives the direction of the next click on its button. Clicking one button
		/// resets the other, so that button's next click sorts descending again.
		/// </summary>
		bool mByScore;
		bool mByNumber;

		protected override void Awake ()
		{
			base.Awake ();
			this.mLegionData = new List<LegionData> ();
			this.SearchBtn.onClick.AddListener (SearchBtn_Click);
			this.OrderByScore.onClick.AddListener (OrderByScore_Click);
			this.OrderByNumber.onClick.AddListener (OrderByNumber_Click);
			Client.Instance.OnRecommendLegion += Instance_OnRecommendLegion;
			Client.Instance.OnSearchLegion += Instance_OnSearchLegion;
			Client.Instance.OnGetLegionById += Instance_OnGetLegionById;
		}

		void OrderByNumber_Click()
		{
			// Full legions (Number not below Max) are dropped before sorting. The filtered list
			// replaces mLegionData, so they stay gone until new data arrives. Ties are broken by
			// Id.
			var list = mLegionData.Where (d => d.Number < d.Max);
			if (mByNumber) {
				list = list.OrderBy (i => i.Number).ThenBy(i => i.Id);
			} else {
				list = list.OrderByDescending(i => i.Number).ThenBy(i => i.Id);
			}

			mByNumber = !mByNumber;
			// The arrow sits at 0° when the next click sorts ascending and at 180° when it sorts
			// descending. The active button is drawn at full alpha and the other at half.
			this.OrderByNumber.transform.localRotation = Quaternion.Euler (mByNumber ? Vector3.zero : Vector3.forward * 180);
			this.OrderByNumberC.alpha = 1f;
			this.OrderByScoreC.alpha = 0.5f;
			mByScore = false;

			mLegionData = list.ToList ();
			Utility.SetActive (this.ScrollPanel, true);
			this.ScrollPanel.Virtualize (mLegionData, true);
		}

		/// <summary>
		/// Same flow as OrderByNumber_Click, keyed on Score.
		/// </summary>
		void OrderByScore_Click()
		{
			var list = mLegionData.Where (d => d.Number < d.Max);
			if (mByScore) {
				list = list.OrderBy (i => i.Score).ThenBy(i => i.Id);
			} else {
				list = list.OrderByDescending(i => i.Score).ThenBy(i => i.Id);
			}

			mByScore = !mByScore;
			this.OrderByScore.transform.localRotation = Quaternion.Euler (mByScore ? Vector3.zero : Vector3.forward * 180);
			this.OrderByScoreC.alpha = 1f;
			mByNumber = false;
			this.OrderByNumberC.alpha = 0.5f;

			mLegionData = list.ToList ();
			Utility.SetActive (this.ScrollPanel, true);
			this.ScrollPanel.Virtualize (mLegionData, true);
		}

		void OnDestroy()
		{
			Client.Instance.OnRecommendLegion -= Instance_OnRecommendLegion;
			Client.Instance.OnSearchLegion -= Instance_OnSearchLegion;
			Client.Instance.OnGetLegionById -= Instance_OnGetLegionById;
		}

		void Instance_OnRecommendLegion(int returnCode, int legionStatus, object[] datas, string errMsg)
		{
			// Replies that arrive while U_Legion is on another page are dropped without touching
			// this panel.
			if (UGUISingleton<U_Legion>.Instance.CurrentPageType != U_Legion.PageType.Serach)
				return;
			mByScore = mByNumber = false;
			this.OrderByScoreC.alpha = this.OrderByNumberC.alpha = 0.5f;
			Utility.SetActive (this.OrderByScore, true);
			Utility.SetActive (this.OrderByNumber, true);
			// Recommended lists are not paged, so scrolling must not send search requests.
			mRequestDataOnScroll = false;
			if (returnCode == 1) {
				mLegionData = LegionData.Convert (datas);
				Utility.SetActive (this.ScrollPanel, true);
				this.ScrollPanel.Virtualize (mLegionData, true);
				UGUISingleton<U_Legion>.Instance.LegionStatus = (LegionStatus)legionStatus;
			} 
			else {
				LobbyAlertUI.AddSocketError (errMsg);
			}
			// The tip text is set whether or not the request succeeded.
			this.TipLabel.text = dfGuiTools.GetLang ("lgn031");
		}

		/// <summary>
		/// Handles both the first page (offset 0) and later pages. Scroll paging is switched on
		/// even when returnCode is not 1, and failures raise no alert here.
		/// </summary>
		void Instance_OnSearchLegion(int returnCode, string keyword, int offset, int totalCount, object[] data, string errMsg)
		{
			mByScore = mByNumber = false;
			this.OrderByScoreC.alpha = this.OrderByNumberC.alpha = 0.5f;
			Utility.SetActive (this.OrderByScore, false);
			Utility.SetActive (this.OrderByNumber, false);
			mRequestDataOnScroll = true;
			if (returnCode == 1) {
				mSearchKeyword = keyword;
				mTotalDataCount = totalCount;

				this.TipLabel.text = string.Format (dfGuiTools.GetLang ("lgn034"), keyword, totalCount);

				// offset 資料起始索引
				if (offset == 0) {
					mLegionData.Clear ();
					// 避免 count 為 0 但仍有資料 (由於 C# 如果傳入 object[] 為 null, 就變成只要一個參數)
					if(data != null) {
						// Counts what actually arrived as already requested. For example, 25 rows
						// from the first request make mRequestedDataCount 25.
						mRequestedDataCount = data.Length;
						mLegionData.AddRange(LegionData.Convert (data));
					}
					// 如果回應資料數量不等於請求數量, 回填 LegionData() 維持數量
					for (int i = 0, max = totalCount - mLegionData.Count; i < max; i++) {
						mLegionData.Add (new LegionData());
					}
					Utility.SetActive (this.ScrollPanel, true);
					// With zero results Virtualize clears the previous rows.
					this.ScrollPanel.Virtualize (mLegionData, true);
				} 
				// 塞選數據
				else {
					// forData 對應 mLegionData 起始索引
					for (int i = 0; i < data.Length; i++) {
						// 防止後端多傳入資料
						if (offset >= mLegionData.Count) {
							break;
						}
						// Page rows overwrite placeholders starting at offset. Offset 25 with 25
						// rows fills slots 25–49, and rows past the end of the list are ignored.
						mLegionData [offset].Update (data [i]);
						offset++;
					}
				}
			}
		}

		void Instance_OnGetLegionById(int returnCode, object data, string errMsg)
		{
			if (returnCode == 1) {
				// The search panel is hidden and the detail panel opened with the single returned
				// legion.
				this.SearchPanel.IsVisible = false;
				UIPanelManager.Open (this.DetailUI, false);
				this.DetailUI.Refresh(new LegionData(data));
			} 
			else {
				LobbyAlertUI.AddSocketError (errMsg);
			}
		}

		public override void Hide()
		{
			// SearchPanel visibility follows this panel in both Hide and Show.
			this.SearchPanel.IsVisible = false;
			base.Hide ();
		}

		public override void Show ()
		{
			base.Show ();
			this.SearchPanel.IsVisible = true;
		}

		/// <summary>
		/// 推薦列表
		/// </summary>
		public void RequestRecommendLegion()
		{
			// The textbox is cleared and ShowRecommendLegion turned off before sending. The reply
			// comes back through Instance_OnRecommendLegion.
			Debug.Log("RequestRecommendLegion");
			this.SearchPanel.IsVisible = true;
			this.ShowRecommendLegion = false;
			this.SearchTextbox.text = string.Empty;
			NetworkManager.Instance.WriteSocket ("recommend_legion");
		}

		public void UpdateItemIndex(int index)
		{
			// 當目前不為搜尋畫面不更新
			if (!IsVisible || !mRequestDataOnScroll) {
				return;
			}
			// 滾輪單向滑動
			mScrollItemIndex = Mathf.Max (mScrollItemIndex, index);

			// A page is requested when fewer than 5 requested rows remain past the furthest index
			// and the total is not yet reached. For example, 25 requested and index 21 leave 4, so
			// offset 25 with count 25 is sent and the count becomes 50. Adding to the count before
			// the reply stops repeated scroll events from asking for the same page again.
			if ( (mRequestedDataCount - mScrollItemIndex) < 5 && 
				mRequestedDataCount < mTotalDataCount ) {

				NetworkManager.Instance.WriteSocket(Socket.CombineString(
					"search_legion", mSearchKeyword, mRequestedDataCount.ToString(), mDataCountPerRequest.ToString()));

				mRequestedDataCount += mDataCountPerRequest;
			}
		}

		void SearchBtn_Click()
		{
			SoundMgr.ClickSound ();
			// Blocks scroll requests until the reply to this search turns paging back on.
			mRequestDataOnScroll = false;
			// A blank or whitespace-only keyword raises the lgn033 alert instead of sending.
			if (string.IsNullOrEmpty (this.SearchTextbox.text.Trim ())) {
				LobbyAlertUI.AddSocketError ("lgn033");
			}
			else {
				// Paging restarts at offset 0, so the reply takes the rebuild branch.
				mRequestedDataCount = 0;
				mScrollItemIndex = 0;
				NetworkManager.Instance.WriteSocket(
					string.Format(
						"search_legion [\"{0}\",\"{1}\",\"{2}\"]"
						, EscapeArg(this.SearchTextbox.text.Trim())
						, mRequestedDataCount, mDataCountPerRequest
					)
				);
			}
		}

		/// <summary>
		/// Backslashes are escaped before quotes so that the backslashes added for quotes are not
		/// doubled. For example, say "hi" becomes say \"hi\". Null is returned unchanged.
		/// </summary>
		static string EscapeArg(string value)
		{
			if (value == null) {
				return value;
			}
			return value.Replace ("\\", "\\\\").Replace ("\"", "\\\"");
		}

		public void Detail(LegionData data)
		{
			// The reply to this request arrives in Instance_OnGetLegionById. The id is inserted
			// without escaping.
			NetworkManager.Instance.WriteSocket (
				string.Format("get_legion_by_id [\"{0}\"]"
					, data.Id
				)
			);
		}
	}
}
