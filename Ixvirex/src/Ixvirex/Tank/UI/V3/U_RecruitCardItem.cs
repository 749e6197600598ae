/*
 * Drives one recruit result card through its Animator. Refresh fills the name, title, figure and
 * stars, ShowCardRat plays the rating reveal, and the completion handlers advance the sequence
 * through U_RecruitFlowMgr. New drivers pause on a loop animation until clicked, and the static
 * NowShowDriverInfo stops a second card from opening while a driver view is showing.
 * ShowCardComplete counts finished cards, and at ten it shows the extra last card or ends the
 * recruit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
    public class U_RecruitCardItem : MonoBehaviour, IPointerClickHandler
    {
        public Canvas RefCanvas;
        public RectTransform RefTrasn;
        public Animator CardControl;
        public uGUILoadDriverFigure DriverImg;
        public Text NameText;
        public Text TitleText;
        public RectTransform StarPanel;

        /// <summary>
        /// Shared by every card, so only one click-triggered reveal runs at a time. It is cleared
        /// in ShowCardComplete and in the flow manager's ShowNewCardComplete.
        /// </summary>
        public static bool NowShowDriverInfo = false;

        private DriverData mData;

        private bool mIsRatCompelete = false;
        private bool mIsShowCompelete = false;

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only after the rating animation has finished and while the card still
            // awaits its reveal. mIsShowCompelete starts true only for new drivers and is cleared
            // here, so a second click does nothing.
            if (mIsRatCompelete && mIsShowCompelete && !NowShowDriverInfo)
            {
                if (mData != null && mData.IsNew)
                {
                    mIsShowCompelete = false;
                    NowShowDriverInfo = true;
                    ShowCard();
                }
            }
        }

        public void Refresh(DriverData data)
        {
            if (data == null)
            {
                Debug.LogError("Driver Is Null");
                return;
            }
            Clear();
            mData = data;
            mIsShowCompelete = mData.IsNew;
            RefCanvas.enabled = true;
            TitleText.text = Localization2.instance.Get(data.Title);
            NameText.text = Localization2.instance.Get(data.Id);
            DriverImg.LoadFigure(data.Id, uGUILoadDriverFigure.SIZE_180x220, null);
            uGUITools.SetStar(StarPanel, data.Rating);
        }

        public void ShowCardRat()
        {
            int animInt = 0;
            // Maps the rating to the animator's Int parameter: 5 gives 1, 4 gives 2, 3 gives 3,
            // and any other rating gives 4.
            switch (mData.Rating)
            {
                case 5:
                    animInt = 1;
                    break;
                case 4:
                    animInt = 2;
                    break;
                case 3:
                    animInt = 3;
                    break;
                default:
                    animInt = 4;
                    break;
            }
            CardControl.SetInteger("Int", animInt);
            CardControl.SetTrigger("StartTrigger");
        }

        public void ShowIsNew()
        {
            CardControl.SetTrigger("LoopTrigger");
            U_RecruitFlowMgr.Instance.OpenMultiCard();
        }

        public void ShowCard()
        {
            string sfxName = string.Empty;
            // No sound plays in single-card mode. Otherwise a rating above 4 picks the SR effect,
            // so rating 5 plays sfx_ShowCardSR and rating 4 plays sfx_ShowCardN.
            if (!U_RecruitFlowMgr.Instance.OneShow)
            {
                sfxName = mData.Rating > 4 ? "sfx_ShowCardSR" : "sfx_ShowCardN";
            }
            if (!string.IsNullOrEmpty(sfxName))
            {
                SoundMgr.PlaySfx2D(sfxName, false, 0.5f);
            }
            CardControl.SetTrigger("ShowTrigger");
        }

        public void ShowCardRatComplete()
        {
            mIsRatCompelete = true;
            // In multi mode a new driver waits on the loop animation for a click while the next
            // card starts. Every other card is revealed at once, and the next card starts as well.
            if (mData.IsNew && !U_RecruitFlowMgr.Instance.OneShow)
            {
                ShowIsNew();
            }
            else
            {
                ShowCard();
                U_RecruitFlowMgr.Instance.OpenMultiCard();
                return;
            }
        }

        public void ShowCardComplete()
        {
            if (mData.IsNew || U_RecruitFlowMgr.Instance.OneShow)
            {
                RecruitDriverView.Open(mData.Id);
                NowShowDriverInfo = false;
            }
            U_RecruitFlowMgr.Instance.NoNewShowCard();
            // Ten finished cards end the ten-card pass. With more than ten drivers the extra last
            // card follows; otherwise the End animation runs. Either step waits while a driver
            // view is visible.
            if(U_RecruitFlowMgr.Instance.ShowComplete == 10)
            {
                if(U_RecruitFlowMgr.Instance.IsGoldGet)
                {
                    if(!RecruitDriverView.IsExist || !RecruitDriverView.Instance.IsVisible)
                    {
                        U_RecruitFlowMgr.Instance.OpenMultiLastCard();
                    }
                }
                else if (!RecruitDriverView.IsExist || !RecruitDriverView.Instance.IsVisible)
                {
                    U_RecruitFlowMgr.Instance.RecruitIsComplete();
                }
            }
        }

        public void Clear()
        {
            mIsRatCompelete = false;
            RefCanvas.enabled = false;
        }
    }
}
