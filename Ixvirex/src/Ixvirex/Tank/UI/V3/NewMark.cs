/*
 * Spawns a ring of light prefabs under a panel at start, each one rotated by an equal angle about
 * the Z axis.
 */
namespace Ixvirex.Tank.UI.V3
{
    using UnityEngine;
    using UnityEngine.UI;

    public class NewMark : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_LightPanel;

        [SerializeField]
        private GameObject m_LightPrefab;

        public int LightNumber = 60;

        // Use this for initialization
        void Start()
        {
            float avg = 360f / LightNumber;
            // With the default 60 lights the step is 6, so i runs 0, 6, … 354, and a 360 copy is
            // never added.
            for (float i = 0; i < 359; i += avg)
            {
                GameObject instance = uGUITools.AddPrefab(m_LightPanel, m_LightPrefab);
                instance.GetComponent<RectTransform>().localRotation = Quaternion.Euler(new Vector3(0, 0, i));
            }
        }
    }
}
