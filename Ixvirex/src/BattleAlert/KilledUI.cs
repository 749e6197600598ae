/*
 * Shows a death and countdown banner in three modes: waiting for players, a pre-game countdown,
 * and a respawn countdown. The first two snap the child tweens to their end state and show static
 * text. KilledMessage replays the tweens from the start and runs a coroutine that counts down once
 * per second, then hides the banner and opens the respawn UI. Each entry point stops running
 * coroutines first, so a new message cancels a pending respawn countdown.
 */
using System.Collections;
using UnityEngine;

namespace BattleAlert
{
    public class KilledUI : MonoBehaviour
    {
        /// <summary>
        /// 等待玩家
        /// </summary>
        const string WAIT_FOR_PLAYER = "dlg026201";
        /// <summary>
        /// 開始倒數
        /// </summary>
        const string START_IN = "dlg026202";
        /// <summary>
        /// 重生倒數
        /// </summary>
        const string RESPAWN_IN = "dlg02778";

        const int RESPAWN_TIME = 10;

        public dfLabel Label;
        public dfLabel Timer;
        public dfLanguageManager dfLangMgr;
        public void WaitingForPlayerMessage()
        {
            gameObject.SetActive(true);
            foreach (UITweener t in GetComponentsInChildren<UITweener>())
            {
                // Sampling at 1 jumps each tween to its finished state, so the panel appears at
                // once instead of animating in.
                t.Sample(1f, false);
            }
            // Cancels a respawn countdown from an earlier KilledMessage, which would otherwise
            // keep rewriting the timer and later hide this panel.
            StopAllCoroutines();

            Label.Text = dfLangMgr.GetValue(WAIT_FOR_PLAYER);
            Timer.Text = string.Empty;
        }

        public void GameStartingMessage(float time)
        {
            // A negative time hides the panel instead of showing a countdown.
            if (time >= 0f)
            {
                gameObject.SetActive(true);
                foreach (UITweener t in GetComponentsInChildren<UITweener>())
                {
                    t.Sample(1f, false);
                }
                StopAllCoroutines();

                Label.Text = dfLangMgr.GetValue(START_IN);
                // "N0" rounds to a whole number, so 3.6 shows as "4".
                Timer.Text = time.ToString("N0");
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void KilledMessage()
        {
            gameObject.SetActive(true);

            foreach (UITweener t in GetComponentsInChildren<UITweener>())
            {
                t.Reset();
                t.Play(true);
            }
            StopAllCoroutines();
            // StartCoroutine needs an active object, so if a parent is inactive no countdown runs
            // and the timer stays empty.
            if (gameObject.activeInHierarchy) StartCoroutine(DeadTimer(RESPAWN_TIME));

            Label.Text = dfLangMgr.GetValue(RESPAWN_IN);
            Timer.Text = string.Empty;
        }

        IEnumerator DeadTimer(float t)
        {
            // Starting from 10, the values 10 down to 0 are shown, eleven in all, so the panel
            // closes about eleven seconds after the kill.
            while (t >= 0)
            {
                Timer.Text = t.ToString("0");

                yield return new WaitForSeconds(1f);
                t--;
            }
            gameObject.SetActive(false);
            if (MonoSingleton<DfRespawnUI>.Instance != null)
                MonoSingleton<DfRespawnUI>.Instance.OpenRespawnUI();
        }

    }
}
