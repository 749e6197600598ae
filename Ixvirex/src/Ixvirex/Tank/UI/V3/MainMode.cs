/*
 * Drives the lobby's game-mode buttons. ModeObj wires its Button to ClickAction, which raises
 * OnClickAction with the mode Id, the anchored position and IsOpen. ButtonSet shows or hides the
 * button and decides IsOpen from CheckUIUnlock, showing a level badge when the mode is locked.
 * MainModeObj adds a stacked layout: setting Layer records the position, finds the slot index in
 * GameModeUI.Instance.UIOriginPosList and restyles the button by depth. Its ClickAction also drops
 * clicks during drags and during the tutorial. The depth styling reads IsOpen, so its lock alpha
 * follows whatever ButtonSet last decided.
 */
using DaikonForge.Tween.Components;
using Ixvirex.Tank.UI.V3;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Mode button in a stack where layer GameModeUI.Instance.ModeCount - 1 is the front card and
    /// lower layers sit further back.
    /// </summary>
    public class MainModeObj : ModeObj
    {
        /// <summary>
        /// Show only assigns this tween's start and end values.
        /// </summary>
        [SerializeField] TweenVector3Property m_TweenPos;
        [SerializeField] GameObject m_SelectGrowImage;
        [SerializeField] Text m_DebugText;
        public float BeginTargetZ;
        int mLayer;

        /// <summary>
        /// Stays 999 until Layer is first set, then holds the index that CheckPosID finds.
        /// </summary>
        public int PosId = 999;//3D物件的位置
        /// <summary>
        /// While true, ClickAction ignores every click.
        /// </summary>
        bool mIsDrag;

        GameModeUI.GameMode mRightBtn;
        GameModeUI.GameMode mLeftBtn;
        GameModeUI.GameMode mNowBtn;
        bool mIsMoveRight;
        float mMoveRect;
        float mNowRect;

        /// <summary>
        /// Snapshot of the button's anchored position, taken each time Layer is set.
        /// </summary>
        Vector3 mShowPos;
        /// <summary>
        /// Grey level for the RGB channels of ModeText: 255 at the front, 120 for the next two
        /// layers, 80 for the rest.
        /// </summary>
        byte mColorByte = 255;

        /// <summary>
        /// Lock icon alpha used when the mode is locked, falling with depth: 1, 0.8, then 0.6.
        /// </summary>
        float mAlphaValue = 1f;

        protected override void Awake()
        {
            base.Awake();
            // The glow stays off until ChangeImageDisplay puts this button on the front layer.
            m_SelectGrowImage.SetActive(false);
        }

        /// <summary>
        /// The setter's order matters: the position snapshot and PosId come from the RectTransform
        /// as it is now, and only then does the depth styling run.
        /// </summary>
        public int Layer
        {
            get { return mLayer; }
            set
            {
                mLayer = value;
                mShowPos = Btn.GetComponent<RectTransform>().anchoredPosition3D;
                PosId = CheckPosID();
                ChangeImageDisplay(mLayer);
            }
        }


        /// <summary>
        /// Depth is ModeCount - (layer + 1). With ModeCount 5, layer 4 gives 0, the front:
        /// interactable, glow on, full brightness, no shade. Layers 3 and 2 give 1 and 2: still
        /// clickable, but dimmed and half shaded. Layers 1 and 0 fall to default: not interactable,
        /// darkest, fully shaded. A layer of ModeCount or more gives a negative depth, which also
        /// lands in default.
        /// </summary>
        void ChangeImageDisplay(int layer)
        {

            switch (GameModeUI.Instance.ModeCount - (layer + 1))
            {
                case 0:
                    Btn.interactable = true;
                    m_SelectGrowImage.SetActive(true);
                    mColorByte = 255;
                    mAlphaValue = 1f;
                    ZorderImage.alpha = 0f;
                    break;
                case 1:
                case 2:
                    Btn.interactable = true;
                    m_SelectGrowImage.SetActive(false);
                    mColorByte = 120;
                    mAlphaValue = 0.8f;
                    ZorderImage.alpha = 0.5f;
                    break;
                default:
                    Btn.interactable = false;
                    m_SelectGrowImage.SetActive(false);
                    mColorByte = 80;
                    mAlphaValue = 0.6f;
                    ZorderImage.alpha = 1f;
                    break;
            }

            //鎖判定
            if (IsOpen)//有開啟
            {
                LockImage.alpha = 0.0f;
            }
            else//沒開啟
            {
                LockImage.alpha = mAlphaValue;
            }

            // Only the brightness changes here; the text alpha stays at 255.
            ModeText.color = new Color32(mColorByte, mColorByte, mColorByte, 255);
        }

        /// <summary>
        /// Checks run in order: drag, then interactable, then sound, then the tutorial gate. The
        /// sound plays before the gate, so a back button clicked during the tutorial still plays a
        /// sound but raises no event.
        /// </summary>
        protected override void ClickAction()
        {
            if (mIsDrag)
                return;

            if (!Btn.interactable)
                return;

            // Outside the tutorial, a back button plays the swipe sound. The front button, or any
            // button during the tutorial, plays the click sound.
            if (mLayer != GameModeUI.Instance.ModeCount - 1 && !TeachManager.Guideing)
            {
                SoundMgr.PlaySfx2D("ui_swipe_effect");
            }
            else
            {
                SoundMgr.PlaySfx2D("ui_click_effect");
            }
            // During the tutorial only the front button may pass the click on.
            if (TeachManager.Guideing)
            {
                //需要按這個按鈕
                if (mLayer != GameModeUI.Instance.ModeCount - 1)
                    return;
            }
            base.ClickAction();
        }

        /// <summary>
        /// Stores targetZ in BeginTargetZ and points the tween from the origin to targetPos. The i
        /// argument is not read.
        /// </summary>
        public void Show(Vector3 targetPos, float i, float targetZ)
        {
            BeginTargetZ = targetZ;
            m_TweenPos.StartValue = new Vector3(0, 0, 0);
            m_TweenPos.EndValue = targetPos;
        }


        /// <summary>
        /// Returns the first index in UIOriginPosList whose point lies within 0.5 units of the
        /// current anchored position. If none is that close, it returns 0, which looks the same as
        /// a match on slot 0.
        /// </summary>
        int CheckPosID()
        {
            var intPos = GameModeUI.Instance.UIOriginPosList;
            int returnid = 0;
            for (int i = 0; i < GameModeUI.Instance.UIOriginPosList.Count; i++)
            {
                float targetPos = Vector3.Distance(GameModeUI.Instance.UIOriginPosList[i], Rect.anchoredPosition3D);
                if (targetPos < 0.5f)
                {
                    returnid = i;
                    break;
                }
            }
            return returnid;
        }
    }

    /// <summary>
    /// Base mode button: holds the Button, canvas group and lock visuals, and turns a click into an
    /// OnClickAction event.
    /// </summary>
    public class ModeObj : MonoBehaviour
    {
        /// <summary>
        /// None marks a placeholder slot, which Awake hides and never wires up.
        /// </summary>
        public GameModeUI.GameMode Id;
        public string TipsId;
        public RectTransform Rect;

        public CanvasGroup Canvas;

        public Button Btn;

        /// <summary> 鎖的圖片。用來控制淡化鎖住的時間</summary>
        public CanvasGroup LockImage;

        /// <summary> 層級的圖片。用來控制淡化層級的時間</summary>
        public CanvasGroup ZorderImage;

        /// <summary> 鎖住的時間</summary>
        public Text LockLevel;

        /// <summary> 模式文字</summary>
        public Text ModeText;

        /// <summary>
        /// ButtonSet only ever sets this to true; ButtonSet(true) and Hide leave it unchanged.
        /// </summary>
        public bool IsOpen;

        public event Action<float, GameModeUI.GameMode> OnDragMove;

        /// <summary>
        /// Arguments are the mode Id, its anchored position and IsOpen. ClickAction invokes it
        /// directly, so a handler must be subscribed before the button can be clicked.
        /// </summary>
        public event Action<GameModeUI.GameMode, Vector3, bool> OnClickAction;

        /// <summary>
        /// A None placeholder returns before the listener is added, so its button never reaches
        /// ClickAction.
        /// </summary>
        protected virtual void Awake()
        {
            if (Id == GameModeUI.GameMode.None)
            {
                Canvas.alpha = 0;
                Canvas.blocksRaycasts = false;
                return;
            }

            Btn.onClick.AddListener(ClickAction);
        }

        protected virtual void ClickAction()
        {
            OnClickAction(Id, Rect.anchoredPosition3D, IsOpen);
        }

        /// <summary>
        /// For a locked mode, calls CheckUnlock again with true as the third argument and discards
        /// both the result and needLevel. Open modes and Ids not listed do nothing. TacticMode
        /// checks the TacticModeDirectGO link.
        /// </summary>
        public void LockInfoCheck()
        {
            if (!IsOpen)
            {
                int needLevel = 0;
                switch (Id)//為了達成條件
                {
                    case GameModeUI.GameMode.BloodyBattleMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.BloodyBattleMode, out needLevel, true);
                        break;
                    case GameModeUI.GameMode.MutliMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.MutliMode, out needLevel, true);
                        break;
                    case GameModeUI.GameMode.TeamMatchMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.TeamMatchMode, out needLevel, true);
                        break;
                    case GameModeUI.GameMode.TacticMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.TacticModeDirectGO, out needLevel, true);
                        break;
                    case GameModeUI.GameMode.ExperienceMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.ExperienceMode, out needLevel, true);
                        break;
                    case GameModeUI.GameMode.LootMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.LootMode, out needLevel, true);
                        break;
                }
            }
        }

        /// <summary>
        /// With reset, the canvas turns invisible, non-interactable and ignores raycasts, and the
        /// button is disabled. Otherwise the canvas is shown but Btn.interactable is left as it
        /// was. None, RealTime and UnRealTime are always open. The six listed modes ask
        /// CheckUIUnlock: locked shows a fully opaque lock and, for needLevel 12, the text LV.12;
        /// unlocked hides the lock and sets IsOpen. Any other Id keeps its previous IsOpen and
        /// lock.
        /// </summary>
        public void ButtonSet(bool reset = false)
        {
            if (reset)
            {
                Canvas.alpha = 0;
                Canvas.interactable = false;
                Canvas.blocksRaycasts = false;
                Btn.interactable = false;
            }
            else//模式啟動
            {
                Canvas.alpha = 1f;
                Canvas.interactable = true;
                Canvas.blocksRaycasts = true;
                if (Id == GameModeUI.GameMode.None || Id == GameModeUI.GameMode.RealTime || Id == GameModeUI.GameMode.UnRealTime)//不鎖
                {
                    IsOpen = true;
                }
                else
                {
                    int needLevel = 0;
                    switch (Id)//為了達成條件
                    {
                        case GameModeUI.GameMode.BloodyBattleMode:
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.BloodyBattleMode, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                        case GameModeUI.GameMode.MutliMode:
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.MutliMode, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                        case GameModeUI.GameMode.TeamMatchMode:
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.TeamMatchMode, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                        case GameModeUI.GameMode.TacticMode:
                            // TacticMode is checked against the TacticModeDirectGO link, not a
                            // link of the same name.
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.TacticModeDirectGO, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                        case GameModeUI.GameMode.ExperienceMode:
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.ExperienceMode, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                        case GameModeUI.GameMode.LootMode:
                            if (!CheckUIUnlock.CheckUnlock(AchievementLink.Link.LootMode, out needLevel))
                            {
                                LockImage.alpha = 1f;
                                LockLevel.text = string.Format("LV.{0}", needLevel.ToString());
                            }
                            else
                            {
                                LockImage.alpha = 0f;
                                IsOpen = true;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the button; the canvas group's alpha and raycast settings stay as they are.
        /// </summary>
        public void OpenInteractive(bool isOpen)
        {
            Btn.interactable = isOpen;
        }

        /// <summary>
        /// Unlike ButtonSet(true), this leaves Canvas.interactable and IsOpen unchanged.
        /// </summary>
        public void Hide()
        {
            Btn.interactable = false;
            Canvas.alpha = 0f;
            Canvas.blocksRaycasts = false;
        }

        int CheckPosID()
        {
            var intPos = GameModeUI.Instance.UIOriginPosList;
            int returnid = 0;
            for (int i = 0; i < GameModeUI.Instance.UIOriginPosList.Count; i++)
            {
                float targetPos = Vector3.Distance(GameModeUI.Instance.UIOriginPosList[i], Rect.anchoredPosition3D);
                if (targetPos < 0.5f)
                {
                    returnid = i;
                    break;
                }
            }
            return returnid;
        }
    }
}
