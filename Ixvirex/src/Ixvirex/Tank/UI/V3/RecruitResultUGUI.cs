/*
 * Shows the result grid of a recruit. Given an array of DriverData, it builds one card per entry,
 * spawns the cards one after another, then flips them in order and pauses on each new driver to
 * show its full view. The static Instance adds the prefab under RecruitFlowMgrUGUI's result
 * container on first use, and Open and Close run OpenPanel and ClosePanel on that object. Each
 * card reports its animations through OnAnimationComplete, and once the turned cards match the
 * grid's children, RecruitFlowMgrUGUI.TurnOnEnd is called. Skip cuts the timed sequence short and
 * turns every card at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ixvirex.Tank;

namespace Ixvirex.Tank.UI.V3
{
    public class RecruitResultUGUI : MonoBehaviour
    {
        #region Setting

        private const string PREFAB_PATH = "Prefab/RecruitUI/RecruitResultUGUI";

        private const float CREATE_DELAY_TIME = 0.2f;

        private const float TURN_DELAY_TIME = 0.6f;

        #endregion

        #region Instance

        private static RecruitResultUGUI mInstance = null;

        public static RecruitResultUGUI Instance
        {
            get
            {
                // On first access the prefab is added to the result container. mInstance is
                // assigned by that object's Awake, so it stays null if the prefab can't be loaded
                // from Resources.
                if (mInstance == null) {
                    InstanceUI();
                }
                return mInstance;
            }
            private set
            {
                mInstance = value;
            }
        }

        private static void InstanceUI()
        {
            var asset = Resources.Load<GameObject>(PREFAB_PATH);
            if (asset == null) {
                return;
            }
            uGUITools.AddPrefab(RecruitFlowMgrUGUI.Instance.ResultContainer.gameObject, asset);
        }

        #endregion

        #region Public operation

        public static void Open(DriverData[] dataList)
        {
            Instance.OpenPanel(dataList);
        }

        public static void Close()
        {
            Instance.ClosePanel();
        }

        #endregion

        [SerializeField]
        private Canvas m_UICanvas;

        [SerializeField]
        private GameObject m_CardPrefab;

        [SerializeField]
        private RectTransform m_CardGrid;

        [SerializeField]
        private CanvasGroup m_GridCanvasGroup;

        [SerializeField]
        private UnityEngine.UI.GridLayoutGroup m_GridLayout;

        private DriverData[] mDataList = new DriverData[0];

        private List<RecruitCardUGUI> mCardList = new List<RecruitCardUGUI>();

        private string[] mDrivers = new string[] {
            "83003",
            "83004",
            "83011",
            "83015",
            "83003",
            "83004",
            "83011",
            "83015",
            "83003",
            "83004",
            "83004",
            "83011",
            "83015",
            "83003",
            "83004",
        };

        private void OpenPanel(DriverData[] dataList)
        {
            // The array is kept by reference, and CreateCards reads it when PlayAnimation starts
            // the sequence. ClosePanel drops it again.
            mDataList = dataList;
            SetUICanvasVisible(true);
            PlayAnimation();
        }

        private void ClosePanel()
        {
            SetUICanvasVisible(false);
            // Every card is destroyed here so the next Open starts from an empty grid.
            RemoveCards();
            RemoveData();
        }

        private void SetUICanvasVisible(bool visible)
        {
            m_UICanvas.enabled = visible;
        }

        private int DriverNum
        {
            get
            {
                return mDataList.Length;
            }
        }

        /// <summary>
        /// Counts the objects under m_CardGrid, not the entries of mCardList, so IsTurnEnd compares
        /// turned list cards against grid children.
        /// </summary>
        private int mCardNum
        {
            get
            {
                return m_CardGrid.childCount;
            }
        }

        private int TurnOnCardNum
        {
            get
            {
                return mCardList.FindAll((c) => { return c.IsTurnOn; }).Count;
            }
        }

        public bool IsTurnEnd
        {
            get
            {
                // Checked after each card animation. It holds when the count of turned cards
                // equals the grid's child count.
                return TurnOnCardNum == mCardNum;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        public void Skip()
        {
            // Stopping coroutines first halts the spawn, flip and new-driver steps, so they don't
            // turn cards again after the immediate flip.
            StopAllCoroutines();
            ImmediateTurnOn();
        }

        private void PlayAnimation()
        {
            // Stopping any running sequence keeps two passes from interleaving when the panel is
            // reopened.
            StopAllCoroutines();
            StartCoroutine(WaitForProcess());
        }

        private IEnumerator WaitForProcess()
        {
            // Timing for 5 drivers: 5 spawns at 0.2 s each (1 s), a 0.5 s pause, then 0.6 s per
            // flip plus the time of any new-driver view.
            CreateCards();
            yield return StartCoroutine(PlaySpawnAnim(DriverNum, CREATE_DELAY_TIME));
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(WaitForTurnOn());
        }

        private void CreateCards()
        {
            RemoveCards();
            // With more than 10 cards, rows overlap at -80 vertical spacing and each card is
            // scaled to 70%. Otherwise rows sit 40 apart at full size, so 11 drivers get the
            // compressed grid and 10 do not.
            var overTen = (DriverNum > 10);
            var spacing = m_GridLayout.spacing;
            spacing.y = overTen ? -80f : 40f;
            m_GridLayout.spacing = spacing;
            for (var i = 0; i < DriverNum; i++) {
                var go = uGUITools.AddPrefab(m_CardGrid.gameObject, m_CardPrefab);
                if (overTen) {
                    go.transform.localScale *= 0.7f;
                }
                var card = go.GetComponent<RecruitCardUGUI>();
                // Every card feeds the same handler, which ends the turn phase once all cards are
                // face up.
                card.OnAnimationComplete += OnAnimationComplete;
                card.SetParam(mDataList[i]);
                mCardList.Add(card);
            }
        }

        private IEnumerator PlaySpawnAnim(int num, float delay)
        {
            // Starts from the number of cards already turned, so those are not spawned again.
            var origin = TurnOnCardNum;
            for (var i = origin; i < mCardList.Count; i++) {
                var card = mCardList[i];
                card.PlaySpawnAnim();
                if (delay > 0) {
                    yield return new WaitForSeconds(delay);
                }
            }
        }

        private IEnumerator WaitForTurnOn()
        {
            // Holds ids already shown as new. If the same new driver appears twice in one batch,
            // its full view plays only for the first copy.
            var hash = new HashSet<string>();
            for (var i = 0; i < mCardList.Count; i++) {
                var card = mCardList[i];
                card.PlayBackToFront();
                // Each flip gets 0.6 s before the next card, or before the new-driver view,
                // starts.
                yield return new WaitForSeconds(TURN_DELAY_TIME);
                var data = card.CardData;
                if (data.IsNew && !hash.Contains(data.Id)) {
                    hash.Add(data.Id);
                    yield return StartCoroutine(ShowNewCard(data));
                }
            }
        }

        private void ImmediateTurnOn()
        {
            for (var i = 0; i < mCardList.Count; i++) {
                mCardList[i].ImmediateTurnOn();
            }
        }

        private IEnumerator ShowNewCard(DriverData data)
        {
            // Waits 0.5 s after the flip, then hides the grid and skip button while the driver
            // view plays. Both come back once RecruitDriverView.WaitForHide finishes for that id.
            yield return new WaitForSeconds(0.5f);
            FocusResultVisible(false);
            yield return StartCoroutine(RecruitDriverView.WaitForHide(data.Id));
            FocusResultVisible(true);
        }

        private void FocusResultVisible(bool visible)
        {
            RecruitFlowMgrUGUI.SetSkipButtonVisible(visible);
            // Alpha 0 hides the grid without disabling its objects.
            m_GridCanvasGroup.alpha = visible ? 1.0f : 0f;
        }

        private void OnAnimationComplete()
        {
            // Runs on every card's completion, so only the completion that brings the count level
            // triggers TurnOnEnd.
            if (IsTurnEnd) {
                TurnOnEnd();
            }
        }

        private void TurnOnEnd()
        {
            RecruitFlowMgrUGUI.TurnOnEnd();
        }

        private void RemoveCards()
        {
            // Each card's Release runs before its object is destroyed. The list is cleared
            // afterwards so CreateCards builds from zero.
            foreach (var card in mCardList) {
                card.Release();
                Destroy(card.gameObject);
            }
            mCardList.Clear();
        }

        private void RemoveData()
        {
            mDataList = null;
        }

        private void Test()
        {
            mDataList = new DriverData[mDrivers.Length];
            for (var i = 0; i < mDrivers.Length; i++) {
                var id = mDrivers[i];
                var d = new DriverData() {
                    Id = id,
                    Title = "Title",
                    Name = id,
                    Rating = 3,
                };
                mDataList[i] = d;
            }
            PlayAnimation();
        }
    }
}
