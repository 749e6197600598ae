/*
 * Renders one friend row in a virtualized loot-game friend list. The scroller calls
 * OnScrollPanelItemVirtualize with the backing LootGameFriend, and the row stores it and redraws
 * the name, score, driver image, cooldown and buttons from it. The static Attack flag is shared by
 * every row: when it is set, a row whose friend is cooling down fades to half alpha, cannot show
 * the confirm button, and offers a paid cooldown reset instead. Selecting a row updates all
 * sibling cells so that only one shows the selected mark, then reports the choice to the parent
 * LootGameChooseFriend. The reply to a reset request arrives through
 * Client.Instance.OnLootBuyFriendCD, which the row subscribes to in Start and releases in
 * OnDestroy.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using System.Collections.Generic;
    using UnityEngine.UI;


    public class LootGameFriendItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {

        //可用來切換是否為攻擊模式, 在此模式下, 無法選擇CD中的玩家
        public static bool Attack = false;

        public Button SelectBtn;
        public Image SelectedImage;

        public Button DriverBtn;
        public Image Driver;
        public Image DriverFrame;

        public Text Name;
        public Text BattlePoint;

        public GameObject InUseIcon;
        public GameObject InUseText;

        public CountdownText CoolDownCountdown;
        public Button ConfirmBtn;
        public Text ConfirmBtnText;

        public Button ResetCDBtn;
        public Text ResetCostText;

        public List<Graphic> GrayElements;

        /// <summary>
        /// Null until the first Refresh(friend, attack). The driver and reset buttons check it
        /// before sending, and Refresh() logs an error and returns while it is still null.
        /// </summary>
        public LootGameFriend Friend { get; private set; }

        public int VirtualScrollItemIndex { get; set; }

        void Start()
        {
            SelectBtn.onClick.AddListener(() => { SelectBtn_Click(); });

            DriverBtn.onClick.AddListener(() =>
            {
                if (Friend != null)
                {
                    SoundMgr.ClickSound();
                    // Asks the server for this friend's details, keyed by MUID, sent as a quoted
                    // one-element array.
                    Socket.WriteSocket(string.Format("loot_player_detail [\"{0}\"]", Friend.MUID));
                }
            });
            ConfirmBtn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                // The chooser is found through the parent hierarchy, so the row must sit under a
                // LootGameChooseFriend.
                GetComponentInParent<LootGameChooseFriend>().ConfirmFriend(Friend);

                // While the tutorial guide is running, confirming reports step 1103 as finished.
                if (TeachManager.Guideing) { TeachManager.StepEndGoNext(1103); }
            });
            ResetCDBtn.onClick.AddListener(() =>
            {
                if (Friend != null)
                {
                    SoundMgr.ClickSound();
                    // The price shown for this is friend.Gold, and the server's answer comes back
                    // through Instance_OnLootBuyFriendCD.
                    Socket.WriteSocket(string.Format("loot_buy_friend_cd [\"{0}\"]", Friend.MUID));
                }
            });

            Client.Instance.OnLootBuyFriendCD += Instance_OnLootBuyFriendCD;
        }

        void OnDestroy()
        {
            Client.Instance.OnLootBuyFriendCD -= Instance_OnLootBuyFriendCD;
        }

        /// <summary>
        /// Every row receives every reply, so the MUID check keeps only the row showing that
        /// friend. A return code of 1 zeroes the cooldown and redraws the row, which hides the
        /// countdown and the reset button; any other code shows errMsg.
        /// </summary>
        void Instance_OnLootBuyFriendCD(int returnCode, string muid, string errMsg)
        {
            if (Friend != null && Friend.MUID == muid)
            {
                if (returnCode == 1)
                {
                    Friend.SetCountDown(0);
                    Refresh();
                }
                else
                {
                    LobbyAlertUI.AddSocketError(errMsg);
                }
            }
        }


        /// <summary>
        /// playSFX lets callers select a row silently. Every cell held by FriendScrollRect is
        /// updated, not just this one: each cell's fade is recomputed from its own friend, only
        /// this row keeps SelectedImage, and only this row gets ConfirmBtn, unless attack mode is
        /// on and its friend is cooling down.
        /// </summary>
        public void SelectBtn_Click(bool playSFX = true)
        {
            if (playSFX)
            {
                SoundMgr.ClickSound();
            }
            var choose = GetComponentInParent<LootGameChooseFriend>();
            foreach (var obj in choose.FriendScrollRect.Cells)
            {
                var friendItem = obj.GetComponent<LootGameFriendItem>();
                friendItem.GrayElements.ForEach(e => { e.CrossFadeAlpha(Attack && friendItem.Friend.InCoolDown ? 0.5f : 1.0f, 0.01f, true); });
                Utility.SetActive(friendItem.SelectedImage, friendItem == this);
                Utility.SetActive(friendItem.ConfirmBtn, friendItem == this && (!Attack || !friendItem.Friend.InCoolDown));
            }
            choose.SelectFriend(Friend);
        }

        public void Refresh()
        {
            if (Friend == null)
            {
                DebugHelper.LogError("LootGameFriend non exists");
                return;
            }
            Refresh(Friend, Attack);
        }

        /// <summary>
        /// Stores friend and then redraws everything from it. attack is passed in rather than read
        /// from Attack. The selection marks are found by comparing friend with
        /// LootGameChooseFriend.Instance.Selected by reference, which restores them when a tile is
        /// reused.
        /// </summary>
        public void Refresh(LootGameFriend friend, bool attack)
        {
            Friend = friend;
            // The fade goes to 0.5 for a cooling-down friend in attack mode and to 1 otherwise,
            // over 0.01 seconds, ignoring time scale.
            GrayElements.ForEach(e => { e.CrossFadeAlpha(attack && friend.InCoolDown ? 0.5f : 1.0f, 0.01f, true); });

            Utility.SetActive(SelectedImage, friend == LootGameChooseFriend.Instance.Selected);
            Utility.SetActive(ConfirmBtn, friend == LootGameChooseFriend.Instance.Selected && (!attack || !friend.InCoolDown));

            // In attack mode the confirm label is loot066. Otherwise it is loot104 when this
            // friend's Name matches the defence friend in LootGameInfo, and loot031 for any other
            // friend.
            if (attack)
            {
                ConfirmBtnText.text = Localization2.GetLang("loot066");
            }
            else
            {
                ConfirmBtnText.text = Localization2.GetLang(friend.Name == LootGame.Instance.LootGameInfo.DefenceFriendName ? "loot104" : "loot031");
            }

            LootGame.LoadDriverImage(this.Driver, DriverFrame, friend.DriverImageId);

            Name.text = friend.NameWithTag;
            BattlePoint.text = friend.Score.ToString();

            Utility.SetActive(CoolDownCountdown, friend.InCoolDown);
            if (friend.InCoolDown)
            {
                // When the countdown ends, the row switches to its ready look without a full
                // Refresh: it fades back to full alpha, hides the reset button and the in-use
                // marks, and shows confirm only if Friend, read at that moment, is still the
                // selected one.
                CoolDownCountdown.Countdown(friend.CoolDown, () => {
                    GrayElements.ForEach(e => { e.CrossFadeAlpha(1.0f, 0.01f, true); });
                    Utility.SetActive(ResetCDBtn, false);
                    if (Friend == LootGameChooseFriend.Instance.Selected)
                    {
                        Utility.SetActive(ConfirmBtn, true);
                    }
                    InUseIcon.SetActive(false);
                    InUseText.SetActive(false);
                }, string.Empty);
            }
            // The reset button appears only in attack mode during cooldown. Outside attack mode,
            // the same cooldown shows as the in-use icon and text instead.
            Utility.SetActive(ResetCDBtn, attack && friend.InCoolDown);
            ResetCostText.text = Friend.Gold.ToString();

            InUseIcon.SetActive(!attack && friend.InCoolDown);
            InUseText.SetActive(!attack && friend.InCoolDown);
        }

        /// <summary>
        /// Called by the virtual scroller when this tile is bound to a list item, and uses the
        /// shared Attack flag.
        /// </summary>
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            Refresh(backingListItem as LootGameFriend, Attack);
        }
    }
}
