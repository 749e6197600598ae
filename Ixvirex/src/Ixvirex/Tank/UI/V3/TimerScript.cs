/*
 * Wraps a countdown display: StartTime shows the time block and starts counting. When the count
 * ends, the block is hidden and the lobby rechecks the login reward. StopTime acts only while the
 * block is active in the hierarchy.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TimerScript : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_TimeConent;

        [SerializeField]
        private CountdownText m_CountdownTime;

        public void StartTime(int time)
        {
            m_TimeConent.SetActive(true);
            m_CountdownTime.Countdown(time, RefreshUI);
        }

        void RefreshUI()
        {
            StopTime();
            Lobby.Instance.CheckNewUserLoginReward();
        }

        public void StopTime()
        {
            if (m_TimeConent.activeInHierarchy == true)
            {
                m_CountdownTime.StopCountdown();
                m_TimeConent.SetActive(false);
            }
        }
    }
}
