/*
 * Keeps the tab button's CanvasGroup fully opaque while the tab is on, or while
 * TeachManager.Guideing is set and the button is page 1, and dims it to 0.4 otherwise; it
 * re-checks on the button's toggle and on tab group changes.
 */
namespace Ixvirex.Tank.UI.V3
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(CanvasGroup))]
	public class UGUIMissionPlugins : MonoBehaviour
	{
		public UGUITabButton UTabBtn;
		public Image BG;
		public CanvasGroup CGroup;

		public bool IsNewBie { get { return TeachManager.Guideing; } }

		private void Start()
		{
			if (UTabBtn.UTab != null)
			{
				UTabBtn.UTab.OnTabChanged += UTab_OnTabChanged;
			}

			UTabBtn.onValueChanged.AddListener(ValueChange);

			// Applies the current state at once instead of waiting for the first event.
			ValueChange(UTabBtn.isOn);
		}

		private void UTab_OnTabChanged(UGUITabButton tabBtn)
		{
			ValueChange(UTabBtn.isOn);
		}

		private void ValueChange(bool isOn)
		{
			if (BG != null)
				BG.SetActive(isOn);

            var isTag = (UTabBtn.PageNum == 1);

			CGroup.alpha = (isOn || (IsNewBie && isTag)) ? 1f : 0.4f;
		}
	}
}
