/*
 * Shows the tutorial's explanation text with a skip button, placed at the offset each step
 * supplies, and hides itself when a step has no language key. Init must run before Execute or
 * Hide, because it sets the RectTransform and wires the skip button to TeachManager.ForceEndTeach.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class TeachMsg : MonoBehaviour
    {
        [SerializeField]
        private Button m_SkipBtn;
        [SerializeField]
        private Text m_Text;

        private RectTransform mRTS;

        public void Init()
        {
            mRTS = GetComponent<RectTransform>();
            m_SkipBtn.onClick.AddListener(OnForceTeachEnd);
            Hide();
        }

        private void OnDestroy()
        {
            m_SkipBtn.onClick.RemoveListener(OnForceTeachEnd);
        }

        private static void OnForceTeachEnd()
        {
            TeachManager.ForceEndTeach();
        }

        public void Execute(TeachScript.ExplainInfo explainInfo)
        {
            if (string.IsNullOrEmpty(explainInfo.LangKey))
            {
                Hide();
            }
            else
            {
                Show(explainInfo);
            }
        }

        private void Show(TeachScript.ExplainInfo explainInfo)
        {
            m_Text.text = Localization2.GetLang(explainInfo.LangKey);
            // The skip button goes on the tutorial allow list so it stays usable while input is
            // restricted; Hide takes it off again.
            TeachManager.AddInputList(m_SkipBtn.gameObject);
            gameObject.SetActive(true);
            mRTS.anchoredPosition = explainInfo.Offset;
        }

        public void Hide()
        {
            m_Text.text = string.Empty;
            TeachManager.RemoveInputList(m_SkipBtn.gameObject);
            gameObject.SetActive(false);
            mRTS.anchoredPosition = Vector2.zero;
        }
    }
}
