/*
 * Coordinates the card-draw presentation. Open brings up the stage, loads the card prefab under
 * its 3D root once, locks UI panels and passes the drawn drivers to OpenPanel, which picks single
 * or ten-card mode. Reveals then chain: RunInComplete starts the first card, each card's
 * completion calls OpenMultiCard to start the next, and counters of finished and new cards decide
 * when to show the extra last card or trigger the End animation. RunOutComplete resets the card
 * animators and undoes what Open did.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    public class U_RecruitFlowMgr : MonoSingleton<U_RecruitFlowMgr>
    {
        private const string PATH = "Prefab/RecruitUI/Card";

        public Animator CardAnimator;
        /// <summary>
        /// Counts cards whose reveal has finished in the current draw; the cards compare it with
        /// 10.
        /// </summary>
        public int ShowComplete = 0;

        public U_RecruitCardItem OneCard;
        public List<U_RecruitCardItem> Cards;

        public bool HasNewCard { get { return !(mNeedShowNew == 0); } }
        public bool OneShow { get { return mOneShow; } }
        /// <summary>
        /// More than ten drivers means one card beyond the ten-card grid. For example, eleven
        /// drivers make this true, and OpenMultiLastCard shows the eleventh alone.
        /// </summary>
        public bool IsGoldGet { get { return mDriverDatas != null && mDriverDatas.Length > 10; } }

        private bool mOneShow = false;
        /// <summary>
        /// mNowShowNum is the next index into Cards to reveal, mNeedShowNew counts new drivers
        /// among the first ten, and mNowShowNewNum counts new-card views closed so far.
        /// </summary>
        private int mNowShowNum = 0;
        private int mNeedShowNew = 0;
        private int mNowShowNewNum = 0;

        private DriverData[] mDriverDatas;

        public static void Open(DriverData[] drivers)
        {
            U_RecruitStageMgr.Open();
            if (LobbySceneAnimator.Instance != null)
            {
                LobbySceneAnimator.Instance.EmptyScene();
            }
            // The card prefab is instantiated only when no instance exists. It is parented after
            // U_RecruitStageMgr.Open so that RootTrans3D is available.
            if(U_RecruitFlowMgr.Instance == null)
            {
                Object obj = Resources.Load(PATH);
                GameObject go = Instantiate(obj) as GameObject;
                Transform trans = go.transform;
                trans.SetParent(U_RecruitStageMgr.Instance.RootTrans3D);
            }
            UIPanelManager.Lock();
            U_RecruitFlowMgr.Instance.OpenPanel(drivers);
        }

        public void OpenPanel(DriverData[] drivers)
        {
            SoundMgr.MusicFadeOut(0.75f);
            ResetData();
            mDriverDatas = drivers;
            // Only the first ten drivers are scanned for new ones, so an eleventh card does not
            // add to mNeedShowNew.
            if (drivers != null && drivers.Length >= 2)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (drivers[i].IsNew)
                    {
                        mNeedShowNew += 1;
                    }
                }
            }
            if (drivers != null)
            {
                // Exactly one driver selects single-card mode. Any other count fills Cards in
                // order, with card i taking driver i.
                mOneShow = drivers.Length == 1;
                if (mOneShow)
                {
                    CardAnimator.SetTrigger("Card1Trigger");
                    OneCard.Refresh(drivers[0]);
                }
                else
                {
                    SoundMgr.PlaySfx2D("sfx_TenFadeIn", false, 2);
                    CardAnimator.SetTrigger("Card10Trigger");
                    int j = 0;
                    foreach (var card in Cards)
                    {
                        card.Refresh(drivers[j]);
                        j++;
                    }
                }
            }
            else
            {
                Debug.LogError("沒有抽卡的資料");
            }
        }

        public void RunInComplete()
        {
            mNowShowNum = 0;
            if (mOneShow)
            {
                string sfxName = mDriverDatas[0].Rating > 4 ? "sfx_ShowOneCardSR" : "sfx_ShowOneCardN";
                SoundMgr.PlaySfx2D(sfxName, false, 2);
                OneCard.ShowCardRat();
            }
            else
            {
                SoundMgr.PlaySfx2D("sfx_TenShowRat", false, 2);
                OpenMultiCard();
            }
        }

        public void RunOutComplete()
        {
            OneCard.CardControl.SetTrigger("ResetTrigger");
            OneCard.CardControl.SetInteger("Int", 0);
            for(int i = 0; i < Cards.Count; i++)
            {
                Cards[i].CardControl.SetTrigger("ResetTrigger");
                Cards[i].CardControl.SetInteger("Int", 0);
            }

            UIPanelManager.UnLock();
            
            SoundMgr.MusicFadeIn(0.75f);
            U_RecruitStageMgr.Close();
            if (LobbySceneAnimator.Instance != null)
            {
                LobbySceneAnimator.Instance.RootScene();
            }
            RecruitMenuUGUI.Instance.CloseRecruitStage();
        }

        public void OpenMultiCard()
        {
            // Each call reveals one card and advances the index; once every entry in Cards has
            // been started, the call does nothing.
            if (mDriverDatas.Length > 1)
            {
                if (Cards.Count > mNowShowNum)
                {
                    Cards[mNowShowNum].ShowCardRat();
                    mNowShowNum += 1;
                }
            }
        }

        public void RecruitIsComplete()
        {
            CardAnimator.SetTrigger("End");
        }

        public void ShowNewCardComplete()
        {
            mNowShowNewNum += 1;
            U_RecruitCardItem.NowShowDriverInfo = false;
            // In multi mode the draw moves on only after every new card has been viewed and all
            // ten reveals are counted.
            if (!mOneShow && mNeedShowNew <= mNowShowNewNum)
            {
                if (IsGoldGet && U_RecruitFlowMgr.Instance.ShowComplete == 10)
                {
                    OpenMultiLastCard();
                }
                else if (U_RecruitFlowMgr.Instance.ShowComplete == 10)
                {
                    RecruitIsComplete();
                }
            }
            else if(mOneShow)
            {
                RecruitIsComplete();
            }
        }

        public void OpenMultiLastCard()
        {
            // Switching to single mode here makes the next ShowNewCardComplete go straight to the
            // End animation.
            mOneShow = true;
            string sfxName = mDriverDatas[0].Rating > 4 ? "sfx_ShowOneCardSR" : "sfx_ShowOneCardN";
            SoundMgr.PlaySfx2D(sfxName, false, 2);
            CardAnimator.SetTrigger("Card1Trigger");
            OneCard.Refresh(mDriverDatas[mDriverDatas.Length - 1]);
        }

        public void NoNewShowCard()
        {
            ShowComplete += 1;
        }

        private void ResetData()
        {
            mNeedShowNew = 0;
            mNowShowNewNum = 0;
            ShowComplete = 0;
            mNowShowNum = 0;
        }
    }
}
