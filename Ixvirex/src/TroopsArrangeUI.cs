/*
 * Drives the troop arrangement screen, where the player assigns tanks and drivers to slots across
 * several formations, picks one formation for battle, and sends all formations to the server on
 * leaving. Opening shows a loading panel and requests data until UIInitial runs; it then fills the
 * formation slots, the tank scroll list and the driver data, and calls OpenUI again. Clicks on
 * formation buttons, slots and scroll tanks change mCurrentArrang, mCurrentSelectSlot and
 * mCurrentFormation, and BelowPanelsControl then picks which lower panel to show. The back and
 * escape paths close overlays one at a time, check and save the formations, and OnServerResult
 * either shows a message box or updates local data and closes.
 */
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Singleton-like screen controller: Awake publishes the instance through the static Instance
/// property, and OnDestroy clears it again.
/// </summary>
[NullCheckable]
public class TroopsArrangeUI : MonoBehaviour
{
    [SerializeField]
    private Canvas m_Canvas;

    [SerializeField]
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private CanvasGroup m_BelowCanvasGroup;

    [SerializeField]
    private GraphicRaycasterEx m_GraphicEvent;

    [SerializeField]      // 字卡
    private Canvas m_WindowCanvas;

    [SerializeField]      // 坦克捲軸
    private Canvas m_TankImageCanvas;

    [SerializeField]      // 確定按鈕底圖
    private Canvas m_ConfirmCanvas;

    [SerializeField]     // 說明
    private Canvas m_HelpCanvas;

    [SerializeField]     // 提示
    private Canvas m_BuyTankTipCanvas;

    [SerializeField]     // 重新讀取
    private Canvas m_RetryBoxCanvas;

    [SerializeField]
    private TweenFloatProperty m_TweenFloatProperty;

    [SerializeField]
    private Image m_ScrollImage;

    [SerializeField]
    private TweenVector2Property m_ScrollTween;

    [SerializeField]
    private ScrollRectPlus m_ScrollRect;

    [SerializeField]
    private List<FormationButtion> m_FormationBtnList;

    [SerializeField]
    private RectTransform m_ScrollContent;

    private List<TankImageItem> mScrollTankList = new List<TankImageItem>();

    [SerializeField]
    private Button m_ConfirmBtn;

    [SerializeField]
    private Text m_ConfirmText;

    [SerializeField]
    private Text m_ConfirmTipText;

    [SerializeField]
    private Button m_HelpBtn;

    [SerializeField]
    private Text m_BuyTankTipText;

    [SerializeField]
    private TroopsArrangeDriverInfo m_DriverInfo;

    [SerializeField]
    private TankDetailInfo m_TankDetailInfo;

    [SerializeField]
    private TroopsArrangeInfo m_TroopsArrangeInfo;

    [SerializeField]
    private TroopsSelectDriver m_TroopsSelectDriver;

    [SerializeField]
    private TroopsCheckBox m_TroopsCheckBox;

    [SerializeField]
    private GameObject m_TankImagePrefab;

    [SerializeField]
    private List<FormationSlotItem> m_FormationSlotList;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null whenever no live screen exists.
    /// </summary>
    private static TroopsArrangeUI mInstance = null;

    /// <summary>
    /// False until UIInitial has built the slots and scroll list. OpenUI and the tween start
    /// handler check it to choose between requesting data and showing the panel.
    /// </summary>
    private bool mIsInitial = false;

    /// <summary>
    /// Arrangement of the formation being edited, keyed by slot Id. ChangeFormation sets it to the
    /// dictionary the selected button returns, and later tank, driver and cancel edits go through
    /// it.
    /// </summary>
    private Dictionary<int, FormationTankInfo> mCurrentArrang = new Dictionary<int, FormationTankInfo>();

    /// <summary>
    /// Id of the selected formation slot, or -1 when none is selected. The -1 value makes
    /// BelowPanelsControl show the confirm panel.
    /// </summary>
    private int mCurrentSelectSlot = -1;

    /// <summary>
    /// Formation shown in the editor. It can differ from mBattleFormation, the one marked for
    /// battle.
    /// </summary>
    private string mCurrentFormation = String.Empty;

    /// <summary>
    /// Formation marked for battle. OpenUI loads it from Status.TroopName, OnConfirmBtnClick
    /// changes it, and SaveFormationToServer sends it as the battle flag.
    /// </summary>
    private string mBattleFormation = String.Empty;

    /// <summary>
    /// Set once a press has moved far enough or a drag has ended. Callers use it to tell a scroll
    /// drag from a tap.
    /// </summary>
    private bool mIsScrollMoving = false;

    private Vector2 mMovePosition = Vector2.zero;

    public static TroopsArrangeUI Instance
    {
        get
        {
            return TroopsArrangeUI.mInstance;
        }
    }

    public TroopsSelectDriver TroopsSelectDriver
    {
        get
        {
            return this.m_TroopsSelectDriver;
        }
    }

    /// <summary>
    /// Event hookups here are undone in OnDestroy, so the handlers never outlive this component.
    /// </summary>
    private void Awake()
    {
        TroopsArrangeUI.mInstance = this;
        this.m_TweenFloatProperty.TweenStarted += this.m_TweenFloatProperty_TweenStarted;
        this.m_TweenFloatProperty.TweenCompleted += this.m_TweenFloatProperty_TweenCompleted;
        this.m_ScrollRect.OnScrollEndDrag += this.OnScrollEndDrag;
        this.m_GraphicEvent.EscapeKeyPressed += this.m_GraphicEvent_EscapeKeyPressed;
    }

    private void OnDestroy()
    {
        TroopsArrangeUI.mInstance = null;
        this.m_TweenFloatProperty.TweenStarted -= this.m_TweenFloatProperty_TweenStarted;
        this.m_TweenFloatProperty.TweenCompleted -= this.m_TweenFloatProperty_TweenCompleted;
        this.m_ScrollRect.OnScrollEndDrag -= this.OnScrollEndDrag;
        this.m_GraphicEvent.EscapeKeyPressed -= this.m_GraphicEvent_EscapeKeyPressed;
    }

    /// <summary>
    /// Runs only once. Call it after the data the scroll list and formations need is available. It
    /// finishes by hiding the loading panel and calling OpenUI, which now takes the initialised
    /// branch.
    /// </summary>
    public void UIInitial()
    {
        if (this.mIsInitial)
        {
            return;
        }

        this.InitialFormationSlot();
        this.InitialScrollTankList();
        this.m_TroopsSelectDriver.InitialDriverData();
        this.mIsInitial = true;
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Hide();
        this.OpenUI();
    }

    /// <summary>
    /// The show tween starts on every call, but the panel content appears only if initialisation
    /// has already run.
    /// </summary>
    public void OpenUI()
    {
        MonoSingleton<TacticsUI>.Instance.WorldDragger.AllowDrag = false;
        this.m_TweenFloatProperty.PlayDirection = TweenDirection.Forward;
        this.m_TweenFloatProperty.Play();

        // Before initialisation, a loading panel with a 5 second timeout is shown and a request is
        // sent. On timeout, OnServerGetDataTimeOut opens the retry box.
        if (!this.mIsInitial)
        {
            MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Show("Loading...", true, new UnityAction(this.OnServerGetDataTimeOut), 5f);
            MonoSingleton<Tactics>.Instance.WriteSocket("get_weak_array_info");
            return;
        }

        // An empty troop name falls back to "armyATK". That formation must exist among the
        // buttons, or ChangeFormation finds no button and leaves the view unchanged.
        this.mBattleFormation = MonoSingleton<Tactics>.Instance.Status.TroopName;
        if (string.IsNullOrEmpty(this.mBattleFormation))
        {
            this.mBattleFormation = "armyATK";
        }

        this.InitialFormationButton();
        this.ChangeFormation(this.mBattleFormation);
    }

    /// <summary>
    /// When the forward tween starts, the canvas and its raycasts are turned on at the start of the
    /// opening animation. The main panels are shown only after initialisation.
    /// </summary>
    private void m_TweenFloatProperty_TweenStarted(TweenPlayableComponent sender)
    {
        if (this.m_TweenFloatProperty.PlayDirection == TweenDirection.Forward)
        {
            this.m_Canvas.enabled = true;
            this.m_CanvasGroup.blocksRaycasts = true;
            this.m_GraphicEvent.handleRaycast = true;

            if (this.mIsInitial)
            {
                this.ShowSelfPanel(true);
            }
        }
    }

    /// <summary>
    /// Only starts the reverse tween. The canvas stays visible until TweenCompleted turns it off,
    /// and world dragging is allowed again at once.
    /// </summary>
    public void CloseUI()
    {
        this.m_TweenFloatProperty.PlayDirection = TweenDirection.Reverse;
        this.m_TweenFloatProperty.Play();
        MonoSingleton<TacticsUI>.Instance.MainMenu.MenuFunctionPanel.Show(false);
        MonoSingleton<TacticsUI>.Instance.WorldDragger.AllowDrag = true;
        TacticsUI.PlayCancelSound();
    }

    /// <summary>
    /// Only when the reverse tween completes are the canvas and raycasts disabled, so the closing
    /// animation stays visible to its end.
    /// </summary>
    private void m_TweenFloatProperty_TweenCompleted(TweenPlayableComponent sender)
    {
        if (this.m_TweenFloatProperty.PlayDirection == TweenDirection.Reverse)
        {
            this.m_Canvas.enabled = false;
            this.m_CanvasGroup.blocksRaycasts = false;
            this.m_GraphicEvent.handleRaycast = false;
        }
    }

    private void m_GraphicEvent_EscapeKeyPressed()
    {
        this.OnBackPanelClick();
    }

    /// <summary>
    /// Called by the loading panel after its 5 second timeout. It swaps the spinner for the retry
    /// box.
    /// </summary>
    public void OnServerGetDataTimeOut()
    {
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Hide();
        this.m_RetryBoxCanvas.enabled = true;
    }

    /// <summary>
    /// Repeats the request OpenUI sends, with the same timeout and retry loop.
    /// </summary>
    public void OnRetryBtnClick()
    {
        this.m_RetryBoxCanvas.enabled = false;
        MonoSingleton<Tactics>.Instance.Modal.LoadingPanel.Show("Loading...", true, new UnityAction(this.OnServerGetDataTimeOut), 5f);
        MonoSingleton<Tactics>.Instance.WriteSocket("get_weak_array_info");
    }

    public void OnRetryCancelBtnClick()
    {
        this.m_RetryBoxCanvas.enabled = false;
        this.CloseUI();
    }

    /// <summary>
    /// Builds one scroll item per tank in GameDataDownloader.TankData, in that collection's order.
    /// Owned tanks are linked to their TacticsTankInfo. Unowned tanks get a zeroed placeholder info
    /// and the buy image, and unowned tanks whose Store is 3 are left out. Each item's Id is its
    /// index in mScrollTankList, so Ids run 0, 1, 2… without gaps.
    /// </summary>
    public void InitialScrollTankList()
    {
        List<TacticsTankInfo> list = MonoSingleton<Tactics>.Instance.TacticsDataInfo.OwnTankList;
        int num = 0;
        foreach (KeyValuePair<string, TankDataElement> element in GameDataDownloader.TankData)
        {
            TacticsTankInfo tacticsTankInfo = null;
            tacticsTankInfo = list.Find(delegate (TacticsTankInfo t)
            {
                return t.TankId == element.Value.Id;
            });

            // Skipped tanks do not advance num, so item Ids stay contiguous.
            if (tacticsTankInfo == null && element.Value.Store == 3)
            {
                continue;

            }

            // If the prefab has no Image or no TankImageItem, the instance still goes into the
            // scroll content but is not added to the list and takes no Id.
            GameObject gameObject = UnityEngine.Object.Instantiate(m_TankImagePrefab) as GameObject;
            Image component = gameObject.GetComponent<Image>();
            if (component != null)
            {
                component.rectTransform.SetParent(m_ScrollContent, false);
                TankImageItem component2 = component.GetComponent<TankImageItem>();
                if (component2 != null)
                {
                    // The name is set several times. The call at the end with the tank id and
                    // false is the last one.
                    string text = "1 : " + element.Value.Id;
                    component2.SetTankName(text, true);
                    if (tacticsTankInfo == null)
                    {
                        tacticsTankInfo = new TacticsTankInfo(element.Value.Id, 0, 0, 0, 0, false);
                        component2.SetBuyTankImage(true);
                        component2.TacticsTankInfo = tacticsTankInfo;
                    }
                    else
                    {
                        component2.SetBuyTankImage(false);
                        component2.TacticsTankInfo = tacticsTankInfo;
                    }

                    text = "2 : " + tacticsTankInfo.TankId;
                    component2.SetTankName(text, true);
                    // OnSelectTankClick looks items up by this Id, and OnCancelBtnClick and
                    // OpenScrollPanel use TankId.
                    component2.Id = num;
                    component2.SetTankImage(tacticsTankInfo.TankId);
                    component2.SetTankName(tacticsTankInfo.TankId, false);
                    component2.TankId = element.Value.Id;
                    this.mScrollTankList.Add(component2);
                    num++;
                }
            }
        }
    }

    // Button arrange
    private void InitialFormationButton()
    {
        // Pairs buttons with formation data in enumeration order: the first data entry goes to the
        // first button, and so on. Entries beyond the button count are ignored, although num still
        // counts them.
        int num = 0;
        foreach (KeyValuePair<String, TacticsFormationElement> pair in GameDataDownloader.TacticsFormationData)
        {
            // Only the button for mBattleFormation is flagged as going to play.
            if (num < this.m_FormationBtnList.Count)
            {
                this.m_FormationBtnList[num].FormationId = pair.Key;
                this.m_FormationBtnList[num].FormationPosition = new List<Int32>(pair.Value.FormationPosition);
                this.m_FormationBtnList[num].SetGoToPlayState(pair.Key == this.mBattleFormation);

                Dictionary<int, FormationTankInfo> arrangeList = null;
                // Uses the stored arrangement if there is one. Otherwise it builds an empty
                // default, so every button gets an ArrangeList.
                if (MonoSingleton<Tactics>.Instance.TacticsDataInfo.TroopsArrangeList.TryGetValue(pair.Key, out arrangeList))
                {
                    this.m_FormationBtnList[num].UpdateArrangeList(arrangeList);
                }
                else
                {
                    // The default has one empty FormationTankInfo per position of the formation.
                    // An unknown formationId gives an empty dictionary.
                    this.GetDefaultFormationArrange(pair.Key, out arrangeList);
                    this.m_FormationBtnList[num].UpdateArrangeList(arrangeList);
                }
            }

            ++num;
        }
    }

    // 取預設陣型
    private void GetDefaultFormationArrange(string formationId, out Dictionary<int, FormationTankInfo> arrange)
    {
        // Always assigned first, so callers get a non-null dictionary even when the formation is
        // missing from the data.
        arrange = new Dictionary<int, FormationTankInfo>();

        TacticsFormationElement element = null;
        if (GameDataDownloader.TacticsFormationData.TryGetValue(formationId, out element))
        {
            foreach (int positionId in element.FormationPosition)
            {
                FormationTankInfo testInfo = new FormationTankInfo();
                arrange[positionId] = testInfo;
            }
        }
    }

    /// <summary>
    /// Each slot's Id becomes its list index. FormationPosition values and mCurrentArrang keys are
    /// compared against these Ids. All slots start with no tank and disabled until ChangeFormation
    /// enables those in the formation.
    /// </summary>
    private void InitialFormationSlot()
    {
        if (this.m_FormationSlotList == null || this.m_FormationSlotList.Count <= 0)
        {
            return;
        }

        for (int slot = 0; slot < this.m_FormationSlotList.Count; ++slot)
        {
            // Later lookups use this Id, so list order decides which slot a position number refers
            // to.
            this.m_FormationSlotList[slot].Id = slot;
            this.m_FormationSlotList[slot].TankId = string.Empty;
            this.m_FormationSlotList[slot].SetFormationEnable(false);
        }
    }

    // 陣型面板
    private void ChangeFormation(string formationId)
    {
        // 先紀錄舊的陣型狀態
        if (!string.IsNullOrEmpty(this.mCurrentFormation))
        {
            // If the current formation has no matching button, the method returns before any
            // change, and the new formation is not shown.
            FormationButtion oldFormationButton = null;
            oldFormationButton = this.m_FormationBtnList.Find(delegate (FormationButtion f)
            {
                return f.FormationId == this.mCurrentFormation;
            });

            if (oldFormationButton == null)
            {
                return;
            }

            oldFormationButton.SetSelect(false);
        }

        // 改變新的陣型狀態
        FormationButtion newFormationButton = null;
        newFormationButton = this.m_FormationBtnList.Find(delegate (FormationButtion f)
        {
            return f.FormationId == formationId;
        });

        if (newFormationButton == null)
        {
            return;
        }

        // 初始化Slot選取
        this.mCurrentSelectSlot = -1;

        // 在陣型中的Slot Enable
        if (newFormationButton.ArrangeList != null && newFormationButton.FormationPosition != null)
        {
            // From here the editor works on this dictionary. Slots missing from it show no tank
            // and no driver, even when they are enabled.
            this.mCurrentArrang = newFormationButton.ArrangeList;
            foreach (FormationSlotItem slot in this.m_FormationSlotList)
            {
                // A slot is enabled only if its Id is one of the formation's positions. For
                // example, positions [0, 2, 4] enable slots 0, 2 and 4 and disable the others.
                bool isEnable = newFormationButton.FormationPosition.Contains(slot.Id) ? true : false;
                string tankId = string.Empty;
                string driverId = string.Empty;
                if (this.mCurrentArrang.ContainsKey(slot.Id))
                {
                    tankId = this.mCurrentArrang[slot.Id].TankId;
                    driverId = this.mCurrentArrang[slot.Id].DriverSerialId;
                }

                slot.SetFormationEnable(isEnable);
                slot.SetTank(tankId);
                slot.SetDriver(driverId);
            }

            this.mCurrentFormation = formationId;
            newFormationButton.SetSelect(true);

            // Reset to no selected slot above, so BelowPanelsControl shows the confirm panel for
            // the new formation.
            this.m_TroopsArrangeInfo.UpdateArrangeInfo(this.mCurrentFormation, newFormationButton.ArrangeList);
            this.BelowPanelsControl(false);
        }
    }

    public void OnFormationClick(string formationId)
    {
        if (this.mCurrentFormation != formationId)
        {
            TacticsUI.PlayClickSound();
            this.ChangeFormation(formationId);
        }
    }

    /// <summary>
    /// Works only while a slot is selected. The slot and the tank item are found by Id, and either
    /// lookup failing ends the call with no change.
    /// </summary>
    public void OnSelectTankClick(int Id, string TankId)
    {
        if (this.mCurrentSelectSlot == -1)
        {
            return;
        }

        FormationSlotItem formationSlot = null;
        formationSlot = this.m_FormationSlotList.Find(delegate (FormationSlotItem s)
        {
            return s.Id == this.mCurrentSelectSlot;
        });

        if (formationSlot == null)
        {
            return;
        }

        TankImageItem tankImageItem = null;
        tankImageItem = this.mScrollTankList.Find(delegate (TankImageItem t)
        {
            return t.Id == Id;
        });

        if (tankImageItem == null)
        {
            return;
        }

        // Placing a tank clears the slot's driver in the arrangement. The slot now has a tank, so
        // BelowPanelsControl switches to the driver info panel.
        formationSlot.SetTank(tankImageItem.TankId);
        if (this.mCurrentArrang.ContainsKey(this.mCurrentSelectSlot))
        {
            this.mCurrentArrang[this.mCurrentSelectSlot].TankId = tankImageItem.TankId;
            this.mCurrentArrang[this.mCurrentSelectSlot].DriverSerialId = string.Empty;
        }

        this.m_TroopsArrangeInfo.UpdateArrangeInfo(this.mCurrentFormation, this.mCurrentArrang);
        this.BelowPanelsControl(false);
    }

    /// <summary>
    /// Clicking a disabled slot clears the selection with a cancel sound. Clicking an enabled,
    /// different slot selects it and deselects the previous one. Clicking the already selected slot
    /// does nothing.
    /// </summary>
    public void OnFormationSlotClick(int Id, string TankId)
    {
        FormationSlotItem clickSlot = null;
        clickSlot = this.m_FormationSlotList.Find(delegate (FormationSlotItem s)
        {
            return s.Id == Id;
        });

        if (clickSlot == null)
        {
            return;
        }

        // 取得目前選擇的格
        FormationSlotItem preSlot = null;
        preSlot = this.m_FormationSlotList.Find(delegate (FormationSlotItem s)
        {
            return s.Id == mCurrentSelectSlot;
        });

        // A stored selection that no longer matches any slot stops the click from being handled.
        if (this.mCurrentSelectSlot != -1 && preSlot == null)
        {
            return;
        }

        // Passes preSlot, not clickSlot, so the old highlight is removed and the disabled slot
        // stays unselected.
        if (!clickSlot.FormationEnable)
        {
            TacticsUI.PlayCancelSound();
            this.SetCurrentSlotState(-1, preSlot);

            return;
        }

        if (this.mCurrentSelectSlot != Id)
        {
            TacticsUI.PlayClickSound();
            this.SetCurrentSlotState(Id, clickSlot);

            if (preSlot != null)
            {
                preSlot.SetSelect(false);
            }
        }
    }

    // 設定選格狀態
    private void SetCurrentSlotState(int currentSlot, FormationSlotItem slot)
    {
        // Any value other than -1 counts as selected. The highlight is applied only when a slot is
        // passed, but the stored selection always changes and the lower panels are refreshed.
        bool isEnable = currentSlot != -1;
        if (slot != null)
        {
            slot.SetSelect(isEnable);
        }

        this.mCurrentSelectSlot = currentSlot;
        this.BelowPanelsControl(false);
    }

    public void OnHelpBtnClick()
    {
        TacticsUI.PlayClickSound();
        this.m_HelpCanvas.enabled = true;
        this.ShowSelfPanel(false);
    }

    public void OnDriverSelectConfirmClick()
    {
        TacticsUI.PlayClickSound();
        this.m_TroopsSelectDriver.OnConfirmClick();
        this.m_TroopsArrangeInfo.UpdateArrangeInfo(this.mCurrentFormation, this.mCurrentArrang);
        this.OnBackPanelClick();
    }

    /// <summary>
    /// Back and escape both land here. The first open overlay in the order detail, driver select,
    /// help, buy tip, check box is closed and the panel is shown again. With none open, the battle
    /// formation is checked and saved.
    /// </summary>
    public void OnBackPanelClick()
    {
        if (this.m_TankDetailInfo.isOpen)
        {
            this.m_TankDetailInfo.CloseDetail();
            this.ShowSelfPanel(true);
        }
        else if (this.m_TroopsSelectDriver.isOpen)
        {
            this.m_TroopsSelectDriver.CloseUI();
            this.ShowSelfPanel(true);
            this.OnSelectDriverClose();
        }
        else if (this.m_HelpCanvas.enabled)
        {
            TacticsUI.PlayCancelSound();
            this.m_HelpCanvas.enabled = false;
            this.ShowSelfPanel(true);
        }
        else if (this.m_BuyTankTipCanvas.enabled)
        {
            TacticsUI.PlayCancelSound();
            this.m_BuyTankTipCanvas.enabled = false;
            this.ShowSelfPanel(true);
        }
        else if (this.m_TroopsCheckBox.isOpen)
        {
            this.m_TroopsCheckBox.OnCloseClick();
            this.ShowSelfPanel(true);
        }
        else
        {
            // 檢查戰鬥陣型是否為空
            if (!this.CheckBattleFormation())
            {
                // An empty battle formation blocks leaving: the check box opens with no callback
                // and the screen stays open.
                this.m_TroopsCheckBox.OpenCheckBox(Localization2.Localize("war081"), null);
                this.ShowSelfPanel(false);
                return;
            }

            // When a save is sent, the screen stays open and OnServerResult closes it. With
            // nothing to send, or a formation lacking stored data, it closes here.
            if (!this.SaveFormationToServer())
            {
                this.CloseUI();
            }
        }
    }

    /// <summary>
    /// Hides or shows the help button, the window canvas and the lower group together. The lower
    /// group's alpha and raycast blocking are switched together, so hidden panels also take no
    /// clicks.
    /// </summary>
    private void ShowSelfPanel(bool isShow)
    {
        this.m_HelpBtn.gameObject.SetActive(isShow);
        this.m_WindowCanvas.enabled = isShow;
        this.m_BelowCanvasGroup.alpha = isShow ? 1f : 0f;
        this.m_BelowCanvasGroup.blocksRaycasts = isShow;
    }

    // 確認面板狀態
    private void BelowPanelsControl(bool allClose = false)
    {
        // Chooses one lower panel from the selection. With no slot selected it shows confirm. A
        // selected slot with an empty TankId shows the tank scroll, and one with a tank shows
        // driver info. A selected slot that is missing from mCurrentArrang changes nothing.
        bool not = true;
        bool isConfirm = false;
        bool isDriverInfo = false;
        bool isScroll = false;
        if (this.mCurrentSelectSlot == -1)
        {
            isConfirm = true;
        }
        else if (this.mCurrentArrang.ContainsKey(this.mCurrentSelectSlot))
        {
            // This compares with not, which is true, so isScroll is true exactly when the slot's
            // TankId is null or empty. It is always the opposite of isDriverInfo on the next line.
            isScroll = string.IsNullOrEmpty(this.mCurrentArrang[this.mCurrentSelectSlot].TankId) == not;
            isDriverInfo = !string.IsNullOrEmpty(this.mCurrentArrang[this.mCurrentSelectSlot].TankId);
        }

        if (isConfirm)   // 顯示確認面板
        {
            this.OpenConfirmPanel();
            this.m_DriverInfo.ShowDriverInfoPanel(false);
            this.ShowScrollPanel(false);
        }
        else if (isScroll)   // 顯示戰車捲軸
        {
            this.OpenScrollPanel();
            this.ShowConfirmPanel(false);
            this.m_DriverInfo.ShowDriverInfoPanel(false);
        }
        else if (isDriverInfo)   // 顯示駕駛者面板
        {
            this.OpenDriverInfoPanel();
            this.ShowConfirmPanel(false);
            this.ShowScrollPanel(false);
        }
    }

    // 開啟確認面板
    private void OpenConfirmPanel()
    {
        this.ShowConfirmPanel(true);
        // If the formation being viewed is already the battle formation, the confirm button is
        // hidden and the text shown instead.
        bool isGoTo = this.mBattleFormation == this.mCurrentFormation ? true : false;

        // 判斷有無布署戰車
        bool hasArrangTank = false;
        // Stops at the first slot with a tank. A formation with no tanks shows only the tip text.
        foreach (KeyValuePair<int, FormationTankInfo> arrang in this.mCurrentArrang)
        {
            if (!string.IsNullOrEmpty(arrang.Value.TankId))
            {
                hasArrangTank = true;
                break;
            }
        }

        if (hasArrangTank)
        {
            this.m_ConfirmBtn.gameObject.SetActive(!isGoTo);
            this.m_ConfirmText.gameObject.SetActive(isGoTo);
            this.m_ConfirmTipText.gameObject.SetActive(false);
        }
        else
        {
            this.m_ConfirmBtn.gameObject.SetActive(false);
            this.m_ConfirmText.gameObject.SetActive(false);
            this.m_ConfirmTipText.gameObject.SetActive(true);
        }
    }

    // 開啟坦克捲軸
    private void OpenScrollPanel()
    {
        // Collects the tank ids placed in the current formation, including empty ones. Scroll
        // items for placed tanks are hidden so a tank cannot be placed twice in one formation.
        List<string> buytankIds = new List<string>();
        foreach (KeyValuePair<int, FormationTankInfo> arrang in this.mCurrentArrang)
        {
            buytankIds.Add(arrang.Value.TankId);
        }

        foreach (TankImageItem item in this.mScrollTankList)
        {
            bool isShow = buytankIds.Contains(item.TankId);
            item.SetActive(!isShow);
        }

        // The slide-in tween plays only when the scroll is first shown. If it is already visible,
        // only the item visibility is refreshed.
        if (!this.m_TankImageCanvas.enabled)
        {
            this.ShowScrollPanel(true);
            this.m_ScrollTween.Play();
            return;
        }
    }

    // 開啟駕駛者面板
    private void OpenDriverInfoPanel()
    {
        // A selected slot missing from the arrangement gets empty tank and driver ids.
        this.m_DriverInfo.ShowDriverInfoPanel(true);
        string tankId = string.Empty;
        string driverId = string.Empty;
        if (this.mCurrentArrang.ContainsKey(this.mCurrentSelectSlot))
        {
            tankId = this.mCurrentArrang[this.mCurrentSelectSlot].TankId;
            driverId = this.mCurrentArrang[this.mCurrentSelectSlot].DriverSerialId;
        }

        this.m_DriverInfo.SetTipText(tankId);
        this.m_DriverInfo.SetDriverInformation(driverId);
    }

    // 關閉選擇駕駛者面板更新Slot's Driver
    private void OnSelectDriverClose()
    {
        // Runs when the driver selector closes. It copies the driver chosen for the selected slot
        // onto the slot view and clears the selection.
        if (this.mCurrentSelectSlot < 0)
        {
            return;
        }

        FormationSlotItem formationItem = null;
        formationItem = this.m_FormationSlotList.Find(delegate (FormationSlotItem s)
        {
            return s.Id == this.mCurrentSelectSlot;
        });

        if (formationItem == null)
        {
            return;
        }

        FormationTankInfo tankInfo;
        // If the slot is not in the arrangement, the selection is left as it is.
        if (this.mCurrentArrang.TryGetValue(this.mCurrentSelectSlot, out tankInfo))
        {
            formationItem.SetDriver(tankInfo.DriverSerialId);
            this.SetCurrentSlotState(-1, formationItem);
        }
    }

    // 設定玩法陣型
    public void OnConfirmBtnClick()
    {
        // Marks the formation being viewed as the battle formation. Re-confirming the current
        // battle formation does nothing and plays no sound.
        if (this.mBattleFormation == this.mCurrentFormation)
        {
            return;
        }

        TacticsUI.PlayClickSound();
        FormationButtion preButtonItem = null;
        preButtonItem = this.m_FormationBtnList.Find(delegate (FormationButtion b)
        {
            return b.FormationId == this.mBattleFormation;
        });

        if (preButtonItem != null)
        {
            preButtonItem.SetGoToPlayState(false);
        }

        FormationButtion buttonItem = null;
        buttonItem = this.m_FormationBtnList.Find(delegate (FormationButtion b)
        {
            return b.FormationId == this.mCurrentFormation;
        });

        if (buttonItem != null)
        {
            buttonItem.SetGoToPlayState(true);
        }

        // BelowPanelsControl then redraws the confirm panel, which now hides the button because
        // isGoTo is true.
        this.mBattleFormation = this.mCurrentFormation;
        this.BelowPanelsControl(false);
    }

    // 在選到的Slot取消布署戰車
    public void OnCancelBtnClick()
    {
        // Removes the tank and driver from the selected slot and shows its scroll item again.
        if (this.mCurrentSelectSlot == -1)
        {
            return;
        }

        TacticsUI.PlayClickSound();
        FormationSlotItem slot = null;
        slot = this.m_FormationSlotList.Find(delegate (FormationSlotItem f)
        {
            return f.Id == this.mCurrentSelectSlot;
        });

        if (slot == null)
        {
            return;
        }

        // The slot's TankId must match a scroll item. If it does not, the method returns early and
        // the arrangement keeps the tank.
        TankImageItem tankItem = null;
        tankItem = this.mScrollTankList.Find(delegate (TankImageItem t)
        {
            return t.TankId == slot.TankId;
        });

        if (tankItem == null)
        {
            return;
        }

        // The arrangement is cleared before the view, and the selection is reset to -1, so the
        // confirm panel follows.
        if (this.mCurrentArrang.ContainsKey(this.mCurrentSelectSlot))
        {
            this.mCurrentArrang[this.mCurrentSelectSlot].TankId = string.Empty;
            this.mCurrentArrang[this.mCurrentSelectSlot].DriverSerialId = string.Empty;
        }

        tankItem.SetActive(true);
        slot.SetTank(string.Empty);
        slot.SetDriver(string.Empty);
        this.SetCurrentSlotState(-1, slot);
        this.m_TroopsArrangeInfo.UpdateArrangeInfo(this.mCurrentFormation, this.mCurrentArrang);
    }

    // 開啟駕駛者選擇面板
    public void OnDriverClick()
    {
        // Passes the selected slot and the live arrangement to the driver selector.
        // OnDriverSelectConfirmClick later refreshes the summary from that same dictionary.
        TacticsUI.PlayClickSound();
        this.m_TroopsSelectDriver.OpenUI(this.mCurrentSelectSlot, this.mCurrentArrang);
        this.ShowSelfPanel(false);
    }

    private void ShowScrollPanel(bool isShow)
    {
        this.m_TankImageCanvas.enabled = isShow;
    }

    private void ShowConfirmPanel(bool isShow)
    {
        this.m_ConfirmCanvas.enabled = isShow;
    }

    public void ShowDetail(TacticsTankInfo tankInfo)
    {
        if (tankInfo != null)
        {
            this.m_TankDetailInfo.OpenDetail(tankInfo);
            this.ShowSelfPanel(false);
        }
    }

    // 點選到購買的坦克表示戰場沒有此坦克，提示
    public void OnBuyTankClick(string tankId)
    {
        this.ShowSelfPanel(false);
        this.m_BuyTankTipCanvas.enabled = true;

        string text = Localization2.Localize("war080");
        this.m_BuyTankTipText.text = string.Format(text, Localization2.Localize(tankId));
    }

    // 跳轉世界前往購買坦克
    public void OnGoBtnClick()
    {
        TacticsUI.PlayClickSound();
        Ixvirex.Tank.UI.V3.Lobby.isTacticsBuyTank = true;
        MonoSingleton<Tactics>.Instance.End();
    }

    /// <summary>
    /// Records where a press started and clears the moving flag. IsScorllPanelMoving measures
    /// distance from this point.
    /// </summary>
    public void OnStartPress()
    {
        this.mIsScrollMoving = false;
        this.mMovePosition = Input.mousePosition;
    }

    /// <summary>
    /// Movement over 15 pixels sets the flag, and it stays set until the next OnStartPress. For
    /// example, a press at (100, 100) now at (110, 112) is about 15.6 away and counts as moving.
    /// </summary>
    public bool IsScorllPanelMoving()
    {
        if (Vector2.Distance(this.mMovePosition, Input.mousePosition) > 15f)
        {
            this.mIsScrollMoving = true;
        }

        return this.mIsScrollMoving;
    }

    /// <summary>
    /// Ending a drag also counts as moving, even if the pointer ends near where it started.
    /// </summary>
    public void OnScrollEndDrag(PointerEventData eventData)
    {
        this.mIsScrollMoving = true;
    }

    // 檢查陣型是否改變
    private bool CheckFormationChange(
        Dictionary<int, FormationTankInfo> oldArrange,
        Dictionary<int, FormationTankInfo> newArrange)
    {
        // Compares tank and driver ids slot by slot for keys that are in both arrangements.
        bool isChange = false;

        foreach (KeyValuePair<int, FormationTankInfo> oldPair in oldArrange)
        {
            FormationTankInfo newInfo;
            if (newArrange.TryGetValue(oldPair.Key, out newInfo))
            {
                bool isTankChange = oldPair.Value.TankId != newInfo.TankId;
                bool isDriverChange = oldPair.Value.DriverSerialId != newInfo.DriverSerialId;
                if (isTankChange || isDriverChange)
                {
                    isChange = true;
                }
            }
            else
            {
                isChange = false;
            }
        }

        return isChange;
    }

    // 存回陣型至Server
    private bool SaveFormationToServer()
    {
        // Starts as changed if the battle formation differs from the server's troop name. Any
        // formation whose arrangement changed also sets the flag.
        string oldBattleFormation = MonoSingleton<Tactics>.Instance.Status.TroopName;
        string writeSocket = string.Empty;
        bool isChange = false;
        if (oldBattleFormation != this.mBattleFormation)
        {
            isChange = true;
        }

        // Builds one entry per formation button, in button order.
        List<string> formations = new List<string>();
        foreach (FormationButtion b in this.m_FormationBtnList)
        {
            // old arrange
            Dictionary<int, FormationTankInfo> oldArrange = null;
            MonoSingleton<Tactics>.Instance.TacticsDataInfo.TroopsArrangeList.TryGetValue(b.FormationId, out oldArrange);

            // If any formation has no stored arrangement, nothing is sent and false is returned,
            // and the caller then closes the screen.
            if (oldArrange == null)
            {
                return false;
            }

            // 檢查布署是否改變
            if (this.CheckFormationChange(oldArrange, b.ArrangeList))
            {
                isChange = true;
            }

            // arrange
            List<string> arranges = new List<string>();
            // Slots are written in the dictionary's enumeration order. An empty slot becomes ["0",
            // "0"], and a tank with no driver gets driver "0".
            foreach (KeyValuePair<int, FormationTankInfo> pair in b.ArrangeList)
            {
                if (!string.IsNullOrEmpty(pair.Value.TankId))
                {
                    string tankId = string.IsNullOrEmpty(pair.Value.TankId) ? "0" : pair.Value.TankId;
                    string driverId = string.IsNullOrEmpty(pair.Value.DriverSerialId) ? "0" : pair.Value.DriverSerialId;
                    arranges.Add(string.Format("[\"{0}\", \"{1}\"]", tankId, driverId));
                }
                else
                {
                    arranges.Add("[\"0\", \"0\"]");
                }
            }

            // For example, battle formation "F1" with slot 0 holding tank "T1" and no driver, and
            // slot 1 empty, becomes ["F1", [["T1", "0"], ["0", "0"]], "1"].
            int isBattle = b.FormationId == this.mBattleFormation ? 1 : 0;
            formations.Add(string.Format("[\"{0}\", [{1}], \"{2}\"]", b.FormationId, string.Join(", ", arranges.ToArray()), isBattle));
        }

        // The full list of formations is sent as one set_battle_array command, only when something
        // changed.
        if (isChange)
        {
            writeSocket = string.Format("set_battle_array [{0}]", string.Join(", ", formations.ToArray()));
            MonoSingleton<Tactics>.Instance.WriteSocket(writeSocket);
            return true;
        }

        return false;
    }

    // 檢查戰鬥(Battle)陣型是否為空
    private bool CheckBattleFormation()
    {
        // Defaults to not empty, so a battle formation with no matching button passes the check.
        bool isNotEmpty = true;

        FormationButtion buttonItem = null;
        buttonItem = this.m_FormationBtnList.Find(delegate (FormationButtion f)
        {
            return f.FormationId == this.mBattleFormation;
        });

        if (buttonItem != null)
        {
            List<bool> checkList = new List<bool>();
            foreach (KeyValuePair<int, FormationTankInfo> arrange in buttonItem.ArrangeList)
            {
                checkList.Add(string.IsNullOrEmpty(arrange.Value.TankId));
            }

            // TrueForAll over the empty flags is true when every slot lacks a tank. It is also
            // true for an empty ArrangeList, so a formation with no slots counts as empty.
            isNotEmpty = !checkList.TrueForAll(delegate (bool b)
                        {
                            bool result = true;
                            return b == result;
                        });

        }

        return isNotEmpty;
    }

    /// <summary>
    /// Handles the reply to set_battle_array. Code 0 shows a message box that calls CloseUI when
    /// dismissed. Any other code writes every formation's arrangement into local data and closes.
    /// </summary>
    public void OnServerResult(int resultCode, string errMsg)
    {
        if (resultCode == 0)
        {
            this.m_TroopsCheckBox.OpenCheckBox(Localization2.Localize("war097"), this.CloseUI);
            this.ShowSelfPanel(false);
        }
        else
        {
            // Power is computed only for the battle formation and stays 0 if no button matches it.
            int power = 0;
            foreach (FormationButtion b in this.m_FormationBtnList)
            {
                MonoSingleton<Tactics>.Instance.TacticsDataInfo.UpdateTroopsArrangeInfo(b.FormationId, b.ArrangeList);
                if (b.FormationId == this.mBattleFormation)
                {
                    power = this.m_TroopsArrangeInfo.GetTroopsValue(b.FormationId, b.ArrangeList);
                }
            }

            // Updates the status with the battle formation and its power before closing, so the
            // next OpenUI reads the new troop name.
            MonoSingleton<Tactics>.Instance.Status.UpdateOnArrangeChange(this.mBattleFormation, power);
            this.CloseUI();
        }
    }


}
