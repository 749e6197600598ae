/*
 * One card in a rotating carousel of game modes, positioned by SingleModeUI. Setting Layer places
 * the card by depth, which decides its brightness, its interactivity and PosId. ButtonSet shows or
 * hides the card and asks CheckUIUnlock whether its mode is open, drawing a lock with the required
 * level if it is not. Clicks become OnClickAction, and a drag becomes a single OnDragMove asking
 * the owner to rotate toward the left or right neighbour. mIsDrag, set when a drag starts and
 * cleared when it ends, makes clicks return early in between. A running guide blocks dragging and
 * stops every card but the front one from raising OnClickAction.
 */
using System;
using DaikonForge.Tween;
using DaikonForge.Tween.Components;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class SingleModeObj : MonoBehaviour , IDragHandler,IEndDragHandler,IBeginDragHandler
    {
        /// <summary>
        /// DeathMatch is treated as always open in ButtonSet, and every other member maps to the
        /// AchievementLink.Link of the same name.
        /// </summary>
        public enum LinkID
        {
            DeathMatch = 0,//傳統死鬥賽模式
            TeamMatchMode = 900,//戰隊賽模式
            BloodyBattleMode = 901,//無盡血戰
            MutliMode=902,//聯機合戰
            ExperienceMode=904,//體驗模式
            WeakBattle=18,//弱肉強食
        }

        /// <summary>
        /// Raised once per drag with a signed rotation step, plus or minus
        /// SingleModeUI.Instance.AngleRect, and the name of the neighbour button to move toward.
        /// </summary>
        public event System.Action<float, string> OnDragMove;

        /// <summary>
        /// Arguments are Id, the button's object name, the button's anchored x position and whether
        /// the mode is unlocked.
        /// </summary>
        public event System.Action<int, string,float,bool> OnClickAction;

        public LinkID ObjLinkID;

        [SerializeField] private RectTransform m_Rect;

        [SerializeField] private CanvasGroup m_CanvasGroup;

        [SerializeField] private Button m_Button;

        [SerializeField] private TweenVector3Property m_TweenPos;
        [SerializeField] private GameObject m_SelectGrowImage;
        [SerializeField] private CanvasGroup m_LockImage;
        [SerializeField] private CanvasGroup m_ZorderImage;
        [SerializeField] private Text m_LockLevel;
        [SerializeField] private Text m_ModeText;

        /// <summary>
        /// PosId is written by ChangeImageDisplay from the card's depth and side.
        /// </summary>
        public int Id, PosId;
        public string TipsId;
        public float BeginTargetZ;

        private int mLayer;

        /// <summary>
        /// Unlock state set by ButtonSet. It is only ever set to true in this class, so once a mode
        /// opens it stays open for this card.
        /// </summary>
        private bool mIsOpen;

        private bool mIsDrag;

        private string mRightBtn;

        private string mLeftBtn;

        private string mNowBtn;

        
        private bool mIsMoveRight;

        private float mMoveRect;

        private float mNowRect;

        private Vector3 mShowPos;

        /// <summary>
        /// Grey level and alpha chosen by depth in ChangeImageDisplay. The alpha also drives the
        /// lock overlay while the mode is locked.
        /// </summary>
        private byte mColorByte = 255;

        private float mAlphaValue = 1;

        private void Awake()
        {
            m_Button.onClick.AddListener(ClickAction);
            // Cards start non-interactable until ButtonSet or Layer enables them.
            m_Button.interactable = false;
            m_SelectGrowImage.SetActive(false);
        }

        public int Layer
        {
            get { return mLayer; }
            set
            {
                mLayer = value;
                // Setting the layer records the button's current position and then restyles the
                // card.
                mShowPos = m_Button.GetComponent<RectTransform>().anchoredPosition3D;
                ChangeImageDisplay(mLayer);
            }
        }


        private void ChangeImageDisplay(int layer)
        {
            // Depth counts from the front, where the highest layer, ModeCount - 1, gives 0. With
            // ModeCount 6: layer 5 is depth 0 and PosId 0. Layer 3 is depth 2, giving PosId 1 on
            // the right or 5 on the left. Layer 1 is depth 4, giving 2 or 4. Layer 0 is depth 5
            // and falls to 6 / 2 = 3.
            switch (SingleModeUI.Instance.ModeCount - layer - 1)
            {
                case 0:
                    PosId = 0;
                    m_Button.interactable = true;
                    m_SelectGrowImage.SetActive(true);
                    mColorByte = 255;
                    mAlphaValue = 1;
                    m_ZorderImage.alpha = 0;
                    break;

                // The two depths behind the front stay clickable but dimmed. The right side (x >
                // 0) is PosId 1 and the left side is the last index.
                case 1:
                case 2:
                    Vector3 pos = m_Rect.anchoredPosition3D;
                    if (pos.x > 0){
                        PosId = 1;
                    }
                    else{
                        PosId = SingleModeUI.Instance.ModeCount-1;
                    }

                    m_Button.interactable = true;
                    m_SelectGrowImage.SetActive(false);
                    mColorByte = 120;
                    mAlphaValue = 0.8f;
                    m_ZorderImage.alpha = 0.5f;
                    break;

                default:
                    // Depths 3 and 4 split by side as above. Any other depth, including a negative
                    // one from a layer at or past ModeCount, takes the middle index.
                    if (SingleModeUI.Instance.ModeCount - layer - 1 == 3 || SingleModeUI.Instance.ModeCount - layer - 1 == 4)
                    {
                        if (m_Rect.anchoredPosition3D.x > 0)
                        {
                            PosId = 2;
                        }
                        else
                        {
                            PosId = SingleModeUI.Instance.ModeCount - 2;
                        }
                    }
                    else
                    {
                        // ModeCount / 2 is integer division, so odd counts round down: 7 gives 3.
                        PosId = Mathf.FloorToInt(SingleModeUI.Instance.ModeCount/2);
                    }
                    m_Button.interactable = false;
                    m_SelectGrowImage.SetActive(false);
                    mColorByte = 80;
                    mAlphaValue = 0.6f;
                    m_ZorderImage.alpha = 1;
                    break;
            }
            // While the mode is locked, the lock overlay follows the card's dimming. If Layer is
            // set after ButtonSet, this alpha replaces the full-alpha lock that ButtonSet drew.
            if (mIsOpen)
                m_LockImage.alpha = 0;
            else
                m_LockImage.alpha = mAlphaValue;
            m_ModeText.color = new Color32(mColorByte, mColorByte, mColorByte, 255);
        }

        public void ClickAction()
        {
            if (mIsDrag)
                return;
            if (m_Button.interactable == false)
                return;
            // Parses as (mLayer == ModeCount - 1) == false. A card behind the front plays the
            // swipe sound outside a guide, while the front card, or any card during a guide, plays
            // the click sound.
            if (mLayer == SingleModeUI.Instance.ModeCount - 1 == false && TeachManager.Guideing==false)
                SoundMgr.PlaySfx2D("ui_swipe_effect");
            else
                SoundMgr.PlaySfx2D("ui_click_effect");
            // During a guide, only the front card raises the event, after its sound has played.
            if (TeachManager.Guideing && mLayer != SingleModeUI.Instance.ModeCount -1) return;
            // Invoke needs at least one subscriber, otherwise it throws.
            OnClickAction.Invoke(Id, this.m_Button.name, this.m_Button.GetComponent<RectTransform>().anchoredPosition3D.x,mIsOpen);
        }

        public void LockInfoCheck()
        {
            int needLevel=0;
            // Runs only for a locked card, calling the unlock check for its mode with the third
            // argument true. DeathMatch has no case, so it makes no call.
            if (mIsOpen == false)
            {
                switch (ObjLinkID)
                {
                    case LinkID.BloodyBattleMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.BloodyBattleMode, out needLevel,true);
                        break;
                    case LinkID.MutliMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.MutliMode, out needLevel, true);
                        break;
                    case LinkID.TeamMatchMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.TeamMatchMode, out needLevel, true);
                        break;
                    case LinkID.WeakBattle:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.WeakBattle, out needLevel, true);
                        break;

                    case LinkID.ExperienceMode:
                        CheckUIUnlock.CheckUnlock(AchievementLink.Link.ExperienceMode, out needLevel, true);
                        break;
                }
            }
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            if (TeachManager.Guideing) return;
            if (m_Button.interactable == false)
                return;
            // Set before the neighbour lookups, so clicks return early until OnEndDrag clears it.
            mIsDrag = true;
            
            SoundMgr.PlaySfx2D("ui_swipe_effect");

            var btnList = SingleModeUI.Instance.ButtonRectList;

            Vector3 mRight = SingleModeUI.Instance.UIRightPosition;
            Vector3 mLeft = SingleModeUI.Instance.UILeftPosition;

            // 判斷左右的位子
            //to right
            var rect = btnList.Find(obj => Convert.ToInt32(obj.anchoredPosition3D.x) == Convert.ToInt32(mRight.x) && Convert.ToInt32(obj.anchoredPosition3D.z) == Convert.ToInt32(mRight.z));
            if (rect != null)
                mRightBtn = rect.name;
            //to left
            var rrect = btnList.Find(obj => Convert.ToInt32(obj.anchoredPosition3D.x) == Convert.ToInt32(mLeft.x) && Convert.ToInt32(obj.anchoredPosition3D.z) == Convert.ToInt32(mRight.z));
            if (rrect != null)
                mLeftBtn = rrect.name;

            // Zero arms OnDrag to raise exactly one OnDragMove for this drag.
            mNowRect = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (TeachManager.Guideing)
                return;
            if (m_Button.interactable == false)
                return;
            
            // A positive x delta moves right, toward the left neighbour. A zero or negative delta
            // moves left, toward the right neighbour.
            if (eventData.delta.x > 0)
            {
                mIsMoveRight = true;
                mMoveRect = SingleModeUI.Instance.AngleRect;
                mNowBtn = mLeftBtn;
            }
            else
            {
                mIsMoveRight = false;
                mMoveRect = -SingleModeUI.Instance.AngleRect;
                mNowBtn = mRightBtn;
            }
            
            // After the first event mNowRect is non-zero, so later drag events update the
            // direction but raise nothing. If AngleRect is 0, the step stays 0 and every drag
            // event raises again.
            if (mNowRect == 0)
            {
                mNowRect = mMoveRect;
                OnDragMove.Invoke(mNowRect, mNowBtn);
            }
        }
        
        public void OnEndDrag(PointerEventData eventData)
        {
            // mIsDrag is cleared only when these checks pass. If the button lost interactivity or
            // a guide began during the drag, clicks keep returning early until a later drag ends
            // through this path.
            if (m_Button.interactable == false)
                return;
            if (TeachManager.Guideing)
                return;            

            mIsDrag = false;
        }

        /// <summary>
        /// Buttons 啟用控制
        /// </summary>
        public void ButtonSet(bool reset=false)
        {
            // Reset hides the card and stops it from taking input or blocking raycasts. The unlock
            // state is left as it was.
            if (reset)
            {
                m_CanvasGroup.alpha = 0;
                m_CanvasGroup.interactable = false;
                m_CanvasGroup.blocksRaycasts = false;
                m_Button.interactable = false;
            }
            else
            {
                m_CanvasGroup.alpha = 1;
                m_CanvasGroup.interactable = true;
                m_CanvasGroup.blocksRaycasts = true;
                m_Button.interactable = true;

                //設定內容物
                if (ObjLinkID == LinkID.DeathMatch)
                    mIsOpen = true;
                else
                {
                    int needLeve=0;
                    switch (ObjLinkID)
                    {
                        case LinkID.BloodyBattleMode:
                            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.BloodyBattleMode, out needLeve, false) == false)
                            {
                                m_LockImage.alpha = 1;
                                m_LockLevel.text = $"LV.{needLeve}";
                            }
                            else
                            {
                                m_LockImage.alpha = 0;
                                mIsOpen = true;
                            }
                            break;
                        case LinkID.MutliMode:
                            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.MutliMode, out needLeve, false) == false)
                            {
                                m_LockImage.alpha = 1;
                                m_LockLevel.text = $"LV.{needLeve}";
                            }
                            else
                            {
                                m_LockImage.alpha = 0;
                                mIsOpen = true;
                            }
                            break;
                        case LinkID.TeamMatchMode:
                            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.TeamMatchMode, out needLeve, false) == false)
                            {
                                m_LockImage.alpha = 1;
                                m_LockLevel.text = $"LV.{needLeve}";
                            }
                            else
                            {
                                m_LockImage.alpha = 0;
                                mIsOpen = true;
                            }
                            break;
                        case LinkID.WeakBattle:
                            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.WeakBattle, out needLeve, false)==false)
                            {
                                m_LockImage.alpha = 1;
                                m_LockLevel.text = $"LV.{needLeve}";
                            }
                            else
                            {
                                m_LockImage.alpha = 0;
                                mIsOpen = true;
                            }
                            break;
                        case LinkID.ExperienceMode:
                            if (CheckUIUnlock.CheckUnlock(AchievementLink.Link.ExperienceMode, out needLeve, false) == false)
                            {
                                m_LockImage.alpha = 1;
                                m_LockLevel.text = $"LV.{needLeve}";
                            }
                            else
                            {
                                m_LockImage.alpha = 0;
                                mIsOpen = true;
                            }
                            break;
                    }

                }

            }
        }

        public void Show(Vector3 targetPos,float i,float targetZ)
        {
            // Only configures the position tween, from the origin to targetPos, and stores
            // targetZ. Nothing here starts the tween.
            BeginTargetZ = targetZ;
            m_TweenPos.StartValue = new Vector3(0f, 0f, 0f);
            m_TweenPos.EndValue = targetPos;
        }

        /// <summary>
        /// 設定按鈕是否可互動
        /// </summary>
        public void OpenInteractive(bool isOpen)
        {
            m_Button.interactable = isOpen;
        }

        public void Hide()
        {
            m_Button.interactable = false;
            // Moves the card back to the origin, the same point Show uses as the tween start.
            m_Rect.anchoredPosition3D = new Vector3(0f, 0f, 0f);
        }
    }
}
