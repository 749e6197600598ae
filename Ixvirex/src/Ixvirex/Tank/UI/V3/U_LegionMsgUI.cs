/*
 * Pop-panel style holder for the rejected and verifying message panels; opening and closing only
 * toggles its own visibility.
 */
using Ixvirex;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionMsgUI : UGUIContainer
    {
        public UGUIContainer RejectedPanel;
        public UGUIContainer VerifyingPanel;
        #region Pop UI Implement

        public UIEnum.UI UID
        {
            get { return UIEnum.UI.LEGION_MSGUI; }
        }

        public void OpenPopUI(bool isPush, params object[] args)
        {
            IsVisible = true;
        }

        public void ClosePopUI()
        {
            IsVisible = false;
        }

        #endregion
    }
}
