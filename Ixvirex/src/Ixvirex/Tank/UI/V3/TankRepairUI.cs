/*
 * A pop-up panel registered as TANK_REPAIR_UI that only toggles ObjectEnable when it opens or
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3 {
	public class TankRepairUI : UGUIContainer, IPopPanel {
		public UIEnum.UI UID { get { return UIEnum.UI.TANK_REPAIR_UI; } }

		public void OpenPopUI(bool isPush, params object[] args) {
			ObjectEnable = true;
		}

		public void ClosePopUI() {
			ObjectEnable = false;
		}
	}
}
