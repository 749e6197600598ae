/*
 * Drives the respawn panel, where the player picks a sub weapon before respawning, with a
 * countdown that picks one automatically when it runs out. InitRespawnItems fills each slot panel
 * with an item built from the client's sub weapons and highlights the first one. A slot click or
 * the end of the countdown goes through SelectSub, which records SubId, closes the panel and asks
 * GameFlowMgr to confirm the respawn. Show toggles both the panel and the component, so Update and
 * the countdown run only while the panel is open. Remaining amounts per sub weapon Id live in a
 * dictionary that survives rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DfRespawnUI : MonoSingleton<DfRespawnUI>
{
    [SerializeField]
    private dfPanel m_SelfPanel;
    [SerializeField]
    private GameObject m_ItemPrefab;
    [SerializeField]
    private dfPanel[] m_SlotList;
    [SerializeField]
    private dfLabel m_TimerLabel;
    [SerializeField]
    private dfLabel m_TipLabel;

    [SerializeField]
    private dfPanel m_WinningConditionPanel;
    [SerializeField]
    private dfLabel m_WinningConditionLabel;

    /// <summary>
    /// One entry per slot, in slot order, so an index into m_SlotList also indexes this list;
    /// InitRespawnItems rebuilds it.
    /// </summary>
    private List<RespawmItem> mItemList;
    /// <summary>
    /// Amount per sub weapon Id. An entry is created only the first time InitRespawnItems sees that
    /// Id, so later rebuilds keep the amount last written by SetCurrentAmount.
    /// </summary>
    private Dictionary<string, int> mRespqwnCurrentAmount = new Dictionary<string, int>();
    /// <summary>
    /// Lets Show apply the winning-condition panel once, on its first call; after that only
    /// InitRespawnItems refreshes it.
    /// </summary>
    private bool IsSetDoneWinningCondition = true;
    public static int TankChooseCount = 0;
    #region Property

    public dfPanel SelfPanel
    {
        get
        {
            return m_SelfPanel;
        }
    }

    public Dictionary<string, int> RespqwnCurrentAmount
    {
        get
        {
            return mRespqwnCurrentAmount;
        }
    }
    #endregion

    #region Monobehaviours
    protected override void Awake()
    {
        base.Awake();
        TankChooseCount = 1;

        if ((GameFlowMgr.Instance) && (GameFlowMgr.Instance.NetworkFooBehaviour))
        {
            GameFlowMgr.Instance.NetworkFooBehaviour.OnGameEnd += GameEnd;
        }

        IsSetDoneWinningCondition = true;
        // Starts hidden. This first Show call also disables the component, so the countdown does
        // not run until OpenRespawnUI.
        CloseRespawnUI();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if ((GameFlowMgr.Instance) && (GameFlowMgr.Instance.NetworkFooBehaviour))
        {
            GameFlowMgr.Instance.NetworkFooBehaviour.OnGameEnd -= GameEnd;
        }

        RemoveListenerForSelectTank();
    }

    void Update()
    {
        Countdown();
    }
    #endregion

    private void RemoveListenerForSelectTank()
    {
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            m_SlotList[i].Click -= OnSelectUseSub;
        }
    }

    public void InitRespawnItems()
    {
        if (mItemList != null)
        {
            foreach (RespawmItem old in mItemList)
            {
                if (old != null)
                {
                    Destroy(old.gameObject);
                }
            }
        }
        mItemList = new List<RespawmItem>();
        SubWeaponInfo2[] subs = Client.Instance.PlayerInfo.SubWeapons;

        int realSubLength = subs.Length;
        m_TipLabel.Text = string.Format(dfGuiTools.GetLang("wpn004"), realSubLength);

        dfControl ctrl = null;
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            dfPanel slot = m_SlotList[i];
            // Removing the handler before adding it keeps one handler per slot when
            // InitRespawnItems runs again.
            slot.Click -= OnSelectUseSub;
            slot.Click += OnSelectUseSub;
            ctrl = slot.AddPrefab(m_ItemPrefab);
            RespawmItem item = ctrl.GetComponent<RespawmItem>();
            if (item != null && Client.Instance != null)
            {
                // Slots past the number of sub weapons are disabled, not clickable, and hold an
                // empty item: with 2 sub weapons and 4 slots, slots 2 and 3 are off.
                m_SlotList[i].IsInteractive = m_SlotList[i].IsEnabled = (i < realSubLength);
                if (i < realSubLength)
                {
                    SubWeaponInfo2 info = subs.ElementAt(i);
                    if (!mRespqwnCurrentAmount.ContainsKey(info.Id))
                    {
                        mRespqwnCurrentAmount[info.Id] = info.Amount;
                    }

                    item.SetParam(info, mRespqwnCurrentAmount[info.Id]);
                }
                else
                {
                    item.SetEmpty();//set empty item not using
                }
            }
            mItemList.Add(item);
            if (ctrl)
            {
                ctrl.RelativePosition = Vector2.zero;
            }
        }

        GameWinningCondition();
        // Highlights the first item, which the countdown picks if nothing is clicked.
        RespawnIndex = 0;
    }

    private void OnSelectUseSub(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // Maps the clicked control back to its slot index by reference.
        for (int i = 0; i < m_SlotList.Length; i++)
        {
            if (m_SlotList[i] == control)
            {
                SelectSub(i);
                break;
            }
        }
    }

    public void OpenRespawnUI()
    {
        Show(true);
    }

    public void CloseRespawnUI()
    {
        Show(false);
    }

    private void GameWinningCondition()
    {
        switch (MainGame.InGameMode)
        {
            case GameMode.Destroy:
            case GameMode.Melee:
                m_WinningConditionPanel.Hide();
                break;
            case GameMode.BloodyBattle:
                m_WinningConditionPanel.Show();
                m_WinningConditionLabel.Text = dfGuiTools.GetLang("btl026");
                break;
            default:
                m_WinningConditionPanel.Hide();
                break;
        }
    }

    private void Show(bool _visible)
    {
        if (_visible)
        {
            // Each opening restarts the countdown at COUNT_DOWN seconds.
            mTimer = COUNT_DOWN;
        }

        // Disabling the MonoBehaviour stops Update, so Countdown runs only while the panel is
        // shown.
        enabled = _visible;
        m_SelfPanel.IsVisible = _visible;
        if (IsSetDoneWinningCondition)
        {
            IsSetDoneWinningCondition = false;
            GameWinningCondition();
        }
    }
    
    private void SetLight(int _index)
    {
        for (int i = 0; i < mItemList.Count; i++)
        {
            mItemList[i].Select(i == _index);
        }
    }

    private int mRespawnIndex;
    public int RespawnIndex
    {
        get
        {
            return mRespawnIndex;
        }

        set
        {
            // Out-of-range values are clamped to an item index: with 3 items, 5 becomes 2 and -1
            // becomes 0. The highlight then follows the clamped value.
            mRespawnIndex = Mathf.Clamp(value, 0, mItemList.Count- 1);
            SetLight(mRespawnIndex);
        }
    }
    public string SubId { get; private set; }

    /// <summary>
    /// SubId is assigned before ConfirmRespawn is called, so it already names the chosen sub weapon
    /// during that call. Closing first also disables the component, which stops the countdown from
    /// selecting again.
    /// </summary>
    public void SelectSub(int _itemIndex)
    {
        RespawnIndex = _itemIndex;
        SubId = mItemList[_itemIndex].SubInfo.Id;
        CloseRespawnUI();


        GameFlowMgr.Instance.ConfirmRespawn();
    }

    /// <summary>
    /// Only updates Ids already seeded by InitRespawnItems; unknown Ids are ignored.
    /// </summary>
    public void SetCurrentAmount(string id, int amount)
    {
        if (mRespqwnCurrentAmount.ContainsKey(id))
        {
            mRespqwnCurrentAmount[id] = amount;
        }
    }

   
    private float mTimer;
    private void Countdown()
    {
        // Once the game has ended, the open panel is hidden and the component disabled instead of
        // counting down further.
        if (IsGameEnd && m_SelfPanel.IsVisible)
        {
            m_SelfPanel.Hide();
            enabled = false;
            return;
        }

        mTimer -= Time.deltaTime;
        // N0 rounds to a whole number, so 9.6 seconds shows as 10.
        m_TimerLabel.Text = mTimer.ToString("N0");
        if (mTimer <= 0)
        {
            // On timeout, picks the highlighted item. SelectSub closes the panel, which disables
            // the component, so this happens once per opening.
            SelectSub(RespawnIndex);
        }
    }

    bool IsGameEnd = false;
    /// <summary>
    /// Subscribed in Awake to the game-end event. It only sets a flag, and the next Countdown acts
    /// on it.
    /// </summary>
    private void GameEnd()
    {
        IsGameEnd = true;
    }
    const float COUNT_DOWN = 10;
}
