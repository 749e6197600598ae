/*
 * Shows one member slot of a friend room. Refresh fills the slot from a FriendRoomMemberData, or
 * clears it when given null. The slot sends ready and kick requests for whichever member it
 * currently holds. Id and mRoomId, set by Refresh, are the state that the button handlers and the
 * OnFriendRoomInfoGun2 handler read, so those handlers do nothing while the slot is empty.
 * OnDisable clears the slot so that the next Refresh fades it in again.
 */
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using Ixvirex.Networking;
using Ixvirex.Tank.UI.FriendRoom;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class RoomMemberUI : MonoBehaviour
    {
        const string FRAME_GREY = "frame_grey";
        const string FRAME_BLUE = "frame_blue";
        const string FRAME_RED = "frame_red";
        const string GRADIENT_GREY = "gradientBG_grey";
        const string GRADIENT_BLUE = "gradientBG_blue";
        const string GRADIENT_RED = "gradientBG_red";
        [SerializeField]
        private CanvasGroup m_Render;
        [SerializeField]
        private Image m_OwnerSprite;
        [SkipNullCheck]
        [SerializeField]
        private Image m_Flag;

        [SkipNullCheck]
        [SerializeField]
        private Image m_Rank;
        [SerializeField]
        private RawImage m_Tank;
        [SerializeField]
        private Image m_Ready;
        [SerializeField]
        private Text m_Nickname;
        [SerializeField]
        private Text m_Prepare;
        [SerializeField]
        private Button m_NotReadyBtn;
        [SerializeField]
        private Button m_KickBtn;
        [SerializeField]
        [SkipNullCheck]
        private TweenFloatProperty m_TweenOpacity;
        /// <summary>
        /// True until the slot fades in for the first time. OnDisable sets it back, so a re-enabled
        /// slot fades in again instead of appearing at full opacity at once.
        /// </summary>
        private bool mFirstShow = true;

        /// <summary>
        /// Sizes read from the layout in Awake and passed to every icon load, so loaded icons keep
        /// the slot's layout dimensions.
        /// </summary>
        private Vector2 mTankSize;
        private Vector2 mGun2Size;

        [SkipNullCheck]
        public List<RawImage> SubWeapons;

        /// <summary>
        /// Room id recorded by Refresh with each new member. Ready requests are sent only while it
        /// is non-empty.
        /// </summary>
        private string mRoomId = string.Empty;

        /// <summary>
        /// Account id of the member in the slot. An empty value means the slot is empty, which
        /// disables kicking and sub-weapon updates.
        /// </summary>
        public string Id { get; private set; }

        public bool Used;

        private void Awake()
        {
            mTankSize = m_Tank.GetComponent<RectTransform>().sizeDelta;
            if (SubWeapons.Count > 0)
                mGun2Size = SubWeapons[0].GetComponent<RectTransform>().sizeDelta;
            // The not-ready button always sends ready state 0.
            m_NotReadyBtn.onClick.AddListener(() => { ReadyClick(0); });
            m_KickBtn.onClick.AddListener(() => { KickBtn_Click(); });
            Client.Instance.OnFriendRoomInfoGun2 += Instance_OnFriendRoomInfoGun2;
            m_Render.alpha = 0;
            Id = string.Empty;
        }

        private void OnDestroy()
        {
            // Pairs with the subscription in Awake, so the client stops calling into a destroyed
            // slot.
            Client.Instance.OnFriendRoomInfoGun2 -= Instance_OnFriendRoomInfoGun2;
        }

        private void OnDisable()
        {
            m_Render.alpha = 0;
            m_Render.interactable = false;
            mFirstShow = true;
            Id = string.Empty;
        }

        private void Instance_OnFriendRoomInfoGun2(Dictionary<string, object> dict)
        {
            // The payload maps member ids to sub-weapon ids, and only this slot's entry is
            // applied. A value that is not a string array becomes null, which hides every
            // sub-weapon slot.
            if (!string.IsNullOrEmpty(Id) && dict != null && dict.ContainsKey(Id))
            {
                FillSubWeapons(dict[Id] as string[]);
            }
        }

        private void ReadyClick(int readyState)
        {
            SoundMgr.ClickSound();
            if (!string.IsNullOrEmpty(mRoomId))
                NetworkManager.Instance.WriteSocket(string.Format("friend_room_ready [\"{0}\",\"{1}\"]", mRoomId, readyState));
        }

        private void KickBtn_Click()
        {
            SoundMgr.ClickSound();
            if (!string.IsNullOrEmpty(Id))
            {
                RoomKickUI.InstanceUI();
                // The kick dialog receives the displayed text, which includes the tag prefix added
                // in Refresh.
                RoomKickUI.Instance.SetUI(mRoomId, Id, m_Nickname.text);
            }
        }

        public void Refresh(FriendRoomMemberData data, string roomId, bool kickPrivilege)
        {
            var nowRender = data != null;

            if (nowRender)
            {
                // When the same member is refreshed again, the icons and name stay as they are and
                // only the visibility flags below are updated.
                if (data.Id != Id)
                {
                    mRoomId = roomId;
                    Id = data == null ? null : data.Id;
                    if (mFirstShow)
                    {
                        m_TweenOpacity.Play();
                        mFirstShow = false;
                        m_Render.interactable = true;
                    }
                    else
                    {
                        m_Render.alpha = 1;
                        m_Render.interactable = true;
                    }
                    if (m_Flag != null)
                        m_Flag.ChangerSprite(data.Flag);
                    if (m_Rank != null)
                    {
                        // Level 7 formats as lv_07, while levels of 100 or more keep all their
                        // digits.
                        string ranLv = "lv_" + data.Level.ToString("00");
                        m_Rank.ChangerSprite(ranLv);
                    }
                    m_Tank.UGuiLoadingIcon(data.TankId, mTankSize);

                    // A tag of exactly [] is removed entirely, so the nickname then shows alone.
                    string tag = data.Tag.Replace("[]", string.Empty);
                    m_Nickname.text = tag + data.NickName;

                    FillSubWeapons(data.Gun2.ToArray());
                }
            }
            else
            {
                // Clearing returns early, so the visibility flags below keep their last values
                // while the slot is transparent and non-interactive.
                m_TweenOpacity.Stop();
                m_Render.alpha = 0;
                m_Render.interactable = false;
                Id = string.Empty;
                return;
            }

            m_OwnerSprite.SetActive(nowRender && data.IsRoomOwner);
            if (m_Flag != null)
                m_Flag.SetActive(nowRender);
            if (m_Rank != null)
                m_Rank.SetActive(nowRender);
            m_Tank.SetActive(nowRender);
            m_Nickname.SetActive(nowRender);
            m_Ready.SetActive(nowRender && data.Ready);
            m_Prepare.SetActive(nowRender && !data.Ready);
            // The not-ready button appears only on the local account's own slot, and only while
            // that member is ready. The kick button appears on every other member when the caller
            // grants kick privilege.
            m_NotReadyBtn.SetActive(nowRender && data.Ready && data.Id == Client.Instance.SessionInfo.Account);
            m_KickBtn.SetActive(nowRender && kickPrivilege && data.Id != Client.Instance.SessionInfo.Account);
        }

        private void FillSubWeapons(string[] subIds)
        {
            // Example with three slots and ids {"12","0"}: slot 0 loads 12_gb, slot 1 hides
            // because its id is 0, and slot 2 hides because it has no id. Ids beyond the slot
            // count are ignored.
            for (int i = 0; i < SubWeapons.Count; i++)
            {
                bool yes = subIds != null
                    && i < subIds.Length && !string.IsNullOrEmpty(subIds[i]) && subIds[i] != "0";
                if (yes)
                    SubWeapons[i].UGuiLoadingIcon(subIds[i] + "_gb", mGun2Size);
                SubWeapons[i].SetActive(yes);
            }
        }
    }
}
