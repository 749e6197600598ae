/*
 * One selectable payment-method button in the option list. SetParam stores its index, sets its
 * sprite and sizes the icon. A click raises SelectedIndexChanged with that index, which
 * PaymentOptionUGUI subscribes to.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [AddComponentMenu("Lobby/Iap/PayItemUGUI")]
    public class PayItemUGUI : MonoBehaviour
    {
        [SerializeField]
        Button m_Button;

        [SerializeField]
        Image m_Icon;
        
        static readonly Vector2 SIZE_OFFSET = new Vector2(-10f, -10f);

        public event Action<int> SelectedIndexChanged;

        public int Index { get; private set; }

        void Awake()
        {
            m_Button.onClick.AddListener(OnItemSelected);
        }

        void OnDestroy()
        {

            m_Button.onClick.RemoveListener(OnItemSelected);
        }

        public void SetParam(int index, string iconName)
        {
            Index = index;

            UGUISpriteTool.ChangerSprite(m_Icon, iconName);
            m_Icon.SetNativeSize();

            // After the frame ends, the coroutine replaces the native size with the container's
            // size shrunk by SIZE_OFFSET, so a 100x80 container gives a 90x70 icon.
            StartCoroutine(SetAspectRatio(transform as RectTransform, m_Icon));
        }

        static IEnumerator SetAspectRatio(RectTransform containerRTS, Image img)
        {
            yield return new WaitForEndOfFrame();

            RectTransform rts = img.rectTransform;
            float w = Mathf.Max(containerRTS.sizeDelta.x + SIZE_OFFSET.x);
            float h = Mathf.Max(containerRTS.sizeDelta.y + SIZE_OFFSET.y);

            rts.sizeDelta = new Vector2(w, h);
        }

        void OnItemSelected()
        {
            // With no subscriber the click is ignored and no sound plays.
            if (SelectedIndexChanged != null)
            {
                SoundMgr.ClickSound();
                SelectedIndexChanged(Index);
            }
        }
    }
}
