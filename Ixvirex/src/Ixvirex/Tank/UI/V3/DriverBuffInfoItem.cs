/*
 * One buff row: the localized title is colored green for a positive buff and red otherwise, and
 * the description comes from the key with "1" appended.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
	public class DriverBuffInfoItem : MonoBehaviour
	{
		public Text Title;
		public Text Description;

		private const string GREEN = "<color=#A8ff00>{0}</color>";
		private const string RED = "<color=#ff0000>{0}</color>";

		public void SetBuff(string buffId, bool positive)
		{
			Title.text = string.Format(positive ? GREEN : RED, global::Localization2.GetLang(buffId));
			Description.text = global::Localization2.GetLang(buffId + "1");
			// Reactivates rows that an earlier FillInfo hid.
			gameObject.SetActive(true);
		}
	}
}
