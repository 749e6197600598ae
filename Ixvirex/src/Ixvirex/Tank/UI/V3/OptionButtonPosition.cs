/*
 * Lets the player drag the in-game control buttons to new positions and set their opacity, then
 * saves the layout to Option. Awake wires each PointerEventEx to the drag handlers and connects
 * the slider and buttons. Opening the panel reloads saved values through Reset(false), and closing
 * it always runs Save before hiding. During a drag, the press point and start position are
 * recorded and the rect follows the pointer. At drag end, the rect is clamped into its parent and
 * the move is undone if it hits another rect in m_RightList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    public class OptionButtonPosition : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private RectTransform m_MoveBtn;
        [SerializeField]
        private RectTransform m_MainFireBtn;
        [SerializeField]
        private RectTransform m_TelescopeBtn;
        [SerializeField]
        private RectTransform m_SpFirePanel;

        [SerializeField]
        private Slider m_Opacity;
        [SerializeField]
        private GameObject m_CheckSpFire;

        [SerializeField]
        private Text m_Percent;
        [SerializeField]
        private Button m_ConfirmBtn;
        [SerializeField]
        private Button m_ResetBtn;

        /// <summary>
        /// m_EventBtnList supplies the drag events, m_RightList holds the rects tested against each
        /// other for overlap, and m_BtnCanvasGroupList holds the groups the opacity slider fades.
        /// </summary>
        [SerializeField] List<PointerEventEx> m_EventBtnList;
        [SerializeField] List<RectTransform> m_RightList;
        [SerializeField] List<CanvasGroup> m_BtnCanvasGroupList;

        /// <summary>
        /// Local point of the initial press inside the dragged rect, set at drag start.
        /// </summary>
        private Vector2 mPressPosition;

        /// <summary>
        /// Anchored position at drag start. CheckBtnOutBound restores it when the dropped rect
        /// intersects another rect in m_RightList.
        /// </summary>
        private Vector2 mLastPosition;

        void Awake()
        {
            foreach (PointerEventEx eventBtn in m_EventBtnList)
            {
                eventBtn.OnObjectDrag += OnButtonDrag;
                eventBtn.OnDragStart += OnButtonStartDrag;
                eventBtn.OnDragEnd += OnButtonEndDrag;
            }

            m_Opacity.onValueChanged.AddListener(OnOpacityValueChanged);
            m_ConfirmBtn.onClick.AddListener(CloseUI);
            // Reset(true) only loads defaults into the widgets; they are stored when the panel
            // closes and Save runs.
            m_ResetBtn.onClick.AddListener(delegate (){
                Reset(true);
            });
        }

        void Start()
        {
            // Loads the saved values once, even if the panel is never opened through OpenPopUI.
            Reset(false);
        }

        #region IPopPanel

        public UIEnum.UI UID { get { return UIEnum.UI.LOBBY_OPTION_MOVE; } }

        public void OpenUI()
        {
            UIPanelManager.Open(this, true);
        }

        public void CloseUI()
        {
            SoundMgr.ClickSound();
            UIPanelManager.Close(this);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
            Reset(false);
        }

        public void ClosePopUI()
        {
            // Save runs before hiding, so any drag or reset made while the panel is open is stored
            // on every close.
            Save();
            ShowUI(false);
        }

        void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }
        #endregion

        void Save()
        {
            Option.ButtonOpacity = m_Opacity.value;
        
            // Each rect is passed through CheckBtnOutBound before its position is read, so Option
            // stores the corrected values.
            CheckBtnOutBound(m_MoveBtn.gameObject);
            Option.ControlButtonX = m_MoveBtn.anchoredPosition.x;
            Option.ControlButtonY = m_MoveBtn.anchoredPosition.y;

            CheckBtnOutBound(m_MainFireBtn.gameObject);
            Vector2 vec2 = m_MainFireBtn.anchoredPosition;
            Option.FireButtonX = vec2.x;
            Option.FireButtonY = vec2.y;

            CheckBtnOutBound(m_SpFirePanel.gameObject);
            vec2 = m_SpFirePanel.anchoredPosition;
            Option.SeconderyButtonX = vec2.x;
            Option.SeconderyButtonY = vec2.y;

            CheckBtnOutBound(m_TelescopeBtn.gameObject);
            vec2 = m_TelescopeBtn.anchoredPosition;
            Option.TelescopeX = vec2.x;
            Option.TelescopeY = vec2.y;
        }

        public void Reset(bool loadDefault)
        {
            // Defaults use full opacity. OnOpacityValueChanged is called directly so the groups
            // and percent label update even when the slider value does not change.
            m_Opacity.value = loadDefault ? 1f : Option.ButtonOpacity;
            OnOpacityValueChanged(m_Opacity.value);

            Vector2 vec;
            vec = new Vector2(Option.ControlButtonX, Option.ControlButtonY);
            m_MoveBtn.anchoredPosition = loadDefault ? Option.DefaultControlButtonPos : vec;
            vec = new Vector2(Option.FireButtonX, Option.FireButtonY);
            m_MainFireBtn.anchoredPosition = loadDefault ? Option.DefaultFirePos : vec;
            vec = new Vector2(Option.TelescopeX, Option.TelescopeY);
            m_TelescopeBtn.anchoredPosition = loadDefault ? Option.DefaultTelescopePos : vec;
            vec = new Vector2(Option.SeconderyButtonX, Option.SeconderyButtonY);
            m_SpFirePanel.anchoredPosition = loadDefault ? Option.DefaultSpFirePos : vec;
        }

        void OnOpacityValueChanged(float value)
        {
            foreach(CanvasGroup group in m_BtnCanvasGroupList)
            {
                group.alpha = value;
            }
            // Rounded to no decimals, so 0.456 shows as 46%.
            m_Percent.text = string.Format("{0}%", (value * 100.0f).ToString("f0"));
        }

        public void OnButtonDrag(PointerEventData eventData)
        {
            RectTransform currentTR = eventData.pointerDrag.GetComponent<RectTransform>();
            
            if (currentTR != null)
            {
                Vector2 position;
                // The pointer is converted into the dragged rect's own local space, which moves
                // with the rect. After each step the press point sits under the pointer again, so
                // position - mPressPosition is the movement since the previous drag event. For
                // example, a press at local (10, 5) with the pointer now at local (18, 5) moves
                // the rect 8 units right.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(currentTR, eventData.position, eventData.pressEventCamera, out position);           
                currentTR.anchoredPosition += (position - mPressPosition);
            }    
        }

        public void OnButtonStartDrag(PointerEventData eventData)
        {
            RectTransform currentTR = eventData.pointerPress.GetComponent<RectTransform>();
             
            if (currentTR != null)
            {
                CanvasGroup cg = eventData.pointerPress.GetComponent<CanvasGroup>();
                if(cg != null)
                {
                    // Half alpha marks the rect being dragged; OnButtonEndDrag restores the
                    // slider's opacity.
                    cg.alpha = 0.5f;
                }
                Vector2 localCursor;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(currentTR, eventData.pressPosition, eventData.pressEventCamera, out localCursor);

                mPressPosition = localCursor;
                mLastPosition = currentTR.anchoredPosition;
            }
        }

        public void OnButtonEndDrag(PointerEventData eventData)
        {
            CanvasGroup cg = eventData.pointerDrag.GetComponent<CanvasGroup>();
            if (cg != null)
            {
                cg.alpha = m_Opacity.value;
            }
            CheckBtnOutBound(eventData.pointerDrag);
        }

        void CheckBtnOutBound(GameObject obj)
        {
            RectTransform currentTR = obj.GetComponent<RectTransform>();
            if(currentTR == null)
            {
                return;
            }

            RectTransform parentTr = currentTR.parent as RectTransform;
            if(parentTr == null)
            {
                return;
            }
            bool isSpFire = (obj == m_CheckSpFire);
            Vector2 pos = currentTR.anchoredPosition;
            // For the m_CheckSpFire object, the right edge is its x plus half its width. For any
            // other object, only its x is tested against the parent width.
            float right = (isSpFire) ? currentTR.anchoredPosition.x + currentTR.sizeDelta.x / 2 : pos.x;
            float pos_x = currentTR.anchoredPosition.x;
            float pos_y = currentTR.anchoredPosition.y;
            // The bounds come from the parent's sizeDelta: x runs from 0 to the width and y from 0
            // to the height. For example, with a parent width of 1000, a special-fire object 200
            // wide at x 950 gives right = 1050, so x becomes 1000 - 100 = 900.
            bool isChangePos = (pos.x < 0 || right > parentTr.sizeDelta.x || pos.y < 0 || pos.y > parentTr.sizeDelta.y);
            if (pos.x < 0)
            {
                pos_x = 0;
            }
            else if(right > parentTr.sizeDelta.x)
            {
                float spFireOffset = (isSpFire) ? currentTR.sizeDelta.x / 2 : 0;
                pos_x = parentTr.sizeDelta.x - spFireOffset;
            }
            if (pos.y < 0)
            {
                pos_y = 0;
            }
            else if (pos.y > parentTr.sizeDelta.y)
            {
                pos_y = parentTr.sizeDelta.y;
            }
            if (isChangePos)
            {
                currentTR.anchoredPosition = new Vector2(pos_x, pos_y);
            }

            if (m_RightList.Contains(currentTR))
            {
                // isOverlap starts true and turns false when an intersection is found, and false
                // is what triggers the revert below.
                bool isOverlap = true;
                for (int i = 0; i < m_RightList.Count; i++)
                {
                    if (currentTR == m_RightList[i])
                    {
                        continue;
                    }
                    Vector2 joyStickSize = currentTR.sizeDelta;
                    float widthSizeSum = joyStickSize.x / 2 + m_RightList[i].sizeDelta.x / 2;
                    float heightSizeSum = joyStickSize.y / 2 + m_RightList[i].sizeDelta.y / 2;
                    float distX = Mathf.Abs(currentTR.anchoredPosition.x - m_RightList[i].anchoredPosition.x);
                    float distY = Mathf.Abs(currentTR.anchoredPosition.y - m_RightList[i].anchoredPosition.y);
                    // Compares position distance against summed half sizes, and touching edges
                    // count. Two 100x100 rects 90 apart on x and 0 apart on y give 90 <= 100 and 0
                    // <= 100, so they intersect.
                    bool isCross = (distX <= widthSizeSum && distY <= heightSizeSum);
                    if (isCross)
                    {
                        isOverlap = false;
                        break;
                    }
                    
                }
                if (isOverlap == false)
                {
                    // Restoring mLastPosition replaces any clamped position set above.
                    currentTR.anchoredPosition = mLastPosition;
                }
            }
        }
    }
}
