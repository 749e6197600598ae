/*
 * A pooled list entry: Job.Refresh binds a prompt and an atlas sprite name to it, and a click
 * passes it to the Job found among its parents, which moves the highlight and fills the texts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class JobBtn : MonoBehaviour
    {
        [SerializeField] UGUISpriteScriptable m_Atlas;
        [SerializeField] Button m_Btn;
        [SerializeField] Image m_Icon;
        [SerializeField] Image m_Selected;

        public Image Selected { get { return m_Selected; } }

        public Prompt Prompt { get; private set; }

        void Start()
        {
            m_Btn.onClick.AddListener(() => this.GetComponentInParent<Job>().Select(this));
        }

        public void Refresh(Prompt prompt, string spriteName)
        {
            this.Prompt = prompt;
            m_Icon.sprite = m_Atlas.GetSpritePNG(spriteName, true);
            m_Icon.SetNativeSize();
            // Cleared here so that only Job.Select turns it on.
            this.Selected.SetActive(false);
        }
    }
}
