/*
 * Shows a small coupon tip with a live countdown while the lobby Job's cached coupon is still
 * running, and runs a caller-supplied action when the tip is clicked.
 */
using System;
using UnityEngine;

public class IapCouponTip : MonoBehaviour
{
	[SerializeField] private dfPanel m_SelfPanel;
	[SerializeField] private CountdownLabel m_CountdownLabel;

	private Action mCallback;

	public dfPanel SelfPanel{
		get{
			return m_SelfPanel;
		}
	}
	#region monobehaviour
	void Awake()
	{
		m_SelfPanel.Click += (c, e) => {
			if (mCallback != null)
			{
				mCallback();
			}
		};
	}
	#endregion

	#region public - function
	public void SetVisible(bool visible, Action callback)
	{
		Ixvirex.Tank.UI.V3.CouponData couponData = MonoSingleton<Ixvirex.Tank.UI.V3.Job>.Instance.CachedCouponData;
		// Shows only when asked to, when a coupon exists and when its FinishTime is still ahead; a
		// coupon that ended a minute ago stops the countdown and hides the tip.
		if(visible && couponData != null && couponData.FinishTime > DateTime.Now)
		{
			mCallback = callback;
			m_SelfPanel.Show();
			m_CountdownLabel.Countdown(couponData.FinishTime, () => {
				m_SelfPanel.Hide();
			});
		}else{
			this.Close();
		}
	}
	#endregion

	#region private - function
	private void Close()
	{
		m_CountdownLabel.StopCountdown();
		m_SelfPanel.Hide();
	}
	#endregion
}
