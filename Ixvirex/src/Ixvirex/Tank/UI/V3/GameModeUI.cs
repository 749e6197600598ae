using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// The mode carousel of the newer lobby: its front buttons lead to the real-time and
    /// non-real-time mode menus, which open the single modes. UIOriginPosList holds the
    /// buttons' slot positions, taken when the carousel wakes.
    /// </summary>
    public class GameModeUI : MonoSingleton<GameModeUI>
    {
        public enum GameMode
        {
            None,
            RealTime,
            UnRealTime,
            DeathMatchMode,
            TeamMatchMode,
            TacticMode,
            BloodyBattleMode,
            MutliMode,
            ExperienceMode,
            LootMode,
        }

        [SerializeField] private List<MainModeObj> m_ModeButtons = new List<MainModeObj>();

        public List<Vector3> UIOriginPosList = new List<Vector3>();

        /// <summary>Cleared by a mode menu that opens; set again to return the 3D lobby camera to its root on the way back.</summary>
        public bool ReRunRootCamera = true;

        public int ModeCount { get { return m_ModeButtons.Count; } }

        protected override void Awake()
        {
            base.Awake();
            foreach (MainModeObj button in m_ModeButtons)
                UIOriginPosList.Add(button.GetComponent<RectTransform>().anchoredPosition3D);
        }

        /// <summary>
        /// Opens a single mode the way the lobby's mode panel does; directOpen joins it at once,
        /// openSingleMode brings the mode panel up first, reRunRootCamera sets ReRunRootCamera.
        /// </summary>
        public static void DirectOpenTargetMode(GameMode mode, bool directOpen, bool openSingleMode, bool reRunRootCamera)
        {
            if (Instance != null)
                Instance.ReRunRootCamera = reRunRootCamera;
            SingleModeUI.GameMode target = (SingleModeUI.GameMode)System.Enum.Parse(typeof(SingleModeUI.GameMode), mode.ToString());
            if (target == SingleModeUI.GameMode.TacticMode && !openSingleMode)
                SingleModeUI.DirectOpenTacticMode();
            else
                MonoSingleton<SingleModeUI>.Instance.GotoTargetMode(target, directOpen, openSingleMode);
        }
    }
}
