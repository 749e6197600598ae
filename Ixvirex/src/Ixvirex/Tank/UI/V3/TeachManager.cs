/*
 * Drives the lobby tutorial as a singleton UI. It walks through a curriculum's steps, dimming the
 * screen, showing a message and an arrow on a target object, and letting clicks through only for
 * allowed objects. StartTeach opens the canvas, swaps the built-in input modules for a tutorial
 * module, and then ProcessIndex and ProcessStep pick each step; a finished step comes back through
 * StepEndGoNext with a matching complete code. Progress is sent to the server as finish_teach_step
 * messages: -1 for a forced end, -2 for finishing the final curriculum and 0 to reset. TeachEnd
 * restores input, closes the canvas, notifies the waiting queue and fires OnTeachEnd once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ixvirex.Networking;
using TeachData = Ixvirex.Tank.UI.V3.TeachScript.TeachData;
using StepSetting = Ixvirex.Tank.UI.V3.TeachScript.StepSetting;
namespace Ixvirex.Tank.UI.V3
{
    public class TeachManager : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of TeachEnd and then cleared, so a handler runs for one tutorial end
        /// only and must be added again for the next.
        /// </summary>
        public event Action OnTeachEnd = null;

        /// <summary>教學用的輸入方式</summary>
        public enum InputType
        {
            /// <summary>內建的輸入方式</summary>
            BuiltIn,
            /// <summary>教學用輸入方式</summary>
            Tutorial
        }

        private const string PREFAB_PATH = @"Prefab/Lobby3/LobbyTutorial/LobbyTutorial";

        /// <summary>開始教學用的代號</summary>
        private const int INIT_TEACH_CODE = 0;

        /// <summary>強制結束的代號</summary>
        private const int FORECE_END_CODE = -1;

        /// <summary>完成最終教學的代號</summary>
        private const int FINISH_TEACH_CODE = -2;

        /// <summary>最終教學的代號</summary>
        public const int INDEX_FINAL = 5;

        /// <summary>UI 用的 Canvas</summary>
        [SerializeField]
        private Canvas m_UICanvas;
        [SerializeField]
        private Image m_TeachBlack;
        [SerializeField]
        private TeachMsg m_TeachMsg;
        [SerializeField]
        private TeachArrow m_TeachArrow;

        /// <summary>
        /// Holds the current curriculum index and step; it starts at code 0 and is reset whenever a
        /// tutorial ends.
        /// </summary>
        private TeachData mTeachData = new TeachData(INIT_TEACH_CODE);

        /// <summary>
        /// Maps a tag to its target object. BeforehandFind fills it up front and every tag search
        /// adds to it, including searches that found nothing.
        /// </summary>
        private Dictionary<string, GameObject> mTagDict = new Dictionary<string, GameObject>();

        private RectTransform mRTS;

        private StandaloneInputModule mStandaloneInputModule;
        private TouchInputModule mTouchInputModule;
        /// <summary>
        /// Tutorial module added to the EventSystem object in InitInputModule; its allow list is
        /// managed through AddInputList, RemoveInputList and DisableLastButton.
        /// </summary>
        private ITeachInputModule mTeachInputModule;

        /// <summary>原先就開啟的按鈕，暫時關閉，結束後再打開</summary>
        private GameObject mInteractiveBtn;

        private static TeachManager mInstance = null;
        public static TeachManager Instance
        {
            get
            {
                // With no instance, the tutorial prefab is loaded and added under the lobby's
                // tutorial root, and mInstance is set only when the new object's Awake runs. A
                // missing prefab therefore leaves the getter returning null.
                if (mInstance == null)
                {
                    InstanceUI();
                }
                return mInstance;
            }
            private set { mInstance = value; }
        }

        private static void InstanceUI()
        {
            var prefab = Resources.Load<GameObject>(PREFAB_PATH);
            if (prefab == null) { return; }
            uGUITools.AddPrefab(Lobby.Instance.UITutorial, prefab);
        }

        public static void Open()
        {
            Instance.OpenCanvas(true);
        }

        public static void Close()
        {
            Instance.OpenCanvas(false);
        }

        public void OpenCanvas(bool enable)
        {
            gameObject.SetActive(enable);
        }

        /// <summary>
        /// False both before any instance exists and while the canvas is closed, so step-end
        /// reports outside a tutorial are ignored.
        /// </summary>
        public static bool Guideing { get { return mInstance != null && mInstance.gameObject.activeSelf; } }

        public string UseTag { get { return mTeachData.Setting.Tag; } }
        public int CompleteCode { get { return mTeachData.Setting.CompleteCode; } }
        public bool CoreDone { get { return mTeachData.Setting.CoreDone; } }
        public bool ContinueNext { get { return mTeachData.Curriculum.ContinueNext; } }

        private void Awake()
        {
            // Registering here is what the Instance getter relies on after InstanceUI adds the
            // prefab. The message and arrow are initialised before any step can call Execute on
            // them.
            Instance = this;
            mRTS = GetComponent<RectTransform>();

            m_TeachMsg.Init();
            m_TeachArrow.Init();

            InitInputModule();
            BeforehandFind();
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void BeforehandFind()
        {
            //先紀錄容易使用 FindObject 的物件 Tag，提升效能
            MainMenu mainMenu = Lobby.Instance.MainMenu;
            // These entries are used instead of a tag search in ObtainTargetObject for as long as
            // the referenced objects are not null.
            mTagDict["GarageBtn"] = mainMenu.GaragaBtnGo;
            mTagDict["CrewBtn"] = mainMenu.CrewBtnGo;
        }

        private static void ClearBuffer()
        {
            // Clears only the depth buffer; the colour argument has no effect because clearColor
            // is false.
            GL.Clear(true, false, Color.black);
        }

        /// <summary>從伺服器取得要開始的教學</summary>
        public static void RequestTeachStep()
        {
            NetworkManager.Instance.WriteSocket("get_teach_step");
        }

        /// <summary>將新手教學的步驟記錄至伺服器</summary>
        /// <param name="step"></param>
        public static void SaveTeachStep(int step)
        {
            NetworkManager.Instance.WriteSocket(string.Format(@"finish_teach_step [{0}]", step));
        }

        /// <summary>強制結束教學</summary>
        public static void ForceEndTeach()
        {
            // The -1 code is sent before ending, so the server records the forced end even though
            // TeachEnd then resets the local data.
            SaveTeachStep(FORECE_END_CODE);
            Instance.TeachEnd();
        }

        /// <summary>完成最終教學</summary>
        private void FinishTeach()
        {
            SaveTeachStep(FINISH_TEACH_CODE);
            TeachEnd();
        }

        /// <summary>重設指引 (測試用)</summary>
        public static void ResetTeach()
        {
            SaveTeachStep(INIT_TEACH_CODE);
        }

        #region InputModule

        private void InitInputModule()
        {
            // Requires an EventSystem to exist when Awake runs. The built-in modules are kept so
            // UseInputModule can later switch them off and back on.
            var eventSystem = EventSystem.current.gameObject;
            mStandaloneInputModule = eventSystem.GetComponent<StandaloneInputModule>();
            mTouchInputModule = eventSystem.GetComponent<TouchInputModule>();

            var inputModule = EventSystem.current.currentInputModule;
            // Adds a tutorial module of the same kind as the active one. Anything other than a
            // StandaloneInputModule, including no active module, gets the touch version.
            if (inputModule is StandaloneInputModule)
            {
                mTeachInputModule = eventSystem.AddComponent<StandaloneInputModuleEx>();
            }
            else
            {
                mTeachInputModule = eventSystem.AddComponent<TouchInputModuleEx>();
            }
        }

        private void UseInputModule(InputType inputType)
        {
            // The two sets are switched in opposite directions, so only one kind of module handles
            // input at a time.
            if (inputType == InputType.BuiltIn)
            {
                SetBuiltInInputModule(true);
                SetTutorialInputModule(false);
            }
            else
            {
                SetBuiltInInputModule(false);
                SetTutorialInputModule(true);
            }
        }

        private void SetBuiltInInputModule(bool enable)
        {
            if (mStandaloneInputModule != null) { mStandaloneInputModule.enabled = enable; }
            if (mTouchInputModule != null) { mTouchInputModule.enabled = enable; }
        }

        private void SetTutorialInputModule(bool enable)
        {
            if (mTeachInputModule != null)
            {
                mTeachInputModule.enabled = enable;
            }
        }

        public static void AddInputList(GameObject buttonGo)
        {
            if (mInstance != null && mInstance.mTeachInputModule != null)
            {
                mInstance.mTeachInputModule.AddAllowList(buttonGo);
            }
        }

        public static void RemoveInputList(GameObject buttonGo)
        {
            if (mInstance != null && mInstance.mTeachInputModule != null)
            {
                mInstance.mTeachInputModule.RemoveAllowList(buttonGo);
            }
        }

        public static void DebugAllowList()
        {
            if (mInstance != null && mInstance.mTeachInputModule != null)
            {
                mInstance.mTeachInputModule.DebugAllowList();
            }
        }

        #endregion InputModule

        public static void StartTeach(int index)
        {
            Instance.SetTeachIndex(index);
        }

        /// <summary>
        /// The curriculum index a tutorial section resumes at, or FORECE_END_CODE (-1) when it has
        /// nothing to run. TeachScript writes curricula only for the lobby (CURRICULUM_ARRAY, whose
        /// index comes from get_teach_step), none for a TeachType section, so each section answers
        /// -1 and its caller skips the tutorial.
        /// </summary>
        public static int GetTeachIndex(TeachScript.TeachType type)
        {
            return FORECE_END_CODE;
        }

        /// <summary>
        /// Starts a tutorial section at a curriculum index. A section has no curricula written (see
        /// GetTeachIndex), so there is nothing to show and nothing is opened.
        /// </summary>
        public static void StartTeach(TeachScript.TeachType type, int index)
        {
            Debug.LogWarning(string.Format(@"No curriculum for {0}, index {1}", type, index));
        }

        /// <summary>設定教學的場景</summary>
        private void SetTeachIndex(int index)
        {
            // Order matters: an open check box is closed first, then the canvas is shown and input
            // is restricted before the first step is drawn.
            CheckOpenPanel();
            Open();
            UseInputModule(InputType.Tutorial);
            ProcessIndex(index);
        }

        private void ProcessIndex(int index)
        {
            mTeachData.SetIndex(index); //把步驟設為場景的第一個教學
            ProcessStep();
        }

        /// <summary>取消教學</summary>
        public static void CancelTeach()
        {
            if (mInstance != null)
            {
                mInstance.TeachEnd();
            }
        }

        private void ShowMask(bool show)
        {
            m_TeachBlack.enabled = show;
        }

        public static void StepEndGoNext(int completeCode)
        {
            if (mInstance != null)
            {
                mInstance.InsStepEndHandle(completeCode);
            }
        }

        private void InsStepEndHandle(int completeCode)
        {
            if (!Guideing) { return; }
            // Reports whose code differs from the current step's CompleteCode are dropped, so a
            // button meant for a later step cannot skip ahead.
            if (!CompleteCode.Equals(completeCode)) { return; }

            //當完成核心教學時，紀錄至伺服器
            if (CoreDone)
            {
                // Example: finishing a core step in curriculum 2 saves 3, the next curriculum
                // index, before the step counter advances.
                var i = mTeachData.Index + 1;
                SaveTeachStep(i);
            }

            mTeachData.IncreaseStep();
            ProcessStep();
        }

        private void ProcessStep()
        {
            // Priority runs in order: remaining steps in this curriculum, then chaining into the
            // next curriculum when ContinueNext is set, then the final-curriculum finish (index 5
            // saves -2), and otherwise a plain end.
            if (mTeachData.HasRemain)
            {
                StepHandler();
            }
            else if (ContinueNext)
            {
                ProcessIndex(mTeachData.Index + 1);
            }
            else if (mTeachData.Index == INDEX_FINAL)
            {
                FinishTeach();
            }
            else
            {
                TeachEnd();
            }
        }

        private void TeachEnd()
        {
            // Read before Reset so it reflects the curriculum that just ended rather than the
            // cleared data.
            bool isBattle = IsBattle();

            mTeachData.Reset();
            // Takes the last target off the allow list before the built-in modules take over
            // again.
            DisableLastButton();

            UseInputModule(InputType.BuiltIn);
            Close();

            // Ending at curriculum 3 with no steps left clears the whole waiting queue. Any other
            // end only closes this UI's entry.
            if (isBattle)
            {
                WaitingProcessManager.Instance.Clear();
            }
            else
            {
                WaitingProcessManager.Instance.OnCloseUI(WaitingProcessManager.ProcessType.TeachManager);
            }

            if (OnTeachEnd != null)
            {
                OnTeachEnd();
                OnTeachEnd = null;
            }
        }

        private bool IsBattle()
        {
            // True only when curriculum index 3, which ends on the battle button, has used up all its steps.
            return mTeachData.Index == 3 && !mTeachData.HasRemain;
        }

        #region 指引處理

        private void StepHandler()
        {
            WaitStepHandler();
        }

        private void WaitStepHandler()
        {
            DisableLastButton();

            {
                // Layout is forced to update first, so the target's position is current when the
                // arrow is placed.
                Canvas.ForceUpdateCanvases();
                //targetObj 有值表示教學有指向對象
                GameObject targetObj = null;
                if (!string.IsNullOrEmpty(mTeachData.Tag))
                {
                    targetObj = ObtainTargetObject(mTeachData.Tag);
                    // A step that names a tag whose object cannot be found ends the whole tutorial
                    // instead of showing a step with no target.
                    if (targetObj == null)
                    {
                        Debug.LogError(string.Format(@"目標搜尋失敗:{0}", mTeachData.Tag));
                        TeachEnd();
                        return;
                    }
                }

                var ss = mTeachData.Setting;

                // When the mask is hidden, the arrow is told not to show its lens either.
                ShowMask(!ss.HideMask);
                SetExplanation(ss.ExplainInfo);
                SetArrowPosition(targetObj, ss.ArrowInfo, !ss.HideMask);
                SetEnableButton(targetObj);
                ClearBuffer();
                // Moved to the front last so the mask, message and arrow draw over the panels the
                // step points at.
                uGUITools.BringToFront(mRTS);
            }
        }

        private void SetExplanation(TeachScript.ExplainInfo explainInfo)
        {
            m_TeachMsg.Execute(explainInfo);
        }

        private void SetArrowPosition(GameObject go, TeachScript.ArrowInfo arrowInfo, bool showLens)
        {
            m_TeachArrow.Execute(go, arrowInfo, showLens);
        }

        private void SetEnableButton(GameObject btnGo)
        {
            // Stored even when null, so DisableLastButton on the next step knows whether there is
            // a button to remove.
            mInteractiveBtn = btnGo;
            if (mInteractiveBtn != null)
            {
                AddInputList(mInteractiveBtn);
            }
        }

        private void DisableLastButton()
        {
            if (mInteractiveBtn != null)
            {
                mTeachInputModule.RemoveAllowList(mInteractiveBtn);
                mInteractiveBtn = null;
            }
            // ClearAllowList runs even when no button was stored, so it also covers entries added
            // elsewhere, such as TeachMsg's skip button.
            mTeachInputModule.ClearAllowList();
        }

        #endregion 指引處理

        /// <summary>檢查選單開啟的狀態</summary>
        private void CheckOpenPanel()
        {
            if (CheckBoxUI.IsEnable)
            {
                CheckBoxUI.CloseUI();
            }
        }

        #region Tag

        /// <summary>拿到目標的物件</summary>
        private GameObject ObtainTargetObject(string tag)
        {
            GameObject go = null;

            // A cached null is not used. For example, if the garage button was destroyed, its
            // entry is null, so a fresh FindWithTag runs and overwrites it.
            if (mTagDict.ContainsKey(tag) && (mTagDict[tag] != null))
            {
                go = mTagDict[tag];
            }
            else
            {
                go = FindGameObjectWithTag(tag);
            }

            if (go == null)
            {
                Debug.LogError(string.Format(@"無法取得 Tag:{0}", tag));
            }

            return go;
        }

        /// <summary>用 Tag 尋找物件</summary>
        private GameObject FindGameObjectWithTag(string tag)
        {
            GameObject go = GameObject.FindWithTag(tag);
            // The result is cached even when null; ObtainTargetObject then searches again on the
            // next request for this tag.
            mTagDict[tag] = go;
            return go;
        }

        #endregion Tag
    }
}
