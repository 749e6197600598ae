/*
 * Binds one friend-list tile from a FriendData entry: the name with an optional legion tag, the
 * message, country and level sprites, the tank icon and an online status line. The static
 * SetStatus overload turns a status and a last-play timestamp into the online marker and a
 * localized text, and it can be called without a tile. The option button forwards the bound friend
 * and its RectTransform through OptionBtnCallback, and forwards its deselect event through
 * OnDeselect. The owning page assigns both callbacks.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UObject = UnityEngine.Object;
    using UGUI = UnityEngine.UI;



    public class FriendListitem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        [SerializeField] private UGUI.Text m_Nickname;
        [SerializeField] private UGUI.Text m_Message;
        [SerializeField] private UGUI.Text m_Status;
        [SerializeField] private UGUI.Image m_Country;
        [SerializeField] private UGUI.Image m_Rank;
        [SerializeField] private UGUI.Image m_Online;
        [SerializeField] private UGUI.RawImage m_TankImage;
        [SerializeField] private UGUI.Button m_OptionBtn;

        private FriendData mFriendData = null;

        public Action<FriendData, RectTransform> OptionBtnCallback = null;
        public Action OnDeselect = null;



        #region IUGUIVirtualScrollingTile
        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            mFriendData = backingListItem as FriendData;

            if (mFriendData == null)
                return;



            string nickName;
            // Without a legion only the bare nickname shows; otherwise the name reads as "[Legion]
            // Nick".
            if (string.IsNullOrEmpty(mFriendData.LegionName))
                nickName = mFriendData.Nickname;
            else
                nickName = string.Format("[{0}] {1}", mFriendData.LegionName, mFriendData.Nickname);

            m_Nickname.text = nickName;
            m_Message.text = mFriendData.Message;

            UGUISpriteTool.ChangerSprite(m_Country, mFriendData.Country);
            UGUISpriteTool.ChangerSprite(m_Rank, "lv_" + mFriendData.Level.ToString("00"));
            m_Rank.SetNativeSize();

            // The tank icon for EquipTank is loaded at a size of 120 by 120.
            uGUITools.UGuiLoadingIcon(m_TankImage, mFriendData.EquipTank, new Vector2(120, 120));



            // The integer is cast straight to FriendStatus. A value matching no handled status
            // falls to the default branch, where GetStatusText returns "Error".
            SetStatus((FriendStatus)mFriendData.Status, mFriendData.LastPlay);
        }
        #endregion



        #region Mono
        private void Awake()
        {
            m_OptionBtn.onClick.AddListener(OnOptionClick);
            // Deselect is hooked through EventTriggerListener on the button's GameObject, because
            // Button.onClick reports only clicks.
            EventTriggerListener.Get(m_OptionBtn.gameObject).onDeselect = OnOptionDeselect;
        }
        private void OnDestroy()
        {
            m_OptionBtn.onClick.RemoveListener(OnOptionClick);
        }
        #endregion

        private void SetStatus(FriendStatus status, int lastTime)
        {
            SetStatus(status, lastTime, m_Online, m_Status);
        }

        public static void SetStatus(FriendStatus status, int lastTime, UGUI.Image online, UGUI.Text statusText)
        {
            // The marker shows for every status except Offline.
            online.enabled = status != FriendStatus.Offline;

            switch (status)
            {
                case FriendStatus.Offline:
                {
                    DateTime LastPlayTime = Utility.GetDateTime(lastTime).ToLocalTime();
                    // Both times are in local time, so the gap is the elapsed time since the last
                    // play.
                    TimeSpan TimeGap_Online = DateTime.Now.ToLocalTime() - LastPlayTime;

                    // Whole days take priority over hours. A 50-hour gap shows F10021 with 2, a
                    // 5.5-hour gap shows F10022 with 5, and any gap under an hour shows F10022
                    // with 1.
                    if (UnityEngine.Mathf.FloorToInt((float)TimeGap_Online.TotalDays) > 0)
                    {
                        int RecordDays = UnityEngine.Mathf.FloorToInt((float)TimeGap_Online.TotalDays);
                        statusText.text = string.Format(Localization2.Localize("F10021"), RecordDays);
                    }
                    else if (UnityEngine.Mathf.FloorToInt((float)TimeGap_Online.TotalHours) > 0)
                    {
                        int RecordHours = UnityEngine.Mathf.FloorToInt((float)TimeGap_Online.TotalHours);
                        statusText.text = string.Format(Localization2.Localize("F10022"), RecordHours);
                    }
                    else
                    {
                        int RecordSec = 1;
                        statusText.text = string.Format(Localization2.Localize("F10022"), RecordSec);
                    }
                    break;
                }
                default:
                    statusText.text = GetStatusText(status); break;
            }

        }

        private static string GetStatusText(FriendStatus status)
        {
            // A status that matches no case returns this placeholder.
            string statusText = "Error";

            switch (status)
            {
                case FriendStatus.Offline:
                    statusText = "離線"; break;
                case FriendStatus.Online:
                    statusText = Localization2.Localize("F10048"); break;
                case FriendStatus.Battle:
                    statusText = Localization2.Localize("F10049"); break;
            }

            return statusText;
        }





        private void OnOptionClick()
        {
            // The button's own RectTransform is passed on and ends up as the argument to
            // OpenOptionPanel.
            if (OptionBtnCallback != null)
                OptionBtnCallback(mFriendData, m_OptionBtn.GetComponent<RectTransform>());
        }
        private void OnOptionDeselect(GameObject go, BaseEventData eventData)
        {
            if (OnDeselect != null)
                OnDeselect();
        }
    }
}
