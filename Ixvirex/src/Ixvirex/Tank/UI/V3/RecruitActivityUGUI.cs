/*
 * Full-screen viewer for a single texture. Reading Instance loads the prefab under the lobby's
 * UITop when no panel exists, and the copy's Awake then sets mInstance. Open hands the texture to
 * UIPanelManager as the first argument, and OpenPopUI reads it back from args[0]. A click on the
 * mask button closes the viewer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class RecruitActivityUGUI : MonoBehaviour, IPopPanel
    {
        // -------------------------------------- 常數 --------------------------------
        #region - Constants -
        private static string PREFAB_PATH = "Prefab/RecruitUI/RecruitActivityUGUI";
        #endregion


        // -------------------------------------- 參數 --------------------------------
        private static RecruitActivityUGUI mInstance;
        public static RecruitActivityUGUI Instance
        {
            get
            {
                // If the prefab is missing, nothing is created and Instance returns null.
                if (mInstance == null) { InstanceUI(); }
                return mInstance;
            }

            private set { mInstance = value; }
        }

        private static void InstanceUI()
        {
            GameObject perfab = Resources.Load(PREFAB_PATH, typeof(GameObject)) as GameObject;
            if (perfab == null)
            {
                return;
            }

            uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, perfab);
        }

        public UIEnum.UI UID { get { return UIEnum.UI.RECRUIT_ACTIVITY; } }

        public static void Open(Texture tex)
        {
            UIPanelManager.Open(Instance, true, tex);
        }

        public void Close()
        {
            UIPanelManager.Close(this);
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            // Expects the texture that Open passed as the first argument.
            SetTexture(args[0] as Texture);
            OpenCanvas(true);
        }

        public void ClosePopUI()
        {
            OpenCanvas(false);
        }

        private void OpenCanvas(bool enable)
        {
            m_UICanvas.enabled = enable;
        }


        void Awake()
        {
            Instance = this;

            // Matched by the RemoveListener call in OnDestroy.
            m_MaskBtn.onClick.AddListener(Close);
        }

        void OnDestroy()
        {
            Instance = null;

            m_MaskBtn.onClick.RemoveListener(Close);
        }


        // -------------------------------------- 函式 --------------------------------
        #region - Serialized Unity Properties -
        [SerializeField]
        private Canvas m_UICanvas = null;

        [SerializeField]
        private RawImage m_RawImage = null;

        [SerializeField]
        private AspectRatioFitter m_Aspect = null;

        [SerializeField]
        private Button m_MaskBtn = null;
        #endregion

        #region - Private Methods -
        private void SetTexture(Texture tex)
        {
            m_RawImage.texture = tex;
            // The float cast keeps the ratio fractional: 800×600 gives 1.333 rather than the
            // integer result 1, so the fitter keeps the picture's true proportions.
            m_Aspect.aspectRatio = (float)tex.width / tex.height;
        }
        #endregion
    }
}
