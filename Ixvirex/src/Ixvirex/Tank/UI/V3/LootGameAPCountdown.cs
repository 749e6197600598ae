/*
 * Draws the AP bar, the "now/max" text and a countdown to full AP from a LootGameData.
 * Refresh(data) stores the data, redraws, and restarts a loop that redraws once per second. A
 * buy-AP reply writes the new AP into the same data object and redraws.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LootGameAPCountdown : MonoBehaviour
    {
        public Slider APSlider;
        public Text AP;
        public CountdownText APCountdownText;

        public Button BuyAPBtn;

        private LootGameData mData;
        /// <summary>
        /// One iterator is created in Awake and reused, so stopping it and starting it again runs
        /// at most one copy of the redraw loop.
        /// </summary>
        private IEnumerator enumerator;

        private void Awake()
        {
            enumerator = Countdown();
        }
        private void Start()
        {
            BuyAPBtn.onClick.AddListener(BuyAPBtn_Click);
            Client.Instance.OnLootBuyAP += Instance_OnLootBuyAP;
        }
        private void OnDestroy()
        {
            Client.Instance.OnLootBuyAP -= Instance_OnLootBuyAP;
        }

        #region Event
        private void Instance_OnLootBuyAP(int returnCode, int currentAP, string errMsg)
        {
            // Only applies replies while visible and after data has been set.
            if (gameObject.activeInHierarchy && returnCode == 1 && mData != null)
            {
                mData.RefillAPNow(currentAP);
                Refresh(mData);
            }
        }

        private void BuyAPBtn_Click()
        {
            if (mData == null) return;
            SoundMgr.ClickSound();
            LootGameBuyAP.Initial(mData, null);
        }
        #endregion

        public void Refresh(LootGameData data)
        {
            if (data == null) return;
            mData = data;

            Refresh();

            if (enumerator != null)
                StopCoroutine(enumerator);
            StartCoroutine(enumerator);
        }
        private void Refresh()
        {
            // The fill is the AP fraction; for example, 3 of 10 gives 0.3. The countdown shows
            // only while AP is below max, and it hides itself when it reaches the full time.
            APSlider.value = mData.APNow / (float)mData.APMax;
            AP.text = string.Format("<color=\"#FF0\">{0}</color>/{1}", mData.APNow, mData.APMax);

            var showCdTime = mData.APNow < mData.APMax;
            Utility.SetActive(APCountdownText, showCdTime);
            if (showCdTime)
                APCountdownText.Countdown(mData.APFullTime, () =>
                {
                    Utility.SetActive(APCountdownText, false);
                }, string.Empty);
        }

        /// <summary>
        /// Unity stops coroutines on disable, so re-enabling calls Refresh(mData) to redraw and
        /// restart the loop.
        /// </summary>
        private void OnEnable()
        {
            if (mData == null) return;
            Refresh(mData);
        }

        private IEnumerator Countdown()
        {
            while (true)
            {
                Refresh();
                yield return new WaitForSeconds(1);
            }
        }
    }
}
