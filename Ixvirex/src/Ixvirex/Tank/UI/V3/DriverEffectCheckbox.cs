/*
 * Checkbox for one driver effect that reports user toggles to the parent DriverFilter. Changes
 * made through SetCheckBox are not reported.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex.Tank.UI.V3
{
	public class DriverEffectCheckbox : MonoBehaviour
	{
		public Toggle CheckBox;
		public string EffectId;

		readonly Vector2 PADDING = new Vector2(250, 120);

		/// <summary>
		/// True only while SetCheckBox runs, so the value-changed callback can tell code changes
		/// from clicks.
		/// </summary>
		bool mIsManual;

		void Start()
		{
			CheckBox.onValueChanged.AddListener(CheckBox_ValueChanged);
		}

		void CheckBox_ValueChanged(bool value)
		{
			if (mIsManual == false)
			{
				GetComponentInParent<DriverFilter>().EffectCheckBoxChanged(value);
			}
		}

		public void SetEffect(string effectId)
		{
			EffectId = effectId;
			CheckBox.GetComponentInChildren<Text>().text = dfGuiTools.GetLang(effectId);
		}

		public void Reposition(int index)
		{
			// Ordering is by sibling index, so the parent's layout shows the box at this position.
			transform.SetSiblingIndex(index);
		}

		public void SetCheckBox(bool check)
		{
			mIsManual = true;
			CheckBox.isOn = check;
			mIsManual = false;
		}
	}
}
