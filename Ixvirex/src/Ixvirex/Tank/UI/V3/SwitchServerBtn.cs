/*
 * Drives one region row in the server list: blinking signal bars while a ping runs, then bars
 * colored by the measured average, plus the last account found on that region.
 * RequestAccountByUUID sets played when an account exists. A click then selects the region
 * directly; otherwise it first asks for confirmation through the login check-box dialog. Selection
 * is handed to the parent SwitchServer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex.Tank.UI.V3
{
    public class SwitchServerBtn : MonoBehaviour
    {
        public Button Btn;
        public Text Recommendation;
        public Text AccountInfo;

        public PingTester.Location Location;

        public Image[] Signals;

        /// <summary>
        /// True once an account was found for this region; it decides whether a click needs
        /// confirmation.
        /// </summary>
        bool played = false;

        Coroutine blinkCoroutine;

        readonly Color RED = new Color(244 / 255f, 45 / 255f, 45 / 255f);
        readonly Color GREEN = new Color(168 / 255f, 255 / 255f, 0);
        readonly Color GRAY = new Color(49 / 255f, 49 / 255f, 49 / 255f);

        /// <summary>
        /// Latency thresholds, one for each signal bar from first to last; bar i lights when the
        /// average is below PING_INTERVAL[i].
        /// </summary>
        readonly int[] PING_INTERVAL = { 10000, 350, 200, 100, 50 };

        // Use this for initialization
        void Start()
        {
            Btn.onClick.AddListener(() =>
            {
                SoundMgr.ClickSound();
                if (!played)
                {
                    MonoSingleton<Login>.Instance.OpenCheckBoxUI(Localization2.GetLang("inf189"), Localization2.GetLang("inf190"), null, () =>
                    {
                        GetComponentInParent<SwitchServer>().SelectServer(Location);
                    }, Localization2.GetLang("btn002"), Localization2.GetLang("btn001"));
                }
                else
                {
                    GetComponentInParent<SwitchServer>().SelectServer(Location);
                }
            });
        }

        /// <summary>
        /// Grays every bar, then switches all of them off and on every 0.25 seconds, starting with
        /// off. It runs until stopped from outside.
        /// </summary>
        IEnumerator Blink()
        {
            for (int i = 0; i < Signals.Length; i++)
            {
                Signals[i].color = GRAY;
            }

            bool blink = false;
            while (true)
            {
                for (int i = 0; i < Signals.Length; i++)
                {
                    Utility.SetActive(Signals[i], blink);
                }
                blink = !blink;
                yield return new WaitForSeconds(0.25f);
            }
        }

        public void StartBlink()
        {
            StopAllCoroutines();
            Utility.SetActive(Recommendation, false);
            blinkCoroutine = StartCoroutine(Blink());
        }

        /// <summary>
        /// Colors the bars green when the average is below the middle threshold (index 5/2 = 2,
        /// value 200), else red. For example, an average of 120 lights the first three bars green
        /// and leaves the last two gray. Bars are re-activated because the blink may have left them
        /// hidden.
        /// </summary>
        public void StopBlinkAndShowSpeed(PingTester.DomainData data, bool recommendation)
        {
            if (blinkCoroutine != null)
            {
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }
            float time = data.Average;
            Color color = time < PING_INTERVAL[(PING_INTERVAL.Length / 2)] ? GREEN : RED;

            for (int i = 0; i < Signals.Length && i < PING_INTERVAL.Length; i++)
            {

                Signals[i].color = time < PING_INTERVAL[i] ? color : GRAY;
                Utility.SetActive(Signals[i], true);
            }

            Utility.SetActive(Recommendation, recommendation);
        }

        public void RequestAccountByUUID()
        {
            // The callback shows level and nickname when an account came back; on error or no
            // account it shows a fallback text.
            StartCoroutine(SwitchServer.RequestAccountByUUID(Location, (AccountData account, string error) =>
            {
                if (account != null)
                {
                    played = true;
                    AccountInfo.text = string.Format(Localization2.GetLang("inf187"), account.Level, account.Nickname);
                }
                else
                {
                    AccountInfo.text = Localization2.GetLang("inf188");
                }
                Utility.SetActive(AccountInfo, true);
            }));
        }
    }
}
