/*
 * Runs a spotlight tutorial over a list of U_BattleTutorialItem entries. StartTutorial creates the
 * overlay from its prefab if no instance exists, stores the list and shows the first item.
 * SetLight moves the light image and optional arrow onto an item's rect, sets its localized
 * message and decides whether a full-screen button or the UI underneath takes the tap. Taps on
 * that button run NextStep, which advances the index and shows the next item or closes the
 * overlay. TutorialFinal writes a per-account PlayerPrefs flag for the current item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DaikonForge.Tween.Components;
using UnityEngine.UI;

public class U_BattleTutorialManager : UGUISingleton<U_BattleTutorialManager>
{
    public const string SAVE_TUTORIAL_LOOTGAME_BATTLE = "SaveTutorialLootGameBattle";
    private const string PREFAB_PATH = "UGUIPrefab/UI/U_BattleTutorial";

    [SerializeField]
    private Image m_LightImg;

    [SerializeField]
    private Button m_FullNextStepBtn;

    [SerializeField]
    private Text m_Msg;

    [SerializeField]
    private RectTransform m_Arrow;

    [SerializeField]
    private TweenVector3Property m_ArrowTween;

    private List<U_BattleTutorialItem> mLootGameTutorialItems;
    private int mIndex;
    private bool mIsButtonCheck;

    /// <summary>
    /// Callback invoked by NextStep in its button-check branch instead of advancing the spotlight.
    /// </summary>
    public static Action OnNextStep;

    #region 生命週期

    protected override void Awake()
    {
        base.Awake();
        // Each tap on the full-screen button advances the sequence by exactly one item.
        m_FullNextStepBtn.onClick.AddListener(NextStep);
    }

    #endregion 生命週期

    #region 狀態

    /// <summary>
    /// 開始教學
    /// </summary>
    /// <param name="list"></param>
    public static void StartTutorial(List<U_BattleTutorialItem> list)
    {
        // The overlay is created on first use, under the tank UI's other-panel container; later
        // calls reuse the existing instance.
        if (UGUISingleton<U_BattleTutorialManager>.Instance == null)
            uGUITools.AddPrefab(UGUISingleton<U_TankUIManager>.Instance.OtherPanel, Resources.Load(PREFAB_PATH) as GameObject);

        // The list must hold at least one item, because index 0 is read straight away.
        UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems = list;
        UGUISingleton<U_BattleTutorialManager>.Instance.mIndex = 0;
        // mIndex is reset here, so each StartTutorial begins at the first item.
        SetLight(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex]);
    }

    /// <summary>
    /// 下一個
    /// </summary>
    public static void Next()
    {
        // Re-shows the item at the current index without moving it; only NextStep advances the
        // index.
        SetLight(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex]);
    }

    /// <summary>
    /// 教學結束
    /// </summary>
    public static void TutorialFinal()
    {
        // Reads the item at mIndex, so this must be called while mIndex is still inside the list;
        // the stored key is SaveInEnd followed by the account.
        if (!string.IsNullOrEmpty(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex].SaveInEnd))
            PlayerPrefs.SetInt(UGUISingleton<U_BattleTutorialManager>.Instance.mLootGameTutorialItems[UGUISingleton<U_BattleTutorialManager>.Instance.mIndex].SaveInEnd + Client.Instance.SessionInfo.Account, 1);
    }

    /// <summary>
    /// 設定聚光燈
    /// </summary>
    /// <param name="data"></param>
    public static void SetLight(U_BattleTutorialItem data)
    {
        if (data == null)
            return;

        uGUITools.BringToFront(UGUISingleton<U_BattleTutorialManager>.Instance.RectTrans);
        UGUISingleton<U_BattleTutorialManager>.Instance.ObjectEnable = true;

        UGUISingleton<U_BattleTutorialManager>.Instance.m_Msg.text = Localization2.GetLang(data.Msg);

        // When an item needs a button check, the full-screen button is hidden and the group stops
        // blocking raycasts, so the highlighted control underneath receives the tap. Otherwise
        // every tap lands on the button and calls NextStep.
        uGUITools.SetActive(UGUISingleton<U_BattleTutorialManager>.Instance.m_FullNextStepBtn, !data.IsButtonCheck);
        UGUISingleton<U_BattleTutorialManager>.Instance.GroupContainer.blocksRaycasts = !data.IsButtonCheck;

        // Anchors and pivot are copied before position and size, so position and sizeDelta are
        // interpreted in the same frame as the item's rect and the light covers it.
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.anchorMax = data.RectTrans.anchorMax;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.anchorMin = data.RectTrans.anchorMin;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.pivot = data.RectTrans.pivot;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.position = data.RectTrans.position;
        UGUISingleton<U_BattleTutorialManager>.Instance.m_LightImg.rectTransform.sizeDelta = data.RectTrans.sizeDelta;

        //箭頭的相關設定
        uGUITools.SetActive(UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow, data.HasArrow);
        if (data.HasArrow)
        {
            UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow.eulerAngles = new Vector3(0, 0, data.ArrowRotate);
            // The arrow is placed at the item's pivot, moved half its height along the rect's up
            // direction; with a sizeDelta height of 80, the shift is 40 along up.
            UGUISingleton<U_BattleTutorialManager>.Instance.m_Arrow.position = data.RectTrans.position + data.RectTrans.up * data.RectTrans.sizeDelta.y / 2;
            UGUISingleton<U_BattleTutorialManager>.Instance.m_ArrowTween.Play();
        }
    }

    public static void Close()
    {
        UGUISingleton<U_BattleTutorialManager>.Instance.ObjectEnable = false;
    }

    /// <summary>
    /// 下一步
    /// </summary>
    private void NextStep()
    {
        // mIndex advances before the check, so after the last item it equals Count and the overlay
        // closes.
        mIndex++;

        if (!mIsButtonCheck)
        {
            if (mIndex >= mLootGameTutorialItems.Count)
                Close();
            else
                SetLight(mLootGameTutorialItems[mIndex]);

            // The save flag written here belongs to the item just shown, not the one being left,
            // and the bounds check skips it once the list is exhausted.
            if (mIndex < mLootGameTutorialItems.Count && !string.IsNullOrEmpty(mLootGameTutorialItems[mIndex].SaveInEnd))
                PlayerPrefs.SetInt(mLootGameTutorialItems[mIndex].SaveInEnd + Client.Instance.SessionInfo.Account, 1);
        }
        else if (mIsButtonCheck && OnNextStep != null)
        {
            OnNextStep();
        }
    }

    #endregion 狀態
}
