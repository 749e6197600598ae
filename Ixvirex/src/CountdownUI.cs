/*
 * Wraps a CountdownLabel together with the control that shows it. Starting a countdown also
 * reveals the control, and hiding the control also stops its countdown.
 */
using System;
using UnityEngine;

public class CountdownUI : MonoBehaviour
{
	#region Inspector Variable
	[SerializeField] private dfControl m_SelfControl;
	[SerializeField] private CountdownLabel m_CountdownLabel;
	#endregion

	#region Custom Variable
	public dfControl SelfControl
	{
		get{
			return m_SelfControl;
		}
	}

	#endregion

	#region public - function

	public void Countdown(DateTime dateTime, Action callback = null)
	{
		m_CountdownLabel.Countdown(dateTime, callback);
		m_SelfControl.Show();
	}

	public void Hide()
	{
		m_SelfControl.Hide();
		this.StopCountdown();
	}

	#endregion
	#region private - function

	private void StopCountdown()
	{
		m_CountdownLabel.StopCountdown();
	}
	#endregion
}
