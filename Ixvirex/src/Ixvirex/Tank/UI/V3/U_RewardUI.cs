/*
 * Reward popup kept as a single instance. On first use, Open creates it from the Resources prefab
 * under the lobby's top UI layer. Open then passes the callback, message and image to
 * UIPanelManager.Open, and OpenPopUI receives them as args 0, 1 and 2. ClosePopUI hides the popup
 * and runs the stored callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_RewardUI : UGUISingleton<U_RewardUI>, IPopPanel
    {
        public event UnityAction OnClose;

        public UIEnum.UI UID
        {
            get
            {
                return UIEnum.UI.REWARDUI;
            }
        }

        const string PATH = "UGUIPrefab/UI/U_RewardUI";
        const string DEFAULT_MSG = "gif047";

        public Text MsgText;
        public Image Img;

        public void OpenPopUI(bool isPush, params object[] args)
        {
            RectTrans.SetAsLastSibling();
            // args must hold at least three entries in Open's order: callback, message, image.
            OnClose = args[0] as UnityAction;
            var msg = args[1] as string;

            // An empty message, which is Open's default, shows the localized gif047 text.
            MsgText.text = string.IsNullOrEmpty(msg) ? Localization2.Localize(DEFAULT_MSG) : msg;
            var img = args[2] as Image;
            if (img != null)
            {
                // A null image keeps the current Img reference.
                Img = img;
            }
            IsVisible = true;
        }

        public void ClosePopUI()
        {
            IsVisible = false;
            if (OnClose != null)
            {
                OnClose.Invoke();
            }
        }
        public static void Open(UnityAction action = null, string msg = "", Image img = null)
        {
            // If no instance exists yet, the prefab is instantiated. The next check covers the
            // case where Instance is still null afterwards.
            if (UGUISingleton<U_RewardUI>.Instance == null)
            {
                uGUITools.AddPrefab(MonoSingleton<Lobby>.Instance.UITop, Resources.Load(PATH) as GameObject);
            }
            if (UGUISingleton<U_RewardUI>.Instance != null)
            {
                UIPanelManager.Open(UGUISingleton<U_RewardUI>.Instance, false, action, msg, img);
            }
            else
            {
                Debug.LogError("U_RewardUI is Null");
            }
        }
    }
}
