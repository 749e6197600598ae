/*
 * Shows a scrolling wall of driver cards, five per row, either for a recruit pool or for a list of
 * ids the caller supplies. The panel is a lazily created singleton. Each static OpenUI overload
 * loads the prefab when needed and then hands the instance to UIPanelManager, which drives
 * OpenPopUI and ClosePopUI. A recruit pool is not passed in. OpenPopUI shows a waiting dialog and
 * hides the scroll area until the Client's OnLotteryContent event delivers ids, and UpdateContent
 * then turns those ids into rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// 抽卡公布牆面板
    /// </summary>
    public class DriverPreviewUI : MonoBehaviour, IPopPanel
    {
        /// <summary>
        /// Sent as the first pop argument. OpenPopUI treats Recruit as "wait for the server list"
        /// and any other value as "show mDriverList now".
        /// </summary>
        private enum PreviewType
        {
            Recruit = 0,
            SubWeapon = 1,
        }

        private static DriverPreviewUI mInstance = null;
        public static DriverPreviewUI Instance { get { return mInstance; } }

        public static bool isOpen
        {
            // Returns false when no instance exists, so callers and event handlers can test it
            // without creating the panel.
            get { return mInstance != null ? mInstance.m_Canvas.enabled : false; }
        }

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycaster m_Graphic;

        [SerializeField]
        private UGUIClipHelpper m_Scroll;

        [SerializeField]
        private CanvasGroup m_ScrollPanel;

        [SerializeField]
        private Text m_Title;

        private List<string> mDriverList = new List<string>();

        private void Awake()
        {
            mInstance = this;

            // Stays subscribed for the instance's lifetime. OnLotteryContent ignores deliveries
            // while the canvas is disabled.
            Client.Instance.OnLotteryContent += OnLotteryContent;
        }

        private void OnDestroy()
        {
            mInstance = null;

            Client.Instance.OnLotteryContent -= OnLotteryContent;
        }

        private static void CreateInstance()
        {
            // Instance is not assigned here. It becomes non-null only when a DriverPreviewUI's
            // Awake runs, so the callers check Instance again afterwards. A missing prefab or a
            // null UITop leaves it null, and the OpenUI call then does nothing.
            GameObject go = Resources.Load("Prefab/Lobby3/DriverPreviewUI/DriverPreviewUI", typeof(GameObject)) as GameObject;

            if (go == null)
            {
                DebugHelper.LogError("The DriverPreviewUI prefab is not exist !!!");
                return;
            }

            RectTransform uiTop = MonoSingleton<Lobby>.Instance.UITop;
            if (uiTop != null)
            {
                GameObject obj = uGUITools.AddPrefab(uiTop, go);
                if (obj == null)
                {
                    DebugHelper.LogError("DriverPreviewUI create game object error !!!");
                }
            }
        }

        public UIEnum.UI UID { get { return UIEnum.UI.RECRUITPREVIEW; } }

        /// <summary>
        /// 開啟 DriverPreviewUI 僅限 副砲相關
        /// </summary>
        /// <param name="driverList"></param>
        public static void OpenUI(List<string> driverList, string title, Action onCloseCallback = null)
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                // The list is stored by reference. UpdateContent later sorts this same list in
                // place, so the caller's list is reordered.
                Instance.mDriverList = driverList;
                // Replaces any earlier callback.
                Instance.onClose = onCloseCallback;
                UIPanelManager.Open(Instance, false, PreviewType.SubWeapon, title);
            }
        }

        /// <summary>
        /// 開啟 DriverPreviewUI 僅限 抽明星相關類型
        /// </summary>
        /// <param name="type"></param>
        public static void OpenUI(RecruitMenuItem.RecruitMenuItemType type)
        {
            if (Instance == null)
            {
                CreateInstance();
            }

            if (Instance != null)
            {
                // A type that is not listed in GetRecruitTitle yields an empty title.
                string titleText = GetRecruitTitle(type);
                UIPanelManager.Open(Instance, true, PreviewType.Recruit, titleText);
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            if (isPush)
            {
                // args[0] is the PreviewType and args[1] is the title, in the order the OpenUI
                // overloads pass them.
                PreviewType type = (PreviewType)Utility.ConvertToInt32(args[0], 0);
                // 抽明星道具牆
                if (type == PreviewType.Recruit)
                {
                    // 標題
                    m_Title.text = Utility.ConvertToString(args[1], string.Empty);

                    // 等待伺服器回傳明星列表
                    ProcessUI.OpenUI(Localization2.Localize("inf182"), () =>
                    {
                        // 逾時 提示並關閉該面板
                        LobbyAlertUI.AddMessage(Localization2.Localize("inf184"));
                        CloseUI();
                    }, 10.0f);
                    // The scroll area stays hidden and non-interactive until UpdateContent fills
                    // it from the server reply. UpdateContent also closes the waiting dialog. If
                    // no reply comes within 10 seconds, the timeout callback posts a notice and
                    // closes the panel.
                    ShowScrollPanel(false);
                    
                }
                // 副武器說明
                else
                {
                    // 標題
                    m_Title.text = Utility.ConvertToString(args[1], string.Empty);
                    // 更新表格
                    UpdateContent(mDriverList);
                }

            }

            // Runs on every open, including when isPush is false and the content is left as it
            // was.
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
            if (onClose != null)
            {
                onClose();
                // Cleared after the call, so each assigned callback fires at most once.
                onClose = null;
            }
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_Graphic.enabled = isShow;
        }

        /// <summary>
        /// 控制物件面板開關
        /// </summary>
        /// <param name="visible"></param>
        private void ShowScrollPanel(bool visible)
        {
            // Setting alpha alone would leave the hidden cells clickable, so raycasts and
            // interaction are switched along with it.
            m_ScrollPanel.alpha = visible ? 1 : 0;
            m_ScrollPanel.blocksRaycasts = visible;
            m_ScrollPanel.interactable = visible;
        }

        public System.Action onClose;

        /// <summary>
        /// 更新卡片列表
        /// </summary>
        /// <param name="driverList"></param>
        public void UpdateContent(List<string> driverList)
        {
            mDriverList = driverList;

            // 對 ID 做降序排序
            mDriverList.Sort((a, b) => { return -a.CompareTo(b); });

            List<List<object>> list = new List<List<object>>();
            // 從明星列表開始依序讀取資料
            // 每5個為一列做分割
            for (int i = 0; i < mDriverList.Count; i += 5)
            {
                List<object> rowList = new List<object>();

                // 放入每列內容
                for (int j = 0; j < 5; j++)
                {
                    if (i + j < mDriverList.Count)
                    {
                        rowList.Add(mDriverList[i + j]);
                    }
                }

                list.Add(rowList);
            }
            
            m_Scroll.Virtualize(list, true);
            ShowScrollPanel(true);
            // Closes the waiting dialog opened for recruit pools. On the direct-list path it is
            // called even though no dialog was opened here.
            ProcessUI.CloseUI();
        }

        /// <summary>
        /// 取得明星抽卡標題
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static string GetRecruitTitle(RecruitMenuItem.RecruitMenuItemType type)
        {
            string titleText = string.Empty;

            switch (type)
            {
                case RecruitMenuItem.RecruitMenuItemType.Elite:
                    titleText = Localization2.Localize("drv102");
                    break;
                case RecruitMenuItem.RecruitMenuItemType.Activity:
                    titleText = Localization2.Localize("drv103");
                    break;
                case RecruitMenuItem.RecruitMenuItemType.Normal:
                    titleText = Localization2.Localize("drv104");
                    break;
            }
            return titleText;
        }

        /// <summary>
        /// 當抽卡中請求回傳時
        /// </summary>
        /// <param name="content"></param>
        private void OnLotteryContent(List<string> content)
        {
            // Server replies that arrive after the panel has closed, for example after the
            // timeout, are dropped.
            if (isOpen)
                UpdateContent(content);
        }
    }
}
