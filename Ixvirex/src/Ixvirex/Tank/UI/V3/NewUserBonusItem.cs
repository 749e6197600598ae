/*
 * Shows one day's cell of the new-player login reward grid. The panel passes the cell's zero-based
 * index, the current one-based day and a reward id. The cell looks that id up in the downloaded
 * inbox table and uses the entry to pick its frame sprite, icon, day label, done mark and caption.
 * Tapping the cell opens an item detail with the reward's localized tip. ShowRewardGet shows the
 * done mark and plays its tween, and when the tween ends the lobby is asked to recheck the login
 * reward.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;
    using DaikonForge.Tween.Components;

    public class NewUserBonusItem : MonoBehaviour
    {
        private const string NORMAL = "frame_dailyBonus.png";
        private const string TODAY = "frame_dailyBonus_selected.png";
        private const string GOLD = "frame_gold.png";

        [SerializeField]
        private Button m_RewardButton;

        [SerializeField]
        private Image m_BackgroundImage;

        [SerializeField]
        private GameObject m_DoneObject;

        [SerializeField]
        private RawImage m_RewardImage;

        [SerializeField]
        private Text m_DayText;

        [SerializeField]
        private Text m_ObjNameText;

        [SerializeField]
        private RawImage m_ObjTipsImage;

        [SerializeField]
        private TweenVector2Property m_DoneImageTween;

        public int Index
        {
            get;
            set;
        }

        public InboxElement Data;

        /// <summary>
        /// Name of the icon last loaded into this cell, so a repeat call with the same icon skips
        /// reloading it.
        /// </summary>
        private string mItemImage = string.Empty;

        void Awake()
        {
            m_RewardButton.onClick.AddListener(OpenTips);
        }

        private void OpenTips()
        {
            // Data is null until a lookup in ShowRewardItem succeeds, so a tap before then does
            // nothing.
            if (Data != null)
            {
                ItemDetailUI.OpenUI(Localization2.Localize(Data.RewardTip));
            }
        }

        public void ShowRewardItem(int index, int today, string rewardId)
        {
            Index = index;
            if (GameDataDownloader.InboxData == null)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf155"));
                return;
            }

            Data = null;
            try
            {
                // When the id is not in the table, none of the visuals change and Data stays null.
                if (GameDataDownloader.InboxData.TryGetValue(rewardId, out Data))
                {
                    // Index is zero-based and today is one-based: with today 3 the cell at Index 2
                    // gets the selected frame. Index 3 and 7 get the gold frame unless one of them
                    // is today.
                    if (Index + 1 == today)
                    {
                        UGUISpriteTool.ChangerSprite(m_BackgroundImage, TODAY);
                    }
                    else if (Index == 3 || Index == 7)
                    {
                        UGUISpriteTool.ChangerSprite(m_BackgroundImage, GOLD);
                    }
                    else
                    {
                        UGUISpriteTool.ChangerSprite(m_BackgroundImage, NORMAL);
                    }

                    if (mItemImage != Data.BigIcon)
                    {
                        uGUITools.UGuiLoadingIcon(m_RewardImage, Data.BigIcon, new Vector2(120.0f, 120.0f));
                    }
                    mItemImage = Data.BigIcon;

                    m_DayText.text = (Index + 1).ToString();
                    // Only days before today show the done mark; with today 3, Index 0 and 1 are
                    // marked.
                    m_DoneObject.SetActive((Index + 1 < today));
                    string itemRewardNum = Utility.ConvertToString(Data.Num, string.Empty);
                    int itemTime = Utility.ConvertToInt16(Data.Time, 0);

                    // A time of -1 marks an untimed reward: cells 3 and 7 use fixed localized
                    // names and the others show the count, e.g. "X 500".
                    if (itemTime == -1)
                    {
                        if (index == 3)
                        {
                            m_ObjNameText.text = Localization2.Localize("sign025");
                        }
                        else if (index == 7)
                        {
                            m_ObjNameText.text = Localization2.Localize("sign026");
                        }
                        else
                        {
                            m_ObjNameText.text = "X " + itemRewardNum;
                        }
                    }
                    else
                    {
                        string tempCont = "<color=#ffee00>(" + Localization2.Localize("inf096") + ")</color>";
                        // For timed rewards the icon name doubles as the localization key, and
                        // itemTime is the format argument for the highlighted second line.
                        m_ObjNameText.text = string.Format(Localization2.Localize(Data.BigIcon) + System.Environment.NewLine + tempCont, itemTime);
                    }

                    // The tips image is switched on only when the reward has a small icon.
                    if (!string.IsNullOrEmpty(Data.SmallIcon))
                    {
                        Utility.SetActive(m_ObjTipsImage, true);
                        uGUITools.UGuiLoadingIcon(m_ObjTipsImage, Data.SmallIcon, new Vector2(40f, 40f));
                    }
                }
            }
            catch (System.Exception)
            {
                LobbyAlertUI.AddMessage(Localization2.Localize("inf155"));
            }
        }

        public void ShowRewardGet()
        {
            // The done mark is shown before the tween starts.
            m_DoneObject.SetActive(true);
            m_DoneImageTween.TweenCompleted += TweenFinishAction;
            m_DoneImageTween.Play();
        }

        /// <summary>
        /// Runs when the done-mark tween completes, so the lobby recheck waits until the animation
        /// has played.
        /// </summary>
        private void TweenFinishAction(TweenPlayableComponent sender)
        {
            Lobby.Instance.CheckNewUserLoginReward();
        }
    }
}
