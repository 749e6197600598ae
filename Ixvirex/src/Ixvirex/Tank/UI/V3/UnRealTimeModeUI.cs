/*
 * Runs the non-real-time mode menu. The pop-panel calls open and close it through Show, which sets
 * IsOpen, fires the animator trigger and refreshes the three mode buttons' lock state. Button
 * clicks pass through OnModeClick to OnModeChose. For a locked mode it runs only the unlock check.
 * Otherwise it starts the tactic mode or the loot game, or sends the experience query, whose reply
 * comes back through the Client event and opens the experience screen. NeedRefresh3DCamera is set
 * when leaving for tactic or loot mode and is used up by the next Show, which resets the lobby 3D
 * scene.
 */
using Ixvirex.Tank.UI.V3;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary> 非實時遊戲選單</summary>
    public class UnRealTimeModeUI : MonoSingleton<UnRealTimeModeUI>, IPopPanel
    {
        public bool IsOpen;

        [SerializeField] SubModeObj m_LootGameMode;
        [SerializeField] SubModeObj m_TacticMode;
        [SerializeField] SubModeObj m_ExperienceMode; public GameObject ExperienceModeObj;

        /// <summary>動畫控制介面</summary>
        [SerializeField] Animator mAnimator;

        /// <summary>
        /// Trigger hashes are computed once in Awake, so Show passes ints to SetTrigger instead of
        /// strings.
        /// </summary>
        int mStartHash;
        int mEndHash;

        /// <summary>返回 3D 用</summary>
        public bool NeedRefresh3DCamera;

        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.UNREALTIME_MODE_UI; } }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            Show(true);
            GameModeUI.Instance.ReRunRootCamera = false;
        }

        public void ClosePopUI()
        {
            Show(false);
        }

        #endregion

        protected override void Awake()
        {
            base.Awake();

            // Subscribes to a client that outlives this panel; OnDestroy removes the handler. The
            // mode-button handlers are added but never removed.
            Client.Instance.OnExpBattleInfo += Instance_OnExpBattleInfo;

            m_LootGameMode.OnClickAction += OnModeClick;
            m_TacticMode.OnClickAction += OnModeClick;
            m_ExperienceMode.OnClickAction += OnModeClick;
           
            mStartHash = Animator.StringToHash("startTrigger");
            mEndHash = Animator.StringToHash("endTrigger");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Client.Instance.OnExpBattleInfo -= Instance_OnExpBattleInfo;
        }

        void Instance_OnExpBattleInfo(bool result, Dictionary<string, object> data)
        {
            // An experience-battle reply that arrives after the panel closed is dropped.
            if (!IsOpen)
                return;

            if (result)
            {
                // 經驗戰
                var exp_arr = (data["exp"] as List<object>).ConvertAll(o => { return Utility.ConvertToString(o, string.Empty); }).ToArray();
                var gmoney_arr = (data["gmoney"] as List<object>).ConvertAll(o => { return Utility.ConvertToString(o, string.Empty); }).ToArray();
                var cost = data["cash_cost"] as string;
                var reset_num = data["reset_num"] as string;
                var return_num_arr = (data["Ecard_num"] as List<object>).ConvertAll(o => { return Utility.ConvertToString(o, string.Empty); }).ToArray();
                var open_need_num = (data["open_need_num_arr"] as List<object>).ConvertAll(o => { return Utility.ConvertToString(o, string.Empty); }).ToArray();
                // The arrays go in as exp, gmoney, open_need_num_arr, Ecard_num and then cost,
                // which is not the order they are read above.
                ExperienceModeUI.OpenUI(exp_arr, gmoney_arr, open_need_num, return_num_arr, cost);
            }
        }

        /// <summary>
        /// The click position is not used; only the mode id and the button's IsOpen flag matter
        /// here.
        /// </summary>
        void OnModeClick(GameModeUI.GameMode id, Vector3 clickUIPos, bool isOpen)
        {
            if (!IsOpen)
                return;

            OnModeChose(id, isOpen);
        }

        void OnModeChose(GameModeUI.GameMode targetMode, bool isOpen)
        {
            SoundMgr.ClickSound();

            // An id outside these three cases skips the switch and only reaches the panel lock
            // below.
            switch (targetMode)
            {
                case GameModeUI.GameMode.TacticMode:
                    if (!isOpen)
                    {
                        m_TacticMode.LockInfoCheck();
                        return;
                    }

                    // Set before leaving, so the next Show resets the lobby 3D scene once and then
                    // clears the flag.
                    NeedRefresh3DCamera = true;
                    GameModeUI.DirectOpenTargetMode(GameModeUI.GameMode.TacticMode, false, false, false);
                    break;
                case GameModeUI.GameMode.ExperienceMode:
                    if (!isOpen)
                    {
                        m_ExperienceMode.LockInfoCheck();
                        return;
                    }
                    // Experience mode opens only once the server answers exp_battle_info, through
                    // Instance_OnExpBattleInfo.
                    Socket.WriteSocket("exp_battle_info");
                    break;
                case GameModeUI.GameMode.LootMode:
                    if (!isOpen)
                    {
                        m_LootGameMode.LockInfoCheck();
                        return;
                    }
                    // Loot mode is built under the lobby's top UI root rather than the root that
                    // battle preparation uses.
                    NeedRefresh3DCamera = true;
                    LootGame.Initial(Lobby.Instance.UITop);
                    break;

            }
            // Applies to every open mode, including the experience query, holding panel switching
            // for 1.2 seconds.
            UIPanelManager.Lock();
            StartCoroutine(UnLockUIPanelManager());

        }

        IEnumerator UnLockUIPanelManager()
        {
            yield return new WaitForSeconds(1.2f);

            UIPanelManager.UnLock();
        }

        /// <summary>
        /// Show(false) only clears IsOpen and fires the end trigger; the buttons, home button, main
        /// menu and 3D scene are left as they are.
        /// </summary>
        public void Show(bool show)
        {
            IsOpen = show;
            mAnimator.SetTrigger(show ? mStartHash : mEndHash);
            if (show)
            {
                Lobby.Instance.Info.ShowHomeBtn(true);

                Lobby.Instance.MainMenu.Show(false);

                // Each open runs the unlock check again, so a mode unlocked since the last visit
                // appears open, while one already open stays open because ButtonSet never clears
                // IsOpen.
                m_LootGameMode.ButtonSet(false);
                m_TacticMode.ButtonSet(false);
                m_ExperienceMode.ButtonSet(false);

                if (NeedRefresh3DCamera)
                {
                    LobbySceneAnimator.Instance.RootScene();
                    NeedRefresh3DCamera = false;
                }

                // During the tutorial, opening this panel completes step 1001.
                if (TeachManager.Guideing)
                {
                    TeachManager.StepEndGoNext(1001);
                }
            }
        }

        /// <summary>
        /// Called from outside, such as by an animation event; it advances the same tutorial step
        /// as Show.
        /// </summary>
        public void AnimatorCheck()
        {
            if (TeachManager.Guideing)
            {
                TeachManager.StepEndGoNext(1001);
            }
        }
    }
}
