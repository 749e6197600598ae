/*
 * Shows the player's invite code, the number of players invited and which reward steps that number
 * reaches, all read once from the session in Awake. The Facebook and Line buttons send a localized
 * invite message containing the code. Assigning InviteNum updates the count label, the step checks
 * and the progress bar together.
 */
using System;
using UnityEngine;

public class InvitePage1 : MonoBehaviour
{
	#region Inspector Variable
	[SerializeField] private dfButton m_FacebookButton;
	[SerializeField] private dfButton m_LineButton;
	[SerializeField] private dfProgressBar m_Progress;
	[SerializeField] private dfLabel m_InviteCodeLabel;
	[SerializeField] private dfLabel m_InviteTimesLabel;
	[SerializeField] private StepReward[] m_StepList;
	#endregion

	#region Custom Variable
	[Serializable]
	public class StepReward
	{
		[SerializeField] private dfSprite m_CheckSp;
		
		public void SetCheck(bool visible)
		{
			m_CheckSp.IsVisible = visible;
		}
	}
	
	/// <summary>
	/// Each entry is the invite count at which a reward step is checked. The last entry is
	/// overwritten by InviteTimeMax, so a maximum of 25 gives thresholds 3, 10, 25.
	/// </summary>
	private readonly int[] OBTAIN_REWARD_LEVEL = new int[]{3,10,20};
	private int mInviteTimeMax;
	private int InviteTimeMax{
		get{
			return mInviteTimeMax;
		}
		set{
			mInviteTimeMax = value;
			OBTAIN_REWARD_LEVEL[OBTAIN_REWARD_LEVEL.Length -1] = mInviteTimeMax;
			m_Progress.MaxValue = mInviteTimeMax;
		}
	}
	
	private int mInviteNum;
	private int InviteNum{
		get{
			return mInviteNum;
		}
		set{
			mInviteNum = value;
			this.SetInviteTimeText(mInviteNum);
			this.SetRewardCheckNum(mInviteNum);
			this.SetInviteProgress(mInviteNum);
		}
	}
	
	private string mInviteCode = string.Empty;
	private string InviteCode{
		get{
			return mInviteCode;
		}
		set{
			mInviteCode = value;
			this.SetInviteCode(mInviteCode);
		}
	}
	#endregion
	#region MonoBehaviour

	void Awake()
	{
		this.Init();
		this.m_FacebookButton.Click += OnClickFacebook;
		this.m_LineButton.Click += OnClickLine;
	}

	void OnDestroy()
	{
		this.m_FacebookButton.Click -= OnClickFacebook;
		this.m_LineButton.Click -= OnClickLine;
	}
	#endregion

	private void Init()
	{
		SessionInfo sessionInfo = Client.Instance.SessionInfo;
		InviteCode = sessionInfo.InviteCode;
		// Clamped to at least 1, so a session maximum of 0 becomes 1. It is set before InviteNum
		// so that the progress bar maximum and the last threshold are in place when the count is
		// applied.
		InviteTimeMax = Mathf.Max(1,  sessionInfo.InviteTimeMax);
		InviteNum = sessionInfo.InviteTimes;
		
	}
	#region Event Function

	private void OnClickFacebook(dfControl control, dfMouseEventArgs mouseEvent)
	{
		IxvirexInvite.ShowFacebookInvite(this.GetInviteMsg(), null, null);
	}

	private void OnClickLine(dfControl control, dfMouseEventArgs mouseEvent)
	{
		string download_url = string.Empty;
		string invite_msg = Localization2.instance.Get("10051");

		IxvirexInvite.ShowLineInvite(GetInviteMsg(), download_url,invite_msg, null, null);
	}

	#endregion

	#region private - function

	private void SetInviteCode(string inviteCode)
	{
		m_InviteCodeLabel.Text = inviteCode;
	}

	private void SetInviteProgress(float value)
	{
		m_Progress.Value = value;
	}

	private void SetInviteTimeText(int num)
	{
		m_InviteTimesLabel.Text = num.ToString();
	}
	
	private void SetRewardCheckNum(int inviteNum)
	{
		// Step i is checked once inviteNum reaches threshold i, so m_StepList must not be longer
		// than the three thresholds. With 12 invites and a maximum of 20, the first two steps are
		// checked.
		for(int i = 0; i < m_StepList.Length; i++)
		{
			bool done = inviteNum >= OBTAIN_REWARD_LEVEL[i];
			m_StepList[i].SetCheck(done);
		}
	}
	
	private string GetInviteMsg()
	{
		return string.Format(Localization2.instance.Get("inf080"), this.InviteCode);
	}

	#endregion

}
