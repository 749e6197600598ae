/*
 * A sort-order checkbox in the driver filter panel that shows its highlight image whenever its
 * toggle is on; DriverFilter reads OrderByOption from whichever one is checked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    [NullCheckable]
    public class DriverOrderByCheckbox : MonoBehaviour
    {
        public Toggle CheckBox;
        public OrderBy OrderByOption;
        public Image SelectedImage;

        private void Start()
        {
            CheckBox.onValueChanged.AddListener(ToggleValueChange);
        }

        private void ToggleValueChange(bool isOn)
        {
            Utility.SetActive(SelectedImage, isOn);
        }
    }
}
