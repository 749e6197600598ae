/*
 * Pop-up panel for the real-time sub-modes. UIPanelManager opens and closes it through OpenPopUI
 * and ClosePopUI, which call Show to fire the start or end animator trigger and refresh the
 * sub-mode buttons. Clicks from the three SubModeObj buttons are ignored unless the panel is open.
 * A locked TeamMatch or BloodyBattle click only runs LockInfoCheck. Any other choice starts
 * BattlePrepare, locks UIPanelManager for 1.2 seconds and marks the lobby scene for a reset the
 * next time the panel is shown.
 */
using System.Collections;
using System.Collections.Generic;
using Ixvirex.Tank.UI.V3;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary> 實時遊戲選單</summary>
    public class RealTimeModeUI : MonoSingleton<RealTimeModeUI>, IPopPanel
    {
        /// <summary>
        /// Set by Show. While it is false, for example during the closing animation, mode clicks
        /// are ignored.
        /// </summary>
        public bool IsOpen;

        [SerializeField] SubModeObj m_DeathMatchMode;
        [SerializeField] SubModeObj m_TeamMatchMode;
        [SerializeField] SubModeObj m_BloodyBattleMode;


        /// <summary>動畫控制介面</summary>
        [SerializeField] Animator mAnimator;

        int mStartHash;
        int mEndHash;

        /// <summary>返回 3D 用</summary>
        public bool NeedRefresh3DCamera;

        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.REALTIME_MODE_UI; } }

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

            m_DeathMatchMode.OnClickAction += OnModeClick;
            m_TeamMatchMode.OnClickAction += OnModeClick;
            m_BloodyBattleMode.OnClickAction += OnModeClick;

            // Trigger names are hashed once here, so Show can pass ints to SetTrigger.
            mStartHash = Animator.StringToHash("startTrigger");
            mEndHash = Animator.StringToHash("endTrigger");
        }

        /// <summary>
        /// Removes the same three handlers that Awake added.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_DeathMatchMode.OnClickAction -= OnModeClick;
            m_TeamMatchMode.OnClickAction -= OnModeClick;
            m_BloodyBattleMode.OnClickAction -= OnModeClick;

        }

        void OnModeClick(GameModeUI.GameMode id, Vector3 clickUIPos, bool isOpen)
        {
            if (!IsOpen)
                return;

            OnModeChose(id, isOpen);
        }

        void OnModeChose(GameModeUI.GameMode targetMode, bool isOpen)
        {
            SoundMgr.ClickSound();

            // Only these two modes are gated by the isOpen flag. Any other id goes straight to
            // battle preparation.
            switch (targetMode)
            {
                case GameModeUI.GameMode.TeamMatchMode:
                    if (!isOpen)
                    {
                        m_TeamMatchMode.LockInfoCheck();
                        return;
                    }
                    break;
                case GameModeUI.GameMode.BloodyBattleMode:
                    if (!isOpen)
                    {
                        m_BloodyBattleMode.LockInfoCheck();
                        return;
                    }
                    break;
            }

            NeedRefresh3DCamera = true;
            // The mode is converted by name, so SingleModeUI.GameMode must have a member spelled
            // like targetMode, such as TeamMatchMode. Otherwise Enum.Parse throws an
            // ArgumentException.
            BattlePrepare.Initial(Lobby.Instance.UIRoot, (SingleModeUI.GameMode)System.Enum.Parse(typeof(SingleModeUI.GameMode), targetMode.ToString()));
            // UIPanelManager stays locked until the coroutine below unlocks it 1.2 seconds later.
            UIPanelManager.Lock();
            StartCoroutine(UnLockUIPanelManager());
        }

        IEnumerator UnLockUIPanelManager()
        {
            yield return new WaitForSeconds(1.2f);

            UIPanelManager.UnLock();
        }

        public void Show(bool show)
        {
            IsOpen = show;
            mAnimator.SetTrigger(show ? mStartHash : mEndHash);
            if (show)
            {
                Lobby.Instance.Info.ShowHomeBtn(true);

                Lobby.Instance.MainMenu.Show(false);

                m_TeamMatchMode.ButtonSet(false);
                m_BloodyBattleMode.ButtonSet(false);

                // Set when a battle was started from this panel. The lobby scene is reset once, on
                // the next show.
                if (NeedRefresh3DCamera)
                {
                    LobbySceneAnimator.Instance.RootScene();
                    NeedRefresh3DCamera = false;
                }

            }
        }
    }
}
