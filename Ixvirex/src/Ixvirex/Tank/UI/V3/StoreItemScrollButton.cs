/*
 * Base for a scroll-list entry whose background sprite follows its status, using sprite names that
 * each subclass provides. Refresh fills the entry by calling FillFunction with the button and its
 * Index, and clicks are reported through OnClick; ScrollItemManager.SetButtons assigns all three.
 * Selected either highlights the button or restores the sprite for its stored Status.
 */
using Ixvirex.Tank.UI.V3;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public abstract class StoreItemScrollButton : MonoBehaviour
    {

        // Set in Prefab Inspector
        public UGUISpriteScriptable Atlas;
        /// <summary>
        /// Runtime-only fields that Unity does not serialize, so copies made from the prefab start
        /// without them.
        /// </summary>
        [NonSerialized] public string Id;
        [NonSerialized] public int Index;
        public RectTransform RootRectTrans;
        public Button Button;
        public RawImage MainTexture;
        public Text MainLabel;
        public Image LockIcon;
        public Image IsUseIcon;
        public Image RepairIcon;
        public Image UpgradIcon;
        public Image DiscountSprite;
        public Text DiscountLabel;

        public Action<StoreItemScrollButton, bool> OnClick;

        /// <summary>
        /// Sprite that Selected(false) restores. Assigning it does not change the image until
        /// SetButtonStatus or Selected runs.
        /// </summary>
        public ButtonStatus Status;

        public enum ButtonStatus { Normal = 1, Selected = 2, Lock = 3 }

        public Action<StoreItemScrollButton, int> FillFunction;

        public abstract string BTN_DEFAULT { get; }
        public abstract string BTN_SELECTED { get; }
        public abstract string BTN_LOCK { get; }

        protected StoreItemScrollButton() { }

        public void SetButtonStatus(ButtonStatus status)
        {
            switch (status)
            {
                case ButtonStatus.Normal:
                    Button.image.sprite = Atlas.GetSpritePNG(BTN_DEFAULT);
                    break;
                case ButtonStatus.Selected:
                    Button.image.sprite = Atlas.GetSpritePNG(BTN_SELECTED);
                    break;
                case ButtonStatus.Lock:
                    Button.image.sprite = Atlas.GetSpritePNG(BTN_LOCK);
                    break;
                default: break;
            }
        }

        protected virtual void Start()
        {
            // Wrapped in a lambda so user clicks get the default playSFX of true;
            // ScrollItemManager receives this value as isUserClick, so code can pass false for a
            // selection the user did not make.
            Button.onClick.AddListener(() => Button_Click());
        }

        public void Button_Click(bool playSFX = true)
        {
            if (OnClick != null)
            {
                OnClick(this, playSFX);
            }
        }

        public void Selected(bool b)
        {
            if (b)
            {
                SetButtonStatus(ButtonStatus.Selected);
            }
            else
            {
                SetButtonStatus(this.Status);
            }
        }

        public void Refresh()
        {
            // Throws a NullReferenceException when FillFunction is unset, so Refresh must follow
            // its assignment, as SetButtons does.
            FillFunction(this, Index);
        }
    }
}
