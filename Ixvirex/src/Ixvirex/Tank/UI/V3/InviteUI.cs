/*
 * Hosts the invite pages as a popup panel that is created on demand from a prefab and shown or
 * hidden through UIPanelManager. The static instance is set in Awake and cleared in OnDestroy.
 * OpenUI uses it to decide whether to load and attach the prefab under the lobby's top layer, and
 * then opens the panel if an instance now exists. OpenPopUI and ClosePopUI toggle visibility and
 * input instead of destroying the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>好友邀請功能</summary>
    public class InviteUI : MonoBehaviour, IPopPanel
    {
        private static InviteUI mInstance = null;
        public static InviteUI Instance { get { return mInstance; } }
        
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private GraphicRaycasterEx m_GraphicEx;

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private UGUITab m_Tab;
        
        private void Awake()
        {
            mInstance = this;
        }

        private void OnDestroy()
        {
            mInstance = null;
        }

        private static void CreateInstance()
        {
            GameObject clone_obj = Resources.Load("Prefab/Lobby3/InviteUI/InviteUI", typeof(GameObject)) as GameObject;
            if (null == clone_obj)
            {
                return;
            }
            RectTransform parent = MonoSingleton<Lobby>.Instance.UITop;
            if (null != parent)
            {
                parent.AddPrefab(clone_obj);
            }
        }

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.INVITE; }
        }

        public static void OpenUI()
        {
            if (null == Instance)
            {
                InviteUI.CreateInstance();
            }
            // Checked again because loading or attaching can fail and leave no instance.
            if (null != Instance)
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
            ShowUI(true);
        }

        public void ClosePopUI()
        {
            ShowUI(false);
        }

        private void ShowUI(bool isShow)
        {
            m_Canvas.enabled = isShow;
            m_GraphicEx.handleRaycast = isShow;
            m_CanvasGroup.alpha = isShow ? 1 : 0;
            m_CanvasGroup.blocksRaycasts = isShow;
            if (isShow)
            {
                // Each show selects tab 0, so the previously chosen tab is not kept.
                m_Tab.Open(0, true);
            }
        }
    }
}
