/*
 * Keeps one recruit stage object with a 2D UI root and a 3D root, loading it from Resources on the
 * first Open and reading Instance right after instantiation. Open activates both roots. Close
 * deactivates only the 2D root and does nothing when no stage exists.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    public class U_RecruitStageMgr : MonoSingleton<U_RecruitStageMgr>
    {
        private const string PATH = "Prefab/RecruitUI/NewRecruitStageMgr";

        [SerializeField]
        private Canvas m_CanvasUI;
        [SerializeField]
        private RectTransform m_RootTrans2D;
        [SerializeField]
        private Transform m_RootTrans3D;

        public RectTransform RootTrans2D { get { return m_RootTrans2D; } }
        public Transform RootTrans3D { get { return m_RootTrans3D; } }

        public static void Open()
        {
            if (U_RecruitStageMgr.Instance == null)
            {
                Object obj = Resources.Load(PATH);
                GameObject go = Instantiate(obj) as GameObject;
                // The fixed name replaces the "(Clone)" suffix that Instantiate appends.
                go.name = "RecruitStageMgr";
            }
            Utility.SetActive(U_RecruitStageMgr.Instance.m_RootTrans3D, true);
            Utility.SetActive(U_RecruitStageMgr.Instance.m_RootTrans2D, true);
        }

        public static void Close()
        {
            if (U_RecruitStageMgr.Instance == null)
            {
                return;
            }
            Utility.SetActive(U_RecruitStageMgr.Instance.RootTrans2D, false);
        }
    }
}
