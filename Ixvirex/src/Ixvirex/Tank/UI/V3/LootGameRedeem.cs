/*
 * Runs the crystal exchange panel. Initial creates or reactivates the singleton, opens it through
 * UIPanelManager and sends a loot_store_info request. Server replies come back through Client
 * events that are attached in Start and detached in OnDestroy. A successful store reply fills the
 * virtualized list and the balance, and it can schedule a later re-request through a coroutine. An
 * exchange reply shows a reward popup or a socket error, then updates the balance.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI;

    /// <summary>
    /// Crystal shop; its list and balance are refreshed only from loot_store_info replies.
    /// </summary>
    public class LootGameRedeem : MonoSingleton<LootGameRedeem>, IPopPanel
    {

        public LootGameAPCountdown APCountdown;
        public Text Crystal;
        public UGUIClipHelpper ScrollRect;

        /// <summary>
        /// Written by both the store-info and exchange handlers, so it always holds the last
        /// balance the server sent.
        /// </summary>
        public int CurrentCrystal { get; private set; }

        public static void Initial(RectTransform parent)
        {
            if (MonoSingleton<LootGameRedeem>.Instance == null)
            {
                uGUITools.AddPrefab(parent, Resources.Load<GameObject>("Prefab/Lobby3/LootGame/LootGameRedeem"));
            }
            else
            {
                Utility.SetActive(MonoSingleton<LootGameRedeem>.Instance, true);
            }
            // On the first open this assumes AddPrefab has already set Instance; otherwise the
            // Open call and the RequestData call below would get null.
            UIPanelManager.Open(MonoSingleton<LootGameRedeem>.Instance);
            // Requested on every open so the balance and stock are current.
            MonoSingleton<LootGameRedeem>.Instance.RequestData();
        }

        void Start()
        {
            // Handlers are attached in Start rather than Awake, so they run only once the object
            // has gone through its first frame.
            Client.Instance.OnLootStoreInfo += Instance_OnLootStoreInfo;
            Client.Instance.OnLootExchangeItem += Instance_OnLootExchangeItem;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnLootStoreInfo -= Instance_OnLootStoreInfo;
            Client.Instance.OnLootExchangeItem -= Instance_OnLootExchangeItem;
        }

        void Instance_OnLootStoreInfo(int returnCode, int crystal, List<object> list, string errMsg)
        {
            if (returnCode == 1)
            {
                // Cancels any earlier delayed re-request so only the latest list schedules one.
                StopAllCoroutines();
                bool isWaiting;
                System.DateTime time;
                // The parser reports through isWaiting whether any item is waiting, and time is
                // only used when isWaiting is true.
                var redeems = LootGameRedeemData.Parse(list, out isWaiting, out time);
                ScrollRect.Virtualize(redeems, true);
                CurrentCrystal = crystal;
                Crystal.text = crystal.ToString();



                // When an item is waiting, the list is fetched again at the time the parser
                // returned.
                if (isWaiting)
                {
                    // The coroutine runs on this MonoBehaviour, so deactivating the panel in
                    // ClosePopUI stops a pending re-request.
                    StartCoroutine(DelayUpdateItmeFromSocket(time));
                }
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                DebugHelper.LogError(errMsg);
            }
        }

        void Instance_OnLootExchangeItem(int returnCode, string itemId, int remainCrystal, string errMsg)
        {
            if (returnCode == 1)
            {
                U_RewardUI.Open(null, Localization2.GetLang("loot094"));
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);

            }
            // The balance is updated even on failure, using whatever remaining value the server
            // sent.
            CurrentCrystal = remainCrystal;
            Crystal.text = remainCrystal.ToString();
        }

        IEnumerator DelayUpdateItmeFromSocket(System.DateTime t)
        {
            // For example, a time 30 seconds ahead gives 30.0, so the coroutine waits 30 seconds
            // and then sends one request.
            var time = (t - System.DateTime.Now).TotalSeconds;
            // A time already passed skips the re-request.
            if (time > 0)
            {
                yield return new WaitForSeconds((float)time);
                Socket.WriteSocket("loot_store_info");
            }
        }

        void RequestData()
        {
            Socket.WriteSocket("loot_store_info");
        }


        #region IPopPanel

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.LOOT_GAME_REDEEM;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            this.gameObject.SetActive(true);
            // Without loot game info the AP countdown keeps whatever it last showed.
            if (LootGame.Instance != null && LootGame.Instance.LootGameInfo != null)
            {
                APCountdown.Refresh(LootGame.Instance.LootGameInfo);
            }


        }

        public void ClosePopUI()
        {

            this.gameObject.SetActive(false);

        }

        #endregion
    }
}
