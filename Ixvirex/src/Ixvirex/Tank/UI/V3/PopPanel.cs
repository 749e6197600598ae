/*
 * Adapts two delegates to IPopPanel, so a panel can be driven by UIPanelManager without a class of
 * its own. OpenPopUI forwards the push flag and arguments to OpenCallback, ClosePopUI calls
 * CloseCallback, and either call is skipped when its delegate is null.
 */
namespace Ixvirex.Tank.UI.V3
{
    using System;

    public class PopPanel : IPopPanel
    {
        /// <summary>
        /// Identifier exposed through UID.
        /// </summary>
        UIEnum.UI mId;

        public System.Action<bool, object[]> OpenCallback;
        public System.Action CloseCallback;

        public PopPanel(UIEnum.UI id, Action<bool, object[]> openCallback, Action closeCallback)
        {
            this.mId = id;
            OpenCallback = openCallback;
            CloseCallback = closeCallback;
        }

        public UIEnum.UI UID
        {
            get
            {
                return this.mId;
            }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            if (OpenCallback != null)
                OpenCallback(isPush, args);
        }

        public void ClosePopUI()
        {
            if (CloseCallback != null)
                CloseCallback();
        }
    }
}
