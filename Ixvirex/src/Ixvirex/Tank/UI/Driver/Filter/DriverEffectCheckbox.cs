/*
 * A checkbox for one effect id that reports user toggles to the parent DriverFilter, places itself
 * in a two-column grid, and can be set from code without sending that report.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.Driver.Filter
{
	public class DriverEffectCheckbox : MonoBehaviour
    {
        public dfCheckbox CheckBox;
        public string EffectId;

        private bool mIsManual = false;
        private readonly Vector2 PADDING = new Vector2(250, 120);

        void Start()
        {
            CheckBox.CheckChanged += CheckBox_CheckChanged;
        }

        void CheckBox_CheckChanged(dfControl control, bool value)
        {
            // mIsManual is true only inside SetCheckBox, so changes made from code don't echo back
            // to the filter.
            if (!mIsManual) GetComponentInParent<DriverFilter>().EffectCheckBoxChanged(value);
        }

        public void SetEffect(string effectId)
        {
            EffectId = effectId;
            CheckBox.Label.Text = dfGuiTools.GetLang(effectId);
        }

        public float Reposition(int index)
        {
            // Even indices go in the left column and odd ones in the right; index 3 gives column
            // 1, row 1.
            int x = index % 2;
            int y = index / 2;

            CheckBox.RelativePosition = PADDING + new Vector2(x * (CheckBox.Width + 20), y * CheckBox.Height);
            CheckBox.IsVisible = true;

            // Returns the bottom edge of this box.
            return CheckBox.RelativePosition.y + CheckBox.Height;
        }

        public void SetCheckBox(bool check)
        {
            mIsManual = true;
            CheckBox.IsChecked = check;
            mIsManual = false;
        }
	}
}
