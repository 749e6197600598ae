/*
 * Shows a rejected-application notice. Refresh fills the localized text with the legion name and
 * keeps the legion id, which OK later stores.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	[NullCheckable]
	public class U_Rejected:UGUIContainer
	{
		public UGUIContainer RootGroup;
		public Text Info;
		public Button OkBtn;

		string mId;

		void Start()
		{
			this.OkBtn.onClick.AddListener (OkBtn_Click);
		}

		public void Refresh(string legionName, string legionId)
		{
			this.RootGroup.IsVisible = true;
			this.IsVisible = true;
			this.Info.text = string.Format (
				Localization2.Localize ("lgn041"),
				legionName
			);
			mId = legionId;
		}

		void OkBtn_Click()
		{
			SoundMgr.ClickSound ();
			AccountPrefs.SetString ("LAST_REJECT_ID", mId);
			// After the id is saved, this re-runs U_Legion's legion-info handler as a success with
			// null data.
			UGUISingleton<U_Legion>.Instance.Instance_OnGetLegionInfo (1, null, null);
		}
	}
}
