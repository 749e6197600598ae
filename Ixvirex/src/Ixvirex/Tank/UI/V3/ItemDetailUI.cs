/*
 * Shows a popup with a text message above the lobby, creating it from a prefab when needed. OpenUI
 * loads the prefab under the lobby's top layer if no singleton instance exists. It then hands the
 * message to UIPanelManager, which reaches OpenPopUI with the message as its first argument.
 * Opening moves the panel to the front, enables its canvas and raycasting, and turns on the lobby
 * blocker. Clicking the background closes the most recently opened panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class ItemDetailUI : MonoSingleton<ItemDetailUI>, IPopPanel
	{
		[SerializeField]
		private Canvas m_Canvas;

		[SerializeField]
		private GraphicRaycasterEx m_GraphicEx;

		[SerializeField]
		private RectTransform m_SelfPanel;

		[SerializeField]
		private Button m_Background;

		[SerializeField]
		private Text m_Message;

		public UIEnum.UI UID
		{
			get { return UIEnum.UI.ITEM_DETAIL; }
		}

		public void OpenPopUI(bool isPush, params object[] args)
		{
			// Needs at least one argument; a first argument that is not a string becomes null
			// through the as cast.
			string eMessage = args[0] as string;
			AsLastSibling();
			ShowUI(true);
			ItemDetailUI.Instance.SetMessage(eMessage);
		}

		public void ClosePopUI()
		{
			ShowUI(false);
		}

		protected override void Awake()
		{
			base.Awake();
			m_Background.onClick.AddListener(CloseUI);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_Background.onClick.RemoveListener(CloseUI);
		}

		private static bool CreateInstance()
		{
			GameObject clone_obj = Resources.Load("Prefab/Lobby3/ItemDetailUI", typeof(GameObject)) as GameObject;
			if (null == clone_obj)
			{
				return false;
			}
			RectTransform loby_panel = MonoSingleton<Lobby>.Instance.UITop;
			if (null != loby_panel)
			{
				GameObject clone = loby_panel.AddPrefab(clone_obj);
				if (clone == null)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public static void OpenUI(string message)
		{
			if (null == ItemDetailUI.Instance)
			{
				ItemDetailUI.CreateInstance();
			}
			if (null != ItemDetailUI.Instance)
			{
				UIPanelManager.Open(ItemDetailUI.Instance, false, message);
			}
		}

		private void AsLastSibling()
		{
			m_SelfPanel.SetAsLastSibling();
		}

		private void SetMessage(string message)
		{
			m_Message.text = message;
		}

		public void CloseUI()
		{
			UIPanelManager.CloseLast();
		}

		private void ShowUI(bool isShow)
		{
			m_Canvas.enabled = isShow;
			m_GraphicEx.handleRaycast = isShow;
			Lobby2Blocker.SetBlocker(isShow);
		}

		private void SetParent(GameObject parent)
		{
			m_SelfPanel.SetParent(parent.transform);
			m_SelfPanel.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// Returns the inbox message with an "i" appended, or an empty string for an unknown gift
		/// ID.
		/// </summary>
		public static string GetGiftInfoMsg(string giftId)
		{
			if (GameDataDownloader.InboxData.ContainsKey(giftId))
			{
				return GameDataDownloader.InboxData[giftId].Msg + "i";
			}
			return string.Empty;
		}
	}
}
