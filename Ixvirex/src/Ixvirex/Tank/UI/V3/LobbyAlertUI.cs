/*
 * Shows short alert lines in the lobby using a fixed pool of LobbyAlertMessage entries that are
 * reused in rotation. AddMessage does nothing until a LobbyAlertUI instance exists. Each new line
 * first pushes every pooled entry up by Padding, then places the next entry at the bottom and
 * plays its tween. Completing the tween disables the text, so a line stays visible only as long as
 * its tween runs.
 */
using System.Collections.Generic;
using DaikonForge.Tween.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class LobbyAlertMessage : MonoBehaviour
    {
        [SerializeField]
        private Text m_Message;

        [SerializeField]
        private TweenFloatProperty m_Tween;

        public float Padding = 40;

        void Start()
        {
            // The tween must be assigned before the first SetText, because its completion is what
            // hides the line.
            m_Tween.TweenCompleted += m_Tween_TweenCompleted;
        }

        void m_Tween_TweenCompleted(TweenPlayableComponent sender)
        {
            m_Message.enabled = false;
        }

        public void MoveUp()
        {
            Vector2 offset = Vector2.up * Padding;
            m_Message.rectTransform.anchoredPosition += offset;
        }

        public void SetText(string s, int heightMultiplier)
        {
            m_Message.text = s;
            // Only y is reset. With Padding 40 and three pooled entries, heightMultiplier is 2, so
            // a new line starts at y = -80 and climbs to -40 and then 0 over the next two adds.
            m_Message.rectTransform.anchoredPosition = new Vector2(m_Message.rectTransform.anchoredPosition.x, -Padding * heightMultiplier);
            m_Message.enabled = true;
            m_Tween.Play();
        }
    }

    public class LobbyAlertUI : MonoSingleton<LobbyAlertUI>
    {
        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private RectTransform m_SelfPanel;

        public List<LobbyAlertMessage> Messages;

        int mIndex = 0;

        public static bool AddSocketError(string rawSocketErrorMsg)
        {
            int err;
            // Only strings that parse as integers are used as localization keys. Any other string
            // returns false, so the caller can handle it another way.
            if (int.TryParse(rawSocketErrorMsg, out err))
            {
                AddMessage(Localization2.Localize(rawSocketErrorMsg));
                return true;
            }
            return false;
        }

        public static void NoMoneyMessage()
        {
            CheckBoxUI.OpenUI(string.Empty, Localization2.Localize("inf066"), null, IapManagerUGUI.Open, Localization2.Localize("btn002"), Localization2.Localize("btn005"), TextAnchor.MiddleCenter);
        }

        public static void AddMessage(string s)
        {
            if (LobbyAlertUI.Instance != null)
                LobbyAlertUI.Instance.Add(s);
        }

        void Add(string s)
        {
            m_SelfPanel.SetAsLastSibling();
            Messages.ForEach(delegate(LobbyAlertMessage m)
            {
                m.MoveUp();
            });

            // Messages needs at least one entry, because indexing happens before the modulo.
            // mIndex wraps so that the oldest entry is reused.
            Messages[mIndex++].SetText(s, Messages.Count - 1);
            mIndex %= Messages.Count;
        }
    }
}
