/*
 * Runs the first-battle tutorial as an ordered list of step views taken from the panel's direct
 * children, plus a toggle that replays some of those steps as tips. Callers start it through the
 * static StartBattleTutorial, which loads the prefab when no instance exists. Gameplay then
 * reports progress with CompleteStep, and NextStep hides the current step, advances the index, and
 * then either shows the next step or ends the tutorial. The instance lives in a static field that
 * Awake sets and OnDestroy clears.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

public class BattleTutorialPanel : MonoBehaviour
{
    public interface IBattleTutorialStep
    {
        TutorialType tutorialType { get; }
        bool isOpen { get; }
        void Show();
        void Hide();
    }

    public enum TutorialType
    {
        TurnTurret,
        Controller,
        Fire,
        SpFire,
        SwitchSp,
        ClickSetting,
        SettingTip
    }

    // 固定數值
    public readonly int MAX_TUTORIAL_STEP = 5;

    #region Inspector

    [SerializeField]
    private Canvas m_Canvas;
    [SerializeField]
    private GraphicRaycaster m_Graphic;
    [SerializeField]
    private Toggle m_ShowTipBtn;

    #endregion

    #region Component

    private List<IBattleTutorialStep> mStepList;
    private List<IBattleTutorialStep> mRepeatList;

    #endregion

    private static BattleTutorialPanel mInstance = null;
    public static BattleTutorialPanel Instance
    {
        get
        {
            return mInstance;
        }
    }

    /// <summary>
    /// True whenever an instance exists, whether or not its canvas is visible.
    /// </summary>
    public static bool isOpen
    {
        get
        {
            return mInstance != null;
        }
    }

    public bool isFirstTutorial { get; private set; }

    public bool isTurnTurret { get; private set; }
    public bool isSpFireClick { get; private set; }
    public bool isSwitchSpClick { get; private set; }

    /// <summary>
    /// <see cref="BattleTutorialPanel.TutorialType.ClickSetting"/> 也算在內
    /// </summary>
    public TutorialType currentTutorial
    {
        get
        {
            // Casts the step index straight to the enum. It names the right step only while the
            // sorted step list holds one entry per type in enum order.
            return (TutorialType)mCurrentStep;
        }
    }

    /// <summary>
    /// mMaxStep is the number of sequential steps, capped at MAX_TUTORIAL_STEP. mCurrentStep
    /// indexes mStepList and ends equal to mMaxStep once the sequence is done.
    /// </summary>
    private int mMaxStep;
    private int mCurrentStep;

    #region MonoBehavior Methods

    void Awake()
    {
        mInstance = this;
        Init();
        m_ShowTipBtn.onValueChanged.AddListener(OnShowTipClick);
    }

    void OnDestroy()
    {
        mInstance = null;
    }

    #endregion

    #region Private Method

    private static void CreateInstance()
    {
        RectTransform parent = UGUISingleton<U_TankUIManager>.Instance.BattleTutorialPanel;
        if (parent == null)
        {
            DebugHelper.LogError("BattleTutorial error, parent is not found");
            return;
        }
        GameObject prefab = Resources.Load("UGUIPrefab/UI/BattleTutorial") as GameObject;
        if (prefab == null)
        {
            DebugHelper.LogError("BattleTutorial error, prefab is not found");
            return;
        }

        uGUITools.AddPrefab(parent, prefab);
    }

    #endregion

    #region Public Method

    public static void StartBattleTutorial(bool isFirstTutorial)
    {
        if (mInstance == null)
        {
            // CreateInstance returns nothing, and mInstance is only set by Awake when the
            // instantiated prefab carries this component. The second null check therefore also
            // covers a missing parent or prefab.
            CreateInstance();
        }

        if (mInstance != null)
        {
            mInstance.isFirstTutorial = isFirstTutorial;
            // A first tutorial switches off single-tap shooting and aim-and-release, then shows
            // the current step. Otherwise every step is hidden and the tip toggle appears.
            if (isFirstTutorial)
            {
                Option.SingleTapShoot = false;
                Option.AimAndRelease = false;
            }
            if (isFirstTutorial)
            {
                mInstance.ShowStep();
            }
            else
            {
                mInstance.EndBattleTutorial();
            }
        }
    }

    public void CompleteStep(TutorialType type)
    {
        // Completions for any step other than the current one are ignored. For example, with Fire
        // current, CompleteStep(TurnTurret) does nothing.
        if (mCurrentStep != (int)type)
        {
            return;
        }

        NextStep();
    }

    #endregion

    #region Private Method

    private void NextStep()
    {
        if (!isFirstTutorial)
        {
            return;
        }
        if (mCurrentStep >= mMaxStep)
        {
            Debug.LogError("BattleTutorialPanel, ShowStep error, step is overflow, step : " + mCurrentStep);
            return;
        }

        mStepList[mCurrentStep].Hide();

        mCurrentStep++;

        // With mMaxStep 5, completing step 4 makes the index 5, and the tutorial ends instead of
        // showing another step.
        if (mCurrentStep < mMaxStep)
        {
            ShowStep();
        }
        else
        {
            EndBattleTutorial();
        }
    }

    private void ShowStep()
    {
        if (mCurrentStep >= mMaxStep)
        {
            Debug.LogError("BattleTutorialPanel, ShowStep error, step is overflow, step : " + mCurrentStep);
            return;
        }
        ShowUI(true);
        if (!mStepList[mCurrentStep].isOpen)
        {
            mStepList[mCurrentStep].Show();
        }
    }

    private void EndBattleTutorial()
    {
        // Hides every collected step, including those beyond mMaxStep. Clearing isFirstTutorial
        // makes later NextStep calls return at once.
        mStepList.ForEach(s => s.Hide());
        isFirstTutorial = false;
        uGUITools.SetActive(m_ShowTipBtn, true);
    }

    private void OnShowTipClick(bool isOn)
    {
        // The toggle drives only the repeatable steps (TurnTurret, Controller, Fire): on shows
        // them, off hides them.
        mRepeatList.ForEach(s => { if (isOn) { s.Show(); } else { s.Hide(); } });
    }

    private void Init()
    {
        List<TutorialType> repeatTutorialType = new List<TutorialType>()
        {
           TutorialType.TurnTurret,
           TutorialType.Controller,
           TutorialType.Fire
        };

        isFirstTutorial = false;
        isTurnTurret = false;
        isSpFireClick = false;
        isSwitchSpClick = false;

        mStepList = new List<IBattleTutorialStep>();
        mRepeatList = new List<IBattleTutorialStep>();

        // Only direct children that implement the step interface are collected.
        for (int i = 0; i < transform.childCount; i++)
        {
            var step = transform.GetChild(i).GetComponent<IBattleTutorialStep>();
            if (step != null)
            {
                mStepList.Add(step);
                if (repeatTutorialType.Contains(step.tutorialType))
                {
                    mRepeatList.Add(step);
                }
            }
        }

        // Sorting by enum value puts TurnTurret first regardless of child order in the hierarchy.
        mStepList.Sort((a, b) => a.tutorialType.CompareTo(b.tutorialType));

        // For example, seven collected steps give mMaxStep 5, so ClickSetting and SettingTip never
        // enter the sequence, while three steps give 3.
        mMaxStep = (mStepList.Count > MAX_TUTORIAL_STEP) ? MAX_TUTORIAL_STEP : mStepList.Count;
    }

    public void SetTurnTurret()
    {
        isTurnTurret = true;
    }

    public void SetSpFireClick()
    {
        isSpFireClick = true;
    }

    public void SetSwitchSpClick()
    {
        isSwitchSpClick = true;
    }

    #endregion

    #region Static Method

    public void ShowUI(bool visible, bool force = false)
    {
        // While the current step equals SettingTip, only a call with force set changes the canvas
        // state.
        if (mCurrentStep == (int)TutorialType.SettingTip && !force)
        {
            return;
        }

        m_Canvas.enabled = visible;
        m_Graphic.enabled = visible;
    }

    public static Vector2 GetCenterOffset(RectTransform target)
    {
        // Gives the offset from the pivot to the rect's centre in local units. Width 200 with
        // pivot.x 0 gives x = -200 * (0 - 0.5) = 100, and height 100 with pivot.y 1 gives y = -50.
        return new Vector2(-target.rect.width * (target.pivot.x - 0.5f), -target.rect.height * (target.pivot.y - 0.5f));
    }

    #endregion Static Method
}
