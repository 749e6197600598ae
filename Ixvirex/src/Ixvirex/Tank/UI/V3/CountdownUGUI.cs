/*
 * Wraps a CountdownText in a panel: Countdown shows the panel and starts the timer with an
 * optional callback, while Hide stops the timer before hiding the panel.
 */
using System;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class CountdownUGUI : MonoBehaviour
	{
		#region Unity Inspector
		[SerializeField]
		private GameObject m_UIPanel;
		[SerializeField]
		private CountdownText m_CountdownText;
		#endregion
		
		public void Countdown(DateTime dateTime, Action callback = null)
		{
			SetVisible(true);
			m_CountdownText.Countdown(dateTime, callback);
		}

		public void Hide()
		{
			StopCountdown();
			SetVisible(false);
		}

		private void StopCountdown()
		{
			m_CountdownText.StopCountdown();
		}

		private void SetVisible(bool visible)
		{
			m_UIPanel.gameObject.SetActive(visible);
		}
	}
}
