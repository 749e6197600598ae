using System.Collections.Generic;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The newbie level rewards: one reward per level, from new_role_lv_gift_info
    /// ([1, [{"lv": level, "flag": 0 not reached, 1 reached, 2 taken}, ...]]). The panel claims the lowest reached
    /// reward not yet taken with new_role_lv_gift_get ["level"], then asks for the list again. The level-up tutorial's steps
    /// (TeachScript.TEACH_0_LEVEL_REWARD) end as it opens (101), takes a reward (102) and closes (103).
    /// </summary>
    public class NewbieLevelRewardUI : MonoBehaviour, IPopPanel
    {
        public class LevelReward
        {
            public int Level;
            public bool isGetReward;
        }

        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private GraphicRaycaster m_Graphic;
        [SerializeField] private Text m_LevelText;
        [SerializeField] private Button m_GetBtn;
        [SerializeField] private Button m_CloseBtn;

        private static NewbieLevelRewardUI mInstance;

        public static List<LevelReward> LevelRewardList = new List<LevelReward>();

        /// <summary>Some reward is still to be taken, so the lobby shows the button.</summary>
        public static bool isShowLobbyIcon
        {
            get { return LevelRewardList.Exists(r => !r.isGetReward); }
        }

        /// <summary>A reward the player's level has reached waits to be taken.</summary>
        public static bool isShowNotify
        {
            get { return ClaimableReward() != null; }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.NEWBIE_LEVEL_REWARD; } }

        public static void SetLevelReward(Dictionary<string, object>[] rewards)
        {
            LevelRewardList.Clear();
            foreach (Dictionary<string, object> reward in rewards)
            {
                LevelRewardList.Add(new LevelReward { Level = reward.GetIntValue("lv"), isGetReward = reward.GetIntValue("flag") == 2 });
            }
            LevelRewardList.Sort((a, b) => a.Level.CompareTo(b.Level));
            if (mInstance != null)
                mInstance.Refresh();
        }

        public static void OpenUI()
        {
            if (mInstance == null)
            {
                GameObject prefab = Resources.Load("Prefab/Lobby3/NewbieLevelRewardUI/NewbieLevelRewardUI", typeof(GameObject)) as GameObject;
                if (prefab != null && MonoSingleton<Lobby>.Instance.UITop != null)
                    uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, prefab);
            }
            if (mInstance != null)
                UIPanelManager.Open(mInstance, false);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            Refresh();
            m_Canvas.enabled = true;
            m_Graphic.enabled = true;
            TeachManager.StepEndGoNext(101);
        }

        public void ClosePopUI()
        {
            m_Canvas.enabled = false;
            m_Graphic.enabled = false;
            TeachManager.StepEndGoNext(103);
        }

        private static LevelReward ClaimableReward()
        {
            return LevelRewardList.Find(r => !r.isGetReward && r.Level <= Client.Instance.SessionInfo.Level);
        }

        private void Awake()
        {
            mInstance = this;
            m_GetBtn.onClick.AddListener(OnGetClick);
            m_CloseBtn.onClick.AddListener(() => UIPanelManager.Close(this));
            Client.Instance.OnNewRoleLvGiftGet += Instance_OnNewRoleLvGiftGet;
        }

        private void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnNewRoleLvGiftGet -= Instance_OnNewRoleLvGiftGet;
        }

        private void Refresh()
        {
            LevelReward next = LevelRewardList.Find(r => !r.isGetReward);
            m_LevelText.text = next != null ? string.Format("LV.{0}", next.Level) : string.Empty;
            m_GetBtn.interactable = ClaimableReward() != null;
        }

        private void OnGetClick()
        {
            SoundMgr.ClickSound();
            LevelReward reward = ClaimableReward();
            if (reward == null)
                return;
            m_GetBtn.interactable = false;
            NetworkManager.Instance.WriteSocket(Socket.CombineString("new_role_lv_gift_get", reward.Level.ToString()));
        }

        private void Instance_OnNewRoleLvGiftGet(bool success, string errMsg)
        {
            if (success)
            {
                // The level-up tutorial's next step closes this panel, so it shows no reward popup (as the new-user bonus shows no animation).
                if (!TeachManager.Guideing)
                    U_RewardUI.Open(null, string.Empty);
                NetworkManager.Instance.WriteSocket("new_role_lv_gift_info");
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
                Refresh();
            }
            TeachManager.StepEndGoNext(102);
        }
    }
}
