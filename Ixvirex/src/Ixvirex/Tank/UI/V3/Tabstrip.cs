/*
 * Tracks which of a set of toggles is selected and reports changes. Awake takes the first toggle
 * that is on as Index, or 0 when none is, and attaches a listener to each toggle. Selecting a
 * different toggle updates Index, plays a click and raises OnValueChanged with the new index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class Tabstrip : MonoBehaviour
    {
        /// <summary>
        /// The shop's tabs in toggle order, the slots of IapDatabase's per-scheme lists.
        /// </summary>
        public enum TabType { Gold, TankCoin, Vip, Magent }

        [SerializeField]
        ToggleGroup m_ToggleGroup;

        [SerializeField]
        Toggle[] m_Toggles;

        public event UnityEngine.Events.UnityAction<int> OnValueChanged;

        public int Index { get; private set; }

        void Awake()
        {
            Index = GetActiveIndex();
            AddListener();
        }

        void OnDestroy()
        {
            RemoveListener();
        }

        int GetActiveIndex()
        {
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                if (m_Toggles[i].isOn)
                {
                    return i;
                }

            }

            return 0;
        }

        void AddListener()
        {
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                // A for loop shares one variable across iterations, so capturing i directly would
                // give every listener the loop's final value; this copy gives each lambda its own
                // index.
                var index = i;

                var toggle = m_Toggles[i];

                toggle.onValueChanged.AddListener((enable) => OnToggleValueChanged(index, enable));
            }
        }

        void RemoveListener()
        {
            for (int i = 0; i < m_Toggles.Length; i++)
            {
                var toggle = m_Toggles[i];

                // Clears every listener on each toggle, not only the ones added in Awake.
                toggle.onValueChanged.RemoveAllListeners();
            }
        }

        void OnToggleValueChanged(int index, bool enable)
        {
            // Ignores a toggle turning off and a re-select of the current index, so switching tabs
            // raises one event instead of one per toggle change.
            if (enable && Index != index)
            {
                Index = index;

                SendEvent();
            }
        }

        void SendEvent()
        {
            SoundMgr.ClickSound();

            if (OnValueChanged != null)
            {
                OnValueChanged(Index);
            }
        }
    }
}
