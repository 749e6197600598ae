/*
 * Provides the form for founding a new legion. The create button sends a create_legion socket
 * command carrying a join-type code plus the name, tag and info fields. The client's create-legion
 * result either hands the new legion data to the main legion panel's info handler or shows the
 * server error. Refresh clears every field and selects the verification toggle as the default.
 */
using Ixvirex;
using Ixvirex.Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class U_Create : UGUIContainer
    {
        public InputField NameTextbox;
        public InputField TagTextbox;
        public InputField InfoTextbox;

        public Toggle VerifyCheckbox;
        public Toggle FreeCheckbox;
        public Toggle CloseCheckbox;

        public Button CreateBtn;


        void Start()
        {
            CreateBtn.onClick.AddListener(CreateBtn_Click);
            Client.Instance.OnCreateLegion += Instance_OnCreateLegion;
        }

        void OnDestroy()
        {
            Client.Instance.OnCreateLegion -= Instance_OnCreateLegion;
        }

        public void Refresh()
        {
            IsVisible = true;
            InfoTextbox.text = TagTextbox.text = NameTextbox.text = string.Empty;
            VerifyCheckbox.isOn = true;
        }


        void CreateBtn_Click()
        {
            // The join-type code comes from the toggles in a fixed order: verification checked
            // gives 1, otherwise free-join checked gives 0, otherwise 2. For example, free checked
            // and verify unchecked sends "0".
            NetworkManager.Instance.WriteSocket(Socket.CombineString("create_legion", ((VerifyCheckbox.isOn) ? 1 : ((FreeCheckbox.isOn) ? 0 : 2)).ToString(), NameTextbox.text, TagTextbox.text, InfoTextbox.text));
        }


        #region Event Handle
        void Instance_OnCreateLegion(int returnCode, object legionData, string errMsg)
        {
            if (returnCode == 1)
            {
                // Reuses the main panel's info handler with code 2 and the returned data, so the
                // legion page is rebuilt without another get_legion_info request; that handler
                // ignores the call unless the Legion page is current.
                U_Legion.Instance.Instance_OnGetLegionInfo(2, null, legionData);
            }
            else
            {
                LobbyAlertUI.AddSocketError(errMsg);
            }
        }
        #endregion

    }
}
