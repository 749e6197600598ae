/*
 * Pops up a list of daily activity gifts, with a title and close backdrop that depend on whether
 * the list is shown as a reward. Open passes the list and the flag to UIPanelManager.Open, and
 * OpenPopUI reads them back from args[0] and args[1], so the two must agree on order and types.
 * OpenPopUI reuses a pool of gift items made from the prefab and adds more only when the list is
 * longer than the pool. ClosePopUI opens the level-up UI if it has pending reward data, and in
 * reward mode shows a progress UI and sends "daily_act" over the socket.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_DailyActGiftListPanel : UGUISingleton<U_DailyActGiftListPanel>, IPopPanel
    {
        [SerializeField]
        private Text m_Title;

        [SerializeField]
        private Button CloseBtn;

        [SerializeField]
        private GameObject m_GiftItemPerfab;

        [SerializeField]
        private RectTransform m_GiftListTrans;

        /// <summary>
        /// Kept from OpenPopUI so ClosePopUI knows whether to run the reward steps.
        /// </summary>
        private bool mIsReward;
        /// <summary>
        /// Pool of gift items. It only grows, and items beyond the current list stay hidden.
        /// </summary>
        private List<U_DailyActGiftItem> mGiftList;
        protected override void Awake()
        {
            base.Awake();
            CloseBtn.onClick.AddListener(CloseThisPage);
            mGiftList = new List<U_DailyActGiftItem>();
        }

        public void Open(List<DailyActRewardItem> list,bool isReward = false)
        {
            UIPanelManager.Open(U_DailyActGiftListPanel.Instance, false, list, isReward);
        }

        private void CloseThisPage()
        {
            // Closes whichever panel UIPanelManager opened last, which is expected to be this one.
            UIPanelManager.CloseLast();
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.DAILY_ACT_GIFTLIST_PANEL;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Both casts throw when the arguments are not a List<DailyActRewardItem> followed by a
            // bool.
            List<DailyActRewardItem> rewardList =   (List<DailyActRewardItem>)args[0];
            bool isReward = (bool)args[1];

            this.mIsReward = isReward;
            // Every pooled item is hidden first so leftovers from a longer earlier list disappear;
            // with 5 pooled items and 3 rewards, items 3 and 4 stay hidden.
            for (int i = 0; i < mGiftList.Count; i++)
            {
                Utility.SetActive(mGiftList[i], false);
            }

            string titleKey = mIsReward ? "misg101" : "mis017";
            m_Title.text = Localization2.GetLang(titleKey);
            // Reward mode darkens the close button backdrop to 60% black; otherwise the backdrop
            // is fully transparent.
            CloseBtn.image.color = mIsReward ? new Color(0, 0, 0, 0.6f) : new Color(0, 0, 0, 0f);
            for (int i = 0; i < rewardList.Count; i++)
            {
                U_DailyActGiftItem itemCache = null;

                if(mGiftList.Count > i)
                {
                    itemCache = mGiftList[i];
                }
                else
                {
                    itemCache = uGUITools.AddPrefab(m_GiftListTrans, m_GiftItemPerfab).GetComponent<U_DailyActGiftItem>();
                    mGiftList.Add(itemCache);
                }

                if (itemCache != null)
                {
                    Utility.SetActive(itemCache, true);
                    // Refresh may hide the item again when the gift id is empty or unknown.
                    itemCache.Refresh(rewardList[i].GiftId);
                }
                else
                {
                    DebugHelper.LogError("活曜獎勵 顯示禮物列 U_DailyActGiftList 出現問題", gameObject);
                }
            }
        }

        public void ClosePopUI()
        {
            IsVisible = false;

            // The level-up UI opens before the reward steps whenever NewLevelUpUI holds reward
            // data.
            if(NewLevelUpUI.RewardData != null)
            {
                NewLevelUpUI.OpenUI();
            }
            if (mIsReward)
            {
                // Reward mode shows the localized progress message and writes "daily_act" to the
                // socket each time the panel closes.
                ProcessUI.OpenUI(Localization2.Localize("inf182"), null, 10.0f);
                Socket.WriteSocket("daily_act");
            }
        }
    }
}
