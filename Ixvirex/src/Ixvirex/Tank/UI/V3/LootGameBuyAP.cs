/*
 * Popup for buying action points with gold. Initial creates or reactivates the singleton, fills
 * the rule text and the cost, and shows the buy button only while AP is below its maximum. The
 * button sends loot_buy_ap, and the client's OnLootBuyAP reply either closes the top panel or
 * shows the error.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameBuyAP : MonoSingleton<LootGameBuyAP>, IPopPanel
	{
		public Text Content;
		public Text Cost;
		public Button BuyBtn;

		public static void Initial(LootGameData data, RectTransform parent = null)
		{
			if (MonoSingleton<LootGameBuyAP>.Instance == null)
			{
				if (parent == null) parent = Lobby.Instance.UITop;
				uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameBuyAP"));
			}
			else
				Utility.SetActive(MonoSingleton<LootGameBuyAP>.Instance, true);

			MonoSingleton<LootGameBuyAP>.Instance.Content.text = string.Format(Localization2.GetLang("loot041"), data.APMax, data.GameAP, data.APRecoverSecondsPerPoint);
			Utility.SetActive(MonoSingleton<LootGameBuyAP>.Instance.BuyBtn, data.APNow < data.APMax);
			// Cost covers every missing point at once: GoldPerAP 10, APMax 5, APNow 2 gives 10 * 3
			// = 30.
			MonoSingleton<LootGameBuyAP>.Instance.Cost.text = (data.GoldPerAP * (data.APMax - data.APNow)).ToString();

			UIPanelManager.Open(MonoSingleton<LootGameBuyAP>.Instance, false);
		}

		void Start()
		{
			Client.Instance.OnLootBuyAP += Instance_OnLootBuyAP;
			BuyBtn.onClick.AddListener(() =>
			{
				Socket.WriteSocket("loot_buy_ap");
			});
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Client.Instance.OnLootBuyAP -= Instance_OnLootBuyAP;
		}

		void Instance_OnLootBuyAP(int returnCode, int currentAP, string errMsg)
		{
			// The client event fires even while this popup is hidden; without the check a reply
			// could close whatever panel is on top.
			if (!gameObject.activeInHierarchy) return;

			// Code 1 means the purchase went through; CloseLast closes the most recently opened
			// panel.
			if (returnCode == 1)
			{
				UIPanelManager.CloseLast();
			}
			else
			{
				LobbyAlertUI.AddSocketError(errMsg);
			}
		}

		public UIEnum.UI UID { get { return UIEnum.UI.LOOT_GAME_BUY_AP; } }
		public void OpenPopUI(bool isPush, params object[] args)
		{
			gameObject.SetActive(true);
		}

		public void ClosePopUI()
		{
			gameObject.SetActive(false);
		}
	}
}
