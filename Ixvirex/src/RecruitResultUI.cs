/*
 * Shows recruited drivers as cards in a scroll panel, spawning them one at a time and then
 * flipping each face up in order. Instance lazily loads the prefab into the recruit flow's result
 * container. Opening stores the data and starts a coroutine chain: create cards 0.2 s apart, pause
 * 0.5 s, then flip each 0.6 s apart, stopping to show a detail view the first time each new driver
 * id is flipped. Each card reports a finished flip through OnAnimationComplete, which counts up
 * mTurnIndex and tells the recruit flow once every card is turned. Skip reruns the chain without
 * delays from wherever it stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RecruitResultUI : MonoBehaviour
{
    private const float CREATE_DELAY_TIME = 0.2f;
    private const float TURN_DELAY_TIME = 0.6f;

    static RecruitResultUI mInstance = null;

    [SerializeField]
    dfPanel m_SelfPanel;
    [SerializeField]
    GameObject m_CardPrefab;
    [SerializeField]
    dfScrollPanel m_ScrollPanel;

    [SerializeField]
    dfSlicedSprite m_BgMask;

    Ixvirex.Tank.UI.V3.DriverData[] mDataList = new Ixvirex.Tank.UI.V3.DriverData[0];
    List<RecruitCard> mCardList = new List<RecruitCard>();
    /// <summary>
    /// Number of cards that have reported a finished flip; reset to 0 by PlayAnimation.
    /// </summary>
    int mTurnIndex;

    private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitResultUI";
    public static RecruitResultUI Instance
    {
        get
        {
            if (mInstance == null)
            {
                InstanceUI();
            }
            return mInstance;
        }
        private set
        {
            mInstance = value;
        }
    }

    /// <summary>
    /// Needs the lobby to exist, then places the prefab in the recruit flow's result container and
    /// stretches it to fill that container.
    /// </summary>
    private static void InstanceUI()
    {
        dfControl root = null;
        if (Lobby2.Instance != null)
        {
            root = RecruitFlowMgr.Instance.ResultContainer;
        }
        if (root == null)
        {
            return;
        }

        GameObject obj = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
        if (obj == null)
        {
            return;
        }
        dfControl ui = root.AddPrefab(obj);
        ui.FitToParent();
    }

    public static void Open(Ixvirex.Tank.UI.V3.DriverData[] dataList)
    {
        if (Instance != null)
        {
            Instance.OpenPanel(dataList);
        }
    }

    public static void Close()
    {
        Instance.ClosePanel();
    }

    private void OpenPanel(Ixvirex.Tank.UI.V3.DriverData[] dataList)
    {
        mDataList = dataList;
        m_SelfPanel.BringToFront();
        m_SelfPanel.Show();
        PlayAnimation();
    }

    private void ClosePanel()
    {
        m_SelfPanel.Hide();
        RemoveAll();
    }

    private int DriverNum
    {
        get
        {
            return mDataList.Length;
        }
    }

    /// <summary>
    /// Counts the scroll panel's children, which are the cards created so far.
    /// </summary>
    private int mCardNum
    {
        get
        {
            return m_ScrollPanel.Controls.Count;
        }
    }

    public int TurnIndex
    {
        get
        {
            return mTurnIndex;
        }
    }

    public bool IsTurnEnd
    {
        // With 5 cards this turns true when the fifth completion arrives.
        get
        {
            return mTurnIndex == mCardNum;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Stops any running chain before restarting so two chains never spawn cards at once.
    /// </summary>
    private void PlayAnimation()
    {
        mTurnIndex = 0;
        StopAllCoroutines();
        StartCoroutine(WaitForProcess());
    }

    private IEnumerator WaitForProcess()
    {
        yield return StartCoroutine(WaitForCreate(DriverNum, CREATE_DELAY_TIME));
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(WaitForTurnOn(TURN_DELAY_TIME));
    }

    /// <summary>
    /// Starts at the current card count, so a rerun after Skip only adds the missing ones: with 2
    /// of 5 created it adds cards 2 to 4.
    /// </summary>
    private IEnumerator WaitForCreate(int num, float delay)
    {
        for (int i = mCardNum; i < num; i++)
        {
            dfControl driverCard = m_ScrollPanel.AddPrefab(m_CardPrefab);
            RecruitCard recruitCard = driverCard.GetComponent<RecruitCard>();
            recruitCard.OnAnimationComplete += OnAnimationComplete;
            recruitCard.SetParam(mDataList[i]);
            recruitCard.PlaySpawnAnim();

            mCardList.Add(recruitCard);

            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
        }
    }

    /// <summary>
    /// Starts at mTurnIndex so cards that already finished are not flipped again; with a delay of 0
    /// cards flip immediately and no detail views open.
    /// </summary>
    private IEnumerator WaitForTurnOn(float delay)
    {
        // Local to one run, so a driver id drawn twice shows its detail view only once.
        HashSet<string> newSet = new HashSet<string>();
        for (int i = mTurnIndex; i < mCardList.Count; i++)
        {
            RecruitCard card = mCardList[i];
            if (delay > 0)
            {
                Ixvirex.Tank.UI.V3.DriverData data = card.CardData;
                card.PlayBackToFront(i, delay);
                yield return new WaitForSeconds(delay);

                if (data.IsNew && !newSet.Contains(data.Id))
                {
                    newSet.Add(data.Id);
                    yield return StartCoroutine(ShowNewCard(data));
                }
            }
            else
            {
                card.ImmediateTurnOn(i);
            }
        }
    }

    /// <summary>
    /// Hides the card list while the detail view coroutine runs and shows it again after.
    /// </summary>
    private IEnumerator ShowNewCard(Ixvirex.Tank.UI.V3.DriverData data)
    {
        yield return new WaitForSeconds(0.5f);
        m_ScrollPanel.Hide();
        yield return StartCoroutine(Ixvirex.Tank.UI.Driver.DriverDetail.Open_NewDriverDetail(data.Id, data.IsNew));
        m_ScrollPanel.Show();
    }

    /// <summary>
    /// Re-shows the scroll panel because a stopped ShowNewCard may have left it hidden.
    /// </summary>
    public void Skip()
    {
        StopAllCoroutines();
        m_ScrollPanel.Show();
        StartCoroutine(WaitForSkip());
    }

    private IEnumerator WaitForSkip()
    {
        yield return StartCoroutine(WaitForCreate(DriverNum, 0));
        yield return StartCoroutine(WaitForTurnOn(0));
    }

    /// <summary>
    /// The card index is ignored; completions are only counted.
    /// </summary>
    private void OnAnimationComplete(int index)
    {
        mTurnIndex++;
        if (IsTurnEnd)
        {
            TurnOnEnd();
        }
    }

    private void TurnOnEnd()
    {
        RecruitFlowMgr.Instance.TurnOnEnd();
    }

    /// <summary>
    /// Repeatedly removes the first child until none remain, destroying each card's object, then
    /// drops the data and card references.
    /// </summary>
    private void RemoveAll()
    {
        StopAllCoroutines();

        var manager = m_ScrollPanel;
        while (manager.Controls.Count > 0)
        {
            var control = manager.Controls[0];
            manager.RemoveControl(control);
            Destroy(control.gameObject);
        }

        mDataList = null;
        mCardList.Clear();
    }
}
