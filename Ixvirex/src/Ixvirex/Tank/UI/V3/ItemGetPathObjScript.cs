/*
 * A list entry whose button, after ItemSet, plays the click sound and raises OnItemClick with the
 * given link value; Remove destroys the entry's object.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex.Tank.UI.V3 {
    public class ItemGetPathObjScript : MonoBehaviour {

        
        [SerializeField]
        GameObject m_ItemObj;
        [SerializeField]
        RawImage m_ItemImage;
        [SerializeField]
        Button m_ItemBtn;
        [SerializeField]
        Text m_InfoText;

        public event System.Action<int> OnItemClick;

        public void ItemSet(int targetLink) {
            // The lambda captures targetLink, so every click on this button reports the value
            // passed here.
            m_ItemBtn.onClick.AddListener(() =>
                { SoundMgr.ClickSound(); OnItemClick(targetLink); }
            );
        }


        public void Remove() {
            GameObject.Destroy(m_ItemObj);
        }
    }
}
