/*
 * Shows a popup listing the tanks, weapons, paints, stickers and newbie level reward that became
 * available since the level last stored under the "CheckUnlockLevel" account pref.
 * CheckShowContentUnlock compares that stored level with the session level through CheckLevelUp
 * and, on a level-up, fills the static mCheckList. OpenUI then creates the panel from a Resources
 * prefab if none exists and opens it through UIPanelManager. OpenPopUI saves the current level,
 * builds one UnlockItem row per recognised id in mCheckList and shows the canvas, while ClosePopUI
 * destroys those rows and reports to WaitingProcessManager. CheckShowContentUnlock must run before
 * OpenUI, because mCheckList holds only what it last collected.
 */
using Ixvirex.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class ContentUnlockUI : MonoBehaviour, IPopPanel
    {
        /// <summary>解鎖類別</summary>
        public enum UnlockType
        {
            /// <summary>特戰武器</summary>
            SPWeapon,
            /// <summary>油漆</summary>
            Paint,
            /// <summary>貼紙</summary>
            Sticker,
            /// <summary>坦克</summary>
            Tank,
            /// <summary>新手等級獎勵</summary>
            LevelReward,
            /// <summary>無</summary>
            None,
        }
        #region UI Part

        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private GraphicRaycaster m_Graphic;
        [SerializeField]
        private Text m_CongratulationText;
        [SerializeField]
        private GameObject m_SelfPanel;
        [SerializeField]
        private GameObject m_ScrollPanel;
        [SerializeField]
        private GameObject m_ItemPrefab;
        [SerializeField]
        private GameObject m_NewMarkPrefab;
        /// <summary>
        /// Rows created by AddContent; ClearItem destroys them on close, so each opening starts
        /// from an empty scroll panel.
        /// </summary>
        private List<UnlockItem> mUnlockItemList = new List<UnlockItem>();

        /// <summary>
        /// Set by Awake of the live panel and cleared in OnDestroy; OpenUI uses it to decide
        /// whether the prefab must be instantiated.
        /// </summary>
        private static ContentUnlockUI mInstance = null;
        /// <summary>
        /// Static so CheckShowContentUnlock can fill it before any panel exists; it holds
        /// "LvReward" first, then tank, weapon, paint and sticker ids, each group ascending by
        /// unlock level.
        /// </summary>
        private static List<string> mCheckList = new List<string>();

        public static ContentUnlockUI Instance
        {
            get { return mInstance; }
        }

        private void Awake()
        {
            mInstance = this;
            // Runs once per panel instance, so the NEW mark is added a single time rather than on
            // every open.
            AddNewMarkImage();
        }

        private void OnDestroy()
        {
            mInstance = null;
        }

        /// <summary>實例化UI</summary>
        private static void CreateInstance()
        {
            // Returns without creating anything if the prefab is missing; callers notice this
            // because Instance is still null.
            GameObject userTankUIObj = Resources.Load(@"Prefab/Lobby3/ContentUnlockUI/ContentUnlockUI", typeof(GameObject)) as GameObject;
            if (userTankUIObj == null)
                return;

            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (parent != null)
            {
                GameObject instan = uGUITools.AddPrefab(parent, userTankUIObj);
                if (instan == null)
                { }
            }
        }

        /// <summary>加入NEW紐</summary>
        private void AddNewMarkImage()
        {
            GameObject go = uGUITools.AddPrefab(m_SelfPanel, m_NewMarkPrefab);
            var newMarkRect = go.GetComponent<RectTransform>();
            // Zeroing the anchored position places the mark on its anchor point inside
            // m_SelfPanel.
            newMarkRect.anchoredPosition = Vector2.zero;
        }
        #endregion


        #region IPopPanel

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.CONTENT_UNLOCK; }
        }

        /// <summary>是否有達到升等等級並開啟解鎖功能</summary>
        public static bool CheckLevelUp(out int preLevel, out int currentLevel)
        {
            // A stored 0 (or no value) means there is no baseline yet. Players at level 3 or below
            // get 1 as the baseline, so level 2 and 3 unlocks still show. Higher levels get 0,
            // which makes hasLevelUp false and only records the level. Example: nothing stored at
            // level 3 gives preLevel 1 and true; nothing stored at level 5 gives false and stores
            // 5.
            preLevel = AccountPrefs.GetInt("CheckUnlockLevel", 0);
            currentLevel = Client.Instance.SessionInfo.Level;
            if (preLevel <= 0)
            {
                preLevel = currentLevel <= 3 ? 1 : 0;
            }

            var hasLevelUp = (preLevel > 0 && preLevel < currentLevel);
            // Only a failed check writes the level here; on success the write waits for OpenPopUI,
            // so an unseen unlock list is rebuilt on the next check.
            if (!hasLevelUp)
                AccountPrefs.SetInt("CheckUnlockLevel", currentLevel);
            return hasLevelUp;
        }

        /// <summary>開啟等級解鎖UI</summary>
        public static void OpenUI()
        {
            // CreateInstance returns nothing, so Instance is checked again after it; it is set
            // only once an instantiated ContentUnlockUI has run Awake.
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                UIPanelManager.Open(Instance, true);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Saving the level before building the rows marks these unlocks as seen; the next
            // CheckLevelUp compares against this level.
            AccountPrefs.SetInt("CheckUnlockLevel", Client.Instance.SessionInfo.Level);
            UpdateContent(mCheckList);
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ClearItem();
            ShowUI(false);
            MonoSingleton<WaitingProcessManager>.Instance.OnCloseUI(WaitingProcessManager.ProcessType.ContentUnlock);
        }
        #endregion

        private void ShowUI(bool isShow)
        {
            // Canvas and raycaster are toggled together, so the hidden panel neither draws nor
            // catches clicks while its GameObject stays alive.
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        private void ClearItem()
        {
            foreach (UnlockItem item in mUnlockItemList)
            {
                GameObject.Destroy(item.gameObject);
            }
            mUnlockItemList.Clear();
        }

        public static bool CheckShowContentUnlock()
        {
            int currentLevel;
            int preLevel;
            if (!CheckLevelUp(out preLevel, out currentLevel))
            {
                AccountPrefs.SetInt("CheckUnlockLevel", currentLevel);
                return false;
            }

            // A missing table returns false without saving the level, so the same level range is
            // checked again once the data has loaded.
            if (GameDataDownloader.TankData == null)
                return false;
            if (GameDataDownloader.GunData == null)
                return false;
            if (GameDataDownloader.DecalData == null)
                return false;

            mCheckList.Clear();

            // The reward entry counts only if one exists for exactly the current level and is
            // unclaimed; rewards for skipped levels are not looked for.
            if (NewbieLevelRewardUI.LevelRewardList.Exists(r => r.Level == currentLevel && r.isGetReward == false))
            {
                mCheckList.Add("LvReward");
            }

            // Levels preLevel+1 through currentLevel are scanned, e.g. stored 4 and level 6 checks
            // 5 and 6; only entries with Store == 1 are listed.
            int checkLevel = preLevel + 1;
            for (int i = checkLevel; i <= currentLevel; i++)
            {
                foreach (var item in GameDataDownloader.TankData)
                {
                    if (item.Value.Store == 1 && item.Value.UnlockVariable == i)
                    {
                        mCheckList.Add(item.Key);
                    }
                }
            }

            checkLevel = preLevel + 1;
            for (int i = checkLevel; i <= currentLevel; i++)
            {
                foreach (var item in GameDataDownloader.GunData)
                {
                    if (item.Value.Store == 1 && item.Value.UnlockLevel == i)
                    {
                        mCheckList.Add(item.Key);
                    }
                }
            }

            checkLevel = preLevel + 1;
            for (int i = checkLevel; i <= currentLevel; i++)
            {
                foreach (var item in GameDataDownloader.DecalData)
                {
                    // Decal entries are split into paints and stickers by the first character of
                    // their key, read through GetUnlockType.
                    UnlockType type = GetUnlockType(item.Key);
                    if (item.Value.Store == 1 && type == UnlockType.Paint && item.Value.UnlockVariable == i)
                    {
                        mCheckList.Add(item.Key);
                    }
                }
            }

            checkLevel = preLevel + 1;
            for (int i = checkLevel; i <= currentLevel; i++)
            {
                foreach (var item in GameDataDownloader.DecalData)
                {
                    UnlockType type = GetUnlockType(item.Key);
                    if (item.Value.Store == 1 && type == UnlockType.Sticker && item.Value.UnlockVariable == i)
                    {
                        mCheckList.Add(item.Key);
                    }
                }
            }

            if (mCheckList.Count > 0)
                return true;

            return false;
        }

        private void UpdateContent(List<string> list)
        {
            var congratulationStr = Localization2.Localize("inf115");
            int currentLevel = Client.Instance.SessionInfo.Level;
            // The localized "inf115" format receives the level as {0} and its badge text as {1}.
            m_CongratulationText.text = string.Format(congratulationStr, currentLevel, CommonTools.GetBadgeLang(currentLevel));

            foreach (var item in list)
            {
                // Empty ids are dropped before GetUnlockType, which reads the first character
                // without a length check; ids whose type is None get no row.
                if (string.IsNullOrEmpty(item))
                    continue;

                var unlockType = GetUnlockType(item);
                if (unlockType != UnlockType.None)
                {
                    AddContent(item, unlockType);
                }
            }
        }

        private void AddContent(string Id, UnlockType Type)
        {
            GameObject go = uGUITools.AddPrefab(m_ScrollPanel, m_ItemPrefab);
            UnlockItem item = go.GetComponent<UnlockItem>();
            // Only rows carrying an UnlockItem component are filled in and tracked for ClearItem.
            if (item != null)
            {
                item.SetUnlockItem(Id, Type);
                mUnlockItemList.Add(item);
            }
        }

        /// <summary>依物品ID取出對應類型</summary>
        private static UnlockType GetUnlockType(string Id)
        {
            // The first character decides the type: '4' weapon, '5' paint, '6' sticker, '9' tank.
            // Any other id is LevelReward only if it is exactly "LvReward", otherwise None.
            // Example: "51002" gives Paint.
            var type = UnlockType.None;
            var c = Id.ToCharArray();
            switch (c[0])
            {
                case '4':
                    type = UnlockType.SPWeapon;
                    break;
                case '5':
                    type = UnlockType.Paint;
                    break;
                case '6':
                    type = UnlockType.Sticker;
                    break;
                case '9':
                    type = UnlockType.Tank;
                    break;
                default:
                    if (Id == "LvReward")
                        type = UnlockType.LevelReward;
                    break;
            }
            return type;
        }

    }//Class_end
}
