namespace Ixvirex.Tank.UI.V3
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class NewAnnounceUI : MonoBehaviour, IPopPanel
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private RectTransform m_TabListPanel;

        [SerializeField]
        private UGUITab m_Tab;

        [SerializeField]
        private GameObject m_TabPrefab;

        [SerializeField]
        private HorizontalLayoutGroup m_LayoutGroup;

        [SerializeField]
        private AnnounceContent m_AnnounceContent;

        private int mTotalPage = 0;

        private int mCurrentPage = 0;

        public static bool FromLogin = false;

        private static NewAnnounceUI mInstance = null;

        public static NewAnnounceUI Instance
        {
            get
            {
                return mInstance;
            }
        }

        private void Awake()
        {
            mInstance = this;
            Client.Instance.OnLobbyBannerResult += Instance_OnLobbyBannerResult;
            m_Tab.OnTabChanged += m_Tab_OnTabChanged;
        }

        private void OnDestroy()
        {
            mInstance = null;
            Client.Instance.OnLobbyBannerResult -= Instance_OnLobbyBannerResult;
            m_Tab.OnTabChanged -= m_Tab_OnTabChanged;
        }

        private static void CreateInstance()
        {
            GameObject rootPrefab = Resources.Load("Prefab/Lobby3/NewAnnounceUI/NewAnnounceUI", typeof(GameObject)) as GameObject;
            if (rootPrefab == null)
            {
                return;
            }

            RectTransform uiTopParent = Lobby.Instance.UITop;
            if (uiTopParent != null)
            {
                GameObject rootObject = uGUITools.AddPrefab(uiTopParent, rootPrefab);
                if (rootObject == null)
                {
#if SUPPORT_DEBUGINFO
                    Debug.LogError(">>> CannotCreateInstanceUIError ---> NewAnnounceUI is null");
#endif
                }
            }
        }

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.NEW_ANNOUNCE;
            }
        }

        public static void OpenUI()
        {
            if (mInstance == null)
            {
                CreateInstance();
            }

            if (mInstance != null)
            {
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket("lobby_banner");
            }
        }

        public void CloseUI()
        {
            UIPanelManager.Close(Instance);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);

            if (FromLogin == true)
            {
                FromLogin = false;
                Lobby.Instance.OnLobbyInitialAfterShowAnnounce();
                Lobby.Instance.MainMenu.Show(true);
            }
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
        }

        IEnumerator RefreshTabs(List<AnnounceData> list)
        {
            if (list.Count > m_Tab.Tabs.Count)
            {
                CreateTab(list.Count - m_Tab.Tabs.Count);

                yield return null;  //等一個Frame讓 m_Tab.Tabs (確定開啟是第幾個Tab) 正確更新
            }

            int firstAnnounceId = 0;
            for (int i = 0; i < m_Tab.Tabs.Count; i++)
            {
                if (i < list.Count)
                {
                    m_Tab.Tabs[i].gameObject.SetActive(true);
                    AnnounceTab tab = m_Tab.Tabs[i].GetComponent<AnnounceTab>();
                    if (tab != null)
                    {
                        tab.SetAnnounceData(list[i]);

                        if (i == 0)
                        {
                            firstAnnounceId = tab.AnnounceData.AnnounceId;
                        }
                    }
                }
                else
                {
                    m_Tab.Tabs[i].gameObject.SetActive(false);
                }
            }

            if (list.Count > 0)
            {
                m_Tab.Open(0);
                UIPanelManager.Open(Instance);
            }
            else
            {
                // 首次登入進入lobby但沒有公告資料

                if (FromLogin == true)
                {
                    FromLogin = false;
                    Lobby.Instance.OnLobbyInitialAfterShowAnnounce();
                    Lobby.Instance.MainMenu.Show(true);
                }
            }
        }

        private void CreateTab(int num)
        {
            for (int i = 0; i < num; i++)
            {
                GameObject tabObj = uGUITools.AddPrefab(m_TabListPanel.gameObject, m_TabPrefab);
                UGUITabButton tabButton = tabObj.GetComponent<UGUITabButton>();
                if (tabButton != null)
                {
                    tabButton.SetTabGroup(m_Tab);
                    m_LayoutGroup.SetLayoutHorizontal();
                }
            }
        }

        private void m_Tab_OnTabChanged(UGUITabButton obj)
        {
            if (obj.isOn == false)
            {
                return;
            }

            AnnounceTab announceTab = obj.GetComponent<AnnounceTab>();
            if (announceTab != null && announceTab.AnnounceData != null)
            {
                Ixvirex.Networking.NetworkManager.Instance.WriteSocket(string.Format("lobby_banner_shown [\"{0}\"]", announceTab.AnnounceData.AnnounceId));
                m_AnnounceContent.ShowContent(announceTab.AnnounceData, obj.PageNum);
                mCurrentPage = obj.PageNum;
            }
        }

        public void OnScrollNextPage(bool increase)
        {
            if (mTotalPage > 1)
            {
                int Next = increase ? mCurrentPage + 1 : mCurrentPage - 1;
                Next = (Next >= mTotalPage) ? 0 : Next;
                Next = (Next < 0) ? mTotalPage - 1 : Next;
                m_Tab.Open(Next);
            }
        }

        #region Logic Method
        private void Instance_OnLobbyBannerResult(List<object> list)
        {
            List<AnnounceData> data = new List<AnnounceData> { };
            for (int i = 0; i < list.Count; i++)
            {
                var itemObj = Utility.GetListValue<object>(list, i);

                if (itemObj != null)
                {
                    AnnounceData info = new AnnounceData(itemObj);
                    data.Add(info);
                }
            }

            mTotalPage = data.Count;

            data.Sort((AnnounceData a, AnnounceData b) => { return (-a.Order.CompareTo(b.Order)); });

            m_AnnounceContent.CheckPagePoint(data.Count);

            StartCoroutine(RefreshTabs(data));
        }

        #endregion
    } // NewAnnounceUI
}
