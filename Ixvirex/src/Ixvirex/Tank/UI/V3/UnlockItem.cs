/*
 * One row of the content-unlock popup. SetUnlockItem loads the row's icon and localized name from
 * the item id and remembers the unlock type. The row's button closes the top panel and opens the
 * screen that matches that type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class UnlockItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_NameText;
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private Button m_GotoBtn;

        ContentUnlockUI.UnlockType mItemType = ContentUnlockUI.UnlockType.None;

        private void Awake()
        {
            m_GotoBtn.onClick.AddListener(GotoTargetUI);
        }

        private void OnDestroy()
        {
            m_GotoBtn.onClick.RemoveListener(GotoTargetUI);
        }

        /// <summary>設定項目內容</summary>
        public void SetUnlockItem(string id, ContentUnlockUI.UnlockType type)
        {
            mItemType = type;

            // The level reward uses the fixed icon "Lvgift_01" at 140x140 and the "btn103" text;
            // every other type uses the id as both icon key and localization key at 130x130.
            if (mItemType == ContentUnlockUI.UnlockType.LevelReward)
            {
                uGUITools.UGuiLoadingIcon(m_Icon, "Lvgift_01", new Vector2(140, 140));
                m_NameText.text = Localization2.Localize("btn103");
            }
            else
            {
                uGUITools.UGuiLoadingIcon(m_Icon, id, new Vector2(130, 130));
                m_NameText.text = Localization2.Localize(id);
            }
        }

        /// <summary>前往對應介面</summary>
        private void GotoTargetUI()
        {
            // Rows that were never set up keep type None and ignore clicks, without playing the
            // click sound.
            if (mItemType == ContentUnlockUI.UnlockType.None)
                return;

            SoundMgr.ClickSound();
            // WaitingProcessManager is paused before UIPanelManager.CloseLast closes the top
            // panel; if that panel is ContentUnlockUI, the report from its ClosePopUI reaches the
            // manager while it is paused.
            MonoSingleton<WaitingProcessManager>.Instance.SetPause();
            UIPanelManager.CloseLast();

            // Each remaining type maps to exactly one AchievementLink target.
            switch (mItemType)
            {
                case ContentUnlockUI.UnlockType.SPWeapon:
                    AchievementLink.OpenLink(AchievementLink.Link.Weapon);
                    break;
                case ContentUnlockUI.UnlockType.Paint:
                    AchievementLink.OpenLink(AchievementLink.Link.Paint);
                    break;
                case ContentUnlockUI.UnlockType.Sticker:
                    AchievementLink.OpenLink(AchievementLink.Link.Decal);
                    break;
                case ContentUnlockUI.UnlockType.Tank:
                    AchievementLink.OpenLink(AchievementLink.Link.Garage);
                    break;
                case ContentUnlockUI.UnlockType.LevelReward:
                    AchievementLink.OpenLink(AchievementLink.Link.NewbieLevelReward);
                    break;
                default:
                    break;
            }
        }

    }//Class_end
}
