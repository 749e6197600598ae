/*
 * Holds one stacked panel with its open arguments, whether opening it hides the entry below, and
 * whether it is shown; Show and Hide keep IsShow in step with the panel.
 */
namespace Ixvirex.Tank.UI.V3
{
	public class PopItem
	{
		public IPopPanel PopPanel;
		public bool ClosePrevious;
		public object[] Arguments;
		public bool IsShow;

		public PopItem(IPopPanel popPanel, bool closePrevious, params object[] args)
		{
			PopPanel = popPanel;
			ClosePrevious = closePrevious;
			Arguments = args;
		}

		public UIEnum.UI UID
		{
			get
			{
				return PopPanel.UID;
			}
		}

		public bool IsHide
		{
			get
			{
				return !IsShow;
			}
		}

		public void Show(bool isPush)
		{
			IsShow = true;
			PopPanel.OpenPopUI(isPush, Arguments);
		}

		public void Hide()
		{
			IsShow = false;
			PopPanel.ClosePopUI();
		}
	}
}
