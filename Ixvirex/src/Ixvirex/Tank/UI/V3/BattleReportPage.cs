/*
 * Shows the player's loot battle reports, either the attack list or the defense list, which are
 * fetched and edited through socket commands. Open, DeleteReport and OnAllDeleteClick each show a
 * progress popup and send a request. Replies arrive through the Client events subscribed in Awake,
 * and each reply closes the popup. A successful reply rebuilds or edits the cached list for its
 * type, then OnPageReady redraws the tab chosen by mCurrentType. The panel becomes visible only in
 * OnPageReady, so a failed first fetch leaves the page hidden. The events are unsubscribed in
 * OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Ixvirex.Tank.UI.V3;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class BattleReportPage : MonoBehaviour
	{
		/// <summary>
		/// The numeric values are sent in commands and compared with the report type in replies.
		/// </summary>
		public enum ReportType
		{
			Attack = 1,
			Defense = 2,
		}

		[SerializeField]
		private CanvasGroup						m_SelfPanel;
		[SerializeField]
		private UGUIClipHelpper					m_Scroll;
		[SerializeField]
		private Button							m_AllDeleteBtn;
		[SerializeField]
		private Text							m_NoReportTip;

		/// <summary>
		/// Cached reports per tab. A fetch reply replaces them, and delete and clear replies edit
		/// them.
		/// </summary>
		private List<BattleReportData>			mAttackReportList = new List<BattleReportData>();
		private List<BattleReportData>			mDefenseReportList = new List<BattleReportData>();
		/// <summary>
		/// Chooses which cached list OnPageReady and delete replies work on, and which type
		/// delete-all sends.
		/// </summary>
		private ReportType						mCurrentType = ReportType.Attack;

		private void Awake()
		{
			m_AllDeleteBtn.onClick.AddListener(OnAllDeleteClick);
			Client.Instance.OnLootLog			+= Instance_OnLootLog;
			Client.Instance.OnLootLogDel		+= Instance_OnLootLogDel;
			Client.Instance.OnLootLogClear		+= Instance_OnLootLogClear;
		}

		private void OnDestroy()
		{
			m_AllDeleteBtn.onClick.RemoveListener(OnAllDeleteClick);
			Client.Instance.OnLootLog			-= Instance_OnLootLog;
			Client.Instance.OnLootLogDel		-= Instance_OnLootLogDel;
			Client.Instance.OnLootLogClear		-= Instance_OnLootLogClear;
		}

		public void Open(LootGameBattleReport.PageType type)
		{
			ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
			// Any page type other than Attack maps to Defense.
			mCurrentType = type == LootGameBattleReport.PageType.Attack ? ReportType.Attack : ReportType.Defense;
			// For example, opening the defense page sends "loot_log [2]".
			Socket.WriteSocket( string.Format("loot_log [{0}]", (int)mCurrentType));
		}

		public void Close()
		{
			Show(false);
		}

		private void Show( bool visible)
		{
			m_SelfPanel.alpha = visible ? 1 : 0;
			m_SelfPanel.interactable		= visible;
			m_SelfPanel.blocksRaycasts		= visible;
		}

		private void OnPageReady()
		{
			List<BattleReportData> list = ( mCurrentType == ReportType.Attack) ? mAttackReportList : mDefenseReportList;
			// The negated comparison sorts newest first: times 100, 300, 200 become 300, 200, 100.
			list.Sort( (BattleReportData a, BattleReportData b) => { return -a.ReportTime.CompareTo( b.ReportTime);});
			SetReport( list);
			Show(true);
			m_AllDeleteBtn.interactable		= list.Count > 0;
			m_NoReportTip.enabled			= ( list.Count == 0);
		}

		/// <summary>
		/// Cells come from virtualizing the list. The delete handler is assigned with "=", so
		/// redrawing never stacks callbacks, and cells without a BattleReportItem are skipped.
		/// </summary>
		private void SetReport( List<BattleReportData> list)
		{
			m_Scroll.Virtualize( list, true);
			for( int i = 0; i < m_Scroll.Cells.Count; i++)
			{
				BattleReportItem item = m_Scroll.Cells[i].GetComponent<BattleReportItem>();
				if( item != null)
				{
					item.onDeleteClick = DeleteReport;
				}
			}
		}

		private void DeleteReport(BattleReportData reportData)
		{
			// A null report sends no request.
			if( reportData == null)
				return;

			ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
			// The cached list is not changed here; only a successful Instance_OnLootLogDel reply
			// removes the entry.
			Socket.WriteSocket( string.Format("loot_log_del [{0}]", reportData.ReportId));
		}

		private void OnAllDeleteClick()
		{
			ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10);
			// Clears only the tab that is currently open.
			Socket.WriteSocket( string.Format("loot_log_clear [{0}]", (int)mCurrentType));
		}

		// socket callback
		void Instance_OnLootLog(int returnCode, int reportType, List<object> list, string errMsg)
		{
			// The popup is closed whether the request succeeded or not.
			ProcessUI.CloseUI();
			if (returnCode == 1)
			{
				// A type other than 1 or 2 updates neither list, but the current tab is still
				// redrawn.
				ReportType type = (ReportType)reportType;
				if (type == ReportType.Attack)
				{
					mAttackReportList.Clear();
					mAttackReportList		= BattleReportData.Parse( type, list);
				}
				else if (type == ReportType.Defense)
				{
					mDefenseReportList.Clear();
					mDefenseReportList		= BattleReportData.Parse( type, list);
				}
				OnPageReady();
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		void Instance_OnLootLogDel(int returnCode, string reportId, string errMsg)
		{
			ProcessUI.CloseUI();
			if (returnCode == 1)
			{
				// Searches only the current tab's list. If the id is not found, nothing is removed
				// and the page is redrawn unchanged.
				List<BattleReportData> list = ( mCurrentType == ReportType.Attack) ? mAttackReportList : mDefenseReportList;
				BattleReportData removeReport = list.Find( (BattleReportData r) => { return r.ReportId == reportId;});
				if( removeReport != null)
				{
					list.Remove( removeReport);
				}
				OnPageReady();
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		void Instance_OnLootLogClear(int returnCode, int reportType, string errMsg)
		{
			ProcessUI.CloseUI();
			if (returnCode == 1)
			{
				// Clears by the type in the reply, which may differ from the tab being redrawn.
				if (reportType == (int)ReportType.Attack)
				{
					mAttackReportList.Clear();
				}
				else if (reportType == (int)ReportType.Defense)
				{
					mDefenseReportList.Clear();
				}
				OnPageReady();
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}
	}

	/// <summary>
	/// One report entry, built from a server dictionary. Absent keys fall back to empty strings or
	/// 0.
	/// </summary>
	public class BattleReportData
	{
		public string						ReportId;
		public string						LooterName;
		public string						LooterLegion;
		public string						LootedName;
		public string						LootedLegion;
		public string						WinnerMessage;
		public int							LootScore;

		/// <summary>
		/// Seconds value read from "ctime". OnPageReady sorts by it.
		/// </summary>
		public int							ReportTime;
		public int							isLooterWin;
		public bool							isFriend;
		public BattleReportPage.ReportType	Type;

		public BattleReportData( BattleReportPage.ReportType type, Dictionary<string, object> dict )
		{
			Type							= type;
			ReportId						= Utility.GetStringValue( dict, "id", string.Empty  );
			WinnerMessage					= Utility.GetStringValue( dict, "win_msg", string.Empty  );
			LootScore						= Utility.GetIntValue( dict, "get_score", 0 );
			isLooterWin						= Utility.GetIntValue( dict, "win", 0 );
			// Only the value 1 counts as true; any other value, or a missing key, gives false.
			isFriend						= Utility.GetIntValue( dict, "is_def_friend", 0 ) == 1;
			ReportTime						= Utility.GetIntValue( dict, "ctime", 0 );

			List<object> atkName			= Utility.GetListValue( dict, "atk_name", null );
			// A name needs exactly two entries, legion first and name second. Any other shape
			// leaves both fields null.
			if( atkName != null &&  atkName.Count == 2)
			{
				LooterLegion				= Utility.GetStringValue( atkName, 0, string.Empty );
				LooterName					= Utility.GetStringValue( atkName, 1, string.Empty );
			}

			List<object> defName			= Utility.GetListValue( dict, "def_name", null );
			if( defName != null &&  defName.Count == 2)
			{
				LootedLegion				= Utility.GetStringValue( defName, 0, string.Empty );
				LootedName					= Utility.GetStringValue( defName, 1, string.Empty );
			}
		}

		/// <summary>
		/// Builds one entry per element, all tagged with the given type. A null input logs an error
		/// and returns an empty list, so callers never receive null.
		/// </summary>
		public static List<BattleReportData> Parse( BattleReportPage.ReportType type, List<object> objsList )
		{
			List<BattleReportData> list		= new List<BattleReportData>();
			if ( objsList != null)
			{
				for( int i = 0; i < objsList.Count; i++)
				{
					Dictionary<string, object>	dict	= objsList[i] as Dictionary<string, object>;
					list.Add( new BattleReportData( type, dict) );
				}
			}
			else
				global::DebugHelper.LogError(  "loot log as List<object> is null" );
			return list;
		}
	}
}
