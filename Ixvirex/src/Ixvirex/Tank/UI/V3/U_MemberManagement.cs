/*
 * Pop-up action menu for a legion member row. Refresh decides which of the promote, demote, kick
 * and leave buttons apply, sizes the container to the visible buttons and places it beside the
 * sender row, shifting it up when half its height exceeds the sender's y. Each action hides the
 * menu and sends a socket command; kick, leave and promotion to position 1 go through a CheckBoxUI
 * dialog whose callback sends it. The menu hides on any button release, and when deselected unless
 * a button press starts within 0.05 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Ixvirex.Tank.UI.V3;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.V3
{
    public class U_MemberManagement : UGUISingleton<U_MemberManagement>
    {
        private const float PADDING = 20f;
        private const float FLOW_PADDING = 10f;

        public RectTransform Container;
        public VerticalLayoutGroup ChildContainer;
        public Button PromotionBtn;
        public Button DemotionBtn;
        public Button KickBtn;
        public Button LeaveBtn;
        public Image Arrow;
        private string mLegionId;
        private LegionMemberData mMemberData;
        /// <summary>
        /// Set by any button's onDown and cleared by OnDeselect; CoWaitBtnCheck reads it after its
        /// delay to tell a press on the menu from a click elsewhere.
        /// </summary>
        private bool isBtnDonw = false;

        private void Start()
        {
            EventTriggerListener.Get(PromotionBtn.gameObject).onClick += PromotionBtn_Click;
            EventTriggerListener.Get(DemotionBtn.gameObject).onClick += DemotionBtn_Click;
            EventTriggerListener.Get(KickBtn.gameObject).onClick += KickBtn_Click;
            EventTriggerListener.Get(LeaveBtn.gameObject).onClick += LeaveBtn_Click;

            EventTriggerListener.Get(PromotionBtn.gameObject).onDown += BtnDown;
            EventTriggerListener.Get(DemotionBtn.gameObject).onDown += BtnDown;
            EventTriggerListener.Get(KickBtn.gameObject).onDown += BtnDown;
            EventTriggerListener.Get(LeaveBtn.gameObject).onDown += BtnDown;

            EventTriggerListener.Get(PromotionBtn.gameObject).onUp += BtnUp;
            EventTriggerListener.Get(DemotionBtn.gameObject).onUp += BtnUp;
            EventTriggerListener.Get(KickBtn.gameObject).onUp += BtnUp;
            EventTriggerListener.Get(LeaveBtn.gameObject).onUp += BtnUp;
        }

        private void BtnDown(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            isBtnDonw = true;
        }

        private void BtnUp(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            IsVisible = false;
        }

        private void PromotionBtn_Click(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            SoundMgr.ClickSound();
            IsVisible = false;
            // Lower values are higher positions here: promotion subtracts 1 and demotion adds 1. A
            // target at 3 gets 2 sent at once; one at 2 would become 1, the value the detail panel
            // treats as Leader, so a dialog comes first.
            int position = (int)mMemberData.Position - 1;
            if (1 == position)
            {
                CheckBoxUI.OpenUI(string.Empty, dfGuiTools.GetLang("lgn050"), null, () => NetworkManager.Instance.WriteSocket(string.Format("legion_personnel_changes [\"{0}\",\"{1}\"]", mMemberData.Account, position)), Localization2.Localize("lgn044"), Localization2.Localize("lgn043"), TextAnchor.MiddleCenter);
            }
            else
            {
                NetworkManager.Instance.WriteSocket(string.Format("legion_personnel_changes [\"{0}\",\"{1}\"]", mMemberData.Account, position));
            }
        }

        private void DemotionBtn_Click(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            SoundMgr.ClickSound();
            IsVisible = false;
            int position = (int)mMemberData.Position + 1;
            NetworkManager.Instance.WriteSocket(string.Format("legion_personnel_changes [\"{0}\",\"{1}\"]", mMemberData.Account, position));
        }

        private void KickBtn_Click(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            SoundMgr.ClickSound();
            IsVisible = false;
            // Kick and leave send the same apply_legion command with action 4 and differ only in
            // prompt; leave targets the player, since Refresh shows it only on their own row.
            int action = 4;
            CheckBoxUI.OpenUI(string.Empty, dfGuiTools.GetLang("lgn046"), null, () => NetworkManager.Instance.WriteSocket(string.Format("apply_legion [\"{0}\",\"{1}\",\"{2}\"]", mLegionId, action, mMemberData.Account)), Localization2.Localize("lgn044"), Localization2.Localize("lgn043"), TextAnchor.MiddleCenter);
        }

        private void LeaveBtn_Click(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            SoundMgr.ClickSound();
            IsVisible = false;
            int action = 4;
            CheckBoxUI.OpenUI(string.Empty, dfGuiTools.GetLang("lgn045"), null, () => NetworkManager.Instance.WriteSocket(string.Format("apply_legion [\"{0}\",\"{1}\",\"{2}\"]", mLegionId, action, mMemberData.Account)), Localization2.Localize("lgn044"), Localization2.Localize("lgn043"), TextAnchor.MiddleCenter);
        }

        public void Refresh(RectTransform sender, string legionId, bool isLeader, LegionMemberData target)
        {
            mLegionId = legionId;
            mMemberData = target;
            bool isMe = (target.Account == Client.Instance.SessionInfo.Account);
            float height = 0f;

            // Promotion is offered for any non-leader, demotion only for a CoLeader and kick for
            // anyone but the player, each only when the viewer leads; leave appears only on the
            // player's own row.
            Utility.SetActive(PromotionBtn, isLeader && target.Position != LegionMemberData.LegionPosition.Leader);
            Utility.SetActive(DemotionBtn, isLeader && target.Position == LegionMemberData.LegionPosition.CoLeader);
            Utility.SetActive(KickBtn, isLeader && !isMe);
            Utility.SetActive(LeaveBtn, isMe);
            height = CalculateHeight(PromotionBtn, height);
            height = CalculateHeight(DemotionBtn, height);
            height = CalculateHeight(KickBtn, height);
            height = CalculateHeight(LeaveBtn, height);

            RePosition(sender, height);
        }

        private float CalculateHeight(Button btn, float height)
        {
            if (btn.IsActive())
            {
                // Each visible button adds its height plus twice the layout spacing; two 40-unit
                // buttons with spacing 5 give 100.
                height += (btn.image.rectTransform.sizeDelta.y + (ChildContainer.spacing * 2));
            }
            return height;
        }

        private void RePosition(RectTransform sender, float posY)
        {
            Container.sizeDelta = new Vector2(Container.sizeDelta.x, posY);  
            Container.position = new Vector3(Container.position.x, sender.position.y, Container.position.z);

            // Half the height minus the sender's y. For example, a 300-high menu at y 100 gives
            // 50, so the container moves up 50 and the arrow is set 50 lower within it to keep
            // pointing at the row.
            float overflowY = posY / 2 - sender.position.y; 
            if(overflowY > 0f)
            {
                Container.position += new Vector3(0, overflowY, 0);
                Arrow.rectTransform.anchoredPosition = new Vector2(4f, -overflowY);
            }
            else
            {
                Arrow.rectTransform.anchoredPosition = new Vector2(4f, 0f);
            }


            IsVisible = true;
            // Cancels a pending CoWaitBtnCheck from an earlier deselect so it can't hide the menu
            // that was just opened.
            StopAllCoroutines();
        }

        public void OnDeselect()
        {
            isBtnDonw = false;
            // Clears the flag first; if a menu button's onDown fires during the wait that follows,
            // the menu stays open for the click.
            StartCoroutine(CoWaitBtnCheck());
        }

        private IEnumerator CoWaitBtnCheck()
        {
            yield return new WaitForSeconds(0.05f);
            if (false == isBtnDonw)
            {
                IsVisible = false;
            }
        }
    }
}
